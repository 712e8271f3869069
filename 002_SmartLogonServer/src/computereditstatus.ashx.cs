/*
 * Sets a computer's booking status from the BookStatus POST value and reports the boolean result
 * as JSON.
 */
namespace SmartLogonServer
{
    #region 必要的名域导入
    using System.Collections.Generic;
    using System.Web;
    using System.Web.SessionState;
    using Newtonsoft.Json;
    #endregion


    public class computereditstatus : HttpBase
    {
        public computereditstatus() : base(true)
        {
        }

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {

            bool result = false;
            string ComputerID = context.Request.Params["ComputerID"];
            string StatusCode = context.Request.Params["BookStatus"];
            int newstat = 0;
            // A missing or non-numeric BookStatus becomes 0 through TryParse, so it is still sent
            // on as status 0.
            int.TryParse(StatusCode, out newstat);
            result = DBSvr.DBConn.Computer_EditStatus(ComputerID,  newstat);
            Dictionary<string, bool> r = new Dictionary<string, bool>();
            r.Add("result", result);
            context.Response.Write(JsonConvert.SerializeObject(r));
        }
    }
}
