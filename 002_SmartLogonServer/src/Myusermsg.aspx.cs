/*
 * Code-behind that fills the public UserName and HolderName fields from session for the page
 * markup, and ends the response when no user is logged in.
 */
namespace SmartLogonServer
{
#region 必要的名域导入
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
#endregion
   

    public partial class Myusermsg : System.Web.UI.Page
    {
        public string UserName;
        public string HolderName;
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["UserName"]==null)
            {
                Response.End();
                return;
            }

            UserName = Session["UserName"].ToString();
            // Read without a null check, so holdername must be in session whenever UserName is.
            HolderName = Session["holdername"].ToString();
        }
    }
}
