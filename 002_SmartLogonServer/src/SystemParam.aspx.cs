/*
 * Code-behind for the system-parameter page. On load it copies the session's user name and
 * optional group name into fields, does nothing when the session has no user name, and calls
 * BindData only on the first load, not on postbacks.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace SmartLogonServer
{
    public class SystemParam : BasewebMIREVIK
    {
        /// <summary>
        /// 用户组名
        /// </summary>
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
            if (!IsPostBack)
            {
                BindData();
            }
        }
        /// <summary>
        /// The empty override skips the base check that requires server controls to render inside a
        /// server form.
        /// </summary>
        public override void VerifyRenderingInServerForm(Control control)
        {
        }
        protected void BindData()
        {
           
        }

        #endregion
    }
}
