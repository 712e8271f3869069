#!/usr/bin/env bash
# 启动网站：nginx（端口 PORT，默认 8080）在前，fastcgi-mono-server4（端口 FCGI_PORT，默认 9000）在后。
# 授权服务器替身 ../stubs/licence_server.py 听端口 LICENCE_PORT（默认 9290），网站经 LICENCE_URL 找它。
# 网站目录是 src/（dotnet build 输出到 src/bin/），运行文件与日志在 run/。"start.sh stop" 停止。
here=$(cd "$(dirname "$0")" && pwd)
site=$here/src
run=${RUN_DIR:-$here/run}
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
LICENCE_PORT=${LICENCE_PORT:-9290}
export LICENCE_URL=http://127.0.0.1:$LICENCE_PORT/srm/linkme.ashx
export MONO_IOMAP=all
mkdir -p "$run"
for f in "$run/nginx.pid" "$run/fastcgi.pid" "$run/licence.pid"; do
    [ -f "$f" ] && kill "$(cat "$f")" 2>/dev/null
    rm -f "$f"
done
[ "$1" = stop ] && exit 0
sed -e "s#@SITE@#$site#g; s#@RUN@#$run#g; s#@PORT@#$PORT#g; s#@FCGI_PORT@#$FCGI_PORT#g" "$here/nginx.conf" > "$run/nginx.conf"
python3 "$here/../stubs/licence_server.py" $LICENCE_PORT > "$run/licence.log" 2>&1 &
echo $! > "$run/licence.pid"
fastcgi-mono-server4 /applications=/:"$site"/ /socket=tcp:127.0.0.1:$FCGI_PORT > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
nginx -c "$run/nginx.conf" || exit 1
echo "http://127.0.0.1:$PORT/login.aspx"
