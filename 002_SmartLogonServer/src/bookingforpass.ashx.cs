/*
 * Returns one page of bookings as JSON for the admin approval list. Results can be filtered by
 * computer code, computer name, card number and holder name, but not by date. Callers who are not
 * admins get an empty response.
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


    public class bookingforpass : HttpBase
    {
        public bookingforpass() : base(true)
        {
        }

        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            if (!isAdmin)
            {
                return;
            }
            // Only the query text before the first '&' is parsed as JSON, and malformed JSON is
            // not caught here.
            int indexadd = DataFromWeb.IndexOf('&');
            if (indexadd > 0)
                DataFromWeb = DataFromWeb.Substring(0, indexadd);
            string offset = "0";
            string limit = "0";
            string pccode = "";
            string pcname = "";
            string cardno = "";
            string cardholder = "";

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



            // Missing keys keep "0" and non-numeric values also parse to 0, so limit and offset
            // are 0 in both cases.
            int.TryParse(limit, out limitnum);
            int.TryParse(offset, out offsetnum);
            int total = 0;

            // The row count comes back through total and is returned with the rows.
            string sout = DataTableToJsonWithJsonNet(DBSvr.DBConn.Bookingforpass_GetTopRecord(pccode, pcname,
                cardno, cardholder,
                out total, limitnum, offsetnum), total); ;

            context.Response.Write(sout);
        }
    }
}
