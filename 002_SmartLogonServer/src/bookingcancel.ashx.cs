/*
 * Cancels a booking by ID for the card held in the session and replies with a JSON object carrying
 * the boolean result.
 */
namespace SmartLogonServer
{
    #region 必要的名域导入
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.SessionState;
    using Newtonsoft.Json;
    #endregion


    public class bookingcancel : HttpBase
    {
        public bookingcancel() : base(true)
        {
        }

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {

            bool result = false;
            Object srccardvalue = context.Session["cardno"];
            // Without a card in session, the handler writes nothing, so the client gets an empty
            // body instead of JSON.
            if (srccardvalue == null)
            {
                return;
            }
            string srccard = srccardvalue.ToString();
            

            string id = context.Request.Params["ID"];
            result = DBSvr.DBConn.BookingCancel(id, srccard);
            Dictionary<string, bool> r = new Dictionary<string, bool>();
            r.Add("result", result);
            context.Response.Write(JsonConvert.SerializeObject(r));
        }
    }
}
