/*
 * Handles a posted add, delete or edit of one card group, chosen by the Edit parameter. It replies
 * with JSON holding the boolean returned by the matching database call.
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
    /// CardGroupEdit 的摘要说明
    /// </summary>
    public class CardGroupEdit : HttpBase
    {

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool result = false;
            string edit = context.Request.Params[@"Edit"];
            string strID = context.Request.Params[@"ID"];
            string name = context.Request.Params[@"CardGroupName"];
            string memo = context.Request.Params[@"GroupMemo"];
            string strOrder = context.Request.Params[@"GroupOrder"];
            // GroupOrder defaults to 100 when it is absent or not an integer. TryParse writes 0 on
            // failure, so the explicit reset is what keeps 100.
            int Orderno = 100;
            if (!int.TryParse(strOrder, out Orderno))
            {
                Orderno = 100;
            }
            int ID = 0;
            // A missing or non-numeric ID becomes 0.
            int.TryParse(strID, out ID);
            // With no Edit parameter the value counts as "true", which falls through to the edit
            // branch.
            if (edit == null) { edit = "true"; }
            // Compared ignoring case: "false" creates a new group, "delete" removes the group by
            // ID, and any other value updates the group with this ID using the session's group and
            // user names.
            if (edit.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                result = DBSvr.DBConn.CardGroup_AddNew(name, memo, Orderno, groupname, username);
            }
            else if (edit.Equals("delete", StringComparison.OrdinalIgnoreCase))
            {
                result = DBSvr.DBConn.CardGroup_Delete(ID);
            }
            else
            {
                result = DBSvr.DBConn.CardGroup_Edit(ID, name, memo, Orderno, groupname, username);
            }
            Dictionary<string, bool> data = new Dictionary<string, bool>();
            data.Add(@"result", result);
            context.Response.Write(JsonConvert.SerializeObject(data));
        }
    }
}
