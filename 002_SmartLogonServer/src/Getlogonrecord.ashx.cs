/*
 * Serves logon-record queries chosen by the action parameter. "max" returns the highest record ID,
 * and "get" returns the fields of one record by ID; both reply with a flat JSON object of strings.
 * Parameters come from GetParam. A missing username or action yields only result false, and any
 * other action yields an empty JSON object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
namespace SmartLogonServer
{
    /// <summary>
    /// Getlogonrecord 的摘要说明
    /// </summary>
    public class Getlogonrecord : HttpBaseForNet
    {
        #region method
        public override void PostDataAndResponse(Dictionary<object, object> DataFromWeb, HttpContext context)
        {
            string username = GetParam("username");
            string groupname = GetParam("groupname");
            string acttion = GetParam("action");
            Dictionary<string, string> sdlist = new Dictionary<string, string>();
            // Only empty text counts as missing for these two parameters.
            if (username == "" || acttion == "")
            {
                sdlist.Add("result", "false");
                context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(sdlist));
                return;
            }
            // Lowercasing makes the action match regardless of case, so MAX and Max both select
            // the max branch.
            string saction = acttion.ToLower();
            string strVal = GetParam("idvalue");
           
            switch (saction)
            {
                case "max":
                    // This branch always reports true, together with whatever ID the database call
                    // returns.
                    int iMaxVal= DBSvr.DBConn.Record_GetMaxID();

                        sdlist.Add("result", "true");
                        sdlist.Add("Maxvalue", iMaxVal.ToString());
                  
                    break;
                case "get":
                    int icardid = 0;
                    // idvalue must parse as an int. For example, "abc" or an empty value gives
                    // result false without any database call.
                    if (!int.TryParse(strVal, out icardid))
                    {
                        sdlist.Add("result", "false");
                        break;
                    }
                    DataTable dtbl = DBSvr.DBConn.Record_GetRecordbyID(icardid);
                    // No matching row gives false. Otherwise only the first row is read.
                    if (dtbl.Rows.Count <= 0)
                    {
                        sdlist.Add("result", "false");
                    }
                    else
                    {
                        sdlist.Add("result", "true");
                        // GetStr turns each raw column value into text. Column names must match
                        // the table from Record_GetRecordbyID, and some JSON keys differ from
                        // them; for example, CardHolderName is sent as Cardholder.
                        sdlist.Add("CardNo", GetStr(dtbl.Rows[0].Field<object>("CardNo")));
                        sdlist.Add("Cardholder", GetStr(dtbl.Rows[0].Field<object>("CardHolderName")));
                        sdlist.Add("ComputerID", GetStr(dtbl.Rows[0].Field<object>("ComputerID")));
                        sdlist.Add("ComputerName", GetStr(dtbl.Rows[0].Field<object>("ComputerName")));
                        sdlist.Add("ComputerWinUser", GetStr(dtbl.Rows[0].Field<object>("ComputerWinUser")));
                        sdlist.Add("LogonTime", GetStr(dtbl.Rows[0].Field<object>("LogonTime")));
                        sdlist.Add("LogoutTime", GetStr(dtbl.Rows[0].Field<object>("LogoutTime")));
                        sdlist.Add("TotalTime", GetStr(dtbl.Rows[0].Field<object>("TotalTime")));
                        sdlist.Add("ActionType", GetStr(dtbl.Rows[0].Field<object>("ActionType")));
                    }
                    break;
                // Unknown actions add nothing, so the reply is {}.
                default:
                    break;
            }
            context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(sdlist));
        }
        #endregion
     }
}
