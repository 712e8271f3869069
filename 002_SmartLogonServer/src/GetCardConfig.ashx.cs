/*
 * Handles a POST that returns one card's stored validity and time-window text for one computer.
 * The reply is a flat JSON object of strings, built from the first row returned by
 * ComputerCard_GetOneCard. Its keys are CardValid and Time11a through Time72b, which are the key
 * names the card-time edit handler writes, plus "result".
 */
using System.Collections.Generic;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Data;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class GetCardConfig : HttpBase
    {
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            //读取内容，返回确认结果
            bool success = false;

            string computeridstr = context.Request.Params["computerid"];
            string cardnumberstr = context.Request.Params["cardno"];

            // Missing either parameter ends the request with an empty body. A card that is not
            // found instead gets a JSON reply with result "False".
            if (computeridstr == null || cardnumberstr==null)
            {
                return;
            }

            string computerid = computeridstr;
            string cardnumber = cardnumberstr;

            // Every value is a string, so result is sent as the text of a bool.
            Dictionary<string, string> ret = new Dictionary<string, string>();

            DataTable dt = DBSvr.DBConn.ComputerCard_GetOneCard(computerid, cardnumber);

            // A null table and a table with no rows both give {"result":"False"} with no other
            // keys.
            if (dt != null)
            {
                // Only the first row is read when more than one is returned.
                if (dt.Rows.Count > 0)
                {
                    success = true;
                    // Field<string> returns null for a database null, which serializes as JSON
                    // null. It throws if the column is missing or is not a string.
                    ret.Add("CardValid", dt.Rows[0].Field<string>("CardValid"));
                    ret.Add("Time11a", dt.Rows[0].Field<string>("Time11a"));
                    ret.Add("Time11b", dt.Rows[0].Field<string>("Time11b"));
                    ret.Add("Time12a", dt.Rows[0].Field<string>("Time12a"));
                    ret.Add("Time12b", dt.Rows[0].Field<string>("Time12b"));
                    ret.Add("Time21a", dt.Rows[0].Field<string>("Time21a"));
                    ret.Add("Time21b", dt.Rows[0].Field<string>("Time21b"));
                    ret.Add("Time22a", dt.Rows[0].Field<string>("Time22a"));
                    ret.Add("Time22b", dt.Rows[0].Field<string>("Time22b"));
                    ret.Add("Time31a", dt.Rows[0].Field<string>("Time31a"));
                    ret.Add("Time31b", dt.Rows[0].Field<string>("Time31b"));
                    ret.Add("Time32a", dt.Rows[0].Field<string>("Time32a"));
                    ret.Add("Time32b", dt.Rows[0].Field<string>("Time32b"));
                    ret.Add("Time41a", dt.Rows[0].Field<string>("Time41a"));
                    ret.Add("Time41b", dt.Rows[0].Field<string>("Time41b"));
                    ret.Add("Time42a", dt.Rows[0].Field<string>("Time42a"));
                    ret.Add("Time42b", dt.Rows[0].Field<string>("Time42b"));
                    ret.Add("Time51a", dt.Rows[0].Field<string>("Time51a"));
                    ret.Add("Time51b", dt.Rows[0].Field<string>("Time51b"));
                    ret.Add("Time52a", dt.Rows[0].Field<string>("Time52a"));
                    ret.Add("Time52b", dt.Rows[0].Field<string>("Time52b"));
                    ret.Add("Time61a", dt.Rows[0].Field<string>("Time61a"));
                    ret.Add("Time61b", dt.Rows[0].Field<string>("Time61b"));
                    ret.Add("Time62a", dt.Rows[0].Field<string>("Time62a"));
                    ret.Add("Time62b", dt.Rows[0].Field<string>("Time62b"));
                    ret.Add("Time71a", dt.Rows[0].Field<string>("Time71a"));
                    ret.Add("Time71b", dt.Rows[0].Field<string>("Time71b"));
                    ret.Add("Time72a", dt.Rows[0].Field<string>("Time72a"));
                    ret.Add("Time72b", dt.Rows[0].Field<string>("Time72b"));
                }
            }

            // bool.ToString yields "True" or "False", capitalized and quoted, unlike the JSON
            // booleans the edit handlers return.
            ret.Add("result", success.ToString());

            context.Response.Write(JsonConvert.SerializeObject(ret));
        }
    }
}
