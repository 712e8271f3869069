namespace SmartLogonServer
{
    public partial class exportdata
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
