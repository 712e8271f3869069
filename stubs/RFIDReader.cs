/*
 * Stand-in for the card reader's driver (the YW_* calls), which is not here. It has only the calls
 * the plugin makes. DALVEVO_READER=1 says a USB reader is connected; DALVEVO_CARD=<hex UID> puts
 * a card with that UID on it. Card memory is not modelled: card calls only report whether a card
 * is there. DES and DES3 do real single-block DES/3DES (mode 0 encrypts, 1 decrypts).
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DalveVo
{
    static class RFIDReader
    {
        public static byte CurrentSearchMode = 0x41;

        static bool ReaderOn()
        {
            return Environment.GetEnvironmentVariable("DALVEVO_READER") == "1";
        }
        static int Reader()
        {
            return ReaderOn() ? 1 : -1;
        }
        static int CardUID(byte[] UID)
        {
            string s = Environment.GetEnvironmentVariable("DALVEVO_CARD");
            return ReaderOn() && s != null ? HexConverter.StrToHex(s, UID) : 0;
        }
        static int Card()
        {
            return CardUID(new byte[10]) > 0 ? 1 : -1;
        }

        public static int YW_USBHIDInitial() { return Reader(); }
        public static int YW_USBHIDInitialEx2(int ReaderID) { return Reader(); }
        public static void YW_USBHIDFree() { }
        public static int YW_TCPIPConnectReader(char[] IP, int Port) { return Reader(); }
        public static void YW_TCPIPDisConnectByReaderID(int ReaderID) { }
        public static int YW_GetReaderID(int ReaderID) { return Reader(); }
        public static void YW_AntennaStatus(int ReaderID, bool Status) { }
        public static void YW_Buzzer(int ReaderID, int Time_ON, int Time_OFF, int Cycle) { }
        public static int YW_SearchCardMode(int ReaderID, byte SearchMode) { return Reader(); }
        public static int YW_EY5K_SamGetInfo(int ReaderID, byte SamIndex, byte[] Info, ref int Length) { return -1; }

        public static int YW_GetReaderNo(int ReaderID, byte[] ReaderNo)
        {
            Encoding.ASCII.GetBytes("00DL0000", 0, 8, ReaderNo, 0);
            return Reader();
        }

        public static int YW_RequestAntiandSelect(int ReaderID, byte RequestMode, int NoHalt, ref short CardType, byte[] SAK, ref byte Length, byte[] UID)
        {
            int n = CardUID(UID);
            if (n == 0)
                return -1;
            Length = (byte)n;
            return 1;
        }
        public static int YW_RequestCard(int ReaderID, byte RequestMode, ref ushort CardType) { return Card(); }
        public static int YW_AntiCollideAndSelect(int ReaderID, byte MultiCardMode, ref byte Length, ref byte SAK, byte[] UID)
        {
            Length = (byte)CardUID(UID);
            return Length > 0 ? 1 : -1;
        }
        public static int YW_ISO15693_Inventory(int ReaderID, byte[] UID, ref byte Length) { return -1; }
        public static int YW_LFCard_ReadID(int ReaderID, byte[] UID) { return -1; }

        public static int YW_CardHalt(int ReaderID) { return Card(); }
        public static int YW_KeyAuthorization(int ReaderID, byte KeyMode, int BlockAddr, byte[] Key) { return Card(); }
        public static int YW_KeyDown_Authorization(int ReaderID, byte KeyMode, int BlockAddr, byte KeyIndex) { return Card(); }
        public static int YW_DownLoadKey(int ReaderID, int KeyIndex, byte[] Key) { return Reader(); }
        public static int YW_ReadaBlock(int ReaderID, int BlockAddr, int Length, byte[] Data) { return Card(); }
        public static int YW_WriteaBlock(int ReaderID, int BlockAddr, int Length, byte[] Data) { return Card(); }
        public static int YW_Purse_Initial(int ReaderID, int BlockAddr, int Value) { return Card(); }
        public static int YW_Purse_Read(int ReaderID, int BlockAddr, ref int Value) { return Card(); }
        public static int YW_Purse_Decrease(int ReaderID, int BlockAddr, int Value) { return Card(); }
        public static int YW_Purse_Charge(int ReaderID, int BlockAddr, int Value) { return Card(); }
        public static int YW_TypeA_Reset(int ReaderID, byte RequestMode, int NoHalt, ref int Length, byte[] ATR) { return Card(); }
        public static int YW_TypeA_COS(int ReaderID, int LengthCos, byte[] Cos, ref int Length, byte[] Result) { return Card(); }
        public static int YW_NTag_Password_Auth(int ReaderID, byte[] Pwd, byte[] Result) { return Card(); }
        public static int YW_NTag_ReadSignature(int ReaderID, byte[] Result) { return Card(); }
        public static int YW_NTag_ReadCounter(int ReaderID, ref int Counter) { return Card(); }
        public static int YW_NTag_Read(int ReaderID, int Page, ref int Length, byte[] Data) { return Card(); }
        public static int YW_NTag_Write(int ReaderID, int Page, byte[] Data) { return Card(); }

        public static void DES(int Mode, byte[] Key, byte[] Data, byte[] Result)
        {
            Crypt(new DESCryptoServiceProvider(), Mode, Key, Data, Result);
        }
        public static void DES3(int Mode, byte[] Key, byte[] Data, byte[] Result)
        {
            Crypt(new TripleDESCryptoServiceProvider(), Mode, Key, Data, Result);
        }
        static void Crypt(SymmetricAlgorithm Alg, int Mode, byte[] Key, byte[] Data, byte[] Result)
        {
            Alg.Mode = CipherMode.ECB;
            Alg.Padding = PaddingMode.None;
            ICryptoTransform t = Mode == 0 ? Alg.CreateEncryptor(Key, null) : Alg.CreateDecryptor(Key, null);
            Array.Copy(t.TransformFinalBlock(Data, 0, 8), Result, 8);
        }
    }
}
