/*
 * 数据层：计算机上的卡及统计
 */
using System;
using System.Data;
using System.IO;

namespace DBSvr
{
    public static partial class DBConn
    {
        /// <summary>
        /// 把卡加到计算机上（已在该计算机上的卡不再加），待下发
        /// </summary>
        public static bool ComputerCard_Add(string computerid, string[] cards, string username, string accessmode)
        {
            // The flag is OR-ed across all cards, so the method returns true when at least one
            // card produced a new row. An empty array returns false.
            bool result = false;
            foreach (string card in cards)
            {
                // The insert reads from a join of Card and Computer, so a row is written only when
                // both the card number and the computer ID already exist. "or ignore" makes SQLite
                // skip a row that would break a table constraint instead of failing. New rows
                // start at TransStatus 0, the pending state that ComputerCard_GetCardList returns
                // when changed is true.
                result |= Done("insert or ignore into ComputerCard (ComputerID, CardNo, AccessMode, TransStatus, UserName, UpdateTime) select p.ComputerID, c.CardNo, @p2, 0, @p3, datetime('now','localtime')"
                    + " from Card c join Computer p on p.ComputerID=@p0 where c.CardNo=@p1", computerid, card, accessmode, username);
            }
            return result;
        }

        /// <summary>
        /// 把卡组（ID）里的卡都加到计算机上
        /// </summary>
        public static bool ComputerCard_AddGroup(string computerid, string[] groups, string username, string accessmode)
        {
            bool result = false;
            foreach (string group in groups)
            {
                // Works like ComputerCard_Add, but one statement per group inserts every card
                // whose CardGroupID matches. A group string that does not parse becomes 0 through
                // ToInt, so {"3","x"} runs once for group 3 and once for group 0.
                result |= Done("insert or ignore into ComputerCard (ComputerID, CardNo, AccessMode, TransStatus, UserName, UpdateTime) select p.ComputerID, c.CardNo, @p2, 0, @p3, datetime('now','localtime')"
                    + " from Card c join Computer p on p.ComputerID=@p0 where c.CardGroupID=@p1", computerid, ToInt(group), accessmode, username);
            }
            return result;
        }

        public static bool ComputerCard_EditAccessMode(string computerid, string cardno, string accessmode)
        {
            // Rows at TransStatus 2 (waiting to be deleted on the computer) are left untouched, so
            // an edit cannot bring a card back from pending deletion. Other rows go back to 0 so
            // the new mode is sent again. The result is false when the card is not on the computer
            // or is pending deletion.
            return Done("update ComputerCard set AccessMode=@p2, TransStatus=0 where ComputerID=@p0 and CardNo=@p1 and TransStatus<>2", computerid, cardno, accessmode);
        }

        /// <summary>
        /// timeinfo 为调用方拼好的 SET 片段（"CardValid='...',Time11a='...',"），连同卡配置写入，待下发
        /// </summary>
        public static bool ComputerCard_EditTime(string computerid, string cardno, string username, string timeinfo, string cardconfig, string accessmode)
        {
            // timeinfo goes into the SQL text as it is, so it must be empty or end with a comma.
            // For example, "CardValid='x'," gives "set CardValid='x', CardConfig=@p2, ...". The
            // same TransStatus<>2 guard as ComputerCard_EditAccessMode applies.
            return Done("update ComputerCard set " + timeinfo + " CardConfig=@p2, AccessMode=@p3, UserName=@p4, TransStatus=0, UpdateTime=datetime('now','localtime')"
                + " where ComputerID=@p0 and CardNo=@p1 and TransStatus<>2", computerid, cardno, cardconfig, accessmode, username);
        }

        public static DataTable ComputerCard_GetCards(string computerid)
        {
            // The left joins keep a ComputerCard row even when its Card or CardGroup record is
            // missing; the holder and group names then come back as null.
            return Query("select cc.ComputerID, cc.CardNo, c.CardHolderName, g.CardGroupName, cc.AccessMode, cc.CardValid, cc.TransStatus, cc.UserName, cc.UpdateTime"
                + " from ComputerCard cc left join Card c on c.CardNo=cc.CardNo left join CardGroup g on g.ID=c.CardGroupID where cc.ComputerID=@p0 order by cc.CardNo", computerid);
        }

        /// <summary>
        /// 计算机列表（含卡数）
        /// </summary>
        public static DataTable ComputerCard_GetComputers(string username, string groupname, string pccode, string name, string memo, string pcgroup, out int count, int limit, int offset)
        {
            // CardCount counts the computer's rows in every TransStatus, including pending
            // deletions. Each text filter is wrapped in %, so an empty value matches everything,
            // and ifnull lets NULL names and memos match as ''. pcgroup matches either an exact
            // PCGroupID (@p3) or a substring of the group name (@p4). A null or empty pcgroup
            // turns this filter off.
            return Page("select c.ComputerID, c.ComputerName, c.ComputerMemo, g.PCGroupName, (select count(*) from ComputerCard cc where cc.ComputerID=c.ComputerID) as CardCount"
                + " from Computer c left join PCGroup g on g.ID=c.PCGroupID where c.ComputerID like @p0 and ifnull(c.ComputerName,'') like @p1"
                + " and ifnull(c.ComputerMemo,'') like @p2 and (@p3='' or c.PCGroupID=@p3 or g.PCGroupName like @p4) order by c.ComputerID",
                out count, limit, offset, "%" + pccode + "%", "%" + name + "%", "%" + memo + "%", pcgroup ?? "", "%" + pcgroup + "%");
        }

