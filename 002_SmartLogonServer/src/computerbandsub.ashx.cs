/*
 * Answers a GET with the rows from ComputerSubBand_GetTop for the mainpccode parameter, as a bare
 * JSON array; without that parameter the body stays empty.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    /// <summary>
    /// computerbandsub 的摘要说明
    /// </summary>
    public class computerbandsub : HttpBase
    {

        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            string mainpccode = context.Request.Params[@"mainpccode"];
            if (mainpccode == null) { return; }
            string getData = DataTableToJsonWithJsonNet(DBSvr.DBConn.ComputerSubBand_GetTop(mainpccode), -1);
            context.Response.Write(getData);
        }
    }
}
