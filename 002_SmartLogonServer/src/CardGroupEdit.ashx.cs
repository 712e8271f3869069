using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    /// <summary>
    /// CardGroupEdit 的摘要说明
    /// </summary>
    public class CardGroupEdit : HttpBase
    {

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool result = false;
            string temp = context.Request.Params[@"Edit"];
            string temp2 = context.Request.Params[@"ID"];
            string temp3 = context.Request.Params[@"CardGroupName"];
            string temp4 = context.Request.Params[@"GroupMemo"];
            string temp5 = context.Request.Params[@"GroupOrder"];
            int Orderno = 100;
            if (!int.TryParse(temp5, out Orderno))
            {
                Orderno = 100;
            }
            int ID = 0;
            int.TryParse(temp2, out ID);
            if (temp == null) { temp = "true"; }
            if (temp.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                result = DBSvr.DBConn.CardGroup_AddNew(temp3, temp4, Orderno, groupname, username);
            }
            else if (temp.Equals("delete", StringComparison.OrdinalIgnoreCase))
            {
                result = DBSvr.DBConn.CardGroup_Delete(ID);
            }
            else
            {
                result = DBSvr.DBConn.CardGroup_Edit(ID, temp3, temp4, Orderno, groupname, username);
            }
            Dictionary<string, bool> data = new Dictionary<string, bool>();
            data.Add(@"result", result);
            context.Response.Write(JsonConvert.SerializeObject(data));
        }
    }
}
