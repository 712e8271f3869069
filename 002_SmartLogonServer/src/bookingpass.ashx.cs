/*
 * Lets an admin set the approval value of a booking. The ID and pass parameters go to BookingPass
 * together with the logged-in username, and the reply is a JSON boolean result.
 */
namespace SmartLogonServer
{
    #region 必要的名域导入
    using System.Collections.Generic;
    using System.Web;
    using System.Web.SessionState;
    using Newtonsoft.Json;
    #endregion


    public class bookingpass : HttpBase
    {
        public bookingpass() : base(true)
        {
        }

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {

            bool result = false;
            // Non-admin callers get an empty body.
            if (!isAdmin)
            {
                return;
            }
            string pass = context.Request.Params["pass"];
            string id = context.Request.Params["ID"];
            result = DBSvr.DBConn.BookingPass(id,pass,username);
            Dictionary<string, bool> r = new Dictionary<string, bool>();
            r.Add("result", result);
            context.Response.Write(JsonConvert.SerializeObject(r));
        }
    }
}
