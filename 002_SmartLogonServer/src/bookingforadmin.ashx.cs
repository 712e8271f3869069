/*
 * Returns one page of booking records as JSON for administrators. Results can be filtered by
 * computer code, computer name, card number, holder name and a date range. Non-admin requests get
 * an empty response. Filters arrive as a JSON object in the query text; any filter left out stays
 * empty, while the dates default to the last 30 days.
 */
namespace SmartLogonServer
{
#region 必要的名域导入
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.SessionState;
    using Newtonsoft.Json;
    using System.Text;
#endregion
   

    public class bookingforadmin : HttpBase
    {
        public bookingforadmin() : base(true)
        {
        }

        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            if (!isAdmin)
            {
                return;
            }
            // Text after the first '&' is dropped before parsing. Unlike the rules handler, there
            // is no try here, so malformed JSON throws out of this method.
            int indexadd = DataFromWeb.IndexOf('&');
            if (indexadd > 0)
                DataFromWeb = DataFromWeb.Substring(0, indexadd);
            string offset = "0";
            string limit = "0";
            string pccode = "";
            string pcname = "";
            string cardno = "";
            string cardholder = "";
            // The default window runs from 30 days before today up to today, both as yyyy-MM-dd in
            // server local time.
            string startdate =DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd");
            string enddate = DateTime.Now.ToString("yyyy-MM-dd");

            int limitnum = 0;
            int offsetnum = 0;

            var dic = JsonConvert.DeserializeObject<Dictionary<object, object>>(DataFromWeb);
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
            if (dic.ContainsKey("pcname"))
            {
                pcname = dic["pcname"].ToString();
            }
            if (dic.ContainsKey("cardno"))
            {
                cardno = dic["cardno"].ToString();
            }
            if (dic.ContainsKey("cardholder"))
            {
                cardholder = dic["cardholder"].ToString();
            }

            if (dic.ContainsKey("startdate"))
            {
                startdate = dic["startdate"].ToString();
            }
            if (dic.ContainsKey("enddate"))
            {
                enddate = dic["enddate"].ToString();
            }

           

            // A non-numeric limit or offset becomes 0, the same as when the key is absent.
            int.TryParse(limit, out limitnum);
            int.TryParse(offset, out offsetnum);
            int total = 0;

            // total is filled by the query and sent back beside the rows.
            string sout = DataTableToJsonWithJsonNet(DBSvr.DBConn.Booking_GetTopRecord(pccode, pcname,
                cardno, cardholder, startdate, enddate,
                out total, limitnum, offsetnum),total);

            context.Response.Write(sout);
        }
    }
}
