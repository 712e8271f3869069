/*
 * Prepares the software management page. CheckValid first works out the remaining days and expiry
 * tip. Page_Load then loads the registration parameters from the system parameter table, builds
 * the "key=…;des=…" text, and chooses the service price text by deployment type. The results are
 * left in protected fields.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DBSvr;

namespace SmartLogonServer
{
    public class SoftManage : System.Web.UI.Page
    {
        /// <summary>
        /// Licence status message set by CheckValid.
        /// </summary>
        protected string RestTips = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            // CheckValid runs first; it fills RestDays, validDate and RestTips.
            CheckValid();
            pid = DBConn.GetSysParam("pid");
            des = DBConn.GetSysParam("des");
            key = DBConn.GetSysParam("key");
            begin = DBConn.GetSysParam("begin");
            end = DBConn.GetSysParam("end");
            eva = DBConn.GetSysParam("eva");
            datesetup = DBConn.Register_GetBeginDate();
            // Built from key and des: with key "K" and des "D" it gives "key=K;des=D".
            DesInfo = string.Format("key={0};des={1}",key,des);

            // The yearly fee text depends only on whether isForCloud equals 1.
            if (DBConn.isForCloud == 1)
                sottpriceDes = "软件技术服务费5000元/年.点击生成订单";
            else 
                sottpriceDes = "软件技术服务费3000元/年.点击生成订单";
           
        }

        /// <summary>
        /// Picks the tip from the values GetRestDays returns. A negative status code wins over
        /// everything else. For a trial, zero or fewer days means expired; otherwise the text shows
        /// the date and days left. For a registered copy, zero or fewer days means expired, under
        /// 30 days is a renewal warning, and 30 or more just shows the validity date.
        /// </summary>
        private void CheckValid()
        {
            int iRestRes = 0;
            bool bIsTry = DBConn.GetRestDays(out RestDays,out iRestRes, out validDate);
            if (iRestRes < 0)
            {
                RestTips = string.Format("系统日期问题，暂停使用");
            }
            else if (bIsTry)
            {
                if (RestDays <= 0)
                {
                    RestTips = string.Format("试用版本已过期，请注册");
                }
                else
                {
                    // Placeholder {1} is the date and {0} is the day count, so the date appears
                    // first in the text.
                    RestTips = string.Format("试用版本，到期日{1},请续费，剩余{0}天", RestDays, validDate);
                }
            }
            else
            {
                if (RestDays <= 0)
                {
                    RestTips = string.Format("软件已过期，请续费");
                }
                else if (RestDays < 30)
                {
                    // Example: a registered copy with RestDays 12 gets this warning with 12 days
                    // left. With RestDays 30 it gets the plain validity text below.
                    RestTips = string.Format("有效期{1},剩余{0}天,请续费", RestDays,validDate);
                }
                else
                {
                    RestTips = string.Format("注册版本,有效期{0}", validDate);
                }
            }
        }

        /// <summary>
        /// Written by GetRestDays in CheckValid.
        /// </summary>
        protected int RestDays;
        protected string pid = "";
        protected string des = "";
        protected string begin = "";
        protected string end = "";
        protected string eva = "";
        protected string key = "";
        protected string datesetup = "";
        protected string validDate = "";
        /// <summary>
        /// Set when the page object is created, before Page_Load runs.
        /// </summary>
        protected string softid = DBConn.SoftID;
        protected string sottpriceDes="";
        protected string DesInfo = "";
    }
}
