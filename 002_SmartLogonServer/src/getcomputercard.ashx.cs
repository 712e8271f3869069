/*
 * Manages card assignments to one computer, chosen by action: add, edit, or delete through
 * ComputerCard_WaitForDel. For add and edit, every listed card gets two things. The first is a
 * SET-style text of CardValid plus start and end columns for each day. The second is a Base64 card
 * image built by CardMem from an account, a validity date and seven packed daily time windows.
 * Both go to ComputerCard_EditTime. The account comes from the computer's logon info, or from each
 * card's own logon info when AccessMode is not "0". result is true only if every step succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace SmartLogonServer
{
    /// <summary>
    /// Getcomputercard 的摘要说明
    /// </summary>
    public class Getcomputercard : HttpBaseForNet
    {
        #region method
        public override void PostDataAndResponse(Dictionary<object, object> DataFromWeb, HttpContext context)
        {
            bool bRes = false;
            string username = GetParam("username");
            string groupname = GetParam("groupname");
            string acttion = GetParam("action");
            Dictionary<string, string> sdlist = new Dictionary<string, string>();
            // A missing username or action yields only result false.
            if (username == "" || acttion == "")
            {
                sdlist.Add("result", "false");
                context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(sdlist));
                return;
            }
            // The action is lowercased, so matching ignores case.
            string saction = acttion.ToLower();
            string strpccode = GetParam("ComputerID");
            string strcardno = GetParam("Cardno");
            string strvalid = GetParam("CardValid");
            // Each TimespanN holds one day's window as start-end, e.g. 08:00-17:30 or 0800-1730.
            // Day 1 maps to columns Time11a/Time11b and to ValidTime row 0.
            string strspan1 = GetParam("Timespan1");
            string strspan2 = GetParam("Timespan2");
            string strspan3 = GetParam("Timespan3");
            string strspan4 = GetParam("Timespan4");
            string strspan5 = GetParam("Timespan5");
            string strspan6 = GetParam("Timespan6");
            string strspan7 = GetParam("Timespan7");
            string strAccess = GetParam("AccessMode");
            switch (saction)
            {
                case "add":
                    // Cardno may list several cards separated by commas. All of them are added
                    // first and then given the same times.
                    string[] strcardarrary = strcardno.Split(',');
                    bRes = DBSvr.DBConn.ComputerCard_Add(strpccode, 
                        strcardarrary, username, strAccess);
                    // If the add fails, no times are written and the reply is result false.
                    if (!bRes)
                    {
                        sdlist.Add("result", "false");
                        break;
                    }
                    //新增成功后写入卡片时段
                    StringBuilder addsb = new StringBuilder();
                    // Builds text of the form Column='value', with single quotes doubled as in SQL
                    // literals. Every pair ends with a comma, including the last.
                    addsb.Append(string.Format("CardValid='{0}',", strvalid.Replace("'", "''")));
                    GetSetValue(addsb, "Time11a", "Time11b", strspan1);
                    GetSetValue(addsb, "Time21a", "Time21b", strspan2);
                    GetSetValue(addsb, "Time31a", "Time31b", strspan3);
                    GetSetValue(addsb, "Time41a", "Time41b", strspan4);
                    GetSetValue(addsb, "Time51a", "Time51b", strspan5);
                    GetSetValue(addsb, "Time61a", "Time61b", strspan6);
                    GetSetValue(addsb, "Time71a", "Time71b", strspan7);
                    string add_user;
                    string add_pwd;
                    string add_domain;
                    // Computer-level credentials are fetched once for the whole batch. If that
                    // fetch fails, the reply is result false.
                    if (!DBSvr.DBConn.GetComputerLogonInfo(strpccode, strAccess, out add_user, out add_pwd, out add_domain)) { sdlist.Add("result", "false"); break; }
                    string[] addspans = new string[] { strspan1, strspan2, strspan3, strspan4, strspan5, strspan6, strspan7 };
                    foreach (string addcard in strcardarrary)
                    {
                        // In any mode other than "0", the user and password are replaced per card,
                        // but the domain stays the computer's.
                        if (strAccess != "0")
                        {//个人卡密码模式下另行重获取用户名密码
                            DBSvr.DBConn.GetCardLogonInfo(addcard, out add_user, out add_pwd);
                        }
                        CardMem addcm = new CardMem("8888", add_user, add_pwd, add_domain);
                        // Dashes are removed, so YYYY-MM-DD becomes YYYYMMDD.
                        addcm.ValidDate = strvalid.Replace("-", "");
                        for (int iday = 0; iday < addspans.Length; iday++)
                        {
                            // Only column 0 of each day holds the packed window. Columns 1 and 2
                            // are set to zero.
                            addcm.ValidTime[iday, 0] = GetTimeValue(addspans[iday]);
                            addcm.ValidTime[iday, 1] = 0;
                            addcm.ValidTime[iday, 2] = 0;
                        }
                        // The value GetCardUIDCheck returns for this card number is passed to
                        // ToBytes, and the resulting bytes are stored as Base64.
                        string addbase64 = Convert.ToBase64String(addcm.ToBytes(addcm.GetCardUIDCheck(addcard)));
                        // With &=, one failed card makes result false, but the loop still writes
                        // the remaining cards.
                        bRes &= DBSvr.DBConn.ComputerCard_EditTime(strpccode, addcard,
                         username, addsb.ToString(), addbase64, strAccess);
                    }
                    sdlist.Add("result", bRes ? "true" : "false");
                    break;
                case "edit":
                    // Edit repeats the add steps without ComputerCard_Add: the same SET text, the
                    // same credential lookup and a fresh card image for each listed card.
                    string[] editarrary = strcardno.Split(',');
                    StringBuilder sb = new StringBuilder();
                    sb.Append(string.Format("CardValid='{0}',", strvalid.Replace("'", "''")));
                    GetSetValue(sb, "Time11a", "Time11b", strspan1);
                    GetSetValue(sb, "Time21a", "Time21b", strspan2);
                    GetSetValue(sb, "Time31a", "Time31b", strspan3);
                    GetSetValue(sb, "Time41a", "Time41b", strspan4);
                    GetSetValue(sb, "Time51a", "Time51b", strspan5);
                    GetSetValue(sb, "Time61a", "Time61b", strspan6);
                    GetSetValue(sb, "Time71a", "Time71b", strspan7);
                    string str_user;
                    string str_pwd;
                    string str_domain;
                    bRes=DBSvr.DBConn.GetComputerLogonInfo(strpccode,strAccess,out str_user,out str_pwd,out str_domain);
                    if (!bRes) { sdlist.Add("result", "false"); break; }
                    foreach (string cardstr in editarrary)
                    {
                        if (strAccess != "0")
                        {//个人卡密码模式下另行重获取用户名密码
                            DBSvr.DBConn.GetCardLogonInfo(cardstr, out  str_user, out str_pwd);
                        }
                        CardMem cm = new CardMem("8888", str_user, str_pwd, str_domain);
                        cm.ValidDate = strvalid.Replace("-", "");
                        // Rows 0 to 6 are filled one by one here, matching what the loop in the
                        // add branch does.
                        cm.ValidTime[0, 0] = GetTimeValue(strspan1);
                        cm.ValidTime[0, 1] = 0;
                        cm.ValidTime[0, 2] = 0;
                        cm.ValidTime[1, 0] = GetTimeValue(strspan2);
                        cm.ValidTime[1, 1] = 0;
                        cm.ValidTime[1, 2] = 0;
                        cm.ValidTime[2, 0] = GetTimeValue(strspan3);
                        cm.ValidTime[2, 1] = 0;
                        cm.ValidTime[2, 2] = 0;
                        cm.ValidTime[3, 0] = GetTimeValue(strspan4);
                        cm.ValidTime[3, 1] = 0;
                        cm.ValidTime[3, 2] = 0;
                        cm.ValidTime[4, 0] = GetTimeValue(strspan5);
                        cm.ValidTime[4, 1] = 0;
                        cm.ValidTime[4, 2] = 0;
                        cm.ValidTime[5, 0] = GetTimeValue(strspan6);
                        cm.ValidTime[5, 1] = 0;
                        cm.ValidTime[5, 2] = 0;
                        cm.ValidTime[6, 0] = GetTimeValue(strspan7);
                        cm.ValidTime[6, 1] = 0;
                        cm.ValidTime[6, 2] = 0;
                        byte[] bufin=cm.ToBytes(cm.GetCardUIDCheck(cardstr));
                        string base64=Convert.ToBase64String(bufin);
                        bRes &= DBSvr.DBConn.ComputerCard_EditTime(strpccode, cardstr,
                         username,sb.ToString(),base64, strAccess);
                    }
                    if (bRes)
                    {
                        sdlist.Add("result", "true");
                    }
                    else
                    {
                        sdlist.Add("result", "false");
                    }
                    break;
               
                case "delete":
                    // Delete passes the Cardno text as it arrives, without splitting it on commas.
                    bRes = DBSvr.DBConn.ComputerCard_WaitForDel(strpccode, strcardno);
                    if (!bRes)
                    {
                        sdlist.Add("result", "false");
                        break;
                    }
                    else
                    {
                        sdlist.Add("result", "true");
                        break;
                    }
                // Unknown actions reply with an empty JSON object.
                default:
                    break;
            }
            context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(sdlist));
        }

        /// <summary>
        /// Appends key1='HH:MM',key2='HH:MM', for a start-end value, and appends nothing unless the
        /// value splits into exactly two parts on '-'. A part that contains a colon is rebuilt
        /// unchanged around its first colon. A part without one gets a colon after its first two
        /// characters, so 0830-1700 gives Time11a='08:30',Time11b='17:00',. A colon-free part
        /// shorter than two characters makes Substring throw.
        /// </summary>
        private void GetSetValue(StringBuilder sb, string key1, string key2, string keyvalue)
        {
            int iidx = 1;
            string str1, str2;
            string[] strarry = keyvalue.Split('-');
            if (strarry.Length != 2) return;
            iidx = 1;
            if (strarry[0].Contains(":"))
            {
                iidx = strarry[0].IndexOf(":");
                str1 = strarry[0].Substring(0, iidx) + ":" + strarry[0].Substring(iidx + 1);
            }
            else
            {
                str1 = strarry[0].Substring(0, 2) + ":" + strarry[0].Substring(2);
            }
            sb.Append(key1);
            sb.Append("='"); sb.Append(str1.Replace("'", "''")); sb.Append("',");
            iidx = 1;
            if (strarry[1].Contains(":"))
            {
                iidx = strarry[1].IndexOf(":");
                str2 = strarry[1].Substring(0, iidx) + ":" + strarry[1].Substring(iidx + 1);
            }
            else
            {
                str2 = strarry[1].Substring(0, 2) + ":" + strarry[1].Substring(2);
            }
            sb.Append(key2);
            sb.Append("='"); sb.Append(str2.Replace("'", "''")); sb.Append("',");
        }
        /// <summary>
        /// Normalises both parts the same way as GetSetValue and packs them with GetTimeSpan. Any
        /// value that does not split into exactly two parts on '-', including empty text, gives 0.
        /// </summary>
        private int GetTimeValue(string keyvalue)
        {
            int iidx = 2;
            string str1, str2;
            string[] strarry = keyvalue.Split('-');
            if (strarry.Length != 2) return 0;
            iidx = 2;
            if (strarry[0].Contains(":"))
            {
                iidx = strarry[0].IndexOf(":");
                str1 = strarry[0].Substring(0, iidx) + ":" + strarry[0].Substring(iidx + 1);
            }
            else
            {
                str1 = strarry[0].Substring(0, 2) + ":" + strarry[0].Substring(2);
            }
            iidx = 2;
            if (strarry[1].Contains(":"))
            {
                iidx = strarry[1].IndexOf(":");
                str2 = strarry[1].Substring(0, iidx) + ":" + strarry[1].Substring(iidx + 1);
            }
            else
            {
                str2 = strarry[1].Substring(0, 2) + ":" + strarry[1].Substring(2);
            }
            return GetTimeSpan(str1, str2);
        }

        /// <summary>
        /// Packs four bytes, lowest first: end minute, end hour, start minute, start hour.
        /// BitConverter reads them in machine byte order. On a little-endian machine, 08:30-17:00
        /// gives bytes 00 11 1E 08, which is 0x081E1100.
        /// </summary>
        private int GetTimeSpan(string start, string end)
        {
            byte[] result = new byte[4] { 0, 0, 0, 0 };
            byte startMinute, startHour, endMinute, endHour;


            DivideTime(start, out startHour, out startMinute);
            DivideTime(end, out endHour, out endMinute);

            result[0] = endMinute;
            result[1] = endHour;
            result[2] = startMinute;
            result[3] = startHour;

            return BitConverter.ToInt32(result, 0);
        }

        /// <summary>
        /// Splits at the first colon. With no colon, or a colon at index 0, both outputs are 0.
        /// Each side that does not parse as a byte (0 to 255) stays 0. No range check is made, so
        /// 25:99 yields 25 and 99.
        /// </summary>
        private void DivideTime(string time, out byte h, out byte m)
        {
            int pos = time.IndexOf(":");
            if (pos <= 0)
            {
                h = 0;
                m = 0;
                return;
            }

            string h_str = time.Substring(0, pos).Trim();
            string m_str = time.Substring(pos + 1).Trim();
            byte.TryParse(h_str, out h);
            byte.TryParse(m_str, out m);
        }
        #endregion
     }
}
