/*
 * Saves one system parameter, taken from the key and value request parameters, through
 * SysParam_Save and replies with its boolean result. For the key img, the value is read as a data
 * URL: the Base64 text after "base64," is decoded to an image and saved as logoui.bmp in
 * ComputerUIEdit.ImageFolder. The stored value then becomes the relative path Images/logoui.bmp.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Drawing;
using System.Drawing.Imaging;
namespace SmartLogonServer
{
    /// <summary>
    /// savesysparam 的摘要说明
    /// </summary>
    public class savesysparam : HttpBase
    {
        #region method
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool bok = false;
            string strKey = context.Request.Params["key"];
            string strValue = context.Request.Params["value"];
            if (strKey.Equals("img"))
            {
                // If "base64," is missing, IndexOf gives -1 and Substring starts at index 6, so
                // decoding begins at the seventh character.
                int respos = strValue.IndexOf("base64,");
                string ImgStr = strValue.Substring(respos + 7);
                Image img2 = ComputerUIEdit.Base64ToImage(ImgStr);
                img2.Save(ComputerUIEdit.ImageFolder+"logoui.bmp", ImageFormat.Bmp);
                img2.Dispose();
                // The database keeps this relative path, which getsysparam later returns under
                // img, rather than the uploaded data.
                strValue = "Images/logoui.bmp";
            }
            bok = DBSvr.DBConn.SysParam_Save(strKey, strValue);
            Dictionary<string, Boolean> dr = new Dictionary<string, Boolean>();
            dr.Add("result", bok);
            context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(dr));
        }
        #endregion
    }
}
