/*
 * Reads or saves the exception dates of a rule. The mode parameter selects the action. "info"
 * returns the Saturday and Sunday flags and the date and white lists. "save" stores the values
 * posted for them. Mode matching ignores case, and any other mode writes nothing.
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
    public class RuleExceptDate:HttpBase
    {
        public RuleExceptDate():base(true)
        {
        }
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool result = false;
            string ID = context.Request.Params["RuleID"];
            string mode = context.Request.Params["mode"];
            // Here the rule's stored settings are read into the out values and all of them are
            // returned, together with the database result.
            if (mode.Equals("info", StringComparison.OrdinalIgnoreCase))
            {
                bool sat, sun;
                string dates, whites;
                result = DBConn.GetExceptDate(ID, out sat, out sun, out dates, out whites);
                Dictionary<string, object> dataInfo = new Dictionary<string, object>();
                dataInfo.Add("result", result);
                dataInfo.Add("sat", sat);
                dataInfo.Add("sun",sun);
                dataInfo.Add("dates", dates);
                dataInfo.Add("whites", whites);
                context.Response.Write(JsonConvert.SerializeObject(dataInfo));
            }
            // This test is separate, not an else, but a mode cannot equal both "info" and "save",
            // so only one branch runs.
            if (mode.Equals("save", StringComparison.OrdinalIgnoreCase))
            {
                string SSat = context.Request.Params["sat"];
                string SSun = context.Request.Params["sun"];
                string Sdates = context.Request.Params["dates"];
                string Swhites = context.Request.Params["whites"];
                bool Boolsat, Boolsun;
                // Boolean.TryParse accepts "true" or "false" in any case. Anything else, including
                // a missing value, gives false.
                Boolean.TryParse(SSat, out Boolsat);
                Boolean.TryParse(SSun, out Boolsun);
                // The dates and whites strings are passed through without checks.
                result = DBConn.SetExceptDate(ID, Boolsat, Boolsun, Sdates, Swhites);
                Dictionary<string,object> dataInfo = new Dictionary<string,object>();
                dataInfo.Add("result", result);
                context.Response.Write(JsonConvert.SerializeObject(dataInfo));
            }

        }
    }
}
