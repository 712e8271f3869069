/*
 * Wraps the RFIDReader native calls for a card reader reached over USB HID or TCP/IP.
 * ReaderController opens and frees the reader, keeps the connection ID and transport settings, and
 * offers probing, antenna, buzzer and SAM helpers. CardCommands extends it with parameter parsing
 * and with contactless, CPU, NTAG and low-frequency card operations. Card-fetch methods such as
 * GetM1CardNo call GetRFIDReader themselves and leave the reader open, so later block, key or
 * value calls use the same ReaderID until FreeRFIDReader.
 */
using System.Net.NetworkInformation;
using System.Threading;
using System.Text;
using System;

namespace DalveVo
{

    /// <summary>
    /// ReaderID, BusMode, BusPort and ErrorTimes belong to one controller, while ReaderOnPC and
    /// RFIDReader.CurrentSearchMode are static and shared by every instance.
    /// </summary>
    internal class ReaderController 
    {
        /// <summary>
        /// Scan the network address of the specified IP address
        /// 扫描指定IP地址的网络
        /// </summary>
        /// <param name="IP"></param>
        /// <returns></returns>
        private bool IPExist(string IP)
        {
            // Sends one ping with a 100 ms timeout, and only a Success reply counts, so a slow or
            // unreachable host makes GetRFIDReader fail before any TCP connect.
            using (Ping pingSender = new Ping())
            {
                PingReply reply = pingSender.Send(IP, 100);
                return reply.Status == IPStatus.Success;
            }
        }

        /// <summary>
        /// Set to true only after GetRFIDReader succeeds, and set to false on a failed open, on
        /// FreeRFIDReader and on a GetReaderOn probe.
        /// </summary>
        private static bool ReaderOnPC = false;

        /// <summary>
        /// Probes for a USB reader without keeping it: it opens the HID device, checks that
        /// GetReaderModel reports 8, then frees the device. It returns false when opening fails or
        /// the model differs, and it ignores BusMode, so it never checks a network reader.
        /// </summary>
        public static bool GetReaderOn()
        {
            bool isReaderExist = false;
            if (RFIDReader.YW_USBHIDInitial() >= 0)
            {
                if (GetReaderModel() == 8)
                {
                    isReaderExist = true;
                }
                // Runs whether or not the model matched, so a successful open is never left in
                // place by the probe.
                RFIDReader.YW_USBHIDFree();
                ReaderOnPC = false;
            }
            return isReaderExist;
        }

