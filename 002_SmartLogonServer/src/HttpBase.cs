/*
 * Shared base for JSON handlers. ProcessRequest copies the session's user name, group name and
 * mode into fields, then sends a POST's raw body to PostDataAndResponse or a GET's URL-decoded
 * query string to GetDataAndResponse. Subclasses override those two methods, read username,
 * groupname and isAdmin, and serialize results with DataTableToJsonWithJsonNet. IsReusable is
 * false, so ASP.NET does not reuse an instance across requests and these fields hold one request's
 * values.
 */
using System;
using System.Web;
using System.Web.UI;
using System.IO;
using Newtonsoft.Json;
using System.Data;
using System.Text;

namespace SmartLogonServer
{
    public class HttpBase : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        #region IHttpHandler Members
        public string username;
        public string groupname;
        /// <summary>
        /// Set to true only when the session Mode equals "Manage" exactly, case included; otherwise
        /// it stays false.
        /// </summary>
        protected bool isAdmin;
        // needLogin 为 false 时不登录也可调用（webnewsinfo）
        private bool needLogin = true;
        public HttpBase() { }
        public HttpBase(bool needLogin) { this.needLogin = needLogin; }
        public void ProcessRequest(HttpContext context)
        {
            // Without a session user, the handler returns with an empty body unless it was built
            // with needLogin false. In that case Convert.ToString turns the null session values
            // into "" for username and groupname.
            if (context.Session[@"UserName"] == null && needLogin) { return; }
            username = Convert.ToString(context.Session[@"UserName"]);
            groupname = Convert.ToString(context.Session[@"GroupName"]);
            object ugroup = context.Session["Mode"];
            if (ugroup != null)
            {
                isAdmin = ugroup.ToString().Equals("Manage");
            }
            // Every reply from this class and its subclasses is labelled text/json.
            context.Response.ContentType = "text/json";
            HttpRequest request = context.Request;
            if (request.HttpMethod.Equals(@"post", StringComparison.OrdinalIgnoreCase))
            {
                // A POST with an empty body falls through and writes nothing, because only the GET
                // path has an else branch.
                if (request.InputStream != null && request.InputStream.Length > 0)
                {
                    StreamReader myStreamReader = new StreamReader(request.InputStream);
                    string myStreamContent = myStreamReader.ReadToEnd();
                    PostDataAndResponse(myStreamContent, context);
                    return;
                }
            }
            else
            {
                // Reads the request's non-public QueryStringBytes through reflection so that this
                // code decodes the raw bytes as UTF-8 itself. If the property is not found, the
                // QUERY_STRING server variable is encoded to UTF-8 bytes instead.
                Type t = request.GetType();
                System.Reflection.PropertyInfo p = t.GetProperty("QueryStringBytes", System.Reflection.BindingFlags.Instance |
                  System.Reflection.BindingFlags.NonPublic |
                  System.Reflection.BindingFlags.IgnoreCase);
                byte[] b = p != null ? (byte[])p.GetValue(request, null) : Encoding.UTF8.GetBytes(request.ServerVariables["QUERY_STRING"] ?? "");
                // Example: %7B%22limit%22%3A10%7D decodes to {"limit":10}, the form that the
                // JSON-reading subclasses parse.
                string s = System.Web.HttpUtility.UrlDecode(b, System.Text.Encoding.UTF8);
                GetDataAndResponse(s, context);
                return;
            }
        }
        /// <summary>
        /// Empty defaults: a subclass that does not override the method for a verb sends no body.
        /// </summary>
        public virtual void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {

        }
        public virtual void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {

        }
        /// <summary>
        /// A total below 0, the default, serializes the table alone as a JSON array of row objects.
        /// A total of 0 or more wraps the table with the count in a MyList&lt;int, DataTable&gt;.
        /// </summary>
        protected string DataTableToJsonWithJsonNet(DataTable table, int total=-1)
        {
            string JsonString = String.Empty;
            if (total < 0)
            {
                JsonString = JsonConvert.SerializeObject(table);
            }
            else
            {
                MyList<int, DataTable> listdata = new MyList<int, DataTable>(total, table);
                JsonString = JsonConvert.SerializeObject(listdata);
            }
            return JsonString;
        }
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
        #endregion
    }
}
