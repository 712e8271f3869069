/*
 * Returns, as JSON, the computers linked to one news item, selected by the newsid request
 * parameter.
 */
using DBSvr;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class NewsComputer:HttpBase
    {
         public NewsComputer():base(true)
        {

        }
         public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
         {
             string newsid = context.Request.Params["newsid"];
             // Without newsid the response body is left empty.
             if (newsid == null)
                 return;
             
             // -1 is passed where the paged handlers pass a total row count.
             string jsonStr = this.DataTableToJsonWithJsonNet(DBConn.News_GetPCs(newsid), -1);
             context.Response.Write(jsonStr);
         }
    }
}
