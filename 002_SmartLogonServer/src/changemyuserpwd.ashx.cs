/*
 * Changes the password of the card stored in the session. The old and new values from the POST go
 * to UserChangePwd, and its boolean result is returned as JSON.
 */
namespace SmartLogonServer
{
    #region 必要的名域导入
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.SessionState;
    using Newtonsoft.Json;
    #endregion


    public class changemyuserpwd : HttpBase
    {
        public changemyuserpwd() : base(true)
        {
        }

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {

            bool result = false;
            string usersrcpwd = context.Request.Params["useroldpwd"];
            string userpwd1 = context.Request.Params["userpwd1"];

            Object srccardvalue = context.Session["cardno"];
            // No session card means no change and an empty response.
            if (srccardvalue == null)
            {
                return;
            }
            string srccard = srccardvalue.ToString();
            result = DBSvr.DBConn.UserChangePwd(srccard, usersrcpwd, userpwd1);
            Dictionary<string, bool> r = new Dictionary<string, bool>();
            r.Add("result", result);
            context.Response.Write(JsonConvert.SerializeObject(r));
        }
    }
}