        /// <summary>
        /// 获取读卡器句柄
        /// </summary>
        /// <returns>-1  无可用读卡器， 1 可使用读卡器</returns>
        public int GetRFIDReader()
        {
            // A non-empty BusMode is taken as the reader's IP address and BusPort as its TCP port;
            // on success ReaderID becomes the ID returned by the connect call. With an empty
            // BusMode, a ReaderID above 1 opens that USB reader through YW_USBHIDInitialEx2 with
            // no model check, while a ReaderID of 1 or lower opens the default HID reader and
            // requires model 8.
            int iPort = 0;
            bool retInitial;

            if (BusMode != "")
            {
                // A non-numeric BusPort fails before any ping is sent.
                if (int.TryParse(BusPort, out iPort))
                {
                    if (IPExist(BusMode))
                    {
                        ReaderID = RFIDReader.YW_TCPIPConnectReader(BusMode.ToCharArray(), iPort);
                        retInitial = ReaderID > 0;
                    }
                    else
                    {
                        retInitial = false;
                    }
                }
                else
                {
                    retInitial = false;
                }
            }
            else
            {
                if (ReaderID > 1)
                {
                    retInitial = RFIDReader.YW_USBHIDInitialEx2(ReaderID) >= 0;
                }
                else
                {
                    retInitial = RFIDReader.YW_USBHIDInitial() >= 0;
                    if (retInitial)
                    {
                        retInitial = GetReaderModel() == 8;
                        if (!retInitial)
                        {
                            RFIDReader.YW_USBHIDFree();
                        }
                    }
                }
            }
            // On any failure the shared search-mode cache is set back to 0x41 and -1 is returned;
            // on success 1 is returned.
            if (!retInitial)
            {
                resetCardMode();
                ReaderOnPC = false;
                return -1;
            }
            ReaderOnPC = true;
            return 1;
        }
        /// <summary>
        /// 释放读卡器句柄
        /// </summary>
        public void FreeRFIDReader()
        {
            // The branch must match how the reader was opened: TCP readers are disconnected by
            // ReaderID and USB readers are freed through YW_USBHIDFree, so BusMode has to stay the
            // same between open and free.
            if (BusMode != "")
            {
                RFIDReader.YW_TCPIPDisConnectByReaderID(ReaderID);
            }
            else
            {
                RFIDReader.YW_USBHIDFree();
            }
            ReaderOnPC = false;
        }
        /// <summary>
        /// 获取读卡器ID
        /// </summary>
        /// <returns></returns>
        public int GetReaderID()
        {
            // Queries with argument 0 and maps any result of zero or below to 0, so 0 means no ID;
            // the initial value of 1 is always overwritten.
            int curIndex = 1;

            curIndex = RFIDReader.YW_GetReaderID(0);
            if (curIndex <= 0)
            {
                curIndex = 0;
            }
            return curIndex;
        }
        /// <summary>
        /// 开启天线
        /// </summary>
        public void PowerAntenna()
        {
            // Turns the antenna off and back on with a 100 ms pause after each step, so the call
            // blocks for about 200 ms.
            RFIDReader.YW_AntennaStatus(ReaderID, false);
            Thread.Sleep(100);
            RFIDReader.YW_AntennaStatus(ReaderID, true);
            Thread.Sleep(100);
        }
        /// <summary>
        /// 判断读卡器是否支持LCD
        /// </summary>
        /// <returns></returns>
        public bool CanLCD()
        {
            bool CanUseLCD = false;
            byte[] ReaderNo = new byte[8];
            // Only a positive return is used; the 8 reported bytes are read as ASCII, and LCD
            // support is reported when "627" occurs at an index above 0.
            if (RFIDReader.YW_GetReaderNo(ReaderID, ReaderNo) > 0)
            {
                string ReaderVer = Encoding.ASCII.GetString(ReaderNo);
                CanUseLCD = ReaderVer.IndexOf("627") > 0;
            }
            return CanUseLCD;
        }
        /// <summary>
        /// 判断读卡器型号
        /// </summary>
        /// <returns></returns>
        public static int GetReaderModel()
        {
            int ret = 0;
            byte[] readerNo = new byte[8];


            // Always asks device 1, not ReaderID, and expects the reader to be opened first, as
            // GetReaderOn and GetRFIDReader do. It returns 8 when "DL" occurs in the reported
            // bytes at an index above 0, and 0 otherwise.
            if (RFIDReader.YW_GetReaderNo(1, readerNo) > 0)
            {
                string readerstr = Encoding.ASCII.GetString(readerNo);

                //智能卡读卡器DL或者DLM
                if (readerstr.IndexOf("DL") > 0)
                {
                    ret = 8;
                }                
            }

            return ret;
        }
        /// <summary>
        /// 重置searchmode，用于天线关闭后再打开使用，需要重新配置天线模式，故将静态的读卡器模式缓存置为起始值
        /// </summary>
        public void resetCardMode()
        {
            // Puts the shared cache back to 0x41. After this, SwitchSearchMode(0x41) sends nothing
            // unless forced, while any other mode is sent.
            RFIDReader.CurrentSearchMode = 0x41;
        }
        /// <param name="m">搜索模式1，搜索模式2</param>
        public int SwitchSearchMode(byte m, bool neendtry = false)
        {
            // Sends the mode only when it differs from the shared cache or neendtry forces it. A
            // driver error returns -3 and leaves the cache unchanged. On success it records the
            // mode, waits 100 ms and clears ErrorTimes. Example: with the cache at 0x41, a request
            // for 0x41 returns 1 without calling the driver.
            if (RFIDReader.CurrentSearchMode != m || neendtry)
            {
                if (RFIDReader.YW_SearchCardMode(ReaderID, m) < 0)
                {
                    return -3;
                }
                RFIDReader.CurrentSearchMode = m;
                Thread.Sleep(100);
                this.ErrorTimes = 0;
            }
            return 1;
        }
        /// <summary>
        /// 蜂鸣器提示错误
        /// </summary>
        /// <param name="Times"></param>
        public void FailBeep(int Times)
        {
            // Differs from SuccessBeep only in the second argument, 1 here and 3 there; Times is
            // passed through unchanged.
            RFIDReader.YW_Buzzer(ReaderID, 1, 0, Times);
        }
        /// <summary>
        /// 蜂鸣器提示正确
        /// </summary>
        /// <param name="Times"></param>
        public void SuccessBeep(int Times)
        {
            RFIDReader.YW_Buzzer(ReaderID, 3, 0, Times);
        }
        /// <summary>
        /// CPU卡读取终端机号
        /// </summary>
        /// <returns></returns>
        public string GetTerminateCode(byte samindex)
        {
            string sTerminatID = "";

            byte[] ID = new byte[6];
            int ID_Len = 0;

            // Reads the SAM in slot samindex into a 6-byte buffer. On success it always formats
            // all 6 bytes as 12 uppercase hex characters, whatever ID_Len says; on failure it
            // returns an empty string.
            if (RFIDReader.YW_EY5K_SamGetInfo(ReaderID, samindex, ID, ref ID_Len) > 0)
            {
                sTerminatID = HexConverter.HexToStr(ID, 6);
            }
            return sTerminatID;
        }
        

