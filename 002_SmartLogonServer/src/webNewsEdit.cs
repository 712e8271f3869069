/*
 * Creates, deletes or updates a news item. The Edit parameter chooses the action, and the tab
 * parameter chooses the list: "web" for web news, anything else for client news. The reply is
 * {"result": bool}.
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
    public class webNewsEdit : HttpBase
    {
        public webNewsEdit():base(true)
        {

        }

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool result = false;
            string edit = context.Request.Params["Edit"];
            string id = context.Request.Params["id"];
            string title = context.Request.Params["title"];
            string content = context.Request.Params["content"];
            // tab is required; if it is missing, ToString throws before any action runs.
            string tab = context.Request.Params["tab"].ToString();

            // Comparisons ignore case, so "New" and "NEW" also create an item.
            if (edit.Equals("new", StringComparison.OrdinalIgnoreCase))
            {
                if (tab.Equals("web", StringComparison.OrdinalIgnoreCase))
                {
                    // username is not declared in this class, so it comes from HttpBase.
                    result = DBConn.WebNews_AddNew(title, content, username);

                }
                else
                {
                    result = DBConn.clientNews_AddNew(title, content, username);
                }
            }
            else if (edit.Equals("delete", StringComparison.OrdinalIgnoreCase))
            {
                int sid = 0;
                // A non-numeric id parses to 0.
                Int32.TryParse(id, out sid);
                if (tab.Equals("web", StringComparison.OrdinalIgnoreCase))
                {
                    result = DBConn.WebNews_Delete(sid);
                }
                else
                {
                    result = DBConn.clientNews_Delete(sid);
                }
                
            }
            else
            {
                int sid = 0;
                Int32.TryParse(id, out sid);
                if (tab.Equals("web", StringComparison.OrdinalIgnoreCase))
                {
                    result = DBConn.WebNews_AddEdit(sid, title, content, username);
                }
                else
                {
                    result = DBConn.clientNews_AddEdit(sid, title, content, username);
                }
            }
            Dictionary<string, bool> resultInfo = new Dictionary<string, bool>();
            resultInfo.Add("result", result);
            context.Response.Write(JsonConvert.SerializeObject(resultInfo));
        }
    }
}
