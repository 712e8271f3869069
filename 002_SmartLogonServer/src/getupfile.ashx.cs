/*
 * Imports cards from an uploaded Excel file. The upload is saved under tmpdir in the application
 * folder, Excel.Import reads its rows, and each card number is converted to a decimal UID
 * according to the cardformat parameter. A row is added as a new card, or edited in place if the
 * add fails, and rows that name a group get an ID from GetCardGroupIDCreate. The reply counts new,
 * edited and failed rows and includes any import error text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
namespace SmartLogonServer
{
    /// <summary>
    /// getupfile 的摘要说明
    /// </summary>
    public class getupfile : HttpBase
    {
        /// <summary>
        /// Left-pads the hex text with zeros and keeps the last eight digits. For example, ABC
        /// becomes 00000ABC, which gives bytes 00 00 0A BC; longer input keeps only its last eight
        /// digits. Any non-hex digit makes the method return null.
        /// </summary>
        private byte[] hexstrtobytes(string hex)
        {
            hex = "00000000" + hex;
            int ilen=hex.Length;
            hex=hex.Substring(ilen-8);
            byte[] retbytes = new byte[4];
            try
            {
                for (int i = 0; i < 4; i++)
                    retbytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            catch
            {
                return null;
            }
            return retbytes;
        }

        /// <summary>
        /// Converts a card number to a decimal uint string by format. Format 1 parses decimal as
        /// is. Format 2 parses decimal and reverses its four bytes, so on a little-endian machine 1
        /// becomes 16777216. Format 3 reads hex bytes directly and format 4 reverses them first, so
        /// 01020304 gives 67305985 with 3 and 16909060 with 4. Unparseable input or an unknown
        /// format gives "0".
        /// </summary>
        private string convertuid(string uid,string from)
        {
            uint retuid = 0;
            if (from == "1")
            {
                uint.TryParse(uid, out retuid);
            }
            else if (from == "2")
            {
                uint.TryParse(uid, out retuid);
                byte[] uidbytes = BitConverter.GetBytes(retuid);
                byte[] newbytes = uidbytes.Reverse().ToArray();
                retuid = BitConverter.ToUInt32(newbytes, 0);
            }
            else if (from == "3")
            {
                byte[]bytes= hexstrtobytes(uid);
                if (bytes != null)
                {
                    retuid = BitConverter.ToUInt32(bytes, 0);
                }
            }
            else if (from == "4")
            {
                byte[] bytes = hexstrtobytes(uid);
                if (bytes != null)
                {
                    byte[] newbytes = bytes.Reverse().ToArray();
                    retuid = BitConverter.ToUInt32(newbytes, 0);
                }
            }
            
            return retuid.ToString();
        }

        #region method
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            bool bres = false;
            // tmpdir is created when it does not exist. If creation fails, the reply is only
            // result false.
            string req_path = AppDomain.CurrentDomain.BaseDirectory + "tmpdir\\";
            int iCountNew = 0;
            int iCountEdit = 0;
            int iCountFail = 0;
            string strcardformat="1";
            string sImportError = "";
            if (!System.IO.Directory.Exists(req_path))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(req_path);
                }
                catch
                {
                    Dictionary<string, bool> dr0 = new Dictionary<string, bool>();
                    dr0.Add("result", bres);
                    context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(dr0));
                    return;
                }
            }
            // When cardformat is absent, convertuid matches no format, so every row counts as a
            // failure.
            strcardformat = context.Request.Params["cardformat"];
            HttpPostedFile files = context.Request.Files["file_data"];
            string FileName = "";
            try
            {
               
                // Path.GetFileName keeps only the name part of the client's file name. A request
                // without file_data throws here, and the catch turns that into result false.
                FileName = req_path + Path.GetFileName(files.FileName);

                files.SaveAs(FileName);
                Excel.Import(FileName, (sCardNo, sName, sGroup, sPhone, sID, sAddr, sDomainuser, sDomainpwd) =>
                {
                    int icardlabel = 0;
                    string scardno;
                    scardno = convertuid(sCardNo, strcardformat);
                    // "0" marks a failed conversion. Such rows count as failures and are not
                    // written.
                    if (scardno == "0")
                    {
                        iCountFail++;
                        return;
                    }
                    if (!string.IsNullOrEmpty(sGroup))
                    {
                        // A row without a group keeps label 0.
                        icardlabel = DBSvr.DBConn.GetCardGroupIDCreate(sGroup,"Import",50, groupname, username);
                    }

                    // The add is tried first. If it fails, the row is applied as an edit, and on
                    // success that card's computer assignments are refreshed.
                    if (!DBSvr.DBConn.Card_AddNew(scardno, sName, sPhone, sID, sAddr, groupname, username, icardlabel.ToString(), sDomainuser, sDomainpwd))
                    {
                        if (DBSvr.DBConn.Card_AddEdit(scardno, sName, sPhone, sID, sAddr, username, icardlabel.ToString(), sDomainuser, sDomainpwd))
                        {
                            iCountEdit++; DBSvr.DBConn.ComputerCard_UpdateCardInfo(scardno);
                        }
                        else
                        {
                            iCountFail++;
                        }
                    }
                    else
                    {
                        iCountNew++;
                    }
                }, (error) =>
                {
                    // Excel.Import reports at most one error and then stops, so this holds a
                    // single message.
                    sImportError = error;
                });
                bres = true;
            }
            catch
            {
                bres = false;
            }
            Dictionary<string, string> dr = new Dictionary<string, string>();
            // result is true only when the import ran with no exception and no error message.
            // Individual row failures affect only CountFail.
            bres = bres && string.IsNullOrEmpty(sImportError);
            dr.Add("result", bres.ToString());
            dr.Add("CountNew", iCountNew.ToString());
            dr.Add("CountEdit", iCountEdit.ToString());
            dr.Add("CountFail", iCountFail.ToString());
            dr.Add("ImportError", sImportError);
            context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(dr));
        }
        #endregion
    }
}