        /// <summary>
        /// Splits on ASCII and full-width commas and parentheses. StringSplitOptions.None keeps
        /// empty pieces, so "R(1,2)" gives "R", "1", "2" and a trailing empty string.
        /// </summary>
        private string[] SplitCommand(string sLine)
        {
            string[] result = new string[6];
            result[0] = ",";
            result[1] = "(";
            result[2] = ")";
            result[3] = "，";
            result[4] = "（";
            result[5] = "）";

            return sLine.Split(result, StringSplitOptions.None);
        }
        /// <summary>
        /// Starts at 1, which GetRFIDReader treats as the default USB reader; a TCP connect
        /// replaces it with the connection ID.
        /// </summary>
        public int ReaderID = 1;
        /// <summary>
        /// An empty value selects USB; otherwise it holds the reader's IP address, and BusPort
        /// holds its port as text.
        /// </summary>
        public string BusMode = "";
        public string BusPort = "";
        /// <summary>
        /// Cleared whenever SwitchSearchMode actually changes the mode.
        /// </summary>
        protected int ErrorTimes = 0;
    }
    //下个类
    internal class CardCommands : ReaderController
    {

        /// <summary>
        /// 解析密钥的参数
        /// </summary>
        /// <param name="Block">扇区号</param>
        /// <param name="Key">密钥</param>
        /// <returns>参数是否解析成功</returns>
        public bool DivideKeyParam(ReaderTask rt, out int Block, out byte KeyMode, byte[] Key)
        {
            // KeyMode is assigned first, so the out value is set on every return path: rt.KeyMode
            // 0 gives 0x60 and any other value gives 0x61.
            KeyMode = 0x61;
            if (rt.KeyMode == 0)
            {
                KeyMode = 0x60;
            }

            // Block comes from rt.param[0]; a non-numeric value returns false, and TryParse leaves
            // Block at 0.
            if (!int.TryParse(rt.param[0], out Block))
            {
                return false;
            }

            //密钥格式解析
            switch (rt.KeyStringMode)
            {
                //16进制密钥
                case 0:
                    // Mode 0 needs exactly 12 hex characters, which fill Key[0] to Key[5]; for
                    // example "A0A1A2A3A4A5" gives six bytes.
                    if (rt.KeyString.Length != 12)
                    {
                        return false;
                    }
                    if (HexConverter.StrToHex(rt.KeyString, Key) != 6)
                    {
                        return false;
                    }
                    break;
                //自然密钥
                case 1:
                    // Mode 1 takes the text's bytes in the system default encoding and needs
                    // exactly 6 of them, so characters outside ASCII can change the count.
                    byte[] bytes_KeyString = System.Text.Encoding.Default.GetBytes(rt.KeyString);
                    if (bytes_KeyString.Length != 6)
                    {
                        return false;
                    }
                    Array.Copy(bytes_KeyString, 0, Key, 0, 6);
                    break;
                //密钥地址
                case 2:
                    // Mode 2 stores, in Key[0], a key index for KeyAuth's stored-key path; the
                    // cast keeps only the low byte, so 300 becomes 44.
                    int iKeyIndex = 0;
                    if (int.TryParse(rt.KeyString, out iKeyIndex))
                    {
                        Key[0] = (byte)iKeyIndex;
                    }
                    else
                    {
                        return false;
                    }
                    break;
            }

            // Any other KeyStringMode leaves Key untouched and still returns true.
            return true;
        }
        public bool DivideNTAGKeyParam(ReaderTask rt, byte[] Key)
        {
            //密钥格式解析
            switch (rt.KeyStringMode)
            {
                //16进制密钥
                case 0:
                    // The NTAG password is 4 bytes: 8 hex characters in mode 0, or exactly 4
                    // default-encoding bytes in every other mode.
                    if (rt.KeyString.Length != 8)
                    {
                        return false;
                    }
                    if (HexConverter.StrToHex(rt.KeyString, Key) != 4)
                    {
                        return false;
                    }
                    break;
                //自然密钥
                default:
                    byte[] bytes_KeyString = System.Text.Encoding.Default.GetBytes(rt.KeyString);
                    if (bytes_KeyString.Length != 4)
                    {
                        return false;
                    }
                    Array.Copy(bytes_KeyString, 0, Key, 0, 4);
                    break;
            }

            return true;
        }
        public bool DivideDataParam(ReaderTask rt, byte[] Data, int deslength = 16)
        {
            // rt.param[1] holds the data and rt.param[2] its format, "0" for hex and anything else
            // for text; Data must hold at least deslength bytes.
            string sData = rt.param[1];
            byte[] buffer = new byte[deslength];
            // Zero-filling first means any bytes not supplied by the input stay 0 in Data.
            Array.Clear(buffer, 0, deslength);

            if (rt.param[2] == "0")
            {
                if (HexConverter.StrToHex(sData, buffer) != sData.Length / 2)
                {
                    return false;
                }
            }
            else
            {
                byte[] bData = System.Text.Encoding.Default.GetBytes(sData);
                // Text is cut to deslength bytes; for example "abc" with deslength 16 gives 3
                // bytes followed by 13 zeros.
                Array.Copy(bData, 0, buffer, 0, ((deslength < bData.Length) ? deslength : bData.Length));
            }

            Array.Copy(buffer, Data, deslength);
            // Returns true unless the hex input does not convert or is longer than deslength bytes.
            return true;
        }

