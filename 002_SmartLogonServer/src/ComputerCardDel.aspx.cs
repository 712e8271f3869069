/*
 * Serves a POST that marks one card's link to one computer for deletion through
 * ComputerCard_WaitForDel, and replies with {"result": true|false}.
 */
using System.Collections.Generic;
using System.Web;
using DBSvr;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class ComputerCardDel : HttpBase
    {
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool IsOK = false;
            string card = context.Request.Params["Card"];
            string computerid = context.Request.Params["ComputerID"];
            // If either field is absent, the method returns before writing, so the client gets no
            // result object.
            if (card == null || computerid == null) return;
            IsOK = DBConn.ComputerCard_WaitForDel(computerid,card);

            Dictionary<string, bool> result = new Dictionary<string, bool>();
            result.Add("result", IsOK);
            context.Response.Write(JsonConvert.SerializeObject(result));
        }
    }
}
