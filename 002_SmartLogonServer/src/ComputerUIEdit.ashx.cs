/*
 * Handles a POST that updates a computer's logon-screen image, two text lines and a show-edit
 * flag, then replies with {"result": bool}. An image value containing ".bmp" is kept as a path.
 * Any other image value is treated as a data URL: its base64 payload is decoded by Base64ToImage,
 * saved as a bitmap named after the computer under ImageFolder, and recorded as a relative path.
 * The path, the texts (empty when absent) and the parsed flag go to Computer_UIEdit.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class ComputerUIEdit : HttpBase
    {
        /// <summary>
        /// This is the Images folder under the application's base directory. It is static and
        /// shared by every request.
        /// </summary>
        public static string ImageFolder=AppDomain.CurrentDomain.BaseDirectory+"Images/";

        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            //读取内容，返回确认结果
            bool success = false;
            // imgbmp stays empty when no image is sent or when decoding or saving fails. In those
            // cases Computer_UIEdit receives an empty path.
            string imgbmp = "";

            string computerid = context.Request.Params["ComputerID"];
            string logonUIImage = context.Request.Params["LogonUIImage"];
            string logonUIText1 = context.Request.Params["LogonUIText1"];
            string logonUIText2 = context.Request.Params["LogonUIText2"];
            string logonUIShowEdit = context.Request.Params["LogonUIShowEdit"];

            if (computerid == null)
            {
                return;
            }

            if (logonUIImage != null)
            {
                try
                {
                    // IndexOf > 0 requires ".bmp" to appear after at least one character.
                    if (logonUIImage.IndexOf(".bmp") > 0)
                    {
                        imgbmp = logonUIImage;
                    }
                    else
                    {
                        string base64 = logonUIImage;

                        // The payload is the text after the first "base64," marker, as in
                        // "data:image/png;base64,...".
                        int respos = base64.IndexOf("base64,");

                        string ImgStr = base64.Substring(respos + 7);

                        Image imge = Base64ToImage(ImgStr);

                        // Path.GetFileName strips any directory part from computerid, so the file
                        // lands directly in ImageFolder and replaces that computer's previous
                        // file. If Base64ToImage returns null, Save throws and the catch clears
                        // imgbmp.
                        imge.Save(ImageFolder + Path.GetFileName(computerid) + ".bmp", ImageFormat.Bmp);
                        imge.Dispose();

                        // The stored path is relative and uses a backslash.
                        imgbmp = @"Images\" + Path.GetFileName(computerid) + ".bmp";
                    }
                }
                catch
                {
                    imgbmp = "";
                }
            }

            int showEdit = 0;

            // A missing or non-numeric LogonUIShowEdit becomes 0.
            if (!int.TryParse(logonUIShowEdit, out showEdit))
            {
                showEdit = 0;
            }

            success = DBSvr.DBConn.Computer_UIEdit(
                computerid,
                imgbmp,
                logonUIText1 == null ? "" : logonUIText1,
                logonUIText2 == null ? "" : logonUIText2,
                showEdit);

            Dictionary<string, bool> ret = new Dictionary<string, bool>();
            ret.Add("result", success);

            context.Response.Write(JsonConvert.SerializeObject(ret));
        }

        /// <summary>
        /// Decodes base64 text into a MemoryStream and loads an Image from it with validation on.
        /// It returns null for invalid base64 or bytes that are not a readable image.
        /// </summary>
        public static Image Base64ToImage(string base64String)
        {
            try
            {
                byte[] imageBytes = Convert.FromBase64String(base64String);
                MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);
                ms.Write(imageBytes, 0, imageBytes.Length);
                Image image = System.Drawing.Image.FromStream(ms, true);
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

    }
}
