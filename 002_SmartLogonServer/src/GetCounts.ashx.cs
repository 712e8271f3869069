/*
 * Replies with a JSON object of five counts read from DBSvr.DBConn: computers, cards, transferred,
 * waiting for transfer and waiting for deletion. The request data is not read.
 */
using System.Collections.Generic;
using System.Web;
namespace SmartLogonServer
{
    /// <summary>
    /// GetCounts 的摘要说明
    /// </summary>
    public class GetCounts : HttpBase
    {
        #region method
        public override void GetDataAndResponse(string DataFromWeb,HttpContext context)
        {
            Dictionary<string, int> dr = new Dictionary<string, int>();
            dr.Add("computer", DBSvr.DBConn.GetCountComputer());
            dr.Add("card", DBSvr.DBConn.GetCountCard());
            dr.Add("trans", DBSvr.DBConn.GetCountTransfered());
            dr.Add("waittrans", DBSvr.DBConn.GetCountWaitforTransfer());
            dr.Add("waitdelete", DBSvr.DBConn.GetCountWaitforDelete());
            context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(dr));
        }
        #endregion
    }
}
