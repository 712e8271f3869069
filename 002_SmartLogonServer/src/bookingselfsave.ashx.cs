/*
 * Creates a booking from a free start and end time sent by POST. It applies the same V1 check and
 * card selection as the slot booking handler, and returns result, Needcheck and bookingcode as
 * JSON.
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


    public class bookingselfsave : HttpBase
    {
        public bookingselfsave() : base(true)
        {
        }

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
                if (!DBSvr.DBConn.V1())
                {
                    return;
                }

            bool result = false;
            string deviceid = context.Request.Params["deviceid"];
            string starttime = context.Request.Params["starttime"];
            string endtime = context.Request.Params["endtime"];
            string cardno = context.Request.Params["cardno"];

            string srccard = "";

            // Admins must name the card in the cardno parameter, while others use the session
            // card; either value missing ends the request with no body.
            if (isAdmin)
            {
                if (cardno == null)
                {
                    return;
                }
                srccard = cardno.ToString();
            }
            else
            {
                Object srccardvalue = context.Session["cardno"];
                if (srccardvalue == null)
                {
                    return;
                }
                srccard = srccardvalue.ToString();
            }

            string newbookingcode = "";
            bool needcheck;
                // starttime and endtime are passed on exactly as received, with no parsing or
                // joining here.
                result = DBSvr.DBConn.BookingAdd(srccard, deviceid,
starttime, endtime, 1, username,isAdmin, out newbookingcode,out needcheck);
            Dictionary<string, object> r = new Dictionary<string, object>();
            r.Add("result", result);
            r.Add("Needcheck", needcheck);
            r.Add("bookingcode", newbookingcode);
            context.Response.Write(JsonConvert.SerializeObject(r));
        }
    }
}
