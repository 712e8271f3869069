/*
 * Page code-behind with an empty load handler; the inherited base class supplies the
 * language-string helpers.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SmartLogonServer
{
    public partial class Computersband : BasewebMIREVIK
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
