/*
 * Adds, deletes or updates a rule, depending on the edit parameter, and answers with {"result":
 * bool}. Add uses the rule name. Delete and update use the numeric id.
 */
using System;
using System.Collections.Generic;
using DBSvr;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class RulesEdit : HttpBase
    {
        public RulesEdit():base(true)
        {

        }

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool result = false;
            string edit = context.Request.Params["edit"];
            string id = context.Request.Params["id"];
            string rulename = context.Request.Params["rulename"];
            string selectmode = context.Request.Params["selectmode"];
            string starttime = context.Request.Params["starttime"];
            string endtime = context.Request.Params["endtime"];
            string span = context.Request.Params["span"];

            // The text "false" means no existing rule is being edited, so a new rule is added. The
            // id is not used in this case.
            if (edit.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                // ToString on these strings gives the same values; each parameter must be present,
                // or the call throws.
                result = DBConn.Rules_Add(rulename.ToString(), selectmode.ToString(),  span.ToString(), starttime.ToString(), endtime.ToString() );
            }
            else if (edit.Equals("delete", StringComparison.OrdinalIgnoreCase))
            {
                // If id is not a number it parses to 0, and rule 0 is what gets deleted.
                int sid = 0;
                Int32.TryParse(id,out sid);
                result = DBConn.Rules_Del(sid);
            }
            else
            {
                // Any edit value other than "false" or "delete" counts as an update.
                int sid = 0;
                Int32.TryParse(id, out sid);
                // Only the add call takes rulename. The update call changes the rule found by its
                // numeric id, using the other four fields.
                result = DBConn.Rules_Edit(sid, selectmode.ToString(), span.ToString(), starttime.ToString(),endtime.ToString());
            }
            Dictionary<string, bool> resultInfo = new Dictionary<string, bool>();
            resultInfo.Add("result", result);
            context.Response.Write(JsonConvert.SerializeObject(resultInfo));
        }
    }
}
