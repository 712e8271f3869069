/*
 * Handles a POST that sets one card's validity date and time windows on one computer. The request
 * parameters are stored in two forms. The first is a text list of key='value' pairs built by
 * GetSetValue. The second is a binary CardMem structure that holds the logon credentials and the
 * windows packed by GetTimeSpan and DivideTime, and it is stored as base64. Credentials always
 * come from the computer's record, and the card's user and password replace them when accessmode
 * is not "0". Both forms are passed to ComputerCard_EditTime, and the reply is {"result": bool}.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Drawing.Imaging;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class ComputerCardTimeEdit : HttpBase
    {
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            //读取内容，返回确认结果
            bool success = false;

            // Only cardno and computerid are checked for null here. If either is missing the
            // handler returns without writing anything, so the caller gets an empty body rather
            // than a JSON result.
            string cardno = context.Request.Params["cardno"];
            string computerid = context.Request.Params["computerid"];
            string CardValid = context.Request.Params["CardValid"];
            string accessmode = context.Request.Params["accessmode"];

            if (cardno == null || computerid == null)
            {
                return;
            }

            // The names form seven groups (first digit 1-7), each with two windows (second digit
            // 1-2). Each window has an "a" value and a "b" value, which GetTimeSpan later uses as
            // start and end.
            string VTime11a = context.Request.Params["VTime11a"];
            string VTime11b = context.Request.Params["VTime11b"];
            string VTime12a = context.Request.Params["VTime12a"];
            string VTime12b = context.Request.Params["VTime12b"];
            string VTime21a = context.Request.Params["VTime21a"];
            string VTime21b = context.Request.Params["VTime21b"];
            string VTime22a = context.Request.Params["VTime22a"];
            string VTime22b = context.Request.Params["VTime22b"];
            string VTime31a = context.Request.Params["VTime31a"];
            string VTime31b = context.Request.Params["VTime31b"];
            string VTime32a = context.Request.Params["VTime32a"];
            string VTime32b = context.Request.Params["VTime32b"];
            string VTime41a = context.Request.Params["VTime41a"];
            string VTime41b = context.Request.Params["VTime41b"];
            string VTime42a = context.Request.Params["VTime42a"];
            string VTime42b = context.Request.Params["VTime42b"];
            string VTime51a = context.Request.Params["VTime51a"];
            string VTime51b = context.Request.Params["VTime51b"];
            string VTime52a = context.Request.Params["VTime52a"];
            string VTime52b = context.Request.Params["VTime52b"];
            string VTime61a = context.Request.Params["VTime61a"];
            string VTime61b = context.Request.Params["VTime61b"];
            string VTime62a = context.Request.Params["VTime62a"];
            string VTime62b = context.Request.Params["VTime62b"];
            string VTime71a = context.Request.Params["VTime71a"];
            string VTime71b = context.Request.Params["VTime71b"];
            string VTime72a = context.Request.Params["VTime72a"];
            string VTime72b = context.Request.Params["VTime72b"];

            // The pairs are appended in a fixed order and each ends with a comma, including the
            // last. Every one of these parameters must be present, because GetSetValue calls
            // ToString on each value.
            StringBuilder sb = new StringBuilder();
            GetSetValue(sb, "CardValid", CardValid);
            GetSetValue(sb, "Time11a", VTime11a);
            GetSetValue(sb, "Time11b", VTime11b);
            GetSetValue(sb, "Time12a", VTime12a);
            GetSetValue(sb, "Time12b", VTime12b);
            GetSetValue(sb, "Time21a", VTime21a);
            GetSetValue(sb, "Time21b", VTime21b);
            GetSetValue(sb, "Time22a", VTime22a);
            GetSetValue(sb, "Time22b", VTime22b);
            GetSetValue(sb, "Time31a", VTime31a);
            GetSetValue(sb, "Time31b", VTime31b);
            GetSetValue(sb, "Time32a", VTime32a);
            GetSetValue(sb, "Time32b", VTime32b);
            GetSetValue(sb, "Time41a", VTime41a);
            GetSetValue(sb, "Time41b", VTime41b);
            GetSetValue(sb, "Time42a", VTime42a);
            GetSetValue(sb, "Time42b", VTime42b);
            GetSetValue(sb, "Time51a", VTime51a);
            GetSetValue(sb, "Time51b", VTime51b);
            GetSetValue(sb, "Time52a", VTime52a);
            GetSetValue(sb, "Time52b", VTime52b);
            GetSetValue(sb, "Time61a", VTime61a);
            GetSetValue(sb, "Time61b", VTime61b);
            GetSetValue(sb, "Time62a", VTime62a);
            GetSetValue(sb, "Time62b", VTime62b);
            GetSetValue(sb, "Time71a", VTime71a);
            GetSetValue(sb, "Time71b", VTime71b);
            GetSetValue(sb, "Time72a", VTime72a);
            GetSetValue(sb, "Time72b", VTime72b);

            // These defaults are always overwritten through the out parameters before they are
            // used.
            string cfgUser = "";
            string cfgPwd = "";
            string cfgDomain = "";

            //得到计算机的usr pwd domain
            if (!DBSvr.DBConn.GetComputerLogonInfo(computerid, accessmode, out cfgUser, out cfgPwd, out cfgDomain))
            {
                return;
            }

            // For any mode other than "0", the card's user and password replace the computer's,
            // and the computer's domain is kept. accessmode must be non-null here, because Equals
            // is called on it.
            if (!accessmode.Equals("0"))
            {
                if (!DBSvr.DBConn.GetCardLogonInfo(cardno, out cfgUser, out cfgPwd))
                {
                    return;
                }
            }

            // ValidDate is the date text with its dashes removed, so a yyyy-MM-dd value becomes
            // yyyyMMdd.
            CardMem cardmem = new CardMem("8888", cfgUser, cfgPwd, cfgDomain);
            cardmem.ValidDate = CardValid.Replace("-", "");

            // Row r of ValidTime holds the two packed windows of group r+1, and the third column
            // of every row is set to 0.
            cardmem.ValidTime[0, 0] = GetTimeSpan(VTime11a, VTime11b);
            cardmem.ValidTime[0, 1] = GetTimeSpan(VTime12a, VTime12b);
            cardmem.ValidTime[0, 2] = 0;

            cardmem.ValidTime[1, 0] = GetTimeSpan(VTime21a, VTime21b);
            cardmem.ValidTime[1, 1] = GetTimeSpan(VTime22a, VTime22b);
            cardmem.ValidTime[1, 2] = 0;

            cardmem.ValidTime[2, 0] = GetTimeSpan(VTime31a, VTime31b);
            cardmem.ValidTime[2, 1] = GetTimeSpan(VTime32a, VTime32b);
            cardmem.ValidTime[2, 2] = 0;

            cardmem.ValidTime[3, 0] = GetTimeSpan(VTime41a, VTime41b);
            cardmem.ValidTime[3, 1] = GetTimeSpan(VTime42a, VTime42b);
            cardmem.ValidTime[3, 2] = 0;

            cardmem.ValidTime[4, 0] = GetTimeSpan(VTime51a, VTime51b);
            cardmem.ValidTime[4, 1] = GetTimeSpan(VTime52a, VTime52b);
            cardmem.ValidTime[4, 2] = 0;

            cardmem.ValidTime[5, 0] = GetTimeSpan(VTime61a, VTime61b);
            cardmem.ValidTime[5, 1] = GetTimeSpan(VTime62a, VTime62b);
            cardmem.ValidTime[5, 2] = 0;

            cardmem.ValidTime[6, 0] = GetTimeSpan(VTime71a, VTime71b);
            cardmem.ValidTime[6, 1] = GetTimeSpan(VTime72a, VTime72b);
            cardmem.ValidTime[6, 2] = 0;


            // The structure is serialized with a check value derived from the card number. It is
            // then base64-encoded so it can be stored as text.
            byte[] cardConfighBytes = cardmem.ToBytes(cardmem.GetCardUIDCheck(cardno));
            string base64CardConfighStr = System.Convert.ToBase64String(cardConfighBytes);

            // username comes from the HttpBase base class. The text pairs and the base64 blob are
            // stored together in one call.
            success = DBSvr.DBConn.ComputerCard_EditTime(
                computerid,
                cardno,
                username,
                sb.ToString(),
                base64CardConfighStr,
                accessmode
                );

            Dictionary<string, bool> ret = new Dictionary<string, bool>();
            ret.Add("result", success);

            context.Response.Write(JsonConvert.SerializeObject(ret));

        }

        /// <summary>
        /// Writes Key='value', and doubles any single quote inside the value. For example, the
        /// value O'Neil becomes Name='O''Neil',.
        /// </summary>
        private void GetSetValue(StringBuilder sb, string Key, object o)
        {
            sb.Append(Key);
            sb.Append("='");
            sb.Append(o.ToString().Replace("'", "''"));
            sb.Append("',");
        }

        /// <summary>
        /// Packs start and end times into one int from the bytes {endMinute, endHour, startMinute,
        /// startHour}. On a little-endian machine, a window from 8:30 to 17:45 gives bytes
        /// {45,17,30,8}, which is 0x081E112D: the start hour is in the top byte and the end minute
        /// is in the bottom byte.
        /// </summary>
        private int GetTimeSpan(string start, string end)
        {
            byte endHour, endMinute, startHour, startMinute;

            DivideTime(start, out startHour, out startMinute);
            DivideTime(end, out endHour, out endMinute);
            return BitConverter.ToInt32(new byte[] { endMinute, endHour, startMinute, startHour }, 0);
        }

        /// <summary>
        /// Splits "H:mm" text into hour and minute bytes. Both stay 0 when there is no colon or the
        /// colon is the first character; for example, "0905" gives 0 and 0, while "9:05" gives 9
        /// and 5. A part that does not parse or exceeds 255 becomes 0, because TryParse sets its
        /// output to 0 on failure. time must be non-null.
        /// </summary>
        private void DivideTime(string time, out byte h, out byte m)
        {
            h = 0;
            m = 0;

            int pos = time.IndexOf(":");

            if (pos <= 0)
            {
                return ;
            }

            string hour = time.Substring(0, pos).Trim();
            string minu = time.Substring(pos + 1).Trim();

            byte.TryParse(hour, out h);
            byte.TryParse(minu, out m);
        }
    }
}
