/*
 * Removes one computer from a news item and answers with {"result": bool}.
 */
using System.Collections.Generic;
using DBSvr;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class NewsComputerEditDel : HttpBase
    {
        public NewsComputerEditDel():base(true)
        {

        }
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool result = false;
            string newsid = context.Request.Params["newsid"];
            string computerid = context.Request.Params["computerid"];
            // Both parameters are required; if either is missing the response body is left empty.
            if (newsid == null || computerid == null)
                return;
            result = DBConn.News_DeletePCs(newsid, computerid);
            Dictionary<string, bool> resultInfo = new Dictionary<string, bool>();
            resultInfo.Add("result", result);
            context.Response.Write(JsonConvert.SerializeObject(resultInfo));
        }
    }
}
