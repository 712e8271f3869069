/*
 * Serves a POST that changes the inherited username's password: DBConn.UserChangePwd receives the
 * old and new values, and the reply is {"result": true|false}.
 */
using System.Collections.Generic;
using System.Web;
using DBSvr;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class changeuserpwd : HttpBase
    {
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool IsOK = false;
            string useroldpwd = context.Request.Params["useroldpwd"];;
            // The new password is read from the userpwd1 field.
            string userpwd = context.Request.Params["userpwd1"];;

            IsOK = DBConn.UserChangePwd(username, useroldpwd, userpwd);

            Dictionary<string, bool> result = new Dictionary<string, bool>();
            result.Add("result", IsOK);
            context.Response.Write(JsonConvert.SerializeObject(result));
        }
    }
}
