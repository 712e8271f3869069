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
            string temp = context.Request.Params[@"ComputerID"];
            string temp2 = context.Request.Params[@"CardNo"];
            string temp3 = context.Request.Params[@"AccessMode"];
            result = DBSvr.DBConn.ComputerCard_EditAccessMode(temp, temp2, temp3);
            Dictionary<string, bool> data = new Dictionary<string, bool>();
            data.Add(@"result", result);
            context.Response.Write(JsonConvert.SerializeObject(data));
        }
    }
}
