using System;

namespace SmartLogonServer
{
    public class CardManage : SmartLogon.BasewebMIREVIK
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
