/*
 * Computer maintenance over a JSON POST, for Manage sessions only. The body's action selects
 * listing all computer IDs, reading one computer, editing one, or setting its lock values. Every
 * reply is one flat JSON object of strings with "result" set to "true" or "false". getall adds
 * count and pc1..pcN keys, getone adds the computer's columns, and a successful edit also calls
 * ComputerCard_UpdateAll. An unknown action writes {}.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using System.Data;
namespace SmartLogonServer
{
    /// <summary>
    /// getcomputer 的摘要说明
    /// </summary>
    public class getcomputer : HttpBaseForNet
    {
        public override void PostDataAndResponse(Dictionary<object, object> DataFromWeb, HttpContext context)
        {
            // Shadows the inherited username field, so the body's username is what reaches
            // Computer_AddEdit.
            string username = GetParam("username");
            string actiontype = GetParam("action");
            Dictionary<string, string> data = new Dictionary<string, string>();
            // A missing or empty username or action, including after a body that failed to parse,
            // answers {"result":"false"}.
            if (username == "" || actiontype == "")
            {
                data.Add(@"result", "false");
                context.Response.Write(JsonConvert.SerializeObject(data));
                return;
            }
            // Lower-cased so that matching ignores case, for example "GetOne" matches "getone".
            string action = actiontype.ToLower();
            string computerId = GetParam("ComputerID");
            string computerName = GetParam("ComputerName");
            string computerUserName = GetParam("ComputerUserName");
            string computerUserPwd = GetParam("ComputerUserPwd");
            string computerDomain = GetParam("ComputerDomain");
            string computerMemo = GetParam("ComputerMemo");
            string computerDevID = GetParam("ComputerDeviceID");
            string GroupID = GetParam("PCGroupID");
            int group = 0;
            // A missing or non-numeric PCGroupID gives group 0.
            int.TryParse(GroupID, out group);

            switch (action)
            {
                case @"getall":
                    // A null table answers false; an empty table answers true with count "0".
                    DataTable computerid_all = DBSvr.DBConn.Computer_GetallID(@"");
                    if (computerid_all == null)
                    {
                        data.Add(@"result", "false");
                        break;
                    }

                    data.Add(@"result", "true");
                    // Example: three rows give count "3" and keys pc1, pc2 and pc3, numbered from
                    // 1 while the rows are indexed from 0.
                    data.Add(@"count", computerid_all.Rows.Count.ToString());
                    for (int i = 0; i < computerid_all.Rows.Count; i++)
                    { 
                        // Field<string> maps a DBNull ComputerID to null, which is serialized as
                        // JSON null.
                        data.Add(string.Format("pc{0}", i + 1), computerid_all.Rows[i].Field<string>("ComputerID"));
                    }
                    break;
                case @"getone":
                    if (computerId == "")
                    {
                        data.Add(@"result", "false");
                        break;
                    }
                    // getone uses only the first row; a null or empty table answers false.
                    DataTable onePc = DBSvr.DBConn.Computer_GetOne(computerId);
                    if (onePc == null)
                    {
                        data.Add(@"result", "false");
                        break;
                    }

                    if (onePc.Rows.Count > 0)
                    {
                        data.Add(@"result", "true");
                        // Field<object> maps DBNull to null and GetStr maps null to "", so empty
                        // columns come back as empty strings.
                        data.Add(@"ComputerID", GetStr(onePc.Rows[0].Field<object>("ComputerID")));
                        data.Add(@"ComputerName", GetStr(onePc.Rows[0].Field<object>("ComputerName")));
                        data.Add(@"ComputerUserName", GetStr(onePc.Rows[0].Field<object>("ComputerUserName")));
                        data.Add(@"ComputerUserPwd", GetStr(onePc.Rows[0].Field<object>("ComputerUserPwd")));
                        data.Add(@"ComputerDomain", GetStr(onePc.Rows[0].Field<object>("ComputerDomain")));
                        data.Add(@"ComputerMemo", GetStr(onePc.Rows[0].Field<object>("ComputerMemo")));
                    }
                    else
                    {
                        data.Add(@"result", "false");
                        break;
                    }
                    break;
                case @"edit":
                    if (computerId == "")
                    {
                        data.Add(@"result", "false");
                        break;
                    }
                    // group is the parsed PCGroupID, 0 when absent; groupname is the inherited
                    // field and username is the body's value.
                    if (DBSvr.DBConn.Computer_AddEdit(computerId, computerDevID, groupname, computerName, computerUserName, computerUserPwd, computerDomain, computerMemo, group, username))
                    {
                        DBSvr.DBConn.ComputerCard_UpdateAll(computerId);
                        data.Add(@"result", "true");
                    }
                    else
                    {
                        data.Add(@"result", "false");
                    }
                    break;
                case @"lock":
                    if (computerId == "")
                    {
                        data.Add(@"result", "false");
                        break;
                    }
                    // Both lock values pass to Computer_LockEdit as strings, "" when absent; they
                    // are not parsed here.
                    string outOfTime = GetParam("Outoftime");
                    string outOfCard = GetParam("Outofcard");
                    if (DBSvr.DBConn.Computer_LockEdit(computerId, outOfTime, outOfCard))
                    {

                        data.Add(@"result", "true");
                    }
                    else
                    {
                        data.Add(@"result", "false");
                    }
                    break;
                default:
                    break;
            }
            // Every break leads here, so each branch's keys go out together in one object.
            context.Response.Write(JsonConvert.SerializeObject(data));
        }
        
    }
}
