/*
 * Runs one WebSocket client connection that also serves RFID reader tasks. ManageHandshake answers
 * either the key-header handshake with a SHA-1 accept value, or the older two-key handshake with
 * an MD5 of two digit-derived keys plus the request's last eight bytes. HandshakeFinished then
 * starts a chain of asynchronous receives in Read, which raises DataReceived for each message. A
 * background thread started in the constructor polls the tasks queued by AddNewTask and
 * AddTickTask, drives the reader through RfidCardOperations, and sends each result back with
 * SendTaskResult. isDataMasked, set during the handshake, chooses framed or 0x00/0xFF-delimited
 * messages in both directions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Security.Cryptography;

namespace DalveVo
{
    public class WebSocketConnection
    {
        /// <summary>
        /// Both lock objects are static, so they are shared by every instance of the class: while
        /// one connection's worker holds obj during a queue pass, AddNewTask and RemoveALLTask on
        /// any other instance wait for it.
        /// </summary>
        private static readonly Object obj = new Object();
        /// <summary>
        /// Guards TickTask and ReaderTasking, which AddTickTask writes and the worker thread reads
        /// and clears.
        /// </summary>
        private static readonly Object objtick = new Object();
        /// <summary>
        /// Holds only one pending tick. A second AddTickTask before the worker's next pass replaces
        /// the first, so only the later task gets a reply.
        /// </summary>
        private ReaderTask TickTask;
        private bool ReaderTasking;
        private Thread threadExeTask;
        /// <summary>
        /// Read by the worker loop once per pass, so a stop takes effect at the next loop check.
        /// </summary>
        private bool threadStop;
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// Used only for the default location in the older handshake, and only when the request has
        /// no Host line.
        /// </summary>
        private int port;        
        /// <summary>
        /// Set to true by ManageHandshake when the request contains a version header. Both
        /// SendTaskResult and Read then use WebSocketFrame instead of the 0x00...0xFF delimiters.
        /// </summary>
        private bool isDataMasked = false;
        public bool IsDataMasked
        {
            get { return isDataMasked; }
            set { isDataMasked = value; }
        }
        public Socket ConnectionSocket;
        /// <summary>
        /// 102400 bytes. It sizes the receive buffer and bounds the delimiter scan in Read.
        /// </summary>
        int MaxBufferSize = 1024*100; // 100 KB 
        /// <summary>
        /// Both templates hold string.Format placeholders that ManageHandshake fills from the
        /// request headers.
        /// </summary>
        string Handshake;
        string New_Handshake;
        /// <summary>
        /// ManageHandshake expects the raw handshake request to be in this buffer already. Read
        /// then receives every later message into it and clears it between receives.
        /// </summary>
        public byte[] receivedDataBuffer;
        /// <summary>
        /// Only element 0 of FirstByte and LastByte is ever read: 0x00 opens and 0xFF closes an
        /// unmasked text message.
        /// </summary>
        byte[] FirstByte;               // 消息开始包起始符
        byte[] LastByte;                // 消息开始包结束符
        /// <summary>
        /// Four-byte big-endian key parts written by BuildServerPartialKey. BuildServerFullKey
        /// needs both of them set.
        /// </summary>
        byte[] ServerKey1;              // WEBSOCKET认证字符
        byte[] ServerKey2;              // WEBSOCKET认证字符

        /// <summary>
        /// Placed between the seven result fields in SendTaskResult.
        /// </summary>
        public static char splitchar = Convert.ToChar(0xFFFA); //消息参数间隔符


        /// <summary>
        /// Raised by HandshakeFinished with an empty string once the handshake reply is sent and
        /// receiving has begun.
        /// </summary>
        public delegate void NewConnectionEventHandler(string s, EventArgs e);
        /// <summary>
        /// Event will be triggered upon a new connection.
        /// </summary>
        public event NewConnectionEventHandler NewConnection;

        public delegate void DataReceivedEventHandler(object sender, string s, EventArgs e);
        /// <summary>
        /// Event will be triggered upon a new message received.
        /// </summary>
        public event DataReceivedEventHandler DataReceived;

        /// <summary>
        /// Raised by Read on an empty or failed receive, and by HandshakeFinished when sending the
        /// reply fails.
        /// </summary>
        public delegate void DisconnectedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Event will be triggered upon a disconnection.
        /// </summary>
        public event DisconnectedEventHandler Disconnected;

        /// <summary>
        /// Instantiate a new instance of the WSock class
        /// </summary>     

        public WebSocketConnection(int Port)
        {
            port = Port;

            MaxBufferSize = 1024 * 100; // 消息长度不能大于100K
            // The worker thread starts at the end of this constructor. SendTaskResult writes to
            // ConnectionSocket, so the socket must be assigned before any task is queued.
            receivedDataBuffer = new byte[MaxBufferSize];
            FirstByte = new byte[MaxBufferSize];
            LastByte = new byte[MaxBufferSize];
            FirstByte[0] = 0x00;
            LastByte[0] = 0xFF;


            Handshake = "HTTP/1.1 101 Web Socket Protocol Handshake" + "\r\n"
                + "Upgrade: WebSocket" + "\r\n"
                + "Connection: Upgrade" + "\r\n"
                + "Sec-WebSocket-Origin: {0}" + "\r\n"
                + "Sec-WebSocket-Location: ws://{1}/MIREVIKReader" + "\r\n"
                + "\r\n";

            New_Handshake = "HTTP/1.1 101 Switching Protocols" + "\r\n"
                + "Upgrade: WebSocket" + "\r\n"
                + "Connection: Upgrade" + "\r\n"
                + "Sec-WebSocket-Accept: {0}" + "\r\n"
                + "\r\n";

            //Start queue handler
            threadExeTask = new Thread(new ThreadStart(ExeTask));
            // As a background thread, it does not keep the process alive when foreground threads
            // end.
            threadExeTask.IsBackground = true;
            threadExeTask.Start();


        }

        /// <summary>
        /// New tasks go in at index 0, and the worker walks the list from the last index down. All
        /// access is under obj.
        /// </summary>
        private List<ReaderTask> ListTask = new List<ReaderTask>(10);

        public void AddTickTask(ReaderTask NewTask)
        {
            lock (objtick)
            {
                // The flag tells the worker to send one result, with code 1, for this task on its
                // next pass.
                TickTask = NewTask;
                ReaderTasking = true;
            }
        }
        /// <summary>
        /// 将一个新的读卡器任务加入任务队列
        /// </summary>
        /// <param name="NewTask">添加的任务</param>
        public void AddNewTask(ReaderTask NewTask)
        {
            lock (obj)
            {
                // Example: queue [A(Func 0, Repeat 1), B(Func 0, Repeat 2)], then add C(Func 0,
                // Repeat 0). A is removed, B stays, and the queue becomes [C, B].
                if (NewTask.Repeat == 0) //连续盘查队列命令，取替换掉相同命令
                {
                    for (int i = ListTask.Count - 1; i >= 0; i--)
                    {
                        ReaderTask rt = ListTask[i];
                        if (rt.FunctionID == NewTask.FunctionID && rt.Repeat == 1)  //只替换掉等待重试的命令，不影响1或2
                        {
                            ListTask.Remove(rt);
                        }
                    }
                }
                // Always inserts at the front, whether or not anything was replaced.
                ListTask.Insert(0, NewTask);
            }
        }

        /// <summary>
        /// 清空所有任务
        /// </summary>
        public void RemoveALLTask()
        {
            lock (obj)
            {
                ListTask.Clear();
            }
        }

        public void Stop()
        {
            threadStop = true;
            // The flag alone would also end the loop, but only after its current sleep and pass.
            threadExeTask.Abort();
        }


        /// <summary>
        /// 发任务执行结果
        /// </summary>
        /// <param name="TR">任务结果</param>
        public void SendTaskResult(TaskResult TR)
        {
            // Builds FunctionID, Result, UID, ReaderID, CardNo, strData and ValData joined by
            // splitchar: seven fields with six separators.
            StringBuilder sb = new StringBuilder();
            sb.Append(TR.FunctionID.ToString());
            sb.Append(splitchar);
            sb.Append(TR.Result.ToString());
            sb.Append(splitchar);
            sb.Append(TR.UID.ToString());
            sb.Append(splitchar);
            sb.Append(TR.ReaderID.ToString());
            sb.Append(splitchar);
            sb.Append(TR.CardNo);
            sb.Append(splitchar);
            sb.Append(TR.strData);
            sb.Append(splitchar);
            sb.Append(TR.ValData.ToString());
            if (IsDataMasked)
            {

                // Masked mode sends one unmasked text frame built by WebSocketFrame.
                WebSocketFrame frame = new WebSocketFrame(sb.ToString());
                ConnectionSocket.Send(frame.GetBytes());
            }
            else
            {

                byte[] message = Encoding.UTF8.GetBytes(sb.ToString());
                // Unmasked mode: 0x00, then the UTF-8 bytes, then 0xFF. A 5-byte message becomes a
                // 7-byte packet.
                byte[] packet = new byte[message.Length + 2];
                packet[0] = FirstByte[0];
                Array.Copy(message, 0, packet, 1, message.Length);
                packet[message.Length + 1] = LastByte[0];
                ConnectionSocket.Send(packet);
            }

        }

        void TRSend(ref TaskResult tr, int exeCode, ReaderTask rt)
        {
            // Writes the code into the caller's result by ref. The worker's later Repeat == 2
            // check reads tr.Result, so it sees this code.
            tr.Result = exeCode;
            //错误代码-1，表明只是会话未成功或读卡失败，不算错误
            if ((exeCode < 0 && rt.Repeat == 0) || (exeCode >= 0))
            {
                SendTaskResult(tr);
            }
            // Non-negative codes are always sent. Negative codes are sent only for one-shot
            // (Repeat 0) tasks. The failure beep sounds for any negative code whenever BeepOnFail
            // is above 0, whatever the Repeat value.
            if (exeCode <= -1 && rt.BeepOnFail > 0)  //最后一次检查发出报警声
            {
                RFIDReader.YW_Buzzer(rt.ReaderID, 1, 0, rt.BeepOnFail);
            }

        }
        private RfidCardOperations M1 = new RfidCardOperations();
        /// <summary>
        /// Worker loop. Each pass sleeps 500 ms, answers a pending tick task, then runs the queued
        /// tasks under obj. Any exception ends the pass silently, and the loop continues.
        /// </summary>
        private void ExeTask()
        {
            TaskResult tr;
            int exeCode = 0;
            // 12-byte serial buffer filled by GetM1CardNo and reused for every task.
            byte[] Snr = new byte[12];
            byte RF_Mode = 0;
            int Param1 = 0, Param2 = 0;
            UInt64 UID;
            while (!threadStop)
            {
                try
                {
                    Thread.Sleep(500);
                    lock (objtick)
                    {
                        // The flag is cleared before sending, so each AddTickTask produces at most
                        // one reply.
                        if (ReaderTasking)
                        {
                            ReaderTasking = false;
                            tr.FunctionID = TickTask.FunctionID;
                            tr.UID = TickTask.UID;
                            tr.ReaderID = TickTask.ReaderID;
                            tr.Result = 1;
                            tr.CardNo = "";
                            tr.strData = "";
                            tr.ValData = 0;
                            TRSend(ref tr, 1, TickTask);
                        }
                    }
                    lock (obj)
                    {
                        //队列中最前面的定单级别最高，最先执行，这也就是从前面插入定单的原因 
                        for (int i = ListTask.Count - 1; i >= 0; i--)
                        {
                            // Iteration starts at the highest index, the task inserted earliest
                            // among those still queued, and moves toward index 0.
                            ReaderTask rt = ListTask[i];
                            // 10 ms pause before each task while obj is held, so producers wait
                            // for the whole pass.
                            Thread.Sleep(10);
                            tr.FunctionID = rt.FunctionID;
                            tr.UID = rt.UID;
                            tr.ReaderID = rt.ReaderID;
                            // Result is reset to -1 for each task. A FunctionID with no case keeps
                            // -1.
                            tr.Result = -1;
                            tr.CardNo = "";
                            tr.strData = "";
                            tr.ValData = 0;
                            // The mode byte is 0x26 unless RequestActive is 0, in which case it is
                            // 0x52. GetM1CardNo receives it unchanged.
                            RF_Mode = 0x26;
                            if (rt.RequestActive == 0)
                            {
                                RF_Mode = 0x52;
                            }

                            // One RfidCardOperations object is shared by all tasks, so its reader
                            // ID, bus mode and port are set again before each task.
                            M1.ReaderID = rt.ReaderID;
                            M1.BusMode = rt.BusMode;
                            M1.BusPort = rt.BusParam;


                            switch (rt.FunctionID)
                            {
                                case 0: //M1
                                    // A negative return is a failure. Otherwise the return is the
                                    // number of Snr bytes turned into the hex card number.
                                    exeCode = M1.GetM1CardNo(RF_Mode, Snr);
                                    tr.ReaderID = M1.ReaderID;
                                    if (exeCode < 0)
                                    {
                                        TRSend(ref tr, exeCode, rt);
                                    }
                                    else
                                    {
                                        if (rt.BeepOnSuccess > 0)
                                        {
                                            M1.SuccessBeep(rt.BeepOnSuccess);
                                        }
                                        tr.CardNo = HexConverter.HexToStr(Snr, exeCode);
                                        // Params: 0 1
                                        Int32.TryParse(rt.param[0], out Param1);
                                        Int32.TryParse(rt.param[1], out Param2);
                                        // Reads the first 8 of the 12 serial bytes in machine byte
                                        // order, so on little-endian hosts Snr[0] is the lowest
                                        // byte. strData carries the decimal form.
                                        UID = BitConverter.ToUInt64(Snr, 0);
                                        tr.strData = string.Format("{0}", UID);
                                        TRSend(ref tr, 1, rt);
                                        M1.FreeRFIDReader();
                                    }
                                    break;

                                // No result is sent here, and tr.Result stays -1, which removes a
                                // Repeat 2 task below.
                                default:
                                    break;
                            }

                            //任务处理结果必须回送

                            if (rt.Repeat == 0)
                            {
                                // One-shot tasks are removed after one run whatever the result.
                                // The for loop is left because indexes shifted, and the next pass
                                // starts over after the 500 ms sleep.
                                ListTask.Remove(rt);
                                break; //列表被更改，必须跳出，重新执行
                            }
                            else //循环执行的需要将任务置回列表中
                            {
                                // Repeat 2 stays queued only while results are positive. For
                                // example, a card read gives Result 1 and the task stays; a
                                // failure gives a negative result and it is removed. Repeat 1
                                // tasks stay until AddNewTask replaces them or RemoveALLTask runs.
                                if (rt.Repeat == 2 && tr.Result <= 0)
                                {
                                    ListTask.Remove(rt);
                                    break; //列表被更改，必须跳出，重新执行
                                }

                            }




                        }  //end for
                    }  //end lock
                }
                catch (Exception)
                {

                }
                // Runs after every pass, including passes that threw.
                GC.Collect();
            }
        }


        /// <summary>
        /// 执行DES加密或解密
        /// </summary>
        /// <param name="desDir">加密或解密方向</param>
        /// <param name="desMode">是否跳过反码操作</param>
        /// <param name="Data">要加密或解密的数据</param>
        /// <param name="desKey">加密或解密密钥</param>
        /// <returns>加密或解密后的数据，如果失败则返回NULL</returns>
        private byte[] GetDataDes(int desDir, int desMode, byte[] Data, byte[] desKey)
        {
            // desDir 1 encrypts, 2 decrypts, and any other value returns Data unchanged. desMode 0
            // uses plain data, 1 uses inverted data, and any other value uses both.
            string Dsd;
            //加密
            if (desDir == 1)
            {
                if (desMode == 0) //原始模式
                {
                    Dsd = GetDesString(Data, false, desKey);
                }
                else if (desMode == 1)//反码模式
                {
                    Dsd = GetDesString(Data, true, desKey);
                }
                else//反码和原始模式
                {
                    // Both hex strings are joined, so 8 input bytes give 32 hex characters and a
                    // 16-byte result.
                    Dsd = GetDesString(Data, false, desKey) + GetDesString(Data, true, desKey);
                }
            }
            else if (desDir == 2)
            {
                if (desMode == 0)
                {
                    Dsd = GetDecodeString(Data, false, desKey);
                }
                else if (desMode == 1)
                {
                    Dsd = GetDecodeString(Data, true, desKey);
                }
                else
                {
                    // Both-mode decryption splits Data into halves. The first half is decrypted
                    // plain, the second is decrypted and then inverted, and the method returns
                    // null unless the two hex strings match.
                    byte[] tmpData = new byte[Data.Length / 2];
                    Array.Copy(Data, 0, tmpData, 0, tmpData.Length);
                    string Sd1 = GetDecodeString(tmpData, false, desKey);
                    Array.Copy(Data, tmpData.Length, tmpData, 0, tmpData.Length);
                    string Sd2 = GetDecodeString(tmpData, true, desKey);
                    Dsd = "";
                    if (Sd1 == Sd2)
                    {
                        Dsd = Sd1;

                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else
            {
                return Data;
            }
            // Turns the hex string back into bytes, two characters per byte.
            byte[] DataDes = new byte[Dsd.Length / 2];
            HexConverter.StrToHex(Dsd, DataDes);
            return DataDes;

        }

        /// <summary>
        /// 对加密数据解密得到原始数据
        /// </summary>
        /// <param name="DesData">未解密数据</param>
        /// <param name="bRev">是否取反码</param>
        /// <param name="deskey">密钥数据</param>
        /// <returns>未解密数据的HEX字符串</returns>
        private string GetDecodeString(byte[] DesData, bool bRev, byte[] deskey)
        {
            string OutData = "";
            // Works in 8-byte blocks. A length that is not a multiple of 8 makes the last
            // Array.Copy throw.
            int Cnt = DesData.Length;
            byte[] tmpData = new byte[8];
            byte[] outtmpData = new byte[8];
            for (int i = 0; i < Cnt; i += 8)
            {
                Array.Copy(DesData, i, tmpData, 0, 8);
                // A 16-byte key uses DES3 and an 8-byte key uses DES. Any other key length appends
                // nothing, so the result is an empty string.
                if (deskey.Length == 16)
                {

                    RFIDReader.DES3(1, deskey, tmpData, outtmpData);
                    if (bRev)
                    {
                        for (int j = 0; j < outtmpData.Length; j++)
                        {
                            // In decryption the inversion is applied after deciphering, the mirror
                            // of GetDesString, which inverts before enciphering.
                            outtmpData[j] = (byte)(~outtmpData[j]);
                        }
                    }

                    OutData += HexConverter.HexToStr(outtmpData, 8);

                }
                else if (deskey.Length == 8)
                {
                    RFIDReader.DES(1, deskey, tmpData, outtmpData);
                    if (bRev)
                    {
                        for (int j = 0; j < outtmpData.Length; j++)
                        {
                            outtmpData[j] = (byte)(~outtmpData[j]);
                        }
                    }

                    OutData += HexConverter.HexToStr(outtmpData, 8);

                }
            }
            return OutData;

        }

        /// <summary>
        /// 将原始数据加密转换为加密后的HEX字符串，该值可以用来发送给读写器
        /// </summary>
        /// <param name="DesData">需要加密的数据</param>
        /// <param name="bRev">是否加反码</param>
        /// <param name="deskey">加密的密钥</param>
        /// <returns>返回加密后的HEX字符串</returns>
        string GetDesString(byte[] DesData, bool bRev, byte[] deskey)
        {
            string OutData = "";
            byte[] tmpData = new byte[8];
            byte[] outtmpData = new byte[8];
            // Works on a copy, so the caller's DesData is never inverted in place.
            byte[] InData = new byte[DesData.Length];
            for (int i = 0; i < InData.Length; i++)
            {
                if (bRev)
                {
                    InData[i] = (byte)~DesData[i];
                }
                else
                {
                    InData[i] = DesData[i];
                }
            }
            int Cnt = InData.Length;
            for (int i = 0; i < Cnt; i += 8)
            {
                // Same block and key-length rules as GetDecodeString, with direction 0 instead of
                // 1.
                Array.Copy(InData, i, tmpData, 0, 8);
                if (deskey.Length == 16)
                {

                    RFIDReader.DES3(0, deskey, tmpData, outtmpData);
                    OutData += HexConverter.HexToStr(outtmpData, 8);

                }
                else if (deskey.Length == 8)
                {
                    RFIDReader.DES(0, deskey, tmpData, outtmpData);
                    OutData += HexConverter.HexToStr(outtmpData, 8);

                }
            }
            return OutData;
        }

        /// <summary>
        /// 根据格式代号，将环境的字符串转换为8字节对齐的原始字节数组
        /// </summary>
        /// <param name="OrgData">原始字符串</param>
        /// <param name="DataForamt">格式代码：0－字符串HEX值，其他－ASCII字符串值</param>
        /// <returns>对齐后的原始字节数组</returns>
        private byte[] GetDesOrgData(string OrgData, int DataForamt)
        {
            int i, j, k;
            byte[] DesData;
            if (DataForamt == 0)
            {
                // Hex input is padded with "0" to a multiple of 16 characters (one 8-byte block).
                // For example, "ABC" gets 13 zeros and gives 8 bytes, and an empty string gives an
                // empty array.
                i = OrgData.Length / 16;
                j = OrgData.Length % 16;
                if (j != 0)
                {
                    for (k = 0; k < 16 - j; k++)
                    {
                        OrgData += "0";
                    }
                    i++;
                }
                DesData = new byte[i * 8];
                // Returns null if StrToHex does not report exactly i*8 converted bytes.
                if (HexConverter.StrToHex(OrgData, DesData) != i * 8)
                {
                    return null;

                }

            }
            else
            {

                // Text input is zero-padded to a multiple of 8 bytes. For example, 10 encoded
                // bytes become a 16-byte array.
                byte[] tmpData = Encoding.Default.GetBytes(OrgData);
                i = tmpData.Length / 8;
                j = tmpData.Length % 8;
                if (j != 0)
                {
                    i++;
                }
                DesData = new byte[i * 8];
                Array.Clear(DesData, 0, i * 8);
                Array.Copy(tmpData, 0, DesData, 0, tmpData.Length);
            }
            return DesData;
        }

        /// <summary>
        /// 根据字符串和格式代码产生密钥
        /// </summary>
        /// <param name="KeyString">密钥字符串</param>
        /// <param name="KeyStringMode">密钥格式代码，0－HEX模式，其他－ASCII模式</param>
        /// <param name="Key">密钥数组</param>
        /// <returns>返回密钥模式，0表示无效，1－单倍DES密钥，3－双倍DES密钥</returns>
        private int GetDesKey(string KeyString, int KeyStringMode, byte[] Key)
        {
            // Returns 0 for an unusable string, 1 for an 8-byte key and 3 for a 16-byte key. Key
            // must be large enough for the bytes copied into it.
            int DesKeyMode = 0;
            if (KeyStringMode == 0)
            {
                // Hex mode needs exactly 16 or 32 characters, and the conversion must yield 8 or
                // 16 bytes.
                if (KeyString.Length == 8 * 2)
                {
                    if (HexConverter.StrToHex(KeyString, Key) != 8)
                        return 0;
                    DesKeyMode = 1;
                }
                else if (KeyString.Length == 16 * 2)
                {
                    if (HexConverter.StrToHex(KeyString, Key) != 16)
                        return 0;
                    DesKeyMode = 3;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                // Text mode checks the character count, 8 or 16, and copies that many bytes of the
                // Default encoding.
                if (KeyString.Length == 8)
                {
                    byte[] tmpData = Encoding.Default.GetBytes(KeyString);
                    Array.Copy(tmpData, 0, Key, 0, 8);
                    DesKeyMode = 1;
                }
                else if (KeyString.Length == 16)
                {
                    byte[] tmpData = Encoding.Default.GetBytes(KeyString);
                    Array.Copy(tmpData, 0, Key, 0, 16);
                    DesKeyMode = 3;
                }
                else
                {
                    return 0;
                }
            }
            return DesKeyMode;
        }

        #region WebSocket辅助函数


        /// <summary>
        /// Receive callback. It decodes one message, raises DataReceived and starts the next
        /// receive, so receiving continues only while this succeeds.
        /// </summary>
        private void Read(IAsyncResult status)
        {
            if (!ConnectionSocket.Connected)
                return;
            string message = string.Empty;
            try
            {
                int received = ConnectionSocket.EndReceive(status);
                // The frame is parsed in both modes, so a parse exception ends in the catch and
                // raises Disconnected.
                WebSocketFrame frame = new WebSocketFrame(receivedDataBuffer);
                if (!isDataMasked)
                {

                    UTF8Encoding encoder = new UTF8Encoding();
                    int msgBegin = 0, msgEnd = 0;
                    // Skips leading 0x00 bytes. If the buffer holds nothing else, it returns
                    // without raising an event or starting another receive.
                    while (receivedDataBuffer[msgBegin] == FirstByte[0])
                    {
                        msgBegin++;
                        if (msgBegin >= MaxBufferSize - 2)
                        {
                            return;
                        }
                    }
                    msgEnd = msgBegin + 1;
                    // Example: bytes 00 'h' 'i' FF give msgBegin 1 and msgEnd 3, so the message is
                    // "hi".
                    while ((receivedDataBuffer[msgEnd] != LastByte[0]) && (msgEnd != (MaxBufferSize - 1)))
                    {
                        msgEnd++;
                    }
                    // Without a closing 0xFF, everything to the end of the buffer is decoded.
                    if (msgEnd == (MaxBufferSize - 1))
                        msgEnd = MaxBufferSize;

                    message = encoder.GetString(receivedDataBuffer, msgBegin, msgEnd - msgBegin);

                }
                else
                {
                    message = frame.Text;
                }

                // An empty message, zero received bytes, or a buffer-length message starting with
                // that particular character counts as a disconnect, and no new receive is started.
                if ((message.Length == MaxBufferSize && message[0] == Convert.ToChar(0xFFFD)) ||
                    message.Length == 0 || received == 0)
                {
                    if (Disconnected != null)
                        Disconnected(this, EventArgs.Empty);
                }
                else
                {
                    if (DataReceived != null)
                        DataReceived(this, message, EventArgs.Empty);

                    // Clearing matters in unmasked mode: leftover bytes from a longer earlier
                    // message would otherwise be scanned as part of the next one.
                    Array.Clear(receivedDataBuffer, 0, receivedDataBuffer.Length);
                    ConnectionSocket.BeginReceive(receivedDataBuffer, 0, receivedDataBuffer.Length, SocketFlags.None, new AsyncCallback(Read), null);
                }
            }
            catch (Exception)
            {
                // Any exception, including from EndReceive, raises Disconnected and ends the
                // receive chain.
                if (Disconnected != null)
                    Disconnected(this, EventArgs.Empty);

            }
        }

        /// <summary>
        /// Builds the various parts of the key
        /// </summary>
        /// <param name="keyNum">Key part 1 or 2</param>
        /// <param name="clientKey">Client key</param>
        private void BuildServerPartialKey(int keyNum, string clientKey)
        {
            // Concatenates all digits of the key, counts whitespace characters, and divides.
            // Example: "4 0 0" gives 400 / 2 = 200, stored as bytes 00 00 00 C8.
            var partialServerKey = "";
            byte[] currentPartServerKey;
            var spacesInKey = 0;

            char[] key = clientKey.ToCharArray();
            foreach (char currentChar in key)
            {
                if (Char.IsDigit(currentChar))
                {
                    partialServerKey += currentChar;
                }
                if (Char.IsWhiteSpace(currentChar))
                {
                    spacesInKey++;
                }
            }

            try
            {
                // The quotient is cast to int, then reversed on little-endian hosts so the stored
                // bytes are always big-endian.
                currentPartServerKey = BitConverter.GetBytes((int)(Convert.ToInt64(partialServerKey) / spacesInKey));
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(currentPartServerKey);
                }
                if (keyNum == 1)
                {
                    ServerKey1 = currentPartServerKey;
                }
                else
                {
                    ServerKey2 = currentPartServerKey;
                }
            }
            catch
            {
                // No digits (FormatException) or no whitespace (divide by zero) land here. Both
                // existing keys are zeroed rather than left stale.
                if (ServerKey1 != null)
                    Array.Clear(ServerKey1, 0, ServerKey1.Length);
                if (ServerKey2 != null)
                    Array.Clear(ServerKey2, 0, ServerKey2.Length);
            }
        }
        /// <summary>
        /// Builds the final key sent back to the client
        /// </summary>
        /// <param name="last8Bytes">Last 8 bytes recieved from client during handshake</param>
        private byte[] BuildServerFullKey(byte[] last8Bytes)
        {
            // 4 bytes of ServerKey1, 4 of ServerKey2 and the 8 trailing request bytes form the
            // 16-byte MD5 input. Null keys make Array.Copy throw.
            var concatenatedKeys = new byte[16];
            Array.Copy(ServerKey1, 0, concatenatedKeys, 0, 4);
            Array.Copy(ServerKey2, 0, concatenatedKeys, 4, 4);
            Array.Copy(last8Bytes, 0, concatenatedKeys, 8, 8);

            System.Security.Cryptography.MD5 MD5Service = System.Security.Cryptography.MD5.Create();
            // The 16-byte hash is appended after the handshake text.
            return MD5Service.ComputeHash(concatenatedKeys);
        }
        /// <summary>
        /// Gets the numeric portion of the key from Sec-WebSocket-Key header
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public UInt32 GetNumberFromHandString(string s)
        {
            // Same digits-divided-by-spaces rule as BuildServerPartialKey, but only ASCII space
            // (32) counts. With no spaces the division throws, and with no digits the conversion
            // throws.
            string keyNumber = "";
            int spaceCount = 0;
            byte[] ch = System.Text.Encoding.ASCII.GetBytes(s);
            for (int i = 0; i < ch.Length; i++)
            {
                if (ch[i] <= 57 && ch[i] >= 48) //# is a digit
                {
                    keyNumber += (ch[i] - 48).ToString();
                }
                else if (ch[i] == 32) //# is a space
                {
                    spaceCount += 1;
                }
            }
            return (UInt32)(Convert.ToInt64(keyNumber) / spaceCount);
        }
        /// <summary>
        /// Manages the handshake between Web browser and WSock Server.
        /// Talk about inefficiencies...
        /// </summary>
        public void ManageHandshake(IAsyncResult status)
        {
            var versionResponse = "Sec-WebSocket-Version:";
            // The caller passes the number of bytes already read into receivedDataBuffer as the
            // async state.
            int read = (int)status.AsyncState;
            var last8Bytes = new byte[8];
            // Fewer than 10 bytes gets no reply, so no receive chain starts.
            if (read < 10)
            {
                // too few bytes read to be a web browser handshake so just return
                return;
            }

            // Parse version
            UTF8Encoding uTF8 = new UTF8Encoding();
            String req = uTF8.GetString(receivedDataBuffer, 0, read);
            // The last 8 bytes are taken in both branches, but only the older handshake uses them.
            Array.Copy(receivedDataBuffer, read - 8, last8Bytes, 0, 8);
            // Parse the version ,new version
            if (req.IndexOf(versionResponse) != -1)
            {
                // A version header selects the framed protocol for the rest of the connection.
                isDataMasked = true;

                var request = req.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                var acceptKey = "";
                foreach (string currentLine in request)
                {
                    // Check for version (new spec)
                    if (currentLine.Contains("Sec-WebSocket-Key:"))
                    {
                        // The value is taken from two characters after the first colon, so it
                        // expects one space after "Sec-WebSocket-Key:".
                        acceptKey = ComputeWebSocketHandshakeSecurityHash09(currentLine.Substring(currentLine.IndexOf(":") + 2));
                    }
                }

                New_Handshake = string.Format(New_Handshake, acceptKey);

                byte[] newResponseBytes = System.Text.Encoding.UTF8.GetBytes(New_Handshake);
                // The reply is sent asynchronously, and HandshakeFinished starts receiving once it
                // completes.
                ConnectionSocket.BeginSend(newResponseBytes, 0, newResponseBytes.Length, SocketFlags.None, new AsyncCallback(HandshakeFinished), null);
            }
            else// hise version
            {
                // The older request ends in 8 key bytes, which are left out of the text that is
                // parsed.
                String rh = uTF8.GetString(receivedDataBuffer, 0, read - 8);
                var request = rh.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                // Store part of the secure key as bytes because the length is unknown until we read all lines
                string origin = null;
                // Used when no Host line is present.
                string location = NetworkHelper.getLocalmachineIPAddress() + ":" + port.ToString();

                foreach (var currentLine in request)
                {
                    if (currentLine.Contains("Sec-WebSocket-Key1:"))
                    {
                        BuildServerPartialKey(1, currentLine.Substring(currentLine.IndexOf(":") + 2));
                    }
                    if (currentLine.Contains("Sec-WebSocket-Key2:"))
                    {
                        BuildServerPartialKey(2, currentLine.Substring(currentLine.IndexOf(":") + 2));
                    }
                    if (currentLine.Contains("Origin:"))
                    {
                        try
                        {
                            origin = currentLine.Substring(currentLine.IndexOf(":") + 2);
                        }
                        catch { }
                    }
                    if (currentLine.Contains("Host:"))
                    {
                        // Because Contains is used, any line containing "Host:" replaces the
                        // location.
                        location = currentLine.Substring(currentLine.IndexOf(":") + 2);
                    }
                }

                Handshake = string.Format(Handshake, origin, location);
                byte[] newRes = System.Text.Encoding.UTF8.GetBytes(Handshake);
                // 16 extra bytes hold the MD5 key after the text.
                var serverResponseBytes = new byte[newRes.Length + 16];

                var serverKey = BuildServerFullKey(last8Bytes);

                Array.Copy(newRes, serverResponseBytes, newRes.Length);
                Array.Copy(serverKey, 0, serverResponseBytes, newRes.Length, 16);

                ConnectionSocket.BeginSend(serverResponseBytes, 0, newRes.Length + 16, SocketFlags.None, new AsyncCallback(HandshakeFinished), null);
            }
        }
        /// <summary>
        /// Appends the fixed protocol GUID, hashes with SHA-1 and Base64-encodes. The 20-byte hash
        /// always gives a 28-character accept value.
        /// </summary>
        public static string ComputeWebSocketHandshakeSecurityHash09(String secWebSocketKey)
        {
            String secWebSocketAccept = String.Empty;
            // Concatenates the Sec-WebSocket-Key with the WebSocket protocol GUID
            String ret = secWebSocketKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
            // Computes SHA-1 hash of the ret variable
            SHA1 sha = new SHA1CryptoServiceProvider();
            Byte[] sha1Hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(ret));
            // Encodes the hashed ret variable using base 64 encoding
            secWebSocketAccept = Convert.ToBase64String(sha1Hash);
            return secWebSocketAccept;
        }

        /// <summary>
        /// Lets the server know its connected!
        /// </summary>
        /// <param name="status"></param>
        private void HandshakeFinished(IAsyncResult status)
        {
            try
            {
                // Receiving begins only after the handshake reply has been fully sent.
                ConnectionSocket.EndSend(status);
                // Now that we have notified the client we can receive
                ConnectionSocket.BeginReceive(receivedDataBuffer, 0, receivedDataBuffer.Length, SocketFlags.None, new AsyncCallback(Read), null);
            }
            catch (Exception)
            {
                if (Disconnected != null)
                    Disconnected(this, EventArgs.Empty);
                // On failure NewConnection is not raised.
                return;
            }
            // Let server know someone has connected
            if (NewConnection != null)
                NewConnection("", EventArgs.Empty);
        }




        /// <summary>
        /// Copies row Line of a 2-D array. The length is the column count, GetLength(1).
        /// </summary>
        private byte[] GetLine(byte[,] src, int Line)
        {
            int len = src.GetLength(1);
            byte[] buf = new byte[len];
            for (int i = 0; i < len; i++)
            {
                buf[i] = src[Line, i];

            }
            return buf;
        }

        #endregion
    }
}
