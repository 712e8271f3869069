/*
 * Handles a POST that updates a computer's booking rule settings and answers with a JSON object
 * holding only the boolean result.
 */
namespace SmartLogonServer
{
#region 必要的名域导入
    using System.Collections.Generic;
    using System.Web;
    using System.Web.SessionState;
    using Newtonsoft.Json;
#endregion

    public class ComputerRuleEdit : HttpBase
    {
        public ComputerRuleEdit() : base(true)
        {
        }

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {

            bool result = false;
            string ComputerID = context.Request.Params["ComputerID"];
            string RuleDays = context.Request.Params["RuleDays"];
            string RuleID = context.Request.Params["RuleID"];
            string needcheck = context.Request.Params["needcheck"];
            string codelogoncheck = context.Request.Params["codelogon"];

            int numday = 0;
            int numrule = 0;
            int numneedcheck = 0;
            int numcodecheck = 1;

            // Any missing or non-numeric value falls back to a default: 7 for RuleDays, 1 for
            // RuleID, 0 for needcheck and 1 for codelogon. TryParse zeroes its output on failure,
            // so these resets are needed.
            if (!int.TryParse(RuleDays, out numday))
            {
                numday = 7;
            }
            if (!int.TryParse(RuleID, out numrule))
            {
                numrule = 1;
            }

            if (!int.TryParse(needcheck, out numneedcheck))
            {
                numneedcheck = 0;
            }

            if (!int.TryParse(codelogoncheck, out numcodecheck))
            {
                numcodecheck = 1;
            }

            // ComputerID is passed through unparsed and is null when the parameter is absent.
            result = DBSvr.DBConn.Computer_EditRule(ComputerID, numday, numrule,numneedcheck,numcodecheck);
            Dictionary<string, bool> r = new Dictionary<string, bool>();
            r.Add("result", result);
            context.Response.Write(JsonConvert.SerializeObject(r));
        }
    }
}
