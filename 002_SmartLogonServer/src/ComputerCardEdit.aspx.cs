/*
 * Serves a POST that links cards or card groups to a computer with an access mode, and replies
 * with {"result": true|false}.
 */
using System.Collections.Generic;
using System.Web;
using DBSvr;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class ComputerCardEdit : HttpBase
    {
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool IsOK = false;
            string mode = context.Request.Params["mode"];
            string cards = context.Request.Params["cards"];
            string computerid = context.Request.Params["computerid"];
            string accessmode = context.Request.Params["accessmode"];
            if (mode == null) return;
            if (cards == null) return;
            // The cards arrive as one '#'-separated string, e.g. "A1#B2" becomes ["A1","B2"]. An
            // empty string produces one empty entry.
            string[] cardarry = cards.Split(new char[] {'#'});
            // The value "card", in any case, links the listed cards. Any other mode passes the
            // entries to ComputerCard_AddGroup as groups.
            if (mode.Equals("card", System.StringComparison.OrdinalIgnoreCase))
            {
                
                IsOK = DBConn.ComputerCard_Add(computerid, cardarry, username,accessmode);
            }
            else
            {
                IsOK = IsOK = DBConn.ComputerCard_AddGroup(computerid, cardarry, username, accessmode);
            }

            
            
            

            Dictionary<string, bool> result = new Dictionary<string, bool>();
            result.Add("result", IsOK);
            context.Response.Write(JsonConvert.SerializeObject(result));
        }
    }
}
