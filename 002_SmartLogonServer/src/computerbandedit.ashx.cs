/*
 * Handles a posted change to computer band links, chosen by mode. It can add or delete a main
 * computer, add sub computers under one, or remove the link between a computer and a main
 * computer, and then replies {"result": ...} with the boolean from the database call.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    /// <summary>
    /// computerbandedit 的摘要说明
    /// </summary>
    public class computerbandedit : HttpBase
    {

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool result = false;
            string mode = context.Request.Params[@"mode"];
            string computercode = context.Request.Params[@"computerid"];
            // Matching is case-sensitive. A missing mode (null) or an unknown one reaches default,
            // and the reply is {"result":false}.
            switch (mode)
            {
                case "addmain":
                     result = DBSvr.DBConn.ComputerBand_AddMainpc(computercode);
                    break;
                case "deletemain":
                     result = DBSvr.DBConn.ComputerBand_DeleteMainpc(computercode);
                    break;
                case "addsub":
                    // subids reaches the database call as one raw string and is not split here.
                    string subcodes = context.Request.Params[@"subids"];
                    result = DBSvr.DBConn.ComputerBand_Addsubpc(computercode,subcodes);
                    break;
                case "deleteband":
                    // deleteband uses both computerid and mainid.
                    string maincode = context.Request.Params[@"mainid"];
                    result = DBSvr.DBConn.ComputerBand_removepc(computercode, maincode);
                    break;
                default:
                    break;
            }
            Dictionary<string, bool> data = new Dictionary<string, bool>();
            data.Add(@"result", result);
            context.Response.Write(JsonConvert.SerializeObject(data));

        }
    }
}
