/*
 * Answers a GET with the rows of ComputerBand_GetMainpc for a search string, serialized as a bare
 * JSON array. The query text before the first '&' must be a JSON object; keystr is read from it,
 * and limit and offset are parsed as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using System.Text;

namespace SmartLogonServer
{
    /// <summary>
    /// computerbandmainselect 的摘要说明
    /// </summary>
    public class computerbandmainselect : HttpBase
    {

        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            int dataEndIndex = DataFromWeb.IndexOf('&');
            if (dataEndIndex > 0)
                DataFromWeb = DataFromWeb.Substring(0, dataEndIndex);
            string offset = "0";
            string limit = "0";
            // When keystr is absent, an empty search string is passed.
            string keystr = "";
            int PageOffset = 0;
            int pagesize = 0;
            // Invalid JSON throws out of the method. A JSON null parses to null and makes
            // ContainsKey throw.
            Dictionary<object, object> pages = JsonConvert.DeserializeObject<Dictionary<object, object>>(DataFromWeb);

            if (pages.ContainsKey("limit"))
            {
                limit = pages["limit"].ToString();
            }
            if (pages.ContainsKey("offset"))
            {
                offset = pages["offset"].ToString();
            }
            if (pages.ContainsKey("keystr"))
            {
                // Example: a query of {"keystr":"PC"} searches with "PC". A JSON null value for
                // keystr would throw at ToString.
                keystr = pages["keystr"].ToString();
            }
            int.TryParse(limit, out pagesize);
            int.TryParse(offset, out PageOffset);

            string getData = DataTableToJsonWithJsonNet(DBSvr.DBConn.ComputerBand_GetMainpc(keystr), -1);
            context.Response.Write(getData);
        }
    }
}
