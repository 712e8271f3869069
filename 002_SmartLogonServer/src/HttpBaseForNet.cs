/*
 * Base for JSON handlers that serve only sessions whose Mode is "Manage". A POST body is cut after
 * its last '}' and parsed into the pages dictionary, which PostDataAndResponse receives and
 * GetParam reads. A GET passes its URL-decoded query string to GetDataAndResponse instead. This
 * class takes no user or group from the session: username starts empty and groupname starts with a
 * fixed value, and subclasses use them as they stand.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.IO;
using Newtonsoft.Json;
using System.Data;
using System.Text;

namespace SmartLogonServer
{
    public class HttpBaseForNet : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        #region IHttpHandler Members
        public string username = "";
        /// <summary>
        /// A fixed initial value that nothing in this class changes.
        /// </summary>
        public string groupname = "10000A";
        /// <summary>
        /// Filled only by a POST. It stays null on a GET, and is set to null when the body fails to
        /// parse; GetParam treats null as having no parameters.
        /// </summary>
        protected Dictionary<object, object> pages;
       
        public void ProcessRequest(HttpContext context)
        {
            // Calling Equals on the literal handles a missing Mode (null) without throwing and
            // compares case-sensitively. Any other mode gets an empty response.
            if (!"Manage".Equals(context.Session["Mode"])) { return; }
            context.Response.ContentType = "text/json";
            HttpRequest request = context.Request;
            if (request.HttpMethod.Equals(@"post", StringComparison.OrdinalIgnoreCase))
            {
                // A POST with an empty body writes nothing.
                if (request.InputStream != null && request.InputStream.Length > 0)
                {
                    StreamReader myStreamReader = new StreamReader(request.InputStream);
                    string myStreamContent = myStreamReader.ReadToEnd();
                    // Drops anything after the final '}', so {"action":"add"}&x=1 becomes
                    // {"action":"add"}. With no '}', LastIndexOf gives -1, the sum is 0, and the
                    // body stays whole.
                    int dataEndIndex = myStreamContent.LastIndexOf('}') + 1;
                    if (dataEndIndex > 0)
                    {
                        myStreamContent = myStreamContent.Substring(0, dataEndIndex);
                    }
                    try
                    {
                        // Invalid JSON, or a JSON array, throws and leaves pages null. Subclasses
                        // still run and then see "" from GetParam for every key.
                        pages = JsonConvert.DeserializeObject<Dictionary<object, object>>(myStreamContent);
                    }
                    catch
                    {
                        pages = null;
                    }
                    // The parsed dictionary is both passed in and kept in the field, so overrides
                    // can use either one.
                    PostDataAndResponse(pages, context);
                    return;
                }
            }
            else
            {
                // Same raw-query decoding as HttpBase: it uses the non-public QueryStringBytes
                // when present, otherwise QUERY_STRING, decoded as UTF-8.
                Type t = request.GetType();
                System.Reflection.PropertyInfo p = t.GetProperty("QueryStringBytes", System.Reflection.BindingFlags.Instance |
                  System.Reflection.BindingFlags.NonPublic |
                  System.Reflection.BindingFlags.IgnoreCase);
                byte[] b = p != null ? (byte[])p.GetValue(request, null) : Encoding.UTF8.GetBytes(request.ServerVariables["QUERY_STRING"] ?? "");
                string s = System.Web.HttpUtility.UrlDecode(b, System.Text.Encoding.UTF8);
                GetDataAndResponse(s, context);
                return;
            }
        }
        /// <summary>
        /// Returns "" for a null dictionary, an absent key or a JSON null value, so callers test
        /// for "" and never get null. Numbers come back through ToString, so 5 becomes "5". Keys
        /// are strings, and object keys compare through string equality.
        /// </summary>
        protected string GetParam(string key)
        {
            if(pages==null){return "";}
            if (pages.ContainsKey(key))
            {
                return GetStr(pages[key]);
            }
            return "";
        }
        public virtual void PostDataAndResponse(Dictionary<object, object> DataFromWeb, HttpContext context)
        {

        }
        public virtual void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {

        }
        /// <summary>
        /// Same rule as in HttpBase: a negative total gives the bare table, and 0 or more gives the
        /// table with its count.
        /// </summary>
        protected string DataTableToJsonWithJsonNet(DataTable table, int total = -1)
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
        /// <summary>
        /// A ToString that returns "" for null; GetParam and the subclasses use it on request and
        /// database values.
        /// </summary>
        protected string GetStr(object o)
        {
            if (o == null) { return ""; }
            return o.ToString();
        }
        #endregion
    }
}
