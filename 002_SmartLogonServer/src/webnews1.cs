/*
 * Returns one page of news items as JSON. The page size, offset and tab are read from JSON at the
 * start of the query data. tab "web" (case ignored) selects web news and any other value selects
 * client news. The total count goes back with the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DBSvr;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class webnews1:HttpBase
    {
        public webnews1():base(true)
        {

        }
        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            // Only the JSON before the first '&' is parsed.
            int index = DataFromWeb.IndexOf('&');
            if (index > 0)
                DataFromWeb = DataFromWeb.Substring(0, index);
             string offset = "0";
            string limit = "0";
            string tab = "";
            int pageStartIndex = 0;
            int pageNum = 0;

            var dic = JsonConvert.DeserializeObject<Dictionary<object, object>>(DataFromWeb);

            if (dic.ContainsKey("limit"))
            {
                    limit = dic["limit"].ToString();
            }
            if (dic.ContainsKey("offset"))
            {
                offset = dic["offset"].ToString();
            }
            // tab has no default, unlike limit and offset; the key must be present.
            tab = dic["tab"].ToString();

            // Values that do not parse stay 0.
            Int32.TryParse(limit, out pageNum);
            Int32.TryParse(offset, out pageStartIndex);

             int pagecount=0;
             
             string jsonStr;
             // Both branches fill pagecount through the out parameter before it is passed on with
             // the rows.
             if (tab.Equals("web", StringComparison.OrdinalIgnoreCase))
             {
                 jsonStr = this.DataTableToJsonWithJsonNet(DBConn.WebNews_GetTopRecord(out pagecount, pageNum, pageStartIndex), pagecount);
             }
             else
             {
                 jsonStr = this.DataTableToJsonWithJsonNet(DBConn.clientNews_GetTopRecord(out pagecount, pageNum, pageStartIndex), pagecount);
             }
             context.Response.Write(jsonStr);
        }
    }
}
