/*
 * A page whose load handler does nothing; its behaviour comes from BasewebMIREVIK.
 */
using System;

namespace SmartLogonServer
{
    public class CardManage : BasewebMIREVIK
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
