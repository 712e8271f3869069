/*
 * Talks to a remote endpoint over HTTP POST and stores its answer in the system parameters.
 * GetCopyStatusNow reads pid, key and des, and GetCopyStatus wraps them with the soft id and
 * version into JSON. PostUrl sends that JSON with timestamp headers, and GetDataFromJSON turns the
 * reply back into a string dictionary. Failures along this path end as an empty string or false
 * rather than an exception.
 */
namespace SmartLogonServer
{
#region 必要的名域导入
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.IO;
    using System.Net;
#endregion
   
    using System.Data;



    using System.Security.Cryptography;
    using System.Net.Cache;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
  

public static class nettransfer
{
    /// <summary>
    /// Read once when the class is first used; the LICENCE_URL environment variable takes
    /// precedence over the LicenceURL app setting.
    /// </summary>
    public static string URL = Environment.GetEnvironmentVariable("LICENCE_URL") ?? System.Configuration.ConfigurationManager.AppSettings["LicenceURL"];

   

    public static string PostUrl(string pid,string postData, int timeout = 5000)
    {
        try
        {
            string url = URL;
            // An empty URL skips the request. A null URL instead makes WebRequest.Create throw,
            // and the catch also turns that into an empty string.
            if (url == "")
            {
                return "";
            }
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.Timeout = timeout;
            req.ContentType = "application/json";
            req.Headers["pid"] = pid;
            // The same timestamp string goes into the TimeStamp header and into the CHK value, so
            // both come from one reading of the clock.
            string tstamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            req.Headers["TimeStamp"] =tstamp;
            req.Headers["CHK"] =GetChk( tstamp);

            byte[] postBytes = Encoding.UTF8.GetBytes(postData);
            req.ContentLength =postBytes.Length;

            using (Stream outstream = req.GetRequestStream())
            {
                outstream.Write(postBytes, 0, postBytes.Length);
                outstream.Close();
            }

            
            // Error status codes make GetResponse throw, so they also produce an empty string.
            HttpWebResponse response = req.GetResponse() as HttpWebResponse;

            Stream responseStream = response.GetResponseStream();
            string responseStr = "";
            using (StreamReader sr = new StreamReader(responseStream, Encoding.UTF8))
            {
                responseStr = sr.ReadToEnd();
            }
            return responseStr;

        }
        catch (Exception ex)
        {
            return "";
        }

    }

    public static string GetChk(string org)
    {
        // Appends the current millisecond (0 to 999, unpadded), then Base64-encodes the ASCII
        // bytes; e.g. stamp T at millisecond 7 encodes the text 'T7'.
        byte[] bts = Encoding.ASCII.GetBytes(org + DateTime.Now.Millisecond.ToString());
        return Convert.ToBase64String(bts);
    }

    public static Dictionary<string, string> GetDataFromJSON(string jsonstr)
    {
        // The empty reply that PostUrl gives on failure maps to null, which the caller treats as
        // no answer.
        if (jsonstr == "")
        {
            return null;
        }

        var dic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonstr);

        return dic;

    }

    /// <summary>
    /// 获取系统校准状态
    /// </summary>
    /// <returns></returns>
    public static string GetCopyStatus(string pid,string deskey, string olddes)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("deskey", deskey);
        dic.Add("olddes", olddes);
        dic.Add("softid", DBSvr.DBConn.SoftID);
        dic.Add("ver", DBSvr.DBConn.Ver);
        string str = Newtonsoft.Json.JsonConvert.SerializeObject(dic);
        return PostUrl(pid,str,5000);
    }

    /// <summary>
    /// 获取系统校准状态并写入参数表
    /// </summary>
    /// <returns></returns>
    public static bool GetCopyStatusNow()
    {
        bool ret = false;
        try
        {
            string pid = DBSvr.DBConn.GetSysParam("pid");
            string selfdes = DBSvr.DBConn.GetSysParam("key");
            string orgdes = DBSvr.DBConn.GetSysParam("des");
            string s = GetCopyStatus(pid, selfdes, orgdes);
            var dic = GetDataFromJSON(s);
            if (dic != null)
            {
                // A reply counts only if result is 'true' in any letter case and its pid matches
                // the one sent. Missing pid or status keys throw and are caught below, leaving
                // false.
                if (dic.ContainsKey("result") && dic["result"].Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    string respid = dic["pid"];
                    string status = dic["status"];
                    if (respid == pid)
                    {
                        // Status "1" stores newdes and sets sta to "0" only if that store
                        // succeeds, while "2" sets sta to "2". Any other status changes nothing
                        // but still returns true.
                        if (status == "1")
                        {
                            string newdes = dic["newdes"];
                            if (DBSvr.DBConn.Register_Inputdes(newdes))
                            {
                                DBSvr.DBConn.SetSysParam("sta", "0");
                            }

                        }
                        else if (status == "2")
                        {
                            DBSvr.DBConn.SetSysParam("sta", "2");
                        }

                        ret = true;
                    }

                }
            }
        }
        catch (Exception e)
        {
            
        }
        return ret;
    }
}
}
