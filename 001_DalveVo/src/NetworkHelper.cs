/*
 * Listens on the loopback address at the given port. StartServer runs a background loop that polls
 * for pending clients, wraps each accepted socket in a WebSocketConnection, hooks its data and
 * disconnect events, and starts an asynchronous receive whose completion goes to the handshake.
 * Each received message is split into a ReaderTask and queued on its own connection, as a tick
 * task for FunctionID -1 or as a new task otherwise. Setting isEndService ends the loop and stops
 * the listener.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace DalveVo
{
    /// <summary>
    /// WebSocket服务端：在本机端口上接受网页连接，把收到的命令转为读卡器任务
    /// </summary>
    public class NetworkHelper
    {
        public bool isEndService;
        private int port;
        private TcpListener listener;

        public NetworkHelper(int Port)
        {
            port = Port;
            listener = new TcpListener(getLocalmachineIPAddress(), port);
            // The listener starts in the constructor, so a port already in use throws here rather
            // than in StartServer.
            listener.Start();
        }

        /// <summary>
        /// 本机地址，网页通过 ws://127.0.0.1:端口 连接
        /// </summary>
        public static IPAddress getLocalmachineIPAddress()
        {
            return IPAddress.Loopback;
        }

        /// <summary>
        /// 后台监听，isEndService为true时停止
        /// </summary>
        public void StartServer()
        {
            Thread t = new Thread(Listen);
            t.IsBackground = true;
            t.Start();
        }

        private void Listen()
        {
            while (!isEndService)
            {
                // Checking Pending keeps AcceptSocket from blocking, so isEndService is seen
                // within about 100 ms.
                if (!listener.Pending())
                {
                    Thread.Sleep(100);
                    continue;
                }
                WebSocketConnection conn = new WebSocketConnection(port);
                conn.ConnectionSocket = listener.AcceptSocket();
                conn.DataReceived += new WebSocketConnection.DataReceivedEventHandler(DataReceived);
                conn.Disconnected += new WebSocketConnection.DisconnectedEventHandler(Disconnected);
                conn.ConnectionSocket.BeginReceive(conn.receivedDataBuffer, 0, conn.receivedDataBuffer.Length, SocketFlags.None,
                    ar => Handshake(conn, ar), null);
            }
            listener.Stop();
        }

        /// <summary>
        /// ManageHandshake从AsyncState取得读到的字节数；接收出错时停止该连接
        /// </summary>
        private void Handshake(WebSocketConnection conn, IAsyncResult ar)
        {
            try
            {
                // The Task is created but not started here; it only carries the byte count from
                // EndReceive.
                conn.ManageHandshake(new Task(o => { }, conn.ConnectionSocket.EndReceive(ar)));
            }
            catch
            {
                conn.Stop();
            }
        }

        /// <summary>
        /// 命令各参数以splitchar分隔：FunctionID,UID,ReaderID,Repeat,RequestActive,BeepOnSuccess,BeepOnFail,
        /// KeyMode,KeyStringMode,BusMode,BusParam,KeyString,param...；FunctionID为-1时只检查连接
        /// </summary>
        private void DataReceived(object sender, string s, EventArgs e)
        {
            WebSocketConnection conn = (WebSocketConnection)sender;
            // The 14 extra separators give at least 15 fields, so f[0] to f[11] always exist; a
            // message of two fields gives 16 fields.
            string[] f = (s + new string(WebSocketConnection.splitchar, 14)).Split(WebSocketConnection.splitchar);
            int[] v = new int[9];
            for (int i = 0; i < 9; i++)
            {
                // A field that is not an integer gives 0, since TryParse sets its output to 0 on
                // failure.
                int.TryParse(f[i], out v[i]);
            }
            ReaderTask rt = new ReaderTask();
            rt.FunctionID = v[0];
            rt.UID = v[1];
            rt.ReaderID = v[2];
            rt.Repeat = v[3];
            rt.RequestActive = v[4];
            rt.BeepOnSuccess = v[5];
            rt.BeepOnFail = v[6];
            rt.KeyMode = v[7];
            rt.KeyStringMode = v[8];
            rt.BusMode = f[9];
            rt.BusParam = f[10];
            rt.KeyString = f[11];
            // Because of the padding, param always has at least 3 entries, and the trailing ones
            // may be empty strings.
            rt.param = new string[f.Length - 12];
            Array.Copy(f, 12, rt.param, 0, rt.param.Length);
            if (rt.FunctionID == -1)
            {
                conn.AddTickTask(rt);
            }
            else
            {
                conn.AddNewTask(rt);
            }
        }

        private void Disconnected(object sender, EventArgs e)
        {
            ((WebSocketConnection)sender).Stop();
        }
    }
}
