/*
 * Answers a GET with one page of computer groups for the current username and groupname from
 * PCGroup_GetTopRecord. The result is written as JSON together with the total count.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class PCGroup : HttpBase
    {
        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            int posEnd = DataFromWeb.IndexOf('&');

            // The test here is > 0, so a query that starts with '&' is kept whole.
            if (posEnd > 0)
            {
                DataFromWeb = DataFromWeb.Substring(0, posEnd);
            }

            int offset = 0;
            int limit = 0;
            int count = 0;

            // Any exception while reading the JSON happens before either TryParse runs. In that
            // case the catch lists with limit and offset still 0 and passes -1 in place of the
            // count.
            try
            {
                Dictionary<object, object> obj = JsonConvert.DeserializeObject<Dictionary<object, object>>(DataFromWeb);

                string off = "0";
                string lim = "0";

                if (obj.ContainsKey("limit"))
                {
                    lim = obj["limit"].ToString();
                }

                if (obj.ContainsKey("offset"))
                {
                    off = obj["offset"].ToString();
                }

                int.TryParse(lim, out limit);
                int.TryParse(off, out offset);
            }
            catch
            {
                String jsonStr2 = DataTableToJsonWithJsonNet(DBSvr.DBConn.PCGroup_GetTopRecord(username, groupname, out count, limit, offset), -1);
                context.Response.Write(jsonStr2);
                return;
            }

            String jsonStr = DataTableToJsonWithJsonNet(DBSvr.DBConn.PCGroup_GetTopRecord(username, groupname, out count, limit, offset), count);

            context.Response.Write(jsonStr);
        }
    }
}
