/*
 * Answers a GET with every row returned by Admin_GetAll, serialized as a bare JSON array because
 * no total is passed.
 */
using System.Linq;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    /// <summary>
    /// adminmanage 的摘要说明
    /// </summary>
    public class adminmanage : HttpBase
    {

        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            string getData = DataTableToJsonWithJsonNet(DBSvr.DBConn.Admin_GetAll());
            // The StringBuilder only holds getData before writing, so the output is exactly that
            // JSON.
            System.Text.StringBuilder localStr = new System.Text.StringBuilder();
            localStr.Append(getData);
            context.Response.Write(localStr.ToString());
        }
    }
}
