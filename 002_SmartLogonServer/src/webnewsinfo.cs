/*
 * Returns the title and body of one news item, as JSON, from either the web or client list.
 */
using System;
using System.Collections.Generic;
using DBSvr;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class webnewsinfo : HttpBase
    {
        /// <summary>
        /// Passes false to the base constructor, unlike the other handlers here, which pass true.
        /// </summary>
        public webnewsinfo():base(false)
        {

        }
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            string title, content;
            string id = context.Request.Params["id"];
            // Both id and tab are required; if either is missing, nothing is written.
            if (id == null || context.Request.Params["tab"] == null)
                return;
            string tab = context.Request.Params["tab"].ToString();
            if (tab.Equals("web", StringComparison.OrdinalIgnoreCase))
            {
                // The return value of the lookup is not kept; title and content come from the out
                // parameters.
                DBConn.webNews_GetRecord(id.ToString(), out title, out content);
            }
            else
            {
                DBConn.clientNews_GetRecord(id.ToString(), out title, out content);
            }
            Dictionary<string, object> resultInfo = new Dictionary<string, object>();
            // The reply always reports true, whatever the lookup found.
            resultInfo.Add("result", true);
            resultInfo.Add("title", title);
            resultInfo.Add("content", content);
            context.Response.Write(JsonConvert.SerializeObject(resultInfo));
        }
    }
}
