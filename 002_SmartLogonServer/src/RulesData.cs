/*
 * Reads or saves the share start and end dates of a rule, chosen by the mode parameter ("share" or
 * "saveshare", case ignored). The reply is JSON.
 */
using System;
using System.Collections.Generic;
using DBSvr;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class RulesData:HttpBase
    {
        public RulesData():base(true)
        {
        }
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool result = false;
            string mode = context.Request.Params["mode"];
            string ID= context.Request.Params["id"];
            int iID;
            // A missing or non-numeric id parses to 0, and that value is still passed to the
            // database calls.
            int.TryParse(ID, out iID);
            // "share" returns the stored dates along with the database result.
            if (mode.Equals("share", StringComparison.OrdinalIgnoreCase))
            {
                
                string startdate, enddate;

                // startdate and enddate are out values, so they are always assigned before they go
                // into the reply.
                result = DBConn.GetOneShareDetail(iID, out startdate, out enddate);
                Dictionary<string, object> dataInfo = new Dictionary<string, object>();
                dataInfo.Add("result", result);
                dataInfo.Add("startdate", startdate);
                dataInfo.Add("enddate", enddate);
                
                context.Response.Write(JsonConvert.SerializeObject(dataInfo));
            }
            // "saveshare" stores the posted dates as strings, without checks here.
            if (mode.Equals("saveshare", StringComparison.OrdinalIgnoreCase))
            {


                // The dates are passed through in whatever format the client sends.
                string startdate = context.Request.Params["startdate"];
                string enddate= context.Request.Params["enddate"];

                result = DBConn.SetOneShareDetail(iID,startdate,enddate);
                Dictionary<string, object> dataInfo = new Dictionary<string, object>();
                dataInfo.Add("result", result);

                context.Response.Write(JsonConvert.SerializeObject(dataInfo));
            }
            
            
            
           
            
           

        }
      
    }
}
