#!/usr/bin/env python3
# 替身：代替 nettransfer.URL 所指的厂商授权服务器（linkme.ashx），只听本机端口，
# 对每个请求都答 {"result":"false"}，即拒绝；网站每小时的校验因此不改动授权。用法：licence_server.py 端口
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Refuse(BaseHTTPRequestHandler):
    def do_POST(self):
        self.rfile.read(int(self.headers.get('Content-Length') or 0))
        body = b'{"result":"false"}'
        self.send_response(200)
        self.send_header('Content-Type', 'application/json')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


HTTPServer(('127.0.0.1', int(sys.argv[1])), Refuse).serve_forever()
