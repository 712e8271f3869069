/*
 * Wraps card-level reader calls for several tag families. It parses task parameters into key and
 * data buffers, finds a card's UID across protocols and maps sectors to block addresses. It also
 * wraps the library's M1 block, value, CPU and NTAG commands as booleans. The parsing methods fill
 * arrays the caller owns and return false on malformed input. GetM1CardNo and GetLFCardNo first
 * open the reader through the inherited GetRFIDReader; the other operations only use the inherited
 * ReaderID and open nothing themselves.
 */
#define TestMode

using System;
using System.Windows;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Text;
using System.IO.Ports;
using System.Net.NetworkInformation;


namespace DalveVo
{
    class RfidCardOperations : RfidReaderBase
    {
        //在M1操作模式下解析 Block Key Data
        public bool DivideKeyParam(ReaderTask rt, out int Block, out byte KeyMode, byte[] Key)
        {
            // KeyMode is assigned before any check, so the out parameter holds 0x60 or 0x61 even
            // when parsing later fails.
            KeyMode = 0x61;
            if (rt.KeyMode == 0)
            {
                KeyMode = 0x60;
            }
            if (!int.TryParse(rt.param[0],out Block))
                return false;
            // Mode 0 expects 12 hex characters converting to 6 bytes, such as "FFFFFFFFFFFF"; any
            // other length returns false before conversion.
            if (rt.KeyStringMode == 0)
            {
                if (rt.KeyString.Length != 12)      //检查Key合法参数
                    return false;
                if (HexConverter.StrToHex(rt.KeyString, Key) != 6)
                    return false;
            }
            else if (rt.KeyStringMode == 1)
            {
                // Mode 1 takes the text's bytes in the system default encoding, and there must be
                // exactly 6 of them.
                byte[] bTmp = Encoding.Default.GetBytes(rt.KeyString);
                if (bTmp.Length != 6)
                    return false;
                Array.Copy(bTmp, 0, Key, 0, 6);
            }
            else if (rt.KeyStringMode == 2)
            {
                // Mode 2 stores only the low byte of a decimal number in Key[0], so "300" becomes
                // 44. This is the single byte that KeyAuth passes when bDownKey is set.
                int value = 0;
                if (int.TryParse(rt.KeyString, out value))
                    Key[0] = (byte)value;
                else
                    return false;
            }
            // A KeyStringMode other than 0, 1 or 2 leaves Key unchanged and still returns true.
            return true;
        }

        public bool DivideNTAGKeyParam(ReaderTask rt, byte[] Key)
        {
            // The NTAG password is 4 bytes: in mode 0 it is 8 hex characters, and in any other
            // mode it is text whose default-encoding bytes number exactly 4.
            if (rt.KeyStringMode == 0)
            {
                if (rt.KeyString.Length != 8)      //检查Key合法参数
                    return false;
                if (HexConverter.StrToHex(rt.KeyString, Key) != 4)
                    return false;
            }
            else
            {
                byte[] bTmp = Encoding.Default.GetBytes(rt.KeyString);
                if (bTmp.Length != 4)
                    return false;
                Array.Copy(bTmp, 0, Key, 0, 4);
            }
            return true;
        }

        /// <summary>
        /// Data must hold at least deslength bytes. Text longer than deslength is truncated, and
        /// shorter input is zero-padded. param[2] == "0" selects hex input; hex that does not
        /// convert, or is longer than deslength bytes, returns false.
        /// </summary>
        public bool DivideDataParam(ReaderTask rt,byte[] Data, int deslength = 16)
        {
            //分离Data参数
            string ParamTmp = rt.param[1];
            byte[] TmpArr = new byte[deslength];
            Array.Clear(TmpArr, 0, deslength);
            if (rt.param[2] == "0")         // Hex 方式
            {
                // Success only needs every digit pair to convert, so "ABC" yields one byte and
                // passes with the last digit dropped.
                if (HexConverter.StrToHex(ParamTmp, TmpArr) != ParamTmp.Length / 2)
                    return false;
            }
            else                            // ASC方式
            {
                byte[] bTmp = Encoding.Default.GetBytes(ParamTmp);
                // Text copies at most deslength bytes; the rest of TmpArr stays zero.
                Array.Copy(bTmp, 0, TmpArr, 0, deslength < bTmp.Length ? deslength : bTmp.Length );

            }
            Array.Copy(TmpArr, 0, Data, 0, deslength);  //数据复制
            return true;
        }