        //M1卡类命令-------------------------------------------
        /// <summary>
        /// M1卡寻卡，获取卡片序列号
        /// </summary>
        /// <param name="RequestMode">寻卡方式， 0 =Addr, 1 = All</param>
        /// <param name="UID">4字节卡片序列号</param>
        /// <returns></returns>
        public int GetM1CardNo(byte RequestMode, byte[] UID)
        {
            ushort CardType = 0;
            byte Length4UID = 0;
            byte SAK = 0;

            // Opens the reader itself and leaves it open for the block, key or value calls that
            // follow.
            if (GetRFIDReader() < 0)
            {
                return -1;
            }

            // Forces search mode 0x41 before requesting a card. A failed switch and a failed
            // request both return -3, and a failed anticollision returns -4.
            if (SwitchSearchMode(0x41) < 0)
            {
                return -3;
            }
            if (RFIDReader.YW_RequestCard(ReaderID, RequestMode, ref CardType) < 0)
            {
                return -3;
            }
            if (RFIDReader.YW_AntiCollideAndSelect(ReaderID, 0, ref Length4UID, ref SAK, UID) < 0)
            {
                return -4;
            }
            // The SAK byte is returned as the success code, so any value of 0 or more means a card
            // was selected and UID was filled.
            return SAK;
        }

