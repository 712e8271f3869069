/*
 * 数据层：计算机、计算机组、计算机绑定、AD 帐号与系统参数
 */
using System;
using System.Data;

namespace DBSvr
{
    public static partial class DBConn
    {
        public static bool Computer_AddNew(string computerid, string pcdomain, string group, string computername, string username1, string pwd, string domain, string memo, int pcgroup, string username)
        {
            // CreateTime comes from the database's local clock, not from the caller.
            return Done("insert into Computer (ComputerID, PCDomain, ComputerGroup, ComputerName, ComputerUserName, ComputerUserPwd, ComputerDomain, ComputerMemo, PCGroupID, UserName, CreateTime)"
                + " values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, datetime('now','localtime'))",
                computerid, pcdomain, group, computername, username1, pwd, domain, memo, pcgroup, username);
        }

        public static bool Computer_AddEdit(string computerid, string pcdomain, string group, string computername, string username1, string pwd, string domain, string memo, int pcgroup, string username)
        {
            // Every field is overwritten, so callers must pass current values for the ones they
            // leave unchanged; ComputerID only selects the row.
            return Done("update Computer set PCDomain=@p1, ComputerGroup=@p2, ComputerName=@p3, ComputerUserName=@p4, ComputerUserPwd=@p5, ComputerDomain=@p6, ComputerMemo=@p7, PCGroupID=@p8, UserName=@p9 where ComputerID=@p0",
                computerid, pcdomain, group, computername, username1, pwd, domain, memo, pcgroup, username);
        }

        /// <summary>
        /// 删除计算机，连同它的卡记录和绑定
        /// </summary>
        public static bool Computer_Delete(string computerid)
        {
            // Card and band rows go first, including bands where this computer is the main, so its
            // subs are unbound as well.
            Execute("delete from ComputerCard where ComputerID=@p0; delete from ComputerBand where ComputerID=@p0 or MainID=@p0", computerid);
            return Done("delete from Computer where ComputerID=@p0", computerid);
        }

        public static bool Computer_EditRule(string computerid, int days, int ruleid, int needcheck, int codecheck)
        {
            // RuleID here is what GetComputerRuleID and free-time booking read, and NeedCheck is
            // what Book reads to hold non-admin bookings for approval.
            return Done("update Computer set RuleDays=@p1, RuleID=@p2, NeedCheck=@p3, CodeLogon=@p4 where ComputerID=@p0", computerid, days, ruleid, needcheck, codecheck);
        }

        public static bool Computer_EditStatus(string computerid, int stat)
        {
            return Done("update Computer set BookStatus=@p1 where ComputerID=@p0", computerid, stat);
        }

        public static bool Computer_LockEdit(string computerid, string outoftime, string outofcard)
        {
            return Done("update Computer set OutOfTime=@p1, OutOfCard=@p2 where ComputerID=@p0", computerid, outoftime, outofcard);
        }

        public static bool Computer_UIEdit(string computerid, string img, string text1, string text2, int showEdit)
        {
            return Done("update Computer set LogonUIImage=@p1, LogonUIText1=@p2, LogonUIText2=@p3, LogonUIShowEdit=@p4 where ComputerID=@p0", computerid, img, text1, text2, showEdit);
        }

        public static DataTable Computer_GetallID(string keystr)
        {
            // keystr may match anywhere in the ID, and an empty one lists every computer.
            return Query("select ComputerID from Computer where ComputerID like @p0 order by ComputerID", "%" + keystr + "%");
        }

        public static DataTable Computer_GetOne(string computerid)
        {
            return Query("select * from Computer where ComputerID=@p0", computerid);
        }

        /// <summary>
        /// 除 srcid 外、编号/名称/说明含 keystr 的计算机（复制卡时选目标）
        /// </summary>
        public static DataTable Computer_GetOthers(string srcid, string keystr)
        {
            // The same pattern is tried on ID, name and memo; ifnull keeps rows with a null name
            // or memo matchable.
            return Query("select ComputerID, ComputerName, ComputerMemo from Computer where ComputerID<>@p0"
                + " and (ComputerID like @p1 or ifnull(ComputerName,'') like @p1 or ifnull(ComputerMemo,'') like @p1) order by ComputerID", srcid, "%" + keystr + "%");
        }

