/*
 * Serves a GET that lists computer records one page at a time. It parses a JSON filter object from
 * the request data and reads paging values and the filters pccode, name, pcgroup and memo. It
 * queries DBConn.Computer_GetTopRecord with the inherited username and groupname. The rows and the
 * count from outcount are written back as JSON.
 */
using System.Collections.Generic;
using System.Web;
using DBSvr;
using System.Text;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class Computer : HttpBase
    {
        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            // Everything from the first '&' on is cut off before parsing, e.g. '{"offset":20}&x=1'
            // becomes '{"offset":20}'.
            int i = DataFromWeb.IndexOf('&');
            if (i > 0)
                DataFromWeb = DataFromWeb.Substring(0, i);
            string offset = "0";
            string limit = "0";
            string pccode = "";
            string name = "";
            string pcgroup = "";
            string memo = "";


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

            if (dic.ContainsKey("pccode"))
            {
                pccode = dic["pccode"].ToString();
            }

            if (dic.ContainsKey("name"))
            {
                name = dic["name"].ToString();
            }

            if (dic.ContainsKey("pcgroup"))
            {
                pcgroup = dic["pcgroup"].ToString();
            }

            if (dic.ContainsKey("memo"))
            {
                memo = dic["memo"].ToString();
            }

            // A limit or offset that is missing or not a number becomes 0.
            int.TryParse(limit, out _limit);
            int.TryParse(offset, out _offset);

            int outcount = 0;
            // The filters are passed in the order pccode, name, memo, pcgroup, which differs from
            // the order in which they are read.
            string str = DataTableToJsonWithJsonNet(DBConn.Computer_GetTopRecord(username, groupname, pccode, name, memo, pcgroup, out outcount, _limit, _offset), outcount);
            context.Response.Write(str);

        }
    }
}
