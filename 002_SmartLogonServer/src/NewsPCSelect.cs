/*
 * Returns one page of the computers that can be chosen for a news item. The paging request arrives
 * as JSON text at the start of the query data, and the selected rows plus a total count go back as
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DBSvr;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class NewsPCSelect : HttpBase
    {
        public NewsPCSelect():base(true)
        {

        }
        public override void GetDataAndResponse(string DataFromWeb, HttpContext context)
        {
            
            // Only the text before the first '&' is kept:
            // "{\"limit\":10,\"offset\":20,\"newsid\":\"5\"}&_=1" keeps the JSON part. An '&' at
            // index 0 is not cut.
            int index = DataFromWeb.IndexOf('&');
            if (index > 0)
                DataFromWeb = DataFromWeb.Substring(0, index);
            string offset = "0";
            string limit = "0";
            string newsid = "";
            int pageStartIndex = 0;
            int pageNum = 0;
            var dic = JsonConvert.DeserializeObject<Dictionary<object, object>>(DataFromWeb);

            if (dic.ContainsKey("limit"))
            {
                limit = dic["limit"].ToString();
            }
            if (dic.ContainsKey("offset"))
            {
                offset = dic["offset"].ToString();
            }

            if (dic.ContainsKey("newsid"))
            {
                newsid = dic["newsid"].ToString();
            }
            // If the text does not parse, TryParse sets the number to 0, so a bad limit or offset
            // acts as 0.
            Int32.TryParse(limit, out pageNum);
            Int32.TryParse(offset, out pageStartIndex);
            // Without a newsid nothing is written.
            if (newsid == "")
                return;
             int pagecount=0;
             // Newsd_SelectComputers fills pagecount, which is then passed to the serializer next
             // to the rows.
             string jsonStr = this.DataTableToJsonWithJsonNet(DBConn.Newsd_SelectComputers(newsid,out pagecount,pageNum,pageStartIndex), pagecount);
             context.Response.Write(jsonStr);
        }
    }
}
