/*
 * Manages the reader connection and general reader functions for the card classes built on it.
 * GetRFIDReader opens a TCP/IP reader when BusMode holds an address and BusPort a port, and a USB
 * HID reader otherwise. It records the outcome in the static ReaderOnPC flag, and FreeRFIDReader
 * closes the same kind of link. ReaderID is set by the TCP connect or beforehand by the caller,
 * and it is passed to most later calls. SwitchSearchMode caches the search mode in
 * RFIDReader.CurrentSearchMode so that repeated requests for the same mode skip the device.
 */
#define TestMode

using System;
using System.Windows;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Threading;
using System.Text;
using System.IO.Ports;
using System.Net.NetworkInformation;


namespace DalveVo
{
    class RfidReaderBase
    {
        public int ReaderID = 1;
        public string BusMode = "";
        public string BusPort = "";

        bool IPExist(string IP)
        {
            // Sends one ping with a 100 ms timeout; any status other than Success counts as
            // unreachable.
            using (Ping pingSender = new Ping())
            {
                PingReply reply = pingSender.Send(IP, 100);
                return reply.Status == IPStatus.Success;
            }
        }

        static bool ReaderOnPC = false;
        /// <summary>
        /// Probes for a USB reader without keeping it open. After a successful initialize it checks
        /// the model, frees the device and clears ReaderOnPC, so GetRFIDReader is still needed
        /// before card work.
        /// </summary>
        public static bool GetReaderOn()
        {
            bool ret = false;
            if (RFIDReader.YW_USBHIDInitial() >= 0)
            {
                ret = GetReaderModel() == 8;
                RFIDReader.YW_USBHIDFree();
                ReaderOnPC = false;
            }
            return ret;
        }

        public int GetRFIDReader()
        {
            int iPort = 0;
            bool bSuccessed = false;
            if (BusMode != "")
            {
                if (int.TryParse(BusPort,out iPort))
                {
                    if (IPExist(BusMode))
                    {
                        // On the TCP path, BusMode is the reader's address. The connect call
                        // overwrites ReaderID, and a non-positive result counts as failure.
                        ReaderID = RFIDReader.YW_TCPIPConnectReader(BusMode.ToCharArray(), iPort);
                        bSuccessed = ReaderID > 0;
                    }
                    else
                        bSuccessed = false;
                }
                else
                    bSuccessed = false;
            }
            else
            {
                if (ReaderID > 1)
                {
                    // A ReaderID above 1 opens that specific USB device and skips the model check.
                    bSuccessed = (RFIDReader.YW_USBHIDInitialEx2(ReaderID) >= 0);
                }
                else
                {
                    bSuccessed = (RFIDReader.YW_USBHIDInitial() >= 0);
                    if (bSuccessed)
                    {
                        // The default USB device must report model 8, or it is freed again.
                        bSuccessed = GetReaderModel() == 8;
                        if (!bSuccessed)
                            RFIDReader.YW_USBHIDFree();
                    }
                }
            }
            if (!bSuccessed)
            {
                // On any failure, the cached search mode returns to 65 and the method returns -1;
                // success returns 1.
                resetCardMode();
                ReaderOnPC = false;
                return -1;
            }
            ReaderOnPC = true;
            return 1;
        }

        public void FreeRFIDReader()
        {
            if (BusMode != "")
                RFIDReader.YW_TCPIPDisConnectByReaderID(ReaderID);
            else
                RFIDReader.YW_USBHIDFree();
            ReaderOnPC = false;
        }

        public int GetReaderID()
        {
            int nVersion = 1;
            // Queries with argument 0 and maps any non-positive result to 0.
            nVersion = RFIDReader.YW_GetReaderID(0);
            if (nVersion <= 0)
            {
                nVersion = 0;
            }
            return nVersion;
        }

        public void PowerAntenna()
        {
            // Switches the antenna off and on with 100 ms pauses, blocking the caller for about
            // 200 ms.
            RFIDReader.YW_AntennaStatus(ReaderID, false);
            System.Threading.Thread.Sleep(100);
            RFIDReader.YW_AntennaStatus(ReaderID, true);
            System.Threading.Thread.Sleep(100);
        }

        public bool CanLCD()
        {
            bool CanLCD = false;
            byte[] ReaderInfo = new byte[8];
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();

            int result = RFIDReader.YW_GetReaderNo(ReaderID, ReaderInfo);
            if (result > 0)
            {
                string reader_no = asciiEncoding.GetString(ReaderInfo);
                // IndexOf must be greater than 0, so a reader number that begins with "627" gives
                // false.
                CanLCD = reader_no.IndexOf("627") > 0;
            }
            return CanLCD;
        }
        public static int GetReaderModel()
        {
            int ret = 0; 
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            byte[] ReaderInfo = new byte[8];
            // Always queries reader 1. It returns 8 when "DL" appears after the first character of
            // the reader number, and 0 otherwise.
            int result = RFIDReader.YW_GetReaderNo(1, ReaderInfo);
            if (result > 0)
            {
                string reader_no = asciiEncoding.GetString(ReaderInfo);
                if (reader_no.IndexOf("DL") > 0)
                {
                    ret = 8;
                }
            }
            return ret;
        }
        public void resetCardMode()
        {
            RFIDReader.CurrentSearchMode = 65;  //重置检卡模式
        }
        public int SwitchSearchMode(byte m, bool neendtry = false)
        {
            // The device is contacted only when the cached mode differs from m or neendtry is set.
            // A failure returns -3 and leaves the cache unchanged.
            if (RFIDReader.CurrentSearchMode != m || neendtry)
            {
                if (RFIDReader.YW_SearchCardMode(ReaderID, m) < 0)
                    return -3;
                else
                {
                    RFIDReader.CurrentSearchMode = m;
                    // After a successful switch the new mode is cached, the method waits 100 ms
                    // and ErrorTimes is reset.
                    Thread.Sleep(100);
                    ErrorTimes = 0;
                }
            }
            return 1;
        }

        protected int ErrorTimes;
        private string[] SplitCommand(string sLine)
        {
            //先将命令行用逗号分隔成单词
            // Accepts both ASCII and full-width commas and parentheses as separators.
            char[] ch = new char[] { ',', '(', ')', '，', '（', '）'}; //声明一个字符数组
            // "Read(1,AB)" splits into "Read", "1", "AB" and a trailing empty string left after
            // the closing parenthesis.
            return sLine.Split(ch);		        //将分隔后的单词存入字符串数组
        }		//SplitCommand
        
        public void FailBeep(int Times)
        {
            // FailBeep and SuccessBeep differ only in the second argument passed to the buzzer.
            RFIDReader.YW_Buzzer(ReaderID, 1, 0, Times);
        }
        public void SuccessBeep(int Times)
        {
            RFIDReader.YW_Buzzer(ReaderID, 3, 0, Times);
        }
        //返回终端机编号之类
        public string GetTerminateCode(byte samindex)
        {
            byte[] getinfo = new byte[6];
            int inlength = 0;
            string str = "";
            int ret = RFIDReader.YW_EY5K_SamGetInfo(ReaderID, samindex, getinfo, ref inlength);
            if (ret > 0)
            {
                // All 6 bytes are formatted regardless of inlength, giving 12 hex characters; an
                // empty string is returned when the call fails.
                str = HexConverter.HexToStr(getinfo, 6);
            }
            return str;
        }
    }
}