        /// <summary>
        /// 获取低频卡的序列号
        /// </summary>
        /// <param name="UID"></param>
        /// <returns>1 表示读取了ID号， 2表示读取了为G4序列号（相同前4位的卡认为同一张卡）， 3表示是U5G卡（UID可能是空的，只能通过返回值来区分卡的类型）</returns>
        public int GetLFCardNo(byte[] UID)
        {
            int UIDtype = 0;

            if (GetRFIDReader() < 0)
            {
                return -1;
            }

            // Non-negative driver results pass through as the UID type, and negative ones become
            // -4; the reader is left open.
            UIDtype = RFIDReader.YW_LFCard_ReadID(ReaderID, UID);

            if (UIDtype < 0)
            {
                return -4;
            }
            return UIDtype;
        }


        /// <summary>
        /// M1卡获取扇区块号
        /// </summary>
        /// <param name="SectorID"></param>
        /// <param name="BlocksPerSector"></param>
        /// <returns></returns>
        public int GetFirstBlockID(int SectorID, out int BlocksPerSector)
        {
            // Sectors 0 to 31 have 4 blocks each, and sectors 32 to 255 have 16 blocks each,
            // starting at block 128. For example sector 5 gives block 20, and sector 33 gives
            // (33-32)*16+128 = 144. Sector 256 or higher gives block 0 with BlocksPerSector 1.
            if (SectorID < 32)
            {
                BlocksPerSector = 4;
                return SectorID * 4;
            }
            else if (SectorID < 256)
            {
                BlocksPerSector = 16;
                return (SectorID - 32) * 16 + 128;
            }
            BlocksPerSector = 1;
            return 0;
        }

        /// <summary>
        /// 停止卡片工作状态
        /// </summary>
        /// <returns></returns>
        public bool Halt()
        {
            // Driver calls in this class count a return above 0 as success.
            return RFIDReader.YW_CardHalt(ReaderID) > 0;
        }

        public bool KeyAuth(byte KeyMode, int BlockAddr, byte[] Key, bool bDownKey)
        {
            if (bDownKey)
            {
                // With bDownKey only Key[0] is used, as the index of a key already stored in the
                // reader (see DownKey and DivideKeyParam mode 2); otherwise the full key bytes are
                // sent.
                return RFIDReader.YW_KeyDown_Authorization(ReaderID, KeyMode, BlockAddr, Key[0]) > 0;
            }

            return RFIDReader.YW_KeyAuthorization(ReaderID, KeyMode, BlockAddr, Key) > 0;
        }

        public bool DownKey(int Index, byte[] Key)
        {
            return RFIDReader.YW_DownLoadKey(ReaderID, Index, Key) > 0;
        }

        //M1卡类命令
        /// <summary>
        /// 写一个块，只能是16字节
        /// </summary>
        /// <param name="BlockAddr"></param>
        /// <param name="Data"></param>
        /// <returns></returns>
        public bool WriteBlock(int BlockAddr, byte[] Data)
        {
            // The length is fixed at 16, so Data must supply at least 16 bytes.
            return RFIDReader.YW_WriteaBlock(ReaderID, BlockAddr, 16, Data) > 0;
        }

        /// <summary>
        /// 读取一个块，只能是16字节
        /// </summary>
        /// <param name="BlockAddr"></param>
        /// <param name="Data"></param>
        /// <returns></returns>
        public bool ReadBlock(int BlockAddr, byte[] Data)
        {
            // Data needs room for the 16 bytes that are read.
            return RFIDReader.YW_ReadaBlock(ReaderID, BlockAddr, 16, Data) > 0;
        }

        public bool InitialValue(int BlockAddr, int Value)
        {
            return RFIDReader.YW_Purse_Initial(ReaderID, BlockAddr, Value) > 0;
        }

        public bool ReadValue(int BlockAddr, ref int Value)
        {
            // Value is meaningful only when the call returns above 0.
            return RFIDReader.YW_Purse_Read(ReaderID, BlockAddr, ref Value) > 0;
        }
        public bool DecValue(int BlockAddr, int Value)
        {
            return RFIDReader.YW_Purse_Decrease(ReaderID, BlockAddr, Value) > 0;
        }

        public bool IncValue(int BlockAddr, int Value)
        {
            return RFIDReader.YW_Purse_Charge(ReaderID, BlockAddr, Value) > 0;
        }

        //CPU卡类命令

