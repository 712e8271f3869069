/*
 * CardMem packs a card's logon details into a masked byte record and reads them back; the two page
 * classes have empty load handlers. ToBytes writes a 4-byte length, a check byte, the card type,
 * the valid date as a uint, the UTF-16 text fields joined by U+FFFE plus a fixed trailing text,
 * and then 21 int time slots. It then XORs everything after the check byte with the check XOR chk.
 * DecodeAllBytes unmasks such a record with the same chk, verifies the check and passes the rest
 * to FromBytes. GetCheck and Encode are the XOR helpers used in both directions.
 */
using System;
using System.Linq;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Drawing.Imaging;
using System.Data;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class PCGroupManage : BasewebMIREVIK
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
    public class CardGroupManage : BasewebMIREVIK
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }

    public struct CardMem
    {
        public int Len;
        public byte CardType;
        public string ConfigKey;
        public string UserName;
        public string Password;
        public string Domain;
        public string Server;
        public string ValidDate;
        public int[,] ValidTime;

        public CardMem(byte cardtype)
        {
            Len = 0;
            CardType = cardtype;
            ConfigKey = "";
            UserName = "";
            Password = "";
            Domain = "";
            Server = "";
            // yyyyMMdd keeps the date all digits so ToBytes can store it as a uint; 8 digits fit
            // in 32 bits.
            ValidDate = DateTime.Now.AddYears(10).ToString("yyyyMMdd");
            ValidTime = new int[7, 3];

            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    ValidTime[i, j] = 0x173B;
                }
            }
        }

        //快捷登录
        public CardMem(string configkey, string user, string pwd, string domain)
        {
            Len = 0;
            CardType = 2;
            ConfigKey = configkey;
            UserName = user;
            Password = pwd;
            Domain = domain;
            Server = "";
            ValidDate = DateTime.Now.AddYears(10).ToString("yyyyMMdd");
            ValidTime = new int[7, 3];

            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    ValidTime[i, j] = 0x173B;
                }
            }
        }

        public byte[] ToBytes(byte chk)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(ConfigKey);
            sb.Append('\ufffe');
            sb.Append(UserName);
            sb.Append('\ufffe');
            sb.Append(Password);
            sb.Append('\ufffe');
            sb.Append(Domain);
            sb.Append('\ufffe');
            sb.Append(Server);
            sb.Append('\ufffe');
            sb.Append("MIREVIK");

            byte[] datas = Encoding.Unicode.GetBytes(sb.ToString());

            // Size is 4 length + 1 check + 1 type + 4 date + text + 84 bytes for 7*3 ints; for
            // example, 20 text bytes give 114.
            Len = datas.Length + 6 + 7 * 3 * 4 + 4;

            byte[] retdatas = new byte[Len];

            Array.Copy(BitConverter.GetBytes(Len), retdatas, 4);

            retdatas[5] = CardType;

            uint d;

            // A date that isn't all digits is stored as 0 and reads back as "0".
            if (!(uint.TryParse(ValidDate, out d)))
            {
                d = 0;
            }

            Array.Copy(BitConverter.GetBytes(d), 0, retdatas, 6, 4);

            Array.Copy(datas, 0, retdatas, 10, datas.Length);

            int datapos = datas.Length + 10;

            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Array.Copy(BitConverter.GetBytes(ValidTime[i, j]), 0, retdatas, datapos, 4);
                    datapos += 4;
                }
            }


            // The check is taken over the plain bytes before masking, and the mask key depends on
            // it, so a decoder must read byte 4 before unmasking.
            retdatas[4] = GetCheck(retdatas, 5, Len - 5);

            Encode(retdatas, 5, Len - 5, (byte)(retdatas[4] ^ chk));

            return retdatas;
        }

        public bool DecodeAllBytes(byte[] Data, byte chk)
        {
            if (Data == null)
            {
                return false;
            }

            // Dropping the length prefix leaves destAry[0] as the check byte and destAry[1] as the
            // card type; byte 0 is XORed too, but its saved copy is what gets compared.
            int dataCount = Data.Length - 4;

            byte[] destAry = new byte[dataCount];

            Array.Copy(Data, 4, destAry, 0, dataCount);

            byte check = destAry[0];

            Encode(destAry, 0, dataCount, (byte)(check ^ chk));

            byte check2 = GetCheck(destAry, 1, dataCount - 1);

            if (check != check2)
            {
                return false;
            }

            return FromBytes(destAry);
        }

        public bool FromBytes(byte[] Data)
        {
            int len = Data.Length;
            // Text length is what is left after the check and type bytes, the 4 date bytes and the
            // 84 time bytes.
            byte[] tmp = new byte[len - 7 * 3 * 4 - 2 - 4];

            CardType = Data[1];

            uint d = BitConverter.ToUInt32(Data, 2);

            ValidDate = d.ToString();
            Array.Copy(Data, 6, tmp, 0, tmp.Length);
            string str = Encoding.Unicode.GetString(tmp);


            // Five separators plus the trailing text give six items; a field that holds U+FFFE
            // changes the count, and the record is refused.
            string[] items = str.Split(new char[] { (char)0xfffe });

            if (items.Length != 6)
            {
                return false;
            }

            ConfigKey = items[0];
            UserName = items[1];
            Password = items[2];
            Domain = items[3];
            Server = items[4];

            int datapos = 0;
            // ValidTime must already hold a 7x3 array, as both constructors provide; the slots are
            // read from the last 84 bytes.
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    ValidTime[i, j] = BitConverter.ToInt32(Data, len - 7 * 3 * 4 + datapos);
                    datapos += 4;
                }
            }

            return true;
        }

        public static byte GetCheck(byte[] src, int from, int count)
        {
            byte chk = 0;

            for (int i = from; i < from + count; i++)
            {
                chk ^= src[i];
            }

            return chk;
        }

        public static void Encode(byte[] src, int from, int count, byte CHK)
        {
            for (int i = from; i < from + count; i++)
            {
                src[i] ^= CHK;
            }
        }

        /// <summary>
        /// Reads cardno as a decimal uint and XORs its four bytes; for example, 258 (0x102) gives
        /// 2^1 = 3. Non-numeric or out-of-range input gives 0.
        /// </summary>
        public byte GetCardUIDCheck(string cardno)
        {
            byte chk = 0;
            uint uid = 0;

            if (uint.TryParse(cardno, out uid))
            {
                byte[] uidBytes = BitConverter.GetBytes(uid);

                foreach (byte b in uidBytes)
                {
                    chk ^= b;
                }
            }

            return chk;
        }
    }

}
