/*
 * Returns, as JSON, the cards linked to the computerid request parameter, passing -1 as the count.
 * Without that parameter, nothing is written.
 */
using System.Web;

namespace SmartLogonServer
{
    public class ComputerCard : HttpBase
    {
        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            string computerid = context.Request.Params["computerid"];
            if (computerid == null) return;
            string str = DataTableToJsonWithJsonNet(DBSvr.DBConn.ComputerCard_GetCards(computerid), -1);
            context.Response.Write(str);
        }
    }
}
