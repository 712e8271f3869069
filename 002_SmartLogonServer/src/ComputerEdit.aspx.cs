/*
 * Serves a POST that adds, edits or deletes a computer record using form fields, and replies with
 * {"result": true|false}. The Edit field chooses the branch: "True" edits, "delete" deletes, and
 * any other value adds. Edit and add receive the same arguments, including the parsed PC group
 * number and the inherited username.
 */
using System.Collections.Generic;
using System.Web;
using DBSvr;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class ComputerEdit : HttpBase
    {
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool IsOK = false;
            string IsEdit = context.Request.Params["Edit"];
            string computerid = context.Request.Params["ComputerID"];
            string group = context.Request.Params["ComputerGroup"];
            string computername = context.Request.Params["ComputerName"];
            // username1 holds the computer's login name from the form; the inherited username is
            // passed separately as the last argument.
            string username1 = context.Request.Params["ComputerUserName"];
            string pwd = context.Request.Params["ComputerUserPwd"];
            string domain = context.Request.Params["ComputerDomain"];
            string pcdomain = context.Request.Params["PCDomain"];
            string memo = context.Request.Params["ComputerMemo"];
            string pcgroup = context.Request.Params["PCGroupID"];

            int _pcgroup = 0;
            
            // A missing or non-numeric PCGroupID becomes group 0.
            int.TryParse(pcgroup, out _pcgroup);

            // The comparison ignores case, so "TRUE" and "true" also choose the edit branch.
            if (IsEdit.Equals("True", System.StringComparison.OrdinalIgnoreCase))
            {
                IsOK = DBConn.Computer_AddEdit(computerid, pcdomain, group, computername, username1, pwd, domain, memo, _pcgroup, username);
                // This runs after Computer_AddEdit whatever that call returned, and refreshes the
                // computer-card data for this computer id.
                DBConn.ComputerCard_UpdateAll(computerid);
            }
            else if (IsEdit.Equals("delete", System.StringComparison.OrdinalIgnoreCase))
            {
                IsOK = DBConn.Computer_Delete(computerid);
            }
            else
            {
                IsOK = DBConn.Computer_AddNew(computerid, pcdomain, group, computername, username1, pwd, domain, memo, _pcgroup, username);
            }

            Dictionary<string, bool> result = new Dictionary<string, bool>();
            result.Add("result", IsOK);
            context.Response.Write(JsonConvert.SerializeObject(result));
        }
    }
}
