/*
 * Code-behind for the export page. On load it copies the session user name and optional group name
 * into fields, and it does nothing when the session has no user name.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SmartLogonServer
{
    public partial class exportdata : System.Web.UI.Page
    {
        public string GroupName = "";
        private string UserName;
        #region method
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["UserName"] == null) return;
            UserName = Session["UserName"].ToString();
            if (Session["GroupName"] != null)
            {
                GroupName = Session["GroupName"].ToString();
            }
        }
        public void export()
        {
           
        }
        #endregion
    }
}
