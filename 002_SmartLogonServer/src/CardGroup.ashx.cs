/*
 * Answers a GET with card-group rows from CardGroup_GetTopRecord for the session's user and group
 * names, paged by a JSON object in the query string. The text before the first '&' is parsed for
 * "limit" and "offset". When parsing succeeds, the table goes out wrapped with its total count.
 * When it fails, the table goes out bare.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    /// <summary>
    /// CardGroup 的摘要说明
    /// </summary>
    public class CardGroup : HttpBase
    {

        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            int dataEndIndex = DataFromWeb.IndexOf('&');
            if (dataEndIndex > 0)
            {
                DataFromWeb = DataFromWeb.Substring(0, dataEndIndex);
            }
            int PageOffset = 0;
            int pagesize = 0;
            int count = 0;
            string getData;
            Dictionary<object, object> pages;
            // If the text is not valid JSON, parses to null, or holds a null limit or offset, the
            // catch still runs the query. Both paging values are still 0 there, because every call
            // that can throw comes before the TryParse calls. Passing -1 then sends the table
            // without a count.
            try
            {
                pages = JsonConvert.DeserializeObject<Dictionary<object, object>>(DataFromWeb);
                string offset = "0";
                string limit = "0";
                if (pages.ContainsKey("limit"))
                {
                    limit = pages["limit"].ToString();
                }
                if (pages.ContainsKey("offset"))
                {
                    offset = pages["offset"].ToString();
                }
                // A non-numeric value leaves the value at 0; for example, {"limit":"x"} yields
                // pagesize 0.
                int.TryParse(limit, out pagesize);
                int.TryParse(offset, out PageOffset);
            }
            catch
            {
                getData = DataTableToJsonWithJsonNet(DBSvr.DBConn.CardGroup_GetTopRecord(username, groupname, out count, pagesize, PageOffset), -1);
                context.Response.Write(getData);
                return;
            }
            getData = DataTableToJsonWithJsonNet(DBSvr.DBConn.CardGroup_GetTopRecord(username, groupname, out count, pagesize, PageOffset), count);
            context.Response.Write(getData);
        }
    }
}
