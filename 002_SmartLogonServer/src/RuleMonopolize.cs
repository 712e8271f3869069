/*
 * Returns, as JSON, the exclusive-use records of one rule. The rule id is read from JSON at the
 * start of the query data.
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
    public class RuleMonopolize : HttpBase
    {
        public RuleMonopolize()
            : base(true)
        {
        }
        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            // The query data is cut at the first '&' so that only the leading JSON is parsed, as
            // in the other paged handlers.
            int index = DataFromWeb.IndexOf('&');
            if(index>0)
            {
                DataFromWeb = DataFromWeb.Substring(0,index);
            }
            int offset = 0;
            int pageNum = 0;
            int id = 0;
            // A parse failure is swallowed, so a bad or missing id leaves id at 0 and the lookup
            // below still runs.
            try
            {
                var dic = JsonConvert.DeserializeObject<Dictionary<object, object>>(DataFromWeb);

                string soffset = "0";
                string slimit = "0";
                string sid = "0";
                if (dic.ContainsKey("limit"))
                {
                    slimit = dic["limit"].ToString();
                }
                if (dic.ContainsKey("offset"))
                {
                    soffset = dic["offset"].ToString();
                }
                if (dic.ContainsKey("id"))
                {
                    sid = dic["id"].ToString();
                }
                Int32.TryParse(slimit, out pageNum);
                Int32.TryParse(soffset, out offset);
                // A missing or non-numeric "id" also ends as 0.
                Int32.TryParse(sid,out id);
            }
            catch
            {
            }
            // -1 is passed where the paged handlers pass a total count.
            string jsonStr = this.DataTableToJsonWithJsonNet(DBConn.Rules_GetMonopolizeRecord(id), -1);
            context.Response.Write(jsonStr);
        }
    }
}
