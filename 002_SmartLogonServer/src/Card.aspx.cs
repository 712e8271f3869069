/*
 * Serves a GET request that lists card records one page at a time. It parses a JSON filter object
 * from the request data and reads paging values and the filters cardno, holdername, cardgroup and
 * phone. It passes these, with the inherited username and groupname, to DBConn.Card_GetTopRecord.
 * The returned table and the count from outcount are written back as JSON.
 */
using System.Collections.Generic;
using System.Web;
using DBSvr;
using System.Text;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class Card : HttpBase
    {
        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            // Text from the first '&' onward is dropped so that only the leading JSON object is
            // parsed, e.g. '{"limit":10}&_=1' becomes '{"limit":10}'. If '&' is absent or at index
            // 0, the text is kept whole.
            int i = DataFromWeb.IndexOf('&');
            if (i > 0)
                DataFromWeb = DataFromWeb.Substring(0, i);
            string offset = "0";
            string limit = "0";
            string cardno = "";
            string holdername = "";
            string cardgroup = "";
            string phone = "";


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

            if (dic.ContainsKey("cardno"))
            {
                cardno = dic["cardno"].ToString();
            }

            if (dic.ContainsKey("holdername"))
            {
                holdername = dic["holdername"].ToString();
            }

            if (dic.ContainsKey("cardgroup"))
            {
                cardgroup = dic["cardgroup"].ToString();
            }

            if (dic.ContainsKey("phone"))
            {
                phone = dic["phone"].ToString();
            }

            // TryParse leaves 0 on failure, so a limit such as "abc" reaches the query as 0, the
            // same as a missing key.
            int.TryParse(limit, out _limit);
            int.TryParse(offset, out _offset);

            int outcount = 0;
            // The query fills outcount, and that count is serialized together with the rows.
            string str = DataTableToJsonWithJsonNet(DBConn.Card_GetTopRecord(username, groupname, cardno, holdername, phone, cardgroup, out outcount, _limit, _offset), outcount);
            context.Response.Write(str);

        }
    }
}
