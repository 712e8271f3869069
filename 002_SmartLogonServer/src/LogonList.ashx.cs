/*
 * Answers a GET for one page of logon records. The query text is cut at the first '&', and the
 * rest is parsed as a JSON object of filters. Absent keys keep defaults: the last seven calendar
 * dates up to today, type "0", and one fixed value for both group filters. The filters, paging
 * values and the base class's groupname go to Record_GetRecord. The returned table and total count
 * are written as JSON by DataTableToJsonWithJsonNet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class LogonRecord : HttpBase
    {
        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            // Only the text before the first '&' is kept, so {"limit":10}&_=1 becomes
            // {"limit":10}.
            int posEnd = DataFromWeb.IndexOf('&');

            if (posEnd >= 0)
            {
                DataFromWeb = DataFromWeb.Substring(0, posEnd);
            }

            string offset = "0";
            string limit = "0";
            string pccode = "";
            string name = "";
            string holdername = "";
            string cardno = "";

            int i_offset = 0;
            int i_limit = 0;

            DateTime now = DateTime.Now;
            // Going back six days from today gives a range of seven dates counting today.
            DateTime start = now.AddDays(-6);
            string t_start = start.ToString("yyyy-MM-dd");
            string t_end = DateTime.Now.ToString("yyyy-MM-dd");
            string t_type = "0";

            // Both group filters default to the same fixed value when they are not supplied.
            string t_pcgroup = "全部";
            string t_cardgroup = "全部";

            // Keys are matched exactly, including case. Values go through ToString, so the number
            // 10 arrives as "10".
            Dictionary<object, object> obj = JsonConvert.DeserializeObject<Dictionary<object, object>>(DataFromWeb);

            if (obj.ContainsKey("limit"))
            {
                limit = obj["limit"].ToString();
            }

            if (obj.ContainsKey("offset"))
            {
                offset = obj["offset"].ToString();
            }

            if (obj.ContainsKey("pccode"))
            {
                pccode = obj["pccode"].ToString();
            }

            if (obj.ContainsKey("name"))
            {
                name = obj["name"].ToString();
            }

            if (obj.ContainsKey("holdername"))
            {
                holdername = obj["holdername"].ToString();
            }

            if (obj.ContainsKey("cardno"))
            {
                cardno = obj["cardno"].ToString();
            }

            if (obj.ContainsKey("start"))
            {
                t_start = obj["start"].ToString();
            }

            if (obj.ContainsKey("end"))
            {
                t_end = obj["end"].ToString();
            }

            if (obj.ContainsKey("type"))
            {
                t_type = obj["type"].ToString();
            }

            if (obj.ContainsKey("pcgroup"))
            {
                t_pcgroup = obj["pcgroup"].ToString();
            }

            if (obj.ContainsKey("cardgroup"))
            {
                t_cardgroup = obj["cardgroup"].ToString();
            }

            // A limit or offset that does not parse leaves 0.
            int.TryParse(limit, out i_limit);
            int.TryParse(offset, out i_offset);

            int count = 0;
            // Record_GetRecord is evaluated before count is read as the next argument, so the out
            // value already holds the total when it is passed on.
            string str = DataTableToJsonWithJsonNet(DBSvr.DBConn.Record_GetRecord(groupname, t_start, t_end,
                pccode, name, holdername, cardno, t_type, t_pcgroup, t_cardgroup,
                out count, i_limit, i_offset), count);

            context.Response.Write(str);
        }
    }

}
