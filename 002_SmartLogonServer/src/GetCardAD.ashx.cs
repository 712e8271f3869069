/*
 * Answers POST requests that carry a JSON body, where the Mode field picks one of four card or
 * account operations, and writes back a JSON object with a result flag and any looked-up values.
 * Before it reads the body, the request must carry both a TimeStamp header and a CHK header, and
 * GetChk must find the timestamp inside the Base64-decoded CHK. If any of these checks fails, the
 * request ends with an empty response body rather than a false result. All lookups and updates go
 * to DBSvr.DBConn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SmartLogonServer
{
    using System;
    using System.Web;
    using System.Collections.Generic;
    using System.IO;
    using System.Web.Script.Serialization;

    /// <summary>
    /// GetCardAD 的摘要说明
    /// </summary>
    public class GetCardAD : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            bool bRes = false;
            string strHeader = "";
            string strChk = "";
            context.Response.ContentType = "text/json";
            HttpRequest request = context.Request;
            // A request that is not a POST gets no body at all. The comparison ignores case.
            if (!request.HttpMethod.Equals("post", StringComparison.OrdinalIgnoreCase))
                return;

            string strTimestamp = request.Headers["TimeStamp"];
            string strCHK = request.Headers["CHK"];
            if (strTimestamp == null || strCHK == null)
                return;
            strHeader = strTimestamp;
            strChk = strCHK;
            // Example: TimeStamp 1234 passes when CHK decodes to any ASCII text that contains
            // 1234.
            if(!GetChk(strHeader,strChk))
                return;
            Dictionary<string, string> sdlist = new Dictionary<string, string>();

            // An absent or empty body stops here, before deserialization.
            if (request.InputStream == null || request.InputStream.Length <= 0)
                return;
            StreamReader reader = new StreamReader(request.InputStream);
            string strGet;
            strGet = reader.ReadToEnd();
            Dictionary<object, object> dicJsonToObject;
            // Values are kept as objects, so ToString below turns JSON numbers and strings alike
            // into text.
            dicJsonToObject = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<object, object>>(strGet);
            string strMode="";
            string strCardNo="";
            string strUIDFormat="";
            string strUserName = "";
            string strNewPwd = "";
            // A missing field leaves its string empty. Only Mode is required, and that is checked
            // after all fields are read.
            object objMode = dicJsonToObject.ContainsKey("Mode") ? dicJsonToObject["Mode"] : null;
            if (objMode != null)
            {
                strMode = objMode.ToString();
            }
            object objValue = dicJsonToObject.ContainsKey("CardNo") ? dicJsonToObject["CardNo"] : null;
            if (objValue != null)
            {
                strCardNo = objValue.ToString();
            }
            objValue = dicJsonToObject.ContainsKey("UserName") ? dicJsonToObject["UserName"] : null;
            if (objValue != null)
            {
                strUserName =objValue.ToString();
            }
            objValue = dicJsonToObject.ContainsKey("NewPassword") ? dicJsonToObject["NewPassword"] : null;
            if (objValue != null)
            {
                strNewPwd = objValue.ToString();
            }
       
            // Without Mode nothing is written. A Mode with an unknown value reaches the final else
            // and returns result False.
            if (objMode == null)
            {
                return;
            }
            if (strMode.Equals("GetCard", StringComparison.OrdinalIgnoreCase))
            {
                string strUser;
                string strPass;
                // GetCard looks up the stored user name and password for the card, and they are
                // added to the reply only when the lookup succeeds.
                bRes = DBSvr.DBConn.GetCard_AdAccess(strCardNo,out strUser,out strPass);
                if (bRes)
                {
                    sdlist.Add("UserName", strUser);
                    sdlist.Add("Pwd", strPass);
                }
            }
            else if (strMode.Equals("GetPwdTime",StringComparison.OrdinalIgnoreCase))
            {
                string strLASTTime;
                // GetPwdTime returns the card's last time under the key lastime.
                bRes = DBSvr.DBConn.GetCardLogonInfo(strCardNo, out strLASTTime);
                if (bRes)
                {
                    sdlist.Add("lastime", strLASTTime);
                }
            }
            else if (strMode.Equals("GetAD", StringComparison.OrdinalIgnoreCase))
            {
                string strUser;
                string strPass;
                // GetAD ignores CardNo and reads a single account pair.
                bRes = DBSvr.DBConn.GetCard_AdAuth(out strUser, out strPass);
                if (bRes)
                {
                    sdlist.Add("UserName", strUser);
                    sdlist.Add("Pwd", strPass);
                }
            }
            else if (strMode.Equals("Update", StringComparison.OrdinalIgnoreCase))
            {
                // After a successful update, the card's computer assignments are refreshed. The
                // refresh's own return value is ignored and does not change result.
                bRes = DBSvr.DBConn.UpdateCard_AdAccess(strCardNo, strUserName, strNewPwd);
                if (bRes)
                {
                    DBSvr.DBConn.ComputerCard_UpdateCardInfo(strCardNo);
                }
            }
            else
            {
                bRes = false;
            }
            // result is always added last. bool.ToString capitalises, so the value is "True" or
            // "False".
            sdlist.Add("result", bRes.ToString());
            context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(sdlist));
        }
        public static bool GetChk(string org,string chk)
        {
            // Text that is not valid Base64 makes FromBase64String throw a FormatException.
            byte [] outStr = Convert.FromBase64String(chk);
            string strGet = System.Text.Encoding.ASCII.GetString(outStr);
            // Contains is used rather than equality, so the decoded text may hold more than the
            // timestamp.
            return strGet.Contains(org);
        }
        public bool IsReusable
        {
            get
            {
                // Returning false means ASP.NET does not reuse one handler instance across
                // requests.
                return false ;
            }
        }
    }
}
