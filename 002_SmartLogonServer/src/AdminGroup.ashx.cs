/*
 * Answers a GET with the records from DBSvr.DBConn.AdminGroup_GetTopRecord, serialized as JSON
 * together with the total count that call reports.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    /// <summary>
    /// AdminGroup 的摘要说明
    /// </summary>
    public class AdminGroup : HttpBase
    {

        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            // Keeps only the text before the first '&'; with no '&', or one at index 0, the string
            // stays whole.
            int dataEndIndex = DataFromWeb.IndexOf('&');
            if (dataEndIndex > 0)
            {
                DataFromWeb = DataFromWeb.Substring(0, dataEndIndex);
            }
            // Offset and page size stay 0; nothing in the request changes them.
            int PageOffset = 0;
            int pagesize = 0;

            int count = 0;
            // A count of 0 or more makes the table go out wrapped with that total rather than as a
            // bare array.
            string getData = DataTableToJsonWithJsonNet(DBSvr.DBConn.AdminGroup_GetTopRecord(out count, pagesize, PageOffset), count);
            context.Response.Write(getData);
        }
    }
}
