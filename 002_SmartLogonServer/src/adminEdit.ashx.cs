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
            string temp = context.Request.Params[@"admin"];
            string temp2 = context.Request.Params[@"pwd"];
            string temp3 = context.Request.Params[@"Edit"];
            if (!isAdmin) { return; }
            if (temp3.Equals(@"True", System.StringComparison.OrdinalIgnoreCase))
            {
                result = DBSvr.DBConn.adminChangePwd(temp, temp2);
            }
            else if (temp3.Equals(@"Delete", System.StringComparison.OrdinalIgnoreCase))
            {
                result = DBSvr.DBConn.adminDel(temp);
            }
            else
            {
                result = DBSvr.DBConn.adminAddnew(temp, temp2);
            }
            Dictionary<string, bool> data = new Dictionary<string, bool>();
            data.Add(@"result", result);
            context.Response.Write(JsonConvert.SerializeObject(data));

        }
    }
}
