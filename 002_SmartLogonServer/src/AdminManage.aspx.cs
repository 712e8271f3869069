/*
 * Gives the page markup today's date as yyyy-MM-dd and a flag that is true only when the session
 * UserName equals "admin", ignoring case.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SmartLogonServer
{
    public partial class AdminManage : BasewebMIREVIK
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        protected string GetDateNow()
        {
            return DateTime.Now.ToString(@"yyyy-MM-dd");
        }
        protected bool ShowButton()
        {
            bool if_Admin = false;
            // A missing UserName makes ToString throw; the empty catch turns that case into false.
            try
            {
                if_Admin = Session[@"UserName"].ToString().Equals(@"admin", StringComparison.OrdinalIgnoreCase);
            }
            catch { }
            return if_Admin;
        }
    }
}