        public static DataTable Computer_GetTopRecord(string username, string groupname, string pccode, string name, string memo, string pcgroup, out int count, int limit, int offset)
        {
            // An empty or null pcgroup turns the group filter off. Otherwise a computer passes if
            // its PCGroupID equals the text or its group name contains it.
            return Page("select c.*, g.PCGroupName from Computer c left join PCGroup g on g.ID=c.PCGroupID where c.ComputerID like @p0 and ifnull(c.ComputerName,'') like @p1"
                + " and ifnull(c.ComputerMemo,'') like @p2 and (@p3='' or c.PCGroupID=@p3 or g.PCGroupName like @p4) order by c.ComputerID",
                out count, limit, offset, "%" + pccode + "%", "%" + name + "%", "%" + memo + "%", pcgroup ?? "", "%" + pcgroup + "%");
        }

        /// <summary>
        /// 把源计算机的卡（待删除的除外）连同时段、配置、登录方式复制到其它计算机，待下发
        /// </summary>
        public static bool ComputerCard_Copyto(string computerid, string[] others, string username)
        {
            const string cols = "CardNo, AccessMode, CardValid, Time11a, Time11b, Time12a, Time12b, Time21a, Time21b, Time22a, Time22b, Time31a, Time31b, Time32a, Time32b,"
                + " Time41a, Time41b, Time42a, Time42b, Time51a, Time51b, Time52a, Time52b, Time61a, Time61b, Time62a, Time62b, Time71a, Time71b, Time72a, Time72b, CardConfig";
            bool result = false;
            // Each target gets its own statement, and the result is true if any of them wrote; |=
            // still evaluates every call.
            foreach (string other in others)
            {
                // insert or replace overwrites a target row that conflicts on a unique key. Copies
                // get TransStatus 0, source rows with TransStatus 2 are skipped, and @p1<>@p0
                // stops a computer from being copied onto itself.
                result |= Done("insert or replace into ComputerCard (ComputerID, " + cols + ", TransStatus, UserName, UpdateTime) select @p1, " + cols + ", 0, @p2, datetime('now','localtime')"
                    + " from ComputerCard where ComputerID=@p0 and TransStatus<>2 and @p1<>@p0", computerid, other, username);
            }
            return result;
        }

        public static bool ComputerBand_AddMainpc(string computerid)
        {
            // A row is inserted only when the computer exists; the other band queries find mains
            // by MainID=''.
            return Done("insert into ComputerBand (ComputerID) select ComputerID from Computer where ComputerID=@p0", computerid);
        }

        /// <summary>
        /// 把 subids（逗号分隔）绑为主机 computerid 的副机；已绑定的计算机不再绑
        /// </summary>
        public static bool ComputerBand_Addsubpc(string computerid, string subids)
        {
            bool result = false;
            foreach (string sub in (subids ?? "").Split(','))
            {
                // A sub row is written only if the sub exists as a computer and computerid is
                // already registered as a main (MainID=''). subids is split on commas without
                // trimming, so spaces stay part of an ID.
                result |= Done("insert into ComputerBand (ComputerID, MainID) select ComputerID, @p0 from Computer where ComputerID=@p1"
                    + " and exists (select 1 from ComputerBand where ComputerID=@p0 and MainID='')", computerid, sub);
            }
            return result;
        }

        public static bool ComputerBand_DeleteMainpc(string computerid)
        {
            // Subs are unbound before the main row is removed.
            Execute("delete from ComputerBand where MainID=@p0", computerid);
            return Done("delete from ComputerBand where ComputerID=@p0 and MainID=''", computerid);
        }

        public static bool ComputerBand_removepc(string computerid, string mainid)
        {
            return Done("delete from ComputerBand where ComputerID=@p0 and MainID=@p1", computerid, mainid);
        }

