/*
 * Lists the bookable time slots of one computer's rule for a given date as a JSON array. Each rule
 * row becomes a rulespan whose status comes from GetBookingStatus for that device, date and slot,
 * plus the caller's admin flag.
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
    
    public class getspan : HttpBase
    {
        public getspan() : base(true)
        {
        }
       
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
           
            string deviceid = context.Request.Params["deviceid"];
            string logdate = context.Request.Params["date"];
            int ruleid = DBSvr.DBConn.GetComputerRuleID(deviceid);
            DataTable dt = DBSvr.DBConn.GetRuleSpan(ruleid);
            List<rulespan> spans = new List<rulespan>();

            // Row values are passed as objects and converted in the rulespan constructor; RuleStat
            // is handed to the status lookup rather than used directly.
            foreach (DataRow dr in dt.Rows)
            {
                spans.Add(new rulespan(
                    dr.Field<object>("RuleID"),
                    dr.Field<object>("RuleIndex"),
                    dr.Field<string>("RuleStart"),
                    dr.Field<string>("RuleEnd"),
                    DBSvr.DBConn.GetBookingStatus(deviceid,logdate,
                    dr.Field<object>("RuleID"),
                    dr.Field<object>("RuleIndex"),
                    dr.Field<string>("RuleStart"),
                    dr.Field<string>("RuleEnd"), dr.Field<object>("RuleStat"),isAdmin)
                    ));


            }

            using (MemoryStream ms = new MemoryStream())
            {
                //定义一个  DataContractJsonSerializer  对象；   
                DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(List<rulespan>));
                //序列化成  json  并保存到  MemoryStream  流中；   
                jsonSerializer.WriteObject(ms, spans);
                ms.Position = 0;
                using (StreamReader sr = new StreamReader(ms))
                {
                    string jsonString = sr.ReadToEnd();

                    // Unlike getselfspan, the array itself is the whole response, with no wrapping
                    // object.
                    context.Response.Write(jsonString);


                }

            }

        }
    }
}
