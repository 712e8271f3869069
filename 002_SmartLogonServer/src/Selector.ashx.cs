/*
 * Answers a GET with a page of groups for one computer from ComputerCard_SelectGroup, filtered by
 * a name keyword. It passes username, groupname, the trimmed computer id, the keyword and paging
 * values, then writes the table and total count as JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class GroupSelect: HttpBase
    {
        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            int posEnd = DataFromWeb.IndexOf('&');

            if (posEnd >= 0)
            {
                DataFromWeb = DataFromWeb.Substring(0, posEnd);
            }

            string offset = "0";
            string limit = "0";
            string namekey = "";
            string computerid = "";
            int i_offset = 0;
            int i_limit = 0;

            Dictionary<object, object> obj = JsonConvert.DeserializeObject<Dictionary<object, object>>(DataFromWeb);

            if (obj.ContainsKey("limit"))
            {
                limit = obj["limit"].ToString();
            }

            if (obj.ContainsKey("offset"))
            {
                offset = obj["offset"].ToString();
            }

            if (obj.ContainsKey("keystr"))
            {
                namekey = obj["keystr"].ToString();
            }

            if (obj.ContainsKey("computerid"))
            {
                computerid = obj["computerid"].ToString();
            }

            int.TryParse(limit, out i_limit);
            int.TryParse(offset, out i_offset);

            // Without a computerid, nothing is written.
            if (computerid == "")
            {
                return;
            }

            // Text after the first '-' is dropped when the dash is not the first character, so
            // "12-3" becomes "12" and "-5" stays as it is.
            int pos=computerid.IndexOf('-');

            if (pos > 0)
            {
                computerid = computerid.Substring(0, pos);
            }

            // The call inside the argument list fills count before count itself is read as the
            // next argument.
            int count=0;
            string str = DataTableToJsonWithJsonNet(DBSvr.DBConn.ComputerCard_SelectGroup(
                username, 
                groupname, 
                computerid, 
                namekey,
                out count,
                i_limit, 
                i_offset
                ), count);

            context.Response.Write(str);
        }
    }
}