        /// <summary>
        /// 主机列表（含副机数）
        /// </summary>
        public static DataTable ComputerBand_GetTop(string keystr)
        {
            // SubCount is counted for each main with a correlated subquery.
            return Query("select b.ComputerID, c.ComputerName, c.ComputerMemo, (select count(*) from ComputerBand s where s.MainID=b.ComputerID) as SubCount"
                + " from ComputerBand b join Computer c on c.ComputerID=b.ComputerID where b.MainID='' and (b.ComputerID like @p0 or ifnull(c.ComputerName,'') like @p0) order by b.ComputerID", "%" + keystr + "%");
        }

        /// <summary>
        /// 尚未绑定的计算机（选主机或副机）
        /// </summary>
        public static DataTable ComputerBand_GetMainpc(string keystr)
        {
            // Leaves out any computer already in ComputerBand, whether it is a main or a sub.
            return Query("select ComputerID, ComputerName, ComputerMemo from Computer where ComputerID not in (select ComputerID from ComputerBand)"
                + " and (ComputerID like @p0 or ifnull(ComputerName,'') like @p0 or ifnull(ComputerMemo,'') like @p0) order by ComputerID", "%" + keystr + "%");
        }

        public static DataTable ComputerSubBand_GetTop(string mainpccode)
        {
            return Query("select b.ComputerID, c.ComputerName, c.ComputerMemo, b.MainID from ComputerBand b join Computer c on c.ComputerID=b.ComputerID where b.MainID=@p0 order by b.ComputerID", mainpccode);
        }

        public static DataTable PCGroup_GetTopRecord(string username, string groupname, out int count, int limit, int offset)
        {
            // PCCount counts the computers in each group; sorting by GroupOrder and then ID gives
            // groups with equal order a fixed sequence.
            return Page("select g.ID, g.PCGroupName, g.GroupMemo, g.GroupOrder, (select count(*) from Computer c where c.PCGroupID=g.ID) as PCCount from PCGroup g order by g.GroupOrder, g.ID",
                out count, limit, offset);
        }

        public static bool PCGroup_AddNew(string pcgroupname, string groupmemo, int groupOrder, string groupname, string username)
        {
            return Done("insert into PCGroup (PCGroupName, GroupMemo, GroupOrder, GroupName, UserName) values (@p0, @p1, @p2, @p3, @p4)", pcgroupname, groupmemo, groupOrder, groupname, username);
        }

        public static bool PCGroup_Edit(int id, string pcgroupname, string groupmemo, int groupOrder, string groupname, string username)
        {
            return Done("update PCGroup set PCGroupName=@p1, GroupMemo=@p2, GroupOrder=@p3, GroupName=@p4, UserName=@p5 where ID=@p0", id, pcgroupname, groupmemo, groupOrder, groupname, username);
        }

        public static bool PCGroup_Delete(int id)
        {
            return Done("delete from PCGroup where ID=@p0", id);
        }

        /// <summary>
        /// AD 帐号存于系统参数 ADUser、ADPwd
        /// </summary>
        public static bool SetCard_AdAuth(string user, string pwd)
        {
            // The user is saved first; if that save fails, the password is not written.
            return SysParam_Save("ADUser", user) && SysParam_Save("ADPwd", pwd);
        }

        public static bool GetCard_AdAuth(out string user, out string pwd)
        {
            // The null default for the user is what signals that nothing is stored, and a missing
            // password reads as empty.
            user = SysParam_Get("ADUser", null);
            pwd = SysParam_Get("ADPwd", "");
            return user != null;
        }

        public static string SysParam_Get(string key, string defaultValue)
        {
            // A missing key returns defaultValue.
            return (string)Scalar("select ParamValue from SysParam where ParamKey=@p0", key) ?? defaultValue;
        }

        public static bool SysParam_Save(string key, string value)
        {
            // insert or replace replaces any row that conflicts on a unique key, so saving an
            // existing key overwrites its value when ParamKey is unique.
            return Done("insert or replace into SysParam (ParamKey, ParamValue) values (@p0, @p1)", key, value);
        }
    }
}
