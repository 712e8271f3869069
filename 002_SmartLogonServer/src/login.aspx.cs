/*
 * Checks a posted user and password and fills the session keys UserName, GroupName and Mode
 * ("Manage" or "Card"). Card holders also get cardno and holdername, and each kind of user is sent
 * to its own start page.
 */
using System;
using System.Web.UI;
using DBSvr;

namespace SmartLogonServer
{
    /// <summary>
    /// 登录：打开（GET）时结束原会话（Logout 转到这里）；提交时先按管理员核对，再按持卡人（卡号）核对，然后打开相应的页面
    /// </summary>
    public class login : Page
    {
        protected string Message = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            // Any non-POST request ends the session and shows the empty form, so a plain visit to
            // this page signs the user out.
            if (Request.HttpMethod != "POST")
            {
                Session.Abandon();
                return;
            }
            string user = Request.Form["user"];
            string pwd = Request.Form["pwd"];
            string groupname, holdername;
            // Admins are tried first, so a name that is both an admin and a card number signs in
            // as admin.
            if (DBConn.Admin_Login(user, pwd, out groupname))
            {
                Session["UserName"] = user;
                Session["GroupName"] = groupname;
                Session["Mode"] = "Manage";
                Response.Redirect("CardManage.aspx");
            }
            else if (DBConn.Card_Login(user, pwd, out holdername, out groupname))
            {
                Session["UserName"] = user;
                Session["GroupName"] = groupname;
                Session["Mode"] = "Card";
                Session["cardno"] = user;
                Session["holdername"] = holdername;
                Response.Redirect("Myusermsg.aspx");
            }
            else
            {
                // There is no redirect on this path, so the form renders again with this message.
                Message = "用户名或密码错误";
            }
        }
    }
}
