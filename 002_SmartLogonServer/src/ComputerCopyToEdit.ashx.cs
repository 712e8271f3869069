/*
 * Takes a posted computerid and a comma-separated list in others, hands both with the session user
 * name to ComputerCard_Copyto, and replies {"result":true}.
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
    /// ComputerCopyToEdit 的摘要说明
    /// </summary>
    public class ComputerCopyToEdit : HttpBase
    {

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            string others = context.Request.Params[@"others"];
            string computerid = context.Request.Params[@"computerid"];
            // If either parameter is missing, nothing is written, so the client gets an empty body
            // instead of JSON.
            if (computerid == null || others == null) { return; }
            // For example, "A,B,,C" gives four entries, one of them empty.
            string[] others_s = others.Split(new char[]{','});
            // The reply does not depend on what this call does; once it returns, the result is
            // true.
            DBSvr.DBConn.ComputerCard_Copyto(computerid, others_s, username);
            Dictionary<string, bool> data = new Dictionary<string, bool>();
            data.Add(@"result", true);
            context.Response.Write(JsonConvert.SerializeObject(data));
        }
    }
}
