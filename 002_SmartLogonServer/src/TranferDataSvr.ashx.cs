/*
 * Serves client computers over HTTP POST. Each request carries the headers computerid, TimeStamp,
 * CHK and Mode, plus a JSON body. After all four headers are present and GetChk accepts the pair,
 * the body is parsed and Mode, compared in lower case, selects one DBSvr.DBConn operation:
 * registering a computer, changing its group, adding a logon record, reading lock and UI settings,
 * listing cards, reading, acknowledging or deleting one card. The reply is a JSON object of
 * strings that starts with "echo":"true". A non-POST request, a missing header, a failed check or
 * an empty body gets no body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.IO;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class TranferDataSvr : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            string computerid = "";
            string timeinfo = "";
            string chk = "";
            string mode = "";

            // The content type is set before any early return, so even empty replies carry it.
            context.Response.ContentType = "text/json";
            HttpRequest request = context.Request;

            // Only POST is handled; any other method gets an empty response.
            if (request.HttpMethod.Equals("post", StringComparison.OrdinalIgnoreCase))
            {

                string computer_id = request.Headers["computerid"];
                string time_info = request.Headers["TimeStamp"];
                string CHK = request.Headers["CHK"];
                string mode_info = request.Headers["Mode"];

                // Each of the four headers is required, and a missing one ends the request
                // silently.
                if (computer_id == null)
                {
                    return;
                }
                if (time_info == null)
                {
                    return;
                }
                if (CHK == null)
                {
                    return;
                }
                if (mode_info == null)
                {
                    return;
                }

                computerid = computer_id;
                timeinfo = time_info;
                chk = CHK;
                mode = mode_info;

                // GetChk requires the TimeStamp text to occur inside the decoded CHK header.
                if (!GetChk(timeinfo, chk))
                {
                    return;
                }

                // Values are strings, so results from bools appear as "True"/"False", while
                // literals here use "true"/"false".
                Dictionary<string, string> ret = new Dictionary<string, string>();

                if (request.InputStream != null)
                {
                    // The body must be non-empty. Otherwise nothing is written, even when the
                    // check passed.
                    if (request.InputStream.Length > 0)
                    {
                        StreamReader streamReader = new StreamReader(request.InputStream);
                        string jsonString = streamReader.ReadToEnd();

                        // Key case differs between modes, such as computername under "test" and
                        // computerName under "uprow". Indexing a required key that is absent
                        // throws KeyNotFoundException.
                        var obj = JsonConvert.DeserializeObject<Dictionary<object, object>>(jsonString);
                        // "echo" is added before the switch, so an unknown mode still gets
                        // {"echo":"true"}.
                        ret.Add("echo", "true");
                        switch (mode.ToLower())
                        {
                            // Sends the computer's name, Windows user, domain, group, group id and
                            // optional password to Computer_Add and ignores its result. It then
                            // replies with the id, the group id read back by GetpcGroupID, and the
                            // full group list from GetPCGroupJSON, which is embedded as a string
                            // value.
                            case "test":
                                {
                                    string computerName = obj["computername"].ToString();
                                    string winUser = obj["winuser"].ToString();
                                    string pcDomain = obj["pcdomain"].ToString();
                                    string pcGroup = obj["pcgroup"].ToString();
                                    string groupID = obj["groupid"].ToString();
                                    string pcPwd = "";

                                    if (obj.ContainsKey("pcpwd"))
                                    {
                                        pcPwd = obj["pcpwd"].ToString();
                                    }

                                    DBSvr.DBConn.Computer_Add(computerid, pcGroup, computerName, winUser, pcDomain, pcPwd, groupID);
                                    ret.Add("computerid", computerid);
                                    ret.Add("pcgroupid", DBSvr.DBConn.GetpcGroupID(computerid).ToString());
                                    ret.Add("groups", DBSvr.DBConn.GetPCGroupJSON());
                                    break;
                                }

                            // The label must be matched exactly as spelled here once lowercased.
                            // The reply's Result is lowercase "true" or "false".
                            case "upadtepcgroupid":
                            {
                                string groupid = obj["groupid"].ToString();

                                if (!DBSvr.DBConn.Computer_UpdatePCGroup(computerid, groupid))
                                {
                                    ret.Add("Result", "false");
                                }
                                else
                                {
                                    ret.Add("Result", "true");
                                }
                                break;
                            }
                            
                            // Stores one logon record. logouttime defaults to "" and totalmins to
                            // "0", and an empty string is passed in the sixth argument position.
                            // The client's own id is echoed back with Result.
                            case "uprow":
                                {
                                    string id = obj["id"].ToString();
                                    string cardNo = obj["cardNo"].ToString();
                                    string computerName = obj["computerName"].ToString();
                                    string winUser = obj["winUser"].ToString();
                                    string logonTime = obj["logonTime"].ToString();
                                    string logouttime = "";

                                    if (obj.ContainsKey("logouttime"))
                                    {
                                        logouttime = obj["logouttime"].ToString();
                                    }

                                    string totalmins = "0";

                                    if (obj.ContainsKey("totalmins"))
                                    {
                                        totalmins = obj["totalmins"].ToString();
                                    }

                                    string logonType = obj["logonType"].ToString();
                                    string logonResult = obj["logonResult"].ToString();
                                    string cardholder = obj["cardholder"].ToString();
                                    string groupID = obj["groupid"].ToString();
                                    bool ret_suc = DBSvr.DBConn.Record_AddNew(cardNo, cardholder, computerid, computerName, winUser, "", logonTime, logouttime, totalmins, logonResult, logonType, groupID);
                                    ret.Add("ID", id);
                                    ret.Add("Result", ret_suc.ToString());
                                    break;
                                }
                            // Returns the lock values and display settings. Result is always
                            // "true", and the two numbers are sent as decimal text.
                            case "computer":
                                {
                                    int outoftime = 0;
                                    int outofcard = 0;
                                    string showimg = "";
                                    string showtext1 = "";
                                    string showtext2 = "";
                                    string showedit = "";

                                    DBSvr.DBConn.GetComputerLockInfo(computerid, out outoftime, out outofcard, out showimg, out showtext1, out showtext2, out showedit);
                                    ret.Add("Result", "true");
                                    ret.Add("outoftime", outoftime.ToString());
                                    ret.Add("outofcard", outofcard.ToString());
                                    ret.Add("img", showimg);
                                    ret.Add("text1", showtext1);
                                    ret.Add("text2", showtext2);
                                    ret.Add("showedit", showedit);

                                    break;
                                }
                            // "allcard" and "changedcard" differ only in the bool passed to
                            // ComputerCard_GetCardList. The Cards value is whatever string that
                            // call returns.
                            case "allcard":
                                {
                                    string cards = DBSvr.DBConn.ComputerCard_GetCardList(computerid, false);
                                    ret.Add("Cards", cards);
                                    ret.Add("Result", "true");
                                    break;
                                }
                            case "changedcard":
                                {
                                    string cards = DBSvr.DBConn.ComputerCard_GetCardList(computerid, true);
                                    ret.Add("Cards", cards);
                                    ret.Add("Result", "true");
                                    break;
                                }
                            // Returns the card number, the holder from the out parameter and the
                            // info string for that computer and card.
                            case "getonecard":
                                {
                                    string cardno = obj["cardno"].ToString();
                                    string cardholder;
                                    string strRet = DBSvr.DBConn.ComputerCard_GetOneCardInfomation(computerid, cardno, out cardholder);
                                    ret.Add("cardno", cardno);
                                    ret.Add("cardholder", cardholder);
                                    ret.Add("cardinfo", strRet);
                                    ret.Add("Result", "true");
                                    break;
                                }
                            // ComputerCard_TransferOK is called without checking any result, and
                            // Result is always "true".
                            case "onecardok":
                                {
                                    string cardno = obj["cardno"].ToString();
                                    DBSvr.DBConn.ComputerCard_TransferOK(computerid, cardno);
                                    ret.Add("Result", "true");
                                    break;
                                }
                            // Returns the string list from ComputerCard_GetCardListForDel for this
                            // computer.
                            case "cardsfordel":
                                {
                                    string cards = DBSvr.DBConn.ComputerCard_GetCardListForDel(computerid);
                                    ret.Add("Cards", cards);
                                    ret.Add("Result", "true");
                                    break;
                                }
                            // ComputerCard_Del is called without checking any result, and Result
                            // is always "true".
                            case "deletecard":
                                {
                                    string cardno = obj["cardno"].ToString();
                                    DBSvr.DBConn.ComputerCard_Del(computerid, cardno);
                                    ret.Add("Result", "true");
                                    break;
                                }
                            // An unrecognized mode adds nothing beyond "echo".
                            default:
                                break;
                        }

                        // The reply is written only inside the non-empty-body branch.
                        context.Response.Write(JsonConvert.SerializeObject(ret));
                    }
                }
            }
        }

        /// <summary>
        /// Decodes chk from base64, reads the bytes as ASCII, and returns true when org occurs
        /// anywhere in that text, not only as an exact match. A chk that is not valid base64 throws
        /// FormatException.
        /// </summary>
        public static bool GetChk(string org, string chk)
        {
            byte[] CHK = System.Convert.FromBase64String(chk);
            string s = Encoding.ASCII.GetString(CHK);
            return s.Contains(org);
        }
        /// <summary>
        /// false tells ASP.NET not to reuse this handler instance for later requests.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
