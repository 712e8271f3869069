/*
 * Handles a POST that stores the outoftime and outofcard settings for one computer through
 * Computer_LockEdit and replies with {"result": bool}.
 */
using System.Collections.Generic;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class ComputerLockEdit : HttpBase
    {
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            //读取内容，返回确认结果
            bool success = false;

            string computerid = context.Request.Params["ComputerID"];
            string outoftime = context.Request.Params["outoftime"];
            string outofcard = context.Request.Params["outofcard"];

            // All three parameters are required. A missing one ends the request with an empty
            // response.
            if (computerid == null)
            {
                return;
            }

            if (outoftime == null)
            {
                return;
            }

            if (outofcard == null)
            {
                return;
            }

            // The values are passed on as the strings received; no numeric parsing happens here.
            success = DBSvr.DBConn.Computer_LockEdit(
                computerid,
                outoftime, outofcard
                );

            Dictionary<string, bool> ret = new Dictionary<string, bool>();
            ret.Add("result", success);

            context.Response.Write(JsonConvert.SerializeObject(ret));
        }
    }
}
