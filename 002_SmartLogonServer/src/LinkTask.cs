/*
 * Creating an instance schedules TryLinkServer on the thread pool every hour (60*60*1000 ms). The
 * wait event is not kept anywhere, so only the timeout triggers the callback.
 */
namespace SmartLogonServer
{
#region 必要的名域导入
    using System;
    using System.Threading;
#endregion
   

    //定时线程，等待网站线程数据验证
    public class LinkTask
    {
         public LinkTask()
        {
            //定时触发任务
            ThreadPool.RegisterWaitForSingleObject(new AutoResetEvent(false), TryLinkServer, new Object(), 60 * 60 * 1000, false);

        }

         private void TryLinkServer(object state, bool timedout)
         {
             nettransfer.GetCopyStatusNow();
             DBSvr.DBConn.Register_CHK();
         }

    }
}