        //寻卡，兼容M1和地址堆叠动物跟踪卡
        public int GetM1CardNo(byte RequestMode, byte[] UID)
        {
            byte LenOfUID = 0; Int16 ntmp = 0;
            byte[] stag = new byte[10];
            if (GetRFIDReader() < 0)       // 连接读卡器
            {
                return -1;
            }
            // The first request uses the caller's RequestMode on ReaderID. Its result istart is
            // consulted only when every later search fails.
            int istart = RFIDReader.YW_RequestAntiandSelect(ReaderID, RequestMode, 1, ref ntmp, stag, ref LenOfUID, UID);
            //如果寻M1卡失败需寻地址堆叠动物跟踪卡
            if (RFIDReader.YW_SearchCardMode(1, 65) < 0)  // 检TypeA协议卡
            {
                // From here on, calls address reader 1 with fixed modes. A failed switch to search
                // mode 65 returns -4; otherwise a 0x26 request that succeeds returns the UID
                // length.
                return -4;
            }
            else if (RFIDReader.YW_RequestAntiandSelect(1, 0x26, 1, ref ntmp, stag, ref LenOfUID, UID) > 0)
            {
                return LenOfUID;
            }
            else
            {
                // When that request fails, the code switches to mode 0x31 and runs an ISO15693
                // inventory, and a failed switch also returns -4.
                if (RFIDReader.YW_SearchCardMode(1, 0x31) < 0)    //如果TypeA协议中M1和地址堆叠寻卡失败，继续检ISO15693协议卡
                {
                    return -4;
                }
                else if (RFIDReader.YW_ISO15693_Inventory(1, UID, ref LenOfUID) > 0)
                {
                    return LenOfUID;
                }
                else if (istart < 0)
                {
                    return -4;
                }
            }
            // Reached when the inventory fails and istart was not negative. LenOfUID holds
            // whatever value the last call left in it.
            return LenOfUID;
        }

        /// <summary>
        /// Returns -1 if the reader cannot be opened and -4 if the read fails; otherwise it passes
        /// through the library's non-negative result.
        /// </summary>
        public int GetLFCardNo(byte[] UID)
        {
            int result = 0;
            if (GetRFIDReader() < 0)       // 连接读卡器
            {
                return -1;
            }

            result = RFIDReader.YW_LFCard_ReadID(ReaderID, UID);
            if (result < 0)
            {
                return -4;
            }

            return result;
        }

        public int GetFirstBlockID(int SectorID,out int BlocksPerSector)
        {
            // Sectors 0–31 have 4 blocks each, so sector 31 covers blocks 124–127. Sectors 32–255
            // have 16 blocks from block 128 on, so sector 33 starts at (33-32)*16+128 = 144.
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
            else
            {
                // Sectors 256 and above map to block 0 with 1 block per sector.
                BlocksPerSector = 1;
                return 0;
            }
        }

        /// <summary>
        /// This wrapper and those after it count success only when the library returns a positive
        /// value; zero counts as failure.
        /// </summary>
        public bool Halt()
        {
            return RFIDReader.YW_CardHalt(ReaderID) > 0;
        }
        public bool KeyAuth(byte KeyMode,int BlockAddr,byte[] Key,bool bDownKey)
        {
            // With bDownKey set, only Key[0] is sent, referring to a key stored earlier through
            // DownKey; otherwise the full Key array is sent.
            if (bDownKey)
                return RFIDReader.YW_KeyDown_Authorization(ReaderID, KeyMode, BlockAddr, Key[0]) > 0;
            else
                return RFIDReader.YW_KeyAuthorization(ReaderID, KeyMode, BlockAddr, Key) > 0;
        }

