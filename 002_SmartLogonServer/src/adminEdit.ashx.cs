/*
 * Handles posted changes to admin accounts, for sessions whose Mode is Manage only. The Edit
 * parameter picks a password change, a delete, or by default a new account, and the database
 * call's boolean is returned as {"result": ...}.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class adminEdit : HttpBase
    {
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool result = false;
            string admin = context.Request.Params[@"admin"];
            string pwd = context.Request.Params[@"pwd"];
            string edit = context.Request.Params[@"Edit"];
            // When isAdmin is false, the method returns before any database call and the body
            // stays empty.
            if (!isAdmin) { return; }
            // "True" and "Delete" match in any case; any other value adds an account named admin
            // with password pwd.
            if (edit.Equals(@"True", System.StringComparison.OrdinalIgnoreCase))
            {
                result = DBSvr.DBConn.adminChangePwd(admin, pwd);
            }
            else if (edit.Equals(@"Delete", System.StringComparison.OrdinalIgnoreCase))
            {
                result = DBSvr.DBConn.adminDel(admin);
            }
            else
            {
                result = DBSvr.DBConn.adminAddnew(admin, pwd);
            }
            Dictionary<string, bool> data = new Dictionary<string, bool>();
            data.Add(@"result", result);
            context.Response.Write(JsonConvert.SerializeObject(data));

        }
    }
}
