/*
 * Looks up the group of the user named by the username parameter through GetUserGroup. It replies
 * with result true and groupname, or with result false. A null DataFromWeb ends the request
 * without any response body.
 */
using System.Collections.Generic;
using System.Web;

namespace SmartLogonServer
{
    /// <summary>
    /// getgroupname 的摘要说明
    /// </summary>
    public class getgroupname : HttpBaseForNet
    {
        #region method
        public override void PostDataAndResponse(Dictionary<object, object> DataFromWeb, HttpContext context)
        {
            if (DataFromWeb == null) return;
            string username1 = GetParam("username");
            
            Dictionary<string, string> sdlist = new Dictionary<string, string>();
            // Only null counts as missing here, so an empty user name still reaches the lookup.
            if (username1 == null )
            {
                sdlist.Add("result", "false");
            }
            else
            {
                // The looked-up name is written into groupname and echoed back under the same key.
                if (DBSvr.DBConn.GetUserGroup(username1, out groupname))
                {
                    sdlist.Add("result", "true");
                    sdlist.Add("groupname",groupname);
                }
                else
                {
                    sdlist.Add("result", "false");
                }
                
            }
            context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(sdlist));
        }
        #endregion
    }
}
