/*
 * Receives one image upload and returns JSON with an errno field. It makes sure the upimages
 * folder under the application root exists, accepts only listed image extensions, saves the file
 * under a unique name, and returns its site-relative URL. Every failure path writes errno 1 with a
 * message and stops.
 */
using System;
using System.Collections.Generic;
using DBSvr;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    ///上传图片
    public class webimageupload:HttpBase
    {
        /// <summary>
        /// The extension check ignores case, so "photo.JPG" passes as ".jpg".
        /// </summary>
        private static readonly HashSet<string> ImageExtensions = new HashSet<string>(
            new string[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp" },
            StringComparer.OrdinalIgnoreCase);

        public webimageupload():base(true)
        {

        }
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            Dictionary<string, object> resultInfo = new Dictionary<string, object>();
            // The files are stored on disk under the application base directory, in the same
            // folder that the returned "/upimages/" URL points to.
            String dir = AppDomain.CurrentDomain.BaseDirectory + "upimages\\";
            ///不存在，创建
            if (!System.IO.Directory.Exists(dir))
            {
                // If the folder cannot be created, the reply has errno 1 and the method returns
                // before reading the upload.
                try
                {
                    System.IO.Directory.CreateDirectory(dir);
                }
                catch(Exception ise)
                {
                    resultInfo.Add("errno", 1);
                    resultInfo.Add("message", "文件夹创建失败");
                    context.Response.Write(JsonConvert.SerializeObject(resultInfo));
                    return;
                }
            }
            ///取得上传的文件
            System.Web.HttpPostedFile file = context.Request.Files["wangeditor-uploaded-image"];
            
            // This try also covers a request with no file under that field name: reading FileName
            // then throws, and the catch replies that the save failed.
            try
            {
                // GetExtension includes the dot: "a.png" gives ".png". A name without an extension
                // gives "", which is not in the set and is rejected.
                string extension = System.IO.Path.GetExtension(file.FileName);
                if (!ImageExtensions.Contains(extension))
                {
                    resultInfo.Add("errno", 1);
                    resultInfo.Add("message", "文件类型不支持");
                    context.Response.Write(JsonConvert.SerializeObject(resultInfo));
                    return;
                }
                // The name is 14 digits of local time followed by a 32-digit hex GUID with no
                // dashes, so two uploads in the same second still get different names. The
                // original extension is kept.
                string fileName = DateTime.Now.ToString("yyyyMMddHHmmss") + Guid.NewGuid().ToString("N") + extension;
                file.SaveAs(dir + fileName);
                string showUrl = "/upimages/" + fileName;
                resultInfo.Add("errno", 0);
                Dictionary<string, string> imageinfo = new Dictionary<string, string>();
                imageinfo.Add("url", showUrl);
                imageinfo.Add("alt", "");
                imageinfo.Add("href", showUrl);
                // data is a JSON string inside the JSON reply, so the client has to parse it a
                // second time.
                resultInfo.Add("data", JsonConvert.SerializeObject(imageinfo));
                context.Response.Write(JsonConvert.SerializeObject(resultInfo));
              
            }
            catch(Exception ise)
            {
                resultInfo.Add("errno", 1);
                resultInfo.Add("message","文件保存失败");
                context.Response.Write(JsonConvert.SerializeObject(resultInfo));
              
            }
        }
    }
}
