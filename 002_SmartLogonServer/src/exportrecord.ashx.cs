/*
 * Builds a CSV export of logon records, filtered by computer code, computer name, holder name,
 * card number, date range and type, all taken from request parameters with defaults. The text from
 * Record_GetRecordToExport is encoded with the system default code page and written to the file at
 * DBSvr.DBConn.RecordName, replacing any earlier file. The response then gets attachment headers.
 */
using System;
using System.Web;
using System.IO;
using System.Text;
using System.Data;

namespace SmartLogonServer
{
    /// <summary>
    /// exportrecord 的摘要说明
    /// </summary>
    public class exportrecord : HttpBase
    {
        #region method
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            string strPCCode = "";
            string strPCName="";
            string strCardHolder="";
            string strCardNo = "";
            string strStartTime="";
            string strEndTime="";
            // The default window covers seven calendar days: a run on day D sets start to D minus
            // 6 and end to D, both as yyyy-MM-dd text.
            DateTime dt_now = DateTime.Now;
            DateTime dt_6daysbefore = dt_now.AddDays(-6);
            strStartTime = dt_6daysbefore.ToString("yyyy-MM-dd");
            strEndTime = DateTime.Now.ToString("yyyy-MM-dd");
            string strType = "0";
            // ?? keeps a default only when the parameter is absent. A parameter sent with an empty
            // value replaces the default with empty text.
            strPCCode = context.Request.Params["pccode"] ?? strPCCode;
            strPCName = context.Request.Params["name"] ?? strPCName;
            strCardHolder = context.Request.Params["holdername"] ?? strCardHolder;
            strCardNo = context.Request.Params["cardno"] ?? strCardNo;
            strStartTime = context.Request.Params["start"] ?? strStartTime;
            strEndTime = context.Request.Params["end"] ?? strEndTime;
            strType = context.Request.Params["type"] ?? strType;
            StringWriter csvstringwriter = DBSvr.DBConn.Record_GetRecordToExport(groupname,strStartTime, strEndTime,strPCCode,strPCName,strCardHolder,strCardNo,strType);
        
            Byte[] strArr = System.Text.Encoding.Default.GetBytes(csvstringwriter.GetStringBuilder().ToString());
            
            // The old file is deleted first because FileMode.CreateNew throws if the file already
            // exists.
            if (File.Exists(DBSvr.DBConn.RecordName))
            {
                File.Delete(DBSvr.DBConn.RecordName);
            }
            FileStream fs = new FileStream(DBSvr.DBConn.RecordName, FileMode.CreateNew);
            try
            {
                fs.Write(strArr, 0, strArr.Length);
           }
            finally
            {
                // The finally block disposes the stream, closing the file even if Write throws.
                if (fs != null) ((IDisposable)fs).Dispose();
            }
            context.Response.AddHeader("Content-Disposition", "attachment; filename=test.csv");
            context.Response.ContentType = "text/plain;charset=gb2312";
            
            context.Response.Write("recorddown.csv");
            // Response.End finishes the response immediately, so nothing else is written after
            // this point.
            context.Response.End();
            
        }
        #endregion
    }
}