        /// <summary>
        /// CPU卡类命令，发送RST指令
        /// </summary>
        /// <param name="RequestMode">寻卡模式，ALL是支持多张卡片</param>
        /// <param name="LengthResult">返回长度</param>
        /// <param name="Result">返回的ATR</param>
        /// <returns></returns>
        public bool CPUReset(byte RequestMode, ref int LengthResult, byte[] Result)
        {
            // The third driver argument is fixed at 1; success is a return above 0.
            return RFIDReader.YW_TypeA_Reset(ReaderID, RequestMode, 1, ref LengthResult, Result) > 0;
        }

        /// <summary>
        /// CPU卡类命令，发送COS指令
        /// </summary>
        /// <param name="LengthCos">COS字节长度</param>
        /// <param name="CosData">COS数组</param>
        /// <param name="LengthResult">结果字节数</param>
        /// <param name="Result">结果字符串</param>
        /// <returns></returns>
        public bool CPUCos(int LengthCos, byte[] CosData, ref int LengthResult, byte[] Result)
        {
            // Result must be large enough for whatever the card returns, and LengthResult is
            // passed by reference for the driver to set.
            return RFIDReader.YW_TypeA_COS(ReaderID, LengthCos, CosData, ref LengthResult, Result) > 0;
        }

        //NTAG类命令
        /// <summary>
        /// NTAG卡类命令，密码验证
        /// </summary>
        /// <param name="Pwd"></param>
        /// <param name="Result"></param>
        /// <returns></returns>
        public bool NTAG_Auth(byte[] Pwd, byte[] Result)
        {
            return RFIDReader.YW_NTag_Password_Auth(ReaderID, Pwd, Result) > 0;
        }

        /// <summary>
        /// NTAG卡类命令，读取签名
        /// </summary>
        /// <param name="Result"></param>
        /// <returns></returns>
        public bool NTAG_Signature(byte[] Result)
        {
            return RFIDReader.YW_NTag_ReadSignature(ReaderID, Result) > 0;
        }

        public bool NTAG_Counter(ref int Counter)
        {
            return RFIDReader.YW_NTag_ReadCounter(ReaderID, ref Counter) > 0;
        }

        /// <summary>
        /// NTAG卡类命令，指定块号（Blocks）的读取
        /// </summary>
        /// <param name="StartBlock"></param>
        /// <param name="BlockNums"></param>
        /// <param name="Data"></param>
        /// <returns></returns>
        public bool NTAG_Read(int StartBlock, int BlockNums, byte[] Data)
        {
            int Len4OnePass = 0;
            byte[] Result = new byte[20];
            int iPos4Data = 0;

            int iCurrentBlock = StartBlock;
            do
            {
                // Each pass reads at iCurrentBlock and moves ahead 4 blocks, copying the reported
                // number of bytes into Data at the running offset. Example: StartBlock 4 and
                // BlockNums 6 read at 4 and 8, then stop because 12 is not below 10. Data must
                // hold the bytes of every pass, and the do loop always makes at least one pass,
                // even when BlockNums is 0.
                if (RFIDReader.YW_NTag_Read(ReaderID, iCurrentBlock, ref Len4OnePass, Result) > 0)
                {
                    Array.Copy(Result, 0, Data, iPos4Data, Len4OnePass);
                    iPos4Data += Len4OnePass;

                    //分页读取
                    iCurrentBlock += 4;
                }
                else
                {
                    return false;
                }
            } while (iCurrentBlock < StartBlock + BlockNums);

            return true;
        }

        public bool NTAG_Write(int StartBlock, int BlockNums, byte[] Data)
        {
            byte[] buffer = new byte[4];
            int i2Data = 0;
            for (int i2Block = StartBlock; i2Block < StartBlock + BlockNums; i2Block++)
            {
                // Each block takes the next 4-byte slice of Data, so Data needs BlockNums*4 bytes;
                // for example StartBlock 4 and BlockNums 3 write blocks 4 to 6 from Data[0..11].
                // The loop stops at the first failed write, and earlier blocks stay written.
                Array.Copy(Data, i2Data, buffer, 0, 4);
                i2Data += 4;
                if (RFIDReader.YW_NTag_Write(ReaderID, i2Block, buffer) <= 0)
                {
                    return false;
                }
            }
            return true;
        }
    }

}
