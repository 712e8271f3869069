/*
 * Sets or clears the pinned-to-top flag of a web news item and answers with {"result": bool}.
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
    public class webnewspushtop : HttpBase
    {
        public webnewspushtop():base(true)
        {

        }

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool result = false;
            string id = context.Request.Params["id"];
            string pushtop = context.Request.Params["PushTop"];
            int sid = 0;
            bool istop = false;
            // Both id and PushTop are required; if either is missing, nothing is written.
            if (id == null || pushtop==null)
                return;
            Int32.TryParse(id,out sid);
            // "true" in any case pins the item. Any other text, such as "1", parses as false and
            // unpins it.
            Boolean.TryParse(pushtop, out istop);
            result = DBConn.WebNews_pushtop(sid,istop);
            Dictionary<string, bool> resultInfo = new Dictionary<string, bool>();
            resultInfo.Add("result", result);
            context.Response.Write(JsonConvert.SerializeObject(resultInfo));
        }
    }
}
