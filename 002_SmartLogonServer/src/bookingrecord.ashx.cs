/*
 * Returns one page of the logged-in card's own bookings as JSON, between two dates. The query text
 * is cut at the first '&' and parsed as a JSON object for limit, offset, start and end.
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
   

    public class bookingrecord : HttpBase
    {
        public bookingrecord() : base(true)
        {
        }

        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            // Passed to the query as-is: 1 by default, and 0 once the client sends a start date.
            int indextype = 1;
            int indexadd = DataFromWeb.IndexOf('&');
            if (indexadd > 0)
                DataFromWeb = DataFromWeb.Substring(0,indexadd);
            string offset = "0";
            string limit = "0";
            // Without start and end, the window is the last 30 days up to today.
            string startdate = DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd");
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

            // Without a card in session, the method returns after parsing with an empty body. The
            // session card, not any request value, selects whose bookings are read.
            Object srccardvalue = context.Session["cardno"];
            if (srccardvalue == null)
            {
                return;
            }
            if (dic.ContainsKey("start"))
            {
                startdate = dic["start"].ToString();
                indextype = 0;
            }
            if (dic.ContainsKey("end"))
            {
                enddate = dic["end"].ToString();
            }

            int.TryParse(limit, out limitnum);
            int.TryParse(offset, out offsetnum);
            int total = 0;

            string sout = DataTableToJsonWithJsonNet( DBSvr.DBConn.BookingRecord_GetTopRecord(srccardvalue.ToString(), startdate, enddate,
                indextype,
                out total, limitnum, offsetnum),total);

            context.Response.Write(sout);
        }
    }
}
