/*
 * Creates a booking from POST parameters and replies with JSON holding the result, whether the
 * booking needs checking, and the new booking code. Nothing happens unless DBSvr.DBConn.V1 passes.
 * Admins book for the card number given in the request; everyone else books for the card stored in
 * the session.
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


    public class bookingsave : HttpBase
    {
        public bookingsave() : base(true)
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
            string date = context.Request.Params["date"];
            string timeid = context.Request.Params["timeid"];
            string timeindex = context.Request.Params["timeindex"];
            string timestart = context.Request.Params["timestart"];
            string timeend = context.Request.Params["timeend"];
            string cardno = context.Request.Params["cardno"];

            string srccard = "";
            string startdate = context.Request.Params["startdate"];
            string starttime = context.Request.Params["starttime"];
            string enddate = context.Request.Params["enddate"];
            string endtime = context.Request.Params["endtime"];

            // A missing card number for admins, or a missing session card for other users, ends
            // the request with an empty body.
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
            // No startdate parameter selects the slot form. Here timeid and timeindex go through
            // Convert.ToInt32, which gives 0 for null but throws on non-numeric text.
            if (startdate == null)
            {
                result = DBSvr.DBConn.BookingAdd(srccard, deviceid,
                     date, Convert.ToInt32(timeid), Convert.ToInt32(timeindex), timestart, timeend, 1,username,isAdmin,out newbookingcode,out needcheck);
            }
            else
            {
                // In the range form, date and time are joined with a space, e.g. startdate D and
                // starttime 08:30 give 'D 08:30'.
                result = DBSvr.DBConn.BookingAdd(srccard, deviceid, startdate, startdate + " " + starttime, enddate + " " + endtime,1,username,isAdmin, out newbookingcode,out needcheck);
            }
            Dictionary<string, object> r = new Dictionary<string, object>();
            r.Add("result", result);
            r.Add("Needcheck", needcheck);
            r.Add("bookingcode", newbookingcode);
            context.Response.Write(JsonConvert.SerializeObject(r));
        }
    }
}
