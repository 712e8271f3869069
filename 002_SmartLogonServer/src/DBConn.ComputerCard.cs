// Compile-only stubs for DBConn members; bodies to be implemented.
using System;
using System.Data;
using System.IO;

namespace DBSvr
{
    public static partial class DBConn
    {
        public static bool ComputerCard_Add(string computerid, string[] cards, string username, string accessmode) { throw new NotImplementedException(); }
        public static bool ComputerCard_AddGroup(string computerid, string[] groups, string username, string accessmode) { throw new NotImplementedException(); }
        public static bool ComputerCard_EditAccessMode(string computerid, string cardno, string accessmode) { throw new NotImplementedException(); }
        public static bool ComputerCard_EditTime(string computerid, string cardno, string username, string timeinfo, string cardconfig, string accessmode) { throw new NotImplementedException(); }
        public static DataTable ComputerCard_GetCards(string computerid) { throw new NotImplementedException(); }
        public static DataTable ComputerCard_GetComputers(string username, string groupname, string pccode, string name, string memo, string pcgroup, out int count, int limit, int offset) { throw new NotImplementedException(); }
        public static DataTable ComputerCard_GetOneCard(string computerid, string cardno) { throw new NotImplementedException(); }
        public static DataTable ComputerCard_SelectCards(string username, string groupname, string computerid, string keystr, out int count, int limit, int offset) { throw new NotImplementedException(); }
        public static DataTable ComputerCard_SelectGroup(string username, string groupname, string computerid, string keystr, out int count, int limit, int offset) { throw new NotImplementedException(); }
        /// <summary>
        /// 计算机资料改了：该计算机上的卡（待删除的除外）重新待下发
        /// </summary>
        public static bool ComputerCard_UpdateAll(string computerid)
        {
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
            return Done("update ComputerCard set TransStatus=2 where CardNo=@p0", cardno);
        }
        public static bool ComputerCard_WaitForDel(string computerid, string cardno) { throw new NotImplementedException(); }
        public static int GetCountCard() { throw new NotImplementedException(); }
        public static int GetCountComputer() { throw new NotImplementedException(); }
        public static int GetCountTransfered() { throw new NotImplementedException(); }
        public static int GetCountWaitforDelete() { throw new NotImplementedException(); }
        public static int GetCountWaitforTransfer() { throw new NotImplementedException(); }
        public static bool GetCardLogonInfo(string cardno, out string user, out string domainOrPwd) { throw new NotImplementedException(); }
        public static bool GetComputerLogonInfo(string computerid, string accessmode, out string user, out string second, out string third) { throw new NotImplementedException(); }
    }
}