        public bool DownKey(int Index,byte[] Key)
        {
            return RFIDReader.YW_DownLoadKey(ReaderID,Index,Key) > 0;
        }

        public bool WriteBlock(int BlockAddr, byte[] Data)
        {
            // Block reads and writes always move 16 bytes, so Data must hold at least 16.
            return RFIDReader.YW_WriteaBlock(ReaderID, BlockAddr, 16, Data) > 0;
        }
        public bool ReadBlock(int BlockAddr, byte[] Data)
        {
            return RFIDReader.YW_ReadaBlock(ReaderID, BlockAddr, 16, Data) > 0;
        }
        public bool InitialValue(int BlockAddr,int Value)
        {
            return RFIDReader.YW_Purse_Initial(ReaderID, BlockAddr, Value) > 0;
        }
        public bool ReadValue(int BlockAddr, ref int Value)
        {
            return RFIDReader.YW_Purse_Read(ReaderID, BlockAddr,  ref Value) > 0;
        }
        public bool DecValue(int BlockAddr, int Value)
        {
            return RFIDReader.YW_Purse_Decrease(ReaderID, BlockAddr, Value) > 0;
        }
        public bool IncValue(int BlockAddr, int Value)
        {
            return RFIDReader.YW_Purse_Charge(ReaderID, BlockAddr, Value) > 0;
        }
        public bool CPUReset(byte RequestMode,ref int LengthResult,byte[] Result)
        {
            return RFIDReader.YW_TypeA_Reset(ReaderID, RequestMode, 1, ref LengthResult, Result) > 0;
        }
        public bool CPUCos(int LengthCos,byte[] CosData,ref int LengthResult,byte[] Result)
        {
            return RFIDReader.YW_TypeA_COS(ReaderID, LengthCos, CosData, ref LengthResult, Result) > 0;
        }

        public bool NTAG_Auth(byte[] Pwd, byte[] Result)
        {
            return RFIDReader.YW_NTag_Password_Auth(ReaderID, Pwd, Result) > 0;
        }

        public bool NTAG_Signature(byte[] Result)
        {
            return RFIDReader.YW_NTag_ReadSignature(ReaderID, Result) > 0;
        }

        public bool NTAG_Counter(ref int Counter)
        {
            return RFIDReader.YW_NTag_ReadCounter(ReaderID, ref Counter) > 0;
        }
         
        public bool NTAG_Read(int StartBlock, int BlockNums, byte[] Data)
        {
            int len = 0;
            byte[] tmpData = new byte[20];
            int iPos = 0;

            // Each read advances four blocks. With StartBlock 4 and BlockNums 6, reads happen at 4
            // and 8, and their results are packed back to back in Data. The do-while issues at
            // least one read even when BlockNums is 0.
            int i = StartBlock;
            do
            {
                if (RFIDReader.YW_NTag_Read(ReaderID, i, ref len, tmpData) > 0)
                {
                    Array.Copy(tmpData, 0, Data, iPos, len);
                    iPos += len;
                    i += 4;
                }
                else
                {
                   return false;
                }
            } while (i < StartBlock + BlockNums);
            return true;
        }
        public bool NTAG_Write(int StartBlock, int BlockNums, byte[] Data)
        {
            byte[] tmpData = new byte[4];
            int iPos = 0;

            // Each block takes the next 4 bytes of Data, so Data needs 4*BlockNums bytes. The loop
            // stops at the first failed write, and blocks already written stay written.
            for (int i = StartBlock; i < StartBlock + BlockNums; i++)
            {
                Array.Copy(Data, iPos, tmpData, 0,4);
                iPos += 4;
                if (RFIDReader.YW_NTag_Write(ReaderID, i, tmpData) <= 0)
                    return false;
            }
            return true;
        }
    }
}
