/*
 * Code-behind for the new-booking page, giving its markup today's date and weekday labels for days
 * relative to today.
 */
namespace SmartLogonServer
{
#region 必要的名域导入
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
#endregion
   

    public partial class MyNewBooking : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
           
        }
        protected string GetDateNow()
        {
            return DateTime.Now.ToString("yyyy-MM-dd");
        }

        protected string GetWeekName(int i)
        {
            // i is a day offset from the server's current date. DayOfWeek numbers Sunday as 0, so
            // on a Friday, i=2 gives Sunday and the method returns 星期天.
            DateTime dt = DateTime.Now.AddDays(i);
            int iweek = (int)dt.DayOfWeek;
            string strw="";
            // Every DayOfWeek value from 0 to 6 has a case, so strw is never left empty.
            switch (iweek)
            {
                case 0:
                    strw="天";
                    break;
                case 1:
                    strw = "一";
                    break;
                 case 2:
                    strw = "二";
                    break;
                 case 3:
                    strw = "三";
                    break;
                 case 4:
                    strw = "四";
                    break;
                 case 5:
                    strw = "五";
                    break;
                 case 6:
                    strw = "六";
                    break;
            }
            return "星期" + strw;

        }
    }
}
