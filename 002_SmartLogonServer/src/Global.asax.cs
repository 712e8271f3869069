/*
 * At start-up, passes the mapped schema.sql path to DBConn.CreateDB, loads language "0" through
 * BasewebMIREVIK, then constructs a LinkTask, in that order.
 */
using System;
using System.Web;

namespace SmartLogonServer
{
    /// <summary>
    /// 网站启动：没有数据库时建库，载入界面文字，起每小时的授权校验
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            DBSvr.DBConn.CreateDB(Server.MapPath("~/schema.sql"));
            BasewebMIREVIK.LoadLang("0");
            new LinkTask();
        }
    }
}
