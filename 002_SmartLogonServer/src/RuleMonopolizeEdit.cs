/*
 * Sets one exclusive-use detail of a rule and answers with {"result": bool}.
 */
using System.Collections.Generic;
using DBSvr;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class RuleMonopolizeEdit : HttpBase
    {
        public RuleMonopolizeEdit()
            : base(true)
        {
        }

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool result = false;
            string ID = context.Request.Params["RuleID"];
            string index = context.Request.Params["RuleIndex"];
            string stat = context.Request.Params["RuleStat"];
            // The rule ID, index and state are passed on as raw request strings, with no parsing
            // or null checks here.
            result = DBConn.SetOneMonopolizeDetail(ID, index,stat);
            Dictionary<string, object> dataInfo = new Dictionary<string, object>();
            dataInfo.Add("result", result);
            context.Response.Write(JsonConvert.SerializeObject(dataInfo));
        }
    }
}