        public static DataTable ComputerCard_GetOneCard(string computerid, string cardno)
        {
            // Returns zero or one row with every column of the ComputerCard record.
            return Query("select * from ComputerCard where ComputerID=@p0 and CardNo=@p1", computerid, cardno);
        }

        /// <summary>
        /// 还不在该计算机上的卡（卡号或持卡人含 keystr）
        /// </summary>
        public static DataTable ComputerCard_SelectCards(string username, string groupname, string computerid, string keystr, out int count, int limit, int offset)
        {
            // @p1 is tested against both the card number and the holder name. Page adds the limit
            // and offset after these two parameters.
            return Page("select c.CardNo, c.CardHolderName, g.CardGroupName from Card c left join CardGroup g on g.ID=c.CardGroupID"
                + " where c.CardNo not in (select CardNo from ComputerCard where ComputerID=@p0) and (c.CardNo like @p1 or ifnull(c.CardHolderName,'') like @p1) order by c.CardNo",
                out count, limit, offset, computerid, "%" + keystr + "%");
        }

        /// <summary>
        /// 还有卡不在该计算机上的卡组（组名含 keystr）
        /// </summary>
        public static DataTable ComputerCard_SelectGroup(string username, string groupname, string computerid, string keystr, out int count, int limit, int offset)
        {
            // A group is listed only if at least one of its cards is not yet on the computer.
            // Empty groups and fully assigned groups are left out.
            return Page("select g.ID, g.CardGroupName, g.GroupMemo from CardGroup g where g.CardGroupName like @p1"
                + " and exists (select 1 from Card c where c.CardGroupID=g.ID and c.CardNo not in (select CardNo from ComputerCard where ComputerID=@p0)) order by g.GroupOrder, g.ID",
                out count, limit, offset, computerid, "%" + keystr + "%");
        }
        /// <summary>
        /// 计算机资料改了：该计算机上的卡（待删除的除外）重新待下发
        /// </summary>
        public static bool ComputerCard_UpdateAll(string computerid)
        {
            // Rows at 2 stay at 2 so that they are still removed from the computer.
            return Done("update ComputerCard set TransStatus=0 where ComputerID=@p0 and TransStatus<>2", computerid);
        }
        /// <summary>
        /// 卡资料改了：该卡在各计算机上的记录（待删除的除外）重新待下发
        /// </summary>
        public static bool ComputerCard_UpdateCardInfo(string cardno)
        {
            return Done("update ComputerCard set TransStatus=0 where CardNo=@p0 and TransStatus<>2", cardno);
        }

        /// <summary>
        /// 卡已删除：该卡在各计算机上的记录都待删除
        /// </summary>
        public static bool ComputerCard_WaitForDel(string cardno)
        {
            // Sets every row of the card to 2, whatever its current state, including rows never
            // sent. ComputerCard_Del later removes each row once its computer confirms.
            return Done("update ComputerCard set TransStatus=2 where CardNo=@p0", cardno);
        }
        /// <summary>
        /// 该计算机上的卡待删除
        /// </summary>
        public static bool ComputerCard_WaitForDel(string computerid, string cardno)
        {
            return Done("update ComputerCard set TransStatus=2 where ComputerID=@p0 and CardNo=@p1", computerid, cardno);
        }

        public static int GetCountCard()
        {
            // count(*) comes back from SQLite as a 64-bit value, so Convert.ToInt32 is used
            // instead of a cast.
            return Convert.ToInt32(Scalar("select count(*) from Card"));
        }

        public static int GetCountComputer()
        {
            return Convert.ToInt32(Scalar("select count(*) from Computer"));
        }

        public static int GetCountTransfered()
        {
            // TransStatus 1 is set only by ComputerCard_TransferOK, after a computer acknowledges
            // a card.
            return Convert.ToInt32(Scalar("select count(*) from ComputerCard where TransStatus=1"));
        }

        public static int GetCountWaitforDelete()
        {
            return Convert.ToInt32(Scalar("select count(*) from ComputerCard where TransStatus=2"));
        }

        public static int GetCountWaitforTransfer()
        {
            return Convert.ToInt32(Scalar("select count(*) from ComputerCard where TransStatus=0"));
        }

        /// <summary>
        /// 卡自己的帐号（OtherName、OtherPwd）
        /// </summary>
        public static bool GetCardLogonInfo(string cardno, out string user, out string pwd)
        {
            // With no matching card, both outputs are "" and the result is false. A NULL column
            // also gives "", because Convert.ToString turns DBNull into an empty string.
            DataTable dt = Query("select OtherName, OtherPwd from Card where CardNo=@p0", cardno);
            user = dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["OtherName"]) : "";
            pwd = dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["OtherPwd"]) : "";
            return dt.Rows.Count > 0;
        }

        /// <summary>
        /// 计算机的帐号：用户名、密码、域
        /// </summary>
        public static bool GetComputerLogonInfo(string computerid, string accessmode, out string user, out string pwd, out string domain)
        {
            // Follows the same pattern as GetCardLogonInfo: "" for each output and false when the
            // computer ID is unknown.
            DataTable dt = Query("select ComputerUserName, ComputerUserPwd, ComputerDomain from Computer where ComputerID=@p0", computerid);
            user = dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["ComputerUserName"]) : "";
            pwd = dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["ComputerUserPwd"]) : "";
            domain = dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["ComputerDomain"]) : "";
            return dt.Rows.Count > 0;
        }
    }
}
