/*
 * 数据层：登录记录及其导出，网页新闻和客户端新闻（及新闻发往的计算机）。
 */
using System;
using System.Data;
using System.IO;

namespace DBSvr
{
    public static partial class DBConn
    {
        // 导出的登录记录文件，放在网站目录下供下载
        public static string RecordName = AppDomain.CurrentDomain.BaseDirectory + "recorddown.csv";
        public static bool Record_AddNew(string cardNo, string cardholder, string computerid, string computerName, string winUser, string domain, string logonTime, string logoutTime, string totalmins, string logonResult, string logonType, string groupID)
        {
            // totalmins passes through ToInt, so an empty or non-numeric value is stored as 0. The
            // other values are stored as the strings given.
            return Done("insert into Record (CardNo, CardHolderName, ComputerID, ComputerName, ComputerWinUser, ComputerDomain, LogonTime, LogoutTime, TotalTime, LogonResult, ActionType, PCGroupID)"
                + " values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11)",
                cardNo, cardholder, computerid, computerName, winUser, domain, logonTime, logoutTime, ToInt(totalmins), logonResult, logonType, groupID);
        }
        public static int Record_GetMaxID()
        {
            // ifnull returns 0 for an empty table instead of NULL, so the conversion never sees
            // DBNull.
            return Convert.ToInt32(Scalar("select ifnull(max(ID),0) from Record"));
        }

        /// <summary>
        /// 登录记录：按登录日期范围及各条件查询；条件为空、类型为 0、组为“全部”时不按其筛选
        /// </summary>
        public static DataTable Record_GetRecord(string groupname, string start, string end, string pccode, string name, string holdername, string cardno, string type, string pcgroup, string cardgroup, out int count, int limit, int offset)
        {
            // The date range is LogonTime >= start and < the day after end, so the whole end day
            // is included. This relies on LogonTime being text that compares in the same order as
            // SQLite's 'YYYY-MM-DD' dates. A type of '0' turns off the action filter. '全部' turns
            // off a group filter; any other value matches the group by ID or by exact name.
            // Sorting newest first with ID as a tie-break keeps pages stable.
            return Page("select r.ID, r.CardNo, r.CardHolderName, r.ComputerID, r.ComputerName, r.ComputerWinUser, r.LogonTime, r.LogoutTime, r.TotalTime, r.LogonResult, r.ActionType, r.PCGroupID, g.PCGroupName, cg.CardGroupName"
                + " from Record r left join PCGroup g on g.ID=r.PCGroupID left join Card c on c.CardNo=r.CardNo left join CardGroup cg on cg.ID=c.CardGroupID"
                + " where r.LogonTime>=@p0 and r.LogonTime<date(@p1,'+1 day') and ifnull(r.ComputerID,'') like @p2 and ifnull(r.ComputerName,'') like @p3"
                + " and ifnull(r.CardHolderName,'') like @p4 and ifnull(r.CardNo,'') like @p5 and (@p6='0' or r.ActionType=@p6)"
                + " and (@p7='全部' or r.PCGroupID=@p7 or g.PCGroupName=@p7) and (@p8='全部' or c.CardGroupID=@p8 or cg.CardGroupName=@p8) order by r.LogonTime desc, r.ID desc",
                out count, limit, offset, start, end, "%" + pccode + "%", "%" + name + "%", "%" + holdername + "%", "%" + cardno + "%", type, pcgroup, cardgroup);
        }

        public static DataTable Record_GetRecordbyID(int id)
        {
            return Query("select * from Record where ID=@p0", id);
        }

        /// <summary>
        /// 按条件导出登录记录为 CSV（首行为列名）
        /// </summary>
        public static StringWriter Record_GetRecordToExport(string groupname, string start, string end, string pccode, string pcname, string holdername, string cardno, string type)
        {
            int count;
            // Passes '全部' for both group filters and limit 0, so Page returns every matching row.
            // The total count is not needed here.
            DataTable dt = Record_GetRecord(groupname, start, end, pccode, pcname, holdername, cardno, type, "全部", "全部", out count, 0, 0);
            StringWriter sw = new StringWriter();
            // The header line uses the column names from the query above, without quotes.
            string[] names = new string[dt.Columns.Count];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = dt.Columns[i].ColumnName;
            }
            sw.WriteLine(string.Join(",", names));
            foreach (DataRow row in dt.Rows)
            {
                string[] cells = new string[names.Length];
                for (int i = 0; i < cells.Length; i++)
                {
                    // Each cell is wrapped in quotes and inner quotes are doubled, so a"b becomes
                    // "a""b". A NULL cell becomes "".
                    cells[i] = "\"" + Convert.ToString(row[i]).Replace("\"", "\"\"") + "\"";
                }
                sw.WriteLine(string.Join(",", cells));
            }
            // The writer is returned with the whole CSV in memory; the caller decides where it
            // goes.
            return sw;
        }

