/*
 * Returns, as JSON, the computers that DBSvr.DBConn.Computer_GetOthers finds for a source ID and a
 * keyword. Both are read from JSON text passed in as DataFromWeb. Everything from the first '&'
 * onward is cut off before parsing, so trailing query parameters never reach the JSON parser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;


namespace SmartLogonServer
{
    /// <summary>
    /// computerselect 的摘要说明
    /// </summary>
    public class computerselect : HttpBase
    {
        #region method
        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            // Example: '{"srcid":"5"}&_=1' becomes '{"srcid":"5"}'.
            int cutidx = DataFromWeb.IndexOf('&');
            if (cutidx >= 0)
            {
                DataFromWeb = DataFromWeb.Substring(0, cutidx);
            }
            string strOffset = "0";
            string strLimit = "0";
            string strKeyStr = "";
            string strSrcid = "";
            int iOffset = 0;
            int iLimit = 0;
            Dictionary<object, object> dicJsonToObject;
            dicJsonToObject = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<object, object>>(DataFromWeb);
            // Each key is optional, and a missing key keeps its default: "0" for limit and offset,
            // empty text for keystr and srcid.
            if (dicJsonToObject.ContainsKey("limit"))
            {
                strLimit = dicJsonToObject["limit"].ToString();
            }
            if (dicJsonToObject.ContainsKey("offset"))
            {
                strOffset = dicJsonToObject["offset"].ToString();
            }
            if (dicJsonToObject.ContainsKey("keystr"))
            {
                strKeyStr = dicJsonToObject["keystr"].ToString();
            }
            if (dicJsonToObject.ContainsKey("srcid"))
            {
                strSrcid = dicJsonToObject["srcid"].ToString();
            }
            int.TryParse(strLimit, out iLimit);
            int.TryParse(strOffset, out iOffset);

            // srcid and keystr go to the query as raw strings, empty when absent.
            string strJSON = DataTableToJsonWithJsonNet(DBSvr.DBConn.Computer_GetOthers(strSrcid, strKeyStr), -1);

            context.Response.Write(strJSON);
        }
        #endregion
    }
}
