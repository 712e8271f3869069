/*
 * Serves a POST that adds, edits or deletes a card using form fields, and replies with {"result":
 * true|false}. The Edit field chooses the branch: "True" edits, "delete" deletes, and any other
 * value adds a new card. After a successful edit, the computer-card data for that card number is
 * updated. After a successful delete, that card's links are marked for deletion.
 */
using System.Collections.Generic;
using System.Web;
using DBSvr;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class CardEdit : HttpBase
    {
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool IsOK = false;
            string IsEdit = context.Request.Params["Edit"];
            string cardno = context.Request.Params["CardNo"];
            string holder = context.Request.Params["CardHolderName"];
            string phone = context.Request.Params["CardHolderPhone"];
            string idcard = context.Request.Params["CardHolderID"];
            string addr = context.Request.Params["CardHolderAddr"];
            string group = context.Request.Params["CardGroupID"];

            string OtherName = context.Request.Params["OtherName"];
            string OtherPwd = context.Request.Params["OtherPwd"];

            // The comparison ignores case, so "true" and "TRUE" also choose the edit branch.
            if (IsEdit.Equals("True", System.StringComparison.OrdinalIgnoreCase))
            {
                IsOK = DBConn.Card_AddEdit(cardno, holder, phone, idcard, addr, username, group, OtherName, OtherPwd);
                if (IsOK)
                {
                    // This runs only when Card_AddEdit returned true, so links are refreshed only
                    // for a card whose edit succeeded.
                    DBConn.ComputerCard_UpdateCardInfo(cardno);
                }
            }
            else if (IsEdit.Equals("delete", System.StringComparison.OrdinalIgnoreCase))
            {
                IsOK = DBConn.Card_Delete(cardno);
                if (IsOK)
                {
                    DBConn.ComputerCard_WaitForDel(cardno);
                }
            }
            else
            {
                // Unlike the edit call, the add call also passes the inherited groupname.
                IsOK = DBConn.Card_AddNew(cardno, holder, phone, idcard, addr, groupname, username, group, OtherName, OtherPwd);
            }

            Dictionary<string, bool> result = new Dictionary<string, bool>();
            result.Add("result", IsOK);
            context.Response.Write(JsonConvert.SerializeObject(result));
        }
    }
}