        public static bool WebNews_AddNew(string title, string content, string username)
        {
            // CreateTime is taken from SQLite's local clock. PushTop is not set here, so it keeps
            // the table's default.
            return Done("insert into WebNews (Title, Content, UserName, CreateTime) values (@p0, @p1, @p2, datetime('now','localtime'))", title, content, username);
        }

        public static bool WebNews_AddEdit(int id, string title, string content, string username)
        {
            // CreateTime is left unchanged. The result is false when no news item has that ID.
            return Done("update WebNews set Title=@p1, Content=@p2, UserName=@p3 where ID=@p0", id, title, content, username);
        }

        public static bool WebNews_Delete(int id)
        {
            return Done("delete from WebNews where ID=@p0", id);
        }

        public static bool webNews_GetRecord(string id, out string title, out string content)
        {
            // id passes through ToInt, so a non-numeric id looks up ID 0.
            DataTable dt = Query("select Title, Content from WebNews where ID=@p0", ToInt(id));
            title = dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["Title"]) : "";
            content = dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["Content"]) : "";
            return dt.Rows.Count > 0;
        }

        /// <summary>
        /// 网页新闻列表：置顶的在前，新的在前
        /// </summary>
        public static DataTable WebNews_GetTopRecord(out int count, int limit, int offset)
        {
            // PushTop descending puts items stored as 1 above items stored as 0, and the newest
            // IDs come first within each group.
            return Page("select ID, Title, Content, UserName, CreateTime, PushTop from WebNews order by PushTop desc, ID desc", out count, limit, offset);
        }

        public static bool WebNews_pushtop(int id, bool top)
        {
            // The bool is stored as 1 or 0, which is the order WebNews_GetTopRecord sorts on.
            return Done("update WebNews set PushTop=@p1 where ID=@p0", id, top ? 1 : 0);
        }

        public static bool clientNews_AddNew(string title, string content, string username)
        {
            return Done("insert into ClientNews (Title, Content, UserName, CreateTime) values (@p0, @p1, @p2, datetime('now','localtime'))", title, content, username);
        }

        public static bool clientNews_AddEdit(int id, string title, string content, string username)
        {
            return Done("update ClientNews set Title=@p1, Content=@p2, UserName=@p3 where ID=@p0", id, title, content, username);
        }

        public static bool clientNews_Delete(int id)
        {
            return Done("delete from ClientNews where ID=@p0", id);
        }

        public static bool clientNews_GetRecord(string id, out string title, out string content)
        {
            // Uses the same lookup that managed computers use.
            return GetNewForClient(id, out title, out content);
        }

        public static DataTable clientNews_GetTopRecord(out int count, int limit, int offset)
        {
            return Page("select ID, Title, Content, UserName, CreateTime from ClientNews order by ID desc", out count, limit, offset);
        }

        /// <summary>
        /// 把客户端新闻发往若干计算机
        /// </summary>
        public static bool News_AddComputers(string newsid, string[] computerids)
        {
            // n adds up the rows actually inserted. Empty IDs are skipped, and ignored pairs add
            // 0. The result is true only if at least one new pair was written.
            int n = 0;
            foreach (string computerid in computerids)
            {
                if (computerid != "")
                {
                    n += Execute("insert or ignore into NewsComputer (NewsID, ComputerID) values (@p0, @p1)", ToInt(newsid), computerid);
                }
            }
            return n > 0;
        }

        public static bool News_DeletePCs(string newsid, string computerid)
        {
            // newsid passes through ToInt, as in every NewsComputer query here.
            return Done("delete from NewsComputer where NewsID=@p0 and ComputerID=@p1", ToInt(newsid), computerid);
        }

        public static DataTable News_GetPCs(string newsid)
        {
            // The left joins keep an entry even when its computer record is gone; the name and
            // group then come back as null.
            return Query("select n.ComputerID, c.ComputerName, g.PCGroupName from NewsComputer n left join Computer c on c.ComputerID=n.ComputerID"
                + " left join PCGroup g on g.ID=c.PCGroupID where n.NewsID=@p0 order by n.ComputerID", ToInt(newsid));
        }

        /// <summary>
        /// 可选的计算机：尚未发送该新闻的
        /// </summary>
        public static DataTable Newsd_SelectComputers(string newsid, out int count, int limit, int offset)
        {
            // Lists only computers with no NewsComputer row for this news, so a computer
            // disappears from this list after News_AddComputers.
            return Page("select c.ComputerID, c.ComputerName, g.PCGroupName from Computer c left join PCGroup g on g.ID=c.PCGroupID"
                + " where c.ComputerID not in (select ComputerID from NewsComputer where NewsID=@p0) order by c.ComputerID", out count, limit, offset, ToInt(newsid));
        }

        /// <summary>
        /// 受管计算机按编号取客户端新闻；没有时标题和内容为空串
        /// </summary>
        public static bool GetNewForClient(string id, out string title, out string content)
        {
            // When there is no row, title and content are "" and the result is false.
            DataTable dt = Query("select Title, Content from ClientNews where ID=@p0", ToInt(id));
            title = dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["Title"]) : "";
            content = dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["Content"]) : "";
            return dt.Rows.Count > 0;
        }
    }
}
