/*
 * Handles a POST that adds, deletes or edits a computer group, chosen by the Edit parameter, and
 * replies with {"result": bool}. The add and edit calls also receive the base class's groupname
 * and username.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Drawing.Imaging;
using Newtonsoft.Json;

namespace SmartLogonServer
{
    public class PCGroupEdit : HttpBase
    {
        public override void PostDataAndResponse(string DataFromWeb, HttpContext context)
        {
            //读取内容，返回确认结果
            bool success = false;

            string fedit = context.Request.Params["Edit"];
            string strID = context.Request.Params["ID"];
            string pcgroupname = context.Request.Params["PCGroupName"];
            string groupmemo = context.Request.Params["GroupMemo"];
            string str_groupOrder = context.Request.Params["GroupOrder"];

            // A missing or non-numeric GroupOrder becomes 100.
            int groupOrder = 100;

            if (!int.TryParse(str_groupOrder, out groupOrder))
            {
                groupOrder = 100;
            }

            int ID = 0;
            // ID becomes 0 when it is missing or invalid. Adding does not use it.
            int.TryParse(strID, out ID);

            // A missing Edit counts as "true", so the request becomes an edit of ID.
            if (fedit == null)
            {
                fedit = "true";
            }

            // "false" in any case adds and "delete" removes by ID alone; every other value edits.
            // For example, "TRUE" edits.
            if (fedit.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                //增
                success = DBSvr.DBConn.PCGroup_AddNew(pcgroupname, groupmemo, groupOrder, groupname, username);
            }
            else if (fedit.Equals("delete", StringComparison.OrdinalIgnoreCase))
            {
                //删除
                success = DBSvr.DBConn.PCGroup_Delete(ID);
            }
            else
            {
                //修改
                success = DBSvr.DBConn.PCGroup_Edit(ID, pcgroupname, groupmemo, groupOrder, groupname, username);
            }

            Dictionary<string, bool> ret = new Dictionary<string, bool>();
            ret.Add("result", success);

            context.Response.Write(JsonConvert.SerializeObject(ret));
        }
    }
}
