/*
 * Shows one news item to a client by its ID query parameter. Page_Load reads the title and body
 * from the database into fields for the page to render, turns HTML entities in the body back into
 * characters with html_decode, and answers 404 when there is no ID or no record.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DBSvr;



namespace SmartLogonServer
{
    ////获取新闻服务
    public class News : System.Web.UI.Page
    {
        /// <summary>
        /// Decoded news body; it stays empty unless a record was found.
        /// </summary>
        protected string LastNews = "";
        protected string Title = "";
      
        protected void Page_Load(object sender, EventArgs e)
        {
            bool success = false;
            // Request.Params searches the query string, form, cookies and server variables, so the
            // ID can come from any of them.
            string ID = this.Context.Request.Params["ID"];
            if (!String.IsNullOrEmpty(ID))
            {
                // success stays false for a missing or empty ID, so both cases reach the 404
                // branch below.
                success = DBConn.GetNewForClient(ID, out Title, out LastNews);
                LastNews = html_decode(LastNews);
            }
            if (!success)
            {
                Response.StatusCode = 404;
                // Ending the response here stops the page from rendering empty Title and LastNews.
                Response.End();
            }
            
        }

        /// <summary>
        /// Turns five HTML entities back into characters. An empty string returns empty.
        /// </summary>
        protected string html_decode(string str)
        {
            string rs = "";
            if (str.Length == 0) { return ""; }
            rs = str;

            rs = rs.Replace("&lt;", "<");

            rs = rs.Replace("&gt;", ">");

            rs = rs.Replace("&quot;", "\"");

            rs = rs.Replace("&#39;", "'");

            // "&amp;" is replaced last so that one level is decoded: "&amp;lt;" becomes "&lt;",
            // not "<".
            rs = rs.Replace("&amp;", "&");

            return rs;
        }
    }
}
