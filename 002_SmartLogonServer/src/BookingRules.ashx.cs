/*
 * Serves a page of the booking-rules table as JSON for GET requests. The query text is cut at the
 * first '&' and parsed as a JSON object holding limit and offset. These go to the rules query,
 * whose row count is sent back alongside the rows.
 */
namespace SmartLogonServer
{
#region 必要的名域导入
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.SessionState;
    using Newtonsoft.Json;
#endregion


    public class BookingRules : HttpBase
    {
        public BookingRules() : base(true)
        {
        }

        //预约规则表显示
        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            // Only the text before the first '&' is parsed, so '{"limit":10,"offset":20}&_=1'
            // leaves just the JSON object; an '&' at index 0 is left in place.
            int indexadd = DataFromWeb.IndexOf('&');
            if (indexadd > 0)
            {
                DataFromWeb = DataFromWeb.Substring(0, indexadd);
            }

            int offset = 0;
            int limit = 0;
            int total = 0;



            try
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<object, object>>(DataFromWeb);
                string soffset = "0";
                string slimit = "0";
                if (dic.ContainsKey("limit"))
                {
                    slimit = dic["limit"].ToString();

                }
                if (dic.ContainsKey("offset"))
                {
                    soffset = dic["offset"].ToString();

                }


                int.TryParse(slimit, out limit);
                int.TryParse(soffset, out offset);
            }
            catch
            {
                // A missing, null or malformed query ends up here with limit and offset still 0,
                // and the reply carries -1 instead of the real total.
                string sin = DataTableToJsonWithJsonNet(DBSvr.DBConn.Rules_GetTopRecord(out total, limit, offset),-1);
                context.Response.Write(sin);
                return;
            }

            string sout = DataTableToJsonWithJsonNet(DBSvr.DBConn.Rules_GetTopRecord(out total, limit, offset),total);



            context.Response.Write(sout);

            return;


        }



    }
}
