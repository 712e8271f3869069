/*
 * Stores a registration code sent in the descode parameter and answers with {"result": bool}.
 */
using System.Collections.Generic;
using DBSvr;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class setdescode : HttpBase
    {
        public setdescode()
            : base(true)
        {
        }
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool result = false;
            string descode = context.Request.Params["descode"];
            // Without descode the database is not called and the reply is {"result": false}.
            if (descode != null)
            {
                result = DBConn.Register_Inputdes(descode);
            }

            Dictionary<string, bool> resultInfo = new Dictionary<string, bool>();
            resultInfo.Add("result", result);
            context.Response.Write(JsonConvert.SerializeObject(resultInfo));

        }
    }
}
