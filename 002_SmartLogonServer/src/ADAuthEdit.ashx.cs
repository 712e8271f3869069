/*
 * Takes the userold and userpwd1 request parameters, passes them to DBSvr.DBConn.SetCard_AdAuth,
 * and writes the boolean it returns back as JSON, either {"result":true} or {"result":false}.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    /// <summary>
    /// ADAuthEdit 的摘要说明
    /// </summary>
    public class ADAuthEdit : HttpBase
    {

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool result = false;
            // Request.Params merges the query string, form fields, cookies and server variables,
            // so either the URL or the posted form can supply these values; a missing one arrives
            // as null.
            string olduser = context.Request.Params[@"userold"];
            string newpwd = context.Request.Params[@"userpwd1"];
            result = DBSvr.DBConn.SetCard_AdAuth(olduser, newpwd);
            Dictionary<string, bool> data = new Dictionary<string, bool>();
            data.Add(@"result", result);
            context.Response.Write(JsonConvert.SerializeObject(data));
        }
    }
}
