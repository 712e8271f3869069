/*
 * Card maintenance over a JSON POST, for Manage sessions only. The body's action picks add, edit,
 * delete or a paged getall, and every field comes through GetParam. Each action except getall
 * answers {"result":"true"} or {"result":"false"} with string values, while getall writes the card
 * table wrapped with its total count. An unknown action writes an empty object, {}.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using System.Text;
namespace SmartLogonServer
{
    /// <summary>
    /// getcard 的摘要说明
    /// </summary>
    public class getcard : HttpBaseForNet
    {
        public override void PostDataAndResponse(Dictionary<object, object> DataFromWeb, HttpContext context)
        {
            // This local variable shadows the inherited username field, so every username below is
            // the body's value; groupname is still the inherited field.
            string username = GetParam("username");
            string actiontype = GetParam("action");
            Dictionary<string, string> data = new Dictionary<string, string>();
            // A missing or empty username or action answers {"result":"false"}. So does a body
            // that failed to parse, where GetParam gives "".
            if (username == "" || actiontype == "")
            {
                data.Add(@"result", "false");
                context.Response.Write(JsonConvert.SerializeObject(data));
                return;
            }
            // Lower-cased so that "Add", "ADD" and "add" all match.
            string action = actiontype.ToLower();
            string CardNo = GetParam("CardNo");
            string CardName = GetParam("CardName");
            string CardPhone = GetParam("CardPhone");
            string CardID = GetParam("CardID");
            string CardAddr = GetParam("CardAddr");
            string ADuser = GetParam("ADUserName");
            string ADpwd = GetParam("ADpwd");
            string GroupID = GetParam("CardGroupID");
            int group = 0;
            // A missing or non-numeric CardGroupID becomes 0 and is sent on as the string "0".
            int.TryParse(GroupID, out group);
            switch (action)
            {
                case "add":
                    // Each write action needs a non-empty CardNo, or it answers false without
                    // touching the database.
                    if (CardNo == "")
                    {
                        data.Add(@"result", "false");
                        break;
                    }
                    // A new card takes the inherited groupname and the username from the body.
                    if (DBSvr.DBConn.Card_AddNew(CardNo, CardName, CardPhone, CardID, CardAddr, GetStr(groupname), GetStr(username), group.ToString(), GetStr(ADuser), GetStr(ADpwd)))
                    {
                        data.Add(@"result", "true");
                    }
                    else
                    {
                        data.Add(@"result", "false");
                    }
                    break;
                case "edit":
                    if (CardNo == "")
                    {
                        data.Add(@"result", "false");
                        break;
                    }
                    if (DBSvr.DBConn.Card_AddEdit(CardNo, CardName, CardPhone, CardID, CardAddr, GetStr(username), group.ToString(), GetStr(ADuser), GetStr(ADpwd)))
                    {
                        // After a successful edit, ComputerCard_UpdateCardInfo is called for this
                        // card; its return value does not change the reply.
                        DBSvr.DBConn.ComputerCard_UpdateCardInfo(CardNo);
                        data.Add(@"result", "true");
                    }
                    else
                    {
                        data.Add(@"result", "false");
                    }
                    break;
                case "delete":
                    if (CardNo == "")
                    {
                        data.Add(@"result", "false");
                        break;
                    }
                    if (DBSvr.DBConn.Card_Delete(CardNo))
                    {
                        data.Add(@"result", "true");
                    }
                    else
                    {
                        data.Add(@"result", "false");
                    }
                    break;
                case "getall":
                    string CountperPage = GetParam("CountperPage");
                    string pagestr = GetParam("Page");
                    int CountP = 20;
                    int page = 1;
                    // TryParse writes 0 on failure, so the defaults are restored: 20 per page,
                    // page 1.
                    if (!int.TryParse(CountperPage, out CountP)) { CountP = 20; }
                    if (!int.TryParse(pagestr, out page)) { page = 1; }
                    int count = 0;
                    // The offset is (page - 1) * CountP: Page 3 with CountperPage 20 gives offset
                    // 40, and Page 0 gives -20. The five empty strings go to Card_GetTopRecord as
                    // its other arguments.
                    string getData = DataTableToJsonWithJsonNet(DBSvr.DBConn.Card_GetTopRecord(username, "", "", "", "", "", out count, CountP, (page - 1) * CountP), count);
                    context.Response.Write(getData);
                    // Returns here so that the data dictionary is not written after the table.
                    return;
                default:
                    break;
            }

            // Add, edit, delete and unknown actions all end here; data is empty only for an
            // unknown action.
            context.Response.Write(JsonConvert.SerializeObject(data));
        }
        
    }
}
