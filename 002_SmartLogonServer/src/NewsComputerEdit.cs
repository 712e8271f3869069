/*
 * Links a set of computers to a news item in one POST and answers with {"result": bool}.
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
    public class NewsComputerEdit : HttpBase
    {
        public NewsComputerEdit():base(true)
        {

        }

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool result = false;
            string mode = context.Request.Params["mode"];
            string newsid = context.Request.Params["newsid"];
            string computers = context.Request.Params["computers"];
            // Without newsid nothing is written to the response.
            if (newsid == null)
                return;

            // The IDs arrive joined by '#': "3#7#9" gives ["3","7","9"].
            string[] computerids = computers.Split('#');
            // result starts false, so the OR leaves exactly the value returned by
            // News_AddComputers.
            result = result| DBConn.News_AddComputers(newsid, computerids);
            Dictionary<string, bool> resultInfo = new Dictionary<string,bool>();
            resultInfo.Add("result", result);
            context.Response.Write(JsonConvert.SerializeObject(resultInfo));
        }

    }
}
