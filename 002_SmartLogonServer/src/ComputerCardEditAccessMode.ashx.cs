/*
 * Passes the posted ComputerID, CardNo and AccessMode unparsed to ComputerCard_EditAccessMode and
 * writes back {"result":true} or {"result":false}.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    /// <summary>
    /// ComputerCardEditAccessMode 的摘要说明
    /// </summary>
    public class ComputerCardEditAccessMode : HttpBase
    {

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool result = false;
            // Any of these three parameters is null when the request lacks it.
            string computerid = context.Request.Params[@"ComputerID"];
            string cardno = context.Request.Params[@"CardNo"];
            string accessmode = context.Request.Params[@"AccessMode"];
            result = DBSvr.DBConn.ComputerCard_EditAccessMode(computerid, cardno, accessmode);
            Dictionary<string, bool> data = new Dictionary<string, bool>();
            data.Add(@"result", result);
            context.Response.Write(JsonConvert.SerializeObject(data));
        }
    }
}
