/*
 * Returns the UI-related system parameters as one JSON object whose result is always true. Each
 * value is read through SysParam_Get with a key and a second argument. For img that argument is
 * Images/logoui.bmp, the same path savesysparam stores after an image upload.
 */
using System.Collections.Generic;
using System.Web;

namespace SmartLogonServer
{
    /// <summary>
    /// getsysparam 的摘要说明
    /// </summary>
    public class getsysparam : HttpBase
    {
        #region method
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            Dictionary<string, object> dr = new Dictionary<string, object>();
            dr.Add("result", true);
            dr.Add("advalue", DBSvr.DBConn.SysParam_Get("advalue", "AD"));
            dr.Add("line1", DBSvr.DBConn.SysParam_Get("line1", "smartcard Logon"));
            dr.Add("line2", DBSvr.DBConn.SysParam_Get("line2", "MIREVIK"));
            dr.Add("uipwd", DBSvr.DBConn.SysParam_Get("uipwd", "0"));
            dr.Add("outoftime", DBSvr.DBConn.SysParam_Get("outoftime", "0"));
            dr.Add("outofcard", DBSvr.DBConn.SysParam_Get("outofcard", "0"));
            dr.Add("img", DBSvr.DBConn.SysParam_Get("img", "Images/logoui.bmp"));
            context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(dr));
        }
        #endregion
    }
}
