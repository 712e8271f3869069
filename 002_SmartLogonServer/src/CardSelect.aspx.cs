/*
 * Serves a GET that lists the cards for one computer, paged and filtered by a keystr search
 * string. The results come from ComputerCard_SelectCards and are written as JSON with their count.
 */
using System.Collections.Generic;
using System.Web;
using DBSvr;
using System.Text;
using Newtonsoft.Json;


namespace SmartLogonServer
{
    public class CardSelect : HttpBase
    {
        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            // Only the text before the first '&' is parsed as JSON, the same way the other list
            // handlers do it.
            int i = DataFromWeb.IndexOf('&');
            if (i > 0)
                DataFromWeb = DataFromWeb.Substring(0, i);
            string offset = "0";
            string limit = "0";
            string keystr = "";
            string computerid = "";

            int _limit = 0;
            int _offset = 0;

            Dictionary<object, object> dic = JsonConvert.DeserializeObject<Dictionary<object, object>>(DataFromWeb);

            if (dic.ContainsKey("limit"))
            {
                limit = dic["limit"].ToString();
            }

            if (dic.ContainsKey("offset"))
            {
                offset = dic["offset"].ToString();
            }

            if (dic.ContainsKey("keystr"))
            {
                keystr = dic["keystr"].ToString();
            }

            if (dic.ContainsKey("computerid"))
            {
                computerid = dic["computerid"].ToString();
            }

            int.TryParse(limit, out _limit);
            int.TryParse(offset, out _offset);

            // If the JSON has no computerid, nothing is written, so the client gets an empty
            // response.
            if (computerid == "")return;

            // Only the part before the first '-' is used as the id, e.g. "PC01-3" becomes "PC01".
            // An id that starts with '-' is kept whole because cpos is then 0.
            int cpos = computerid.IndexOf('-');
            if (cpos > 0)
            {
                computerid = computerid.Substring(0, cpos);
            }

            int outcount = 0;
            string str = DataTableToJsonWithJsonNet(DBConn.ComputerCard_SelectCards(username, groupname, computerid, keystr, out outcount, _limit, _offset), outcount);
            context.Response.Write(str);

        }
    }
}
