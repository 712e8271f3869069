/*
 * 授权：参数在 Register 表。注册码 des 是以本机 key 作 DES 密钥（IV 同 key）加密的 CLSRegister JSON 的 Base64，
 * 只有解得出且 pid、softid 与本机相符时才收下，并写入其中的日期。
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using SmartLogonServer;

namespace DBSvr
{
    public static partial class DBConn
    {
        public static string SoftID = "SmartLogon";
        public static string Ver = "1.0";
        public static int isForCloud = 0;

        public static string GetSysParam(string key)
        {
            // Scalar gives null both when the key is missing and when its value is NULL. ?? turns
            // both into "", so callers compare with "".
            return (string)Scalar("select ParamValue from Register where ParamKey=@p0", key) ?? "";
        }

        public static bool SetSysParam(string key, string value)
        {
            // "insert or replace" writes the key's new value in a single statement.
            return Done("insert or replace into Register (ParamKey, ParamValue) values (@p0, @p1)", key, value);
        }

        /// <summary>
        /// 每小时校验：按在用的注册码重写授权日期
        /// </summary>
        public static void Register_CHK()
        {
            string des = GetSysParam("des");
            // Checks only when a code has been stored. Re-running Register_Inputdes rewrites
            // begin, end and eva from that code.
            if (des != "")
            {
                Register_Inputdes(des);
            }
        }

        /// <summary>
        /// 安装（首次启动）日期
        /// </summary>
        public static string Register_GetBeginDate()
        {
            return GetSysParam("setup");
        }

        public static bool Register_Inputdes(string des)
        {
            CLSRegister reg;
            try
            {
                // The stored "key" parameter is used as both the DES key and the IV. DES needs 8
                // bytes, so a key of any other length throws, and the catch turns that into false.
                byte[] key = Encoding.ASCII.GetBytes(GetSysParam("key"));
                byte[] data = Convert.FromBase64String(des);
                using (DESCryptoServiceProvider desc = new DESCryptoServiceProvider())
                {
                    // Bad Base64, a wrong key or padding, and invalid JSON all throw here, and the
                    // catch below returns false.
                    reg = JsonConvert.DeserializeObject<CLSRegister>(Encoding.UTF8.GetString(desc.CreateDecryptor(key, key).TransformFinalBlock(data, 0, data.Length)));
                }
            }
            catch (Exception)
            {
                return false;
            }
            // The code is accepted only if it decrypts to an object whose pid matches the stored
            // pid and whose softid matches SoftID.
            if (reg == null || reg.pid != GetSysParam("pid") || reg.softid != SoftID)
            {
                return false;
            }
            // The writes stop at the first failure because of the && chain. des is stored last, so
            // a code is kept only after its begin, end and eva values have all been saved.
            return SetSysParam("begin", reg.begin) && SetSysParam("end", reg.end) && SetSysParam("eva", reg.eva) && SetSysParam("des", des);
        }

        /// <summary>
        /// 剩余天数（到 end 为止）、系统日期早于 begin 时 restRes 为 -1、到期日；返回是否试用
        /// </summary>
        public static bool GetRestDays(out int restDays, out int restRes, out string validDate)
        {
            DateTime begin, end;
            // A failed TryParse leaves DateTime.MinValue. A missing end therefore gives a large
            // negative restDays, and a missing begin never produces -1.
            DateTime.TryParse(GetSysParam("begin"), out begin);
            DateTime.TryParse(GetSysParam("end"), out end);
            // If end is 10 days after today, restDays is 10; if end is today, it is 0.
            restDays = (end - DateTime.Today).Days;
            restRes = DateTime.Now < begin ? -1 : 0;
            validDate = end.ToString("yyyy-MM-dd");
            return GetSysParam("eva") == "1";
        }

        /// <summary>
        /// 授权有效（未到期、日期正常、未被吊销）时才可预约
        /// </summary>
        public static bool V1()
        {
            int restDays, restRes;
            string validDate;
            GetRestDays(out restDays, out restRes, out validDate);
            // restDays must be above 0, so access already stops on the end day itself. An sta
            // value of "2" blocks access even within the date range.
            return restDays > 0 && restRes >= 0 && GetSysParam("sta") != "2";
        }
    }
}
