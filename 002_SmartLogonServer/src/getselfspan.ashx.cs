/*
 * Builds the day timeline for one computer on one date, as blocked, booked and suggested spans
 * with millisecond timestamps. The computer's rule gives the bookable window, and everything
 * outside it is blocked. Existing bookings are marked as booked, and one 30-minute suggestion is
 * placed in the first gap that fits. The span list is serialized to a JSON string and sent inside
 * a second JSON object, together with the window's start and end.
 */
namespace SmartLogonServer
{
    #region 必要的名域导入
    using System.Collections.Generic;
    using System.Web;
    using Newtonsoft.Json;
    using System.Runtime.Serialization.Json;
    using System.IO;
    using System.Data;
#endregion
    
    public class getselfspan : HttpBase
    {
        public getselfspan() : base(true)
        {
        }
       
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            string deviceid = context.Request.Params["deviceid"];
            string logdate = context.Request.Params["date"];

            
            int ruleid = DBSvr.DBConn.GetComputerRuleID(deviceid);

            string startstr;
            string endstr;
            DBSvr.DBConn.GetRuleTime(ruleid, out startstr, out endstr);




            DataTable dtallData = DBSvr.DBConn.Booking_GetRecordByDeviceID(deviceid, logdate);
            List<selfrulespan> allSpans = new List<selfrulespan>();

            int ret = DBSvr.DBConn.GetBookingStatus(ruleid, logdate, isAdmin);

            // Status 3 from GetBookingStatus blocks the whole rule window as one span.
            if (ret == 3)
            {
                allSpans.Add(new selfrulespan(1, logdate + " " + startstr, logdate + " " + endstr, "不可预约"));
            }

                if (dtallData != null)
                {
                    allSpans.Add(new selfrulespan(1, logdate + " 00:00", logdate + " " + startstr, "不可预约"));
                    int ihastoday = 1;
                    foreach (DataRow dr in dtallData.Rows)
                    {
                        allSpans.Add(new selfrulespan(ihastoday, dr.Field<string>("StartTime"), dr.Field<string>("EndTime"), "已预约"));
                        ihastoday++;
                    }

                    allSpans.Add(new selfrulespan(1, logdate + " " + endstr, logdate + " 23:59", "不可预约"));




                    allSpans.Sort((a, b) => a.start.CompareTo(b.start));
                    int total = allSpans.Count;
                    // total is taken before any insert, and the loop stops at the first fit, so at
                    // most one suggestion is added. For example, a window of 08:00-18:00 with one
                    // booking at 08:00-09:00 sorts to 00:00-08:00, 08:00-09:00, 18:00-23:59. The
                    // gap from 09:00 to 18:00 is at least 1,800,000 ms, so a 09:00-09:30
                    // suggestion is added.
                    for (int i = 1; i < total; i++)
                    {
                        // Casting to long before subtracting lets overlapping neighbours give a
                        // negative gap instead of wrapping around as unsigned values would.
                        long num = (long)allSpans[i].start - (long)allSpans[i - 1].end;
                        long share = 30 * 60 * 1000;
                        if (share <= num)
                        {
                            allSpans.Add(new selfrulespan(allSpans[i - 1].end));
                            break;
                        }

                    }



                }
                else
                {
                    allSpans.Add(new selfrulespan(1, logdate + " 00:00", logdate + " " + startstr, "不可预约"));
                    allSpans.Add(new selfrulespan(1, logdate + " " + endstr, logdate + " 23:59", "不可预约"));

                    // With no booking table, the suggestion simply starts at the window's opening
                    // time.
                    allSpans.Add(new selfrulespan(logdate + " " + startstr));
                }

            using (MemoryStream ms = new MemoryStream())
            {
                //定义一个  DataContractJsonSerializer  对象；   
                DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(List<selfrulespan>));
                //序列化成  json  并保存到  MemoryStream  流中；   
                jsonSerializer.WriteObject(ms, allSpans);
                ms.Position = 0;
                using (StreamReader sr = new StreamReader(ms))
                {
                    string jsonString = sr.ReadToEnd();

                    Dictionary<string, object> r = new Dictionary<string, object>();
                    r.Add("result", true);
                    // data holds the span list as a JSON string, so the client has to parse it a
                    // second time.
                    r.Add("data", jsonString);
                    r.Add("start", startstr);
                    r.Add("end", endstr);
                    context.Response.Write(JsonConvert.SerializeObject(r));



                }

            }

        }
    }
}
