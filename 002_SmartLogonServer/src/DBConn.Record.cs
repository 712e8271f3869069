// Compile-only stubs for DBConn members; bodies to be implemented.
using System;
using System.Data;
using System.IO;

namespace DBSvr
{
    public static partial class DBConn
    {
        public static string RecordName = "";
        public static bool Record_AddNew(string cardNo, string cardholder, string computerid, string computerName, string winUser, string domain, string logonTime, string logoutTime, string totalmins, string logonResult, string logonType, string groupID)
        {
            return Done("insert into Record (CardNo, CardHolderName, ComputerID, ComputerName, ComputerWinUser, ComputerDomain, LogonTime, LogoutTime, TotalTime, LogonResult, ActionType, PCGroupID)"
                + " values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11)",
                cardNo, cardholder, computerid, computerName, winUser, domain, logonTime, logoutTime, ToInt(totalmins), logonResult, logonType, groupID);
        }
        public static int Record_GetMaxID() { throw new NotImplementedException(); }
        public static DataTable Record_GetRecord(string groupname, string start, string end, string pccode, string name, string holdername, string cardno, string type, string pcgroup, string cardgroup, out int count, int limit, int offset) { throw new NotImplementedException(); }
        public static DataTable Record_GetRecordbyID(int id) { throw new NotImplementedException(); }
        public static StringWriter Record_GetRecordToExport(string groupname, string start, string end, string pccode, string pcname, string holdername, string cardno, string type) { throw new NotImplementedException(); }
        public static bool WebNews_AddEdit(int id, string title, string content, string username) { throw new NotImplementedException(); }
        public static bool WebNews_AddNew(string title, string content, string username) { throw new NotImplementedException(); }
        public static bool WebNews_Delete(int id) { throw new NotImplementedException(); }
        public static bool webNews_GetRecord(string id, out string title, out string content) { throw new NotImplementedException(); }
        public static DataTable WebNews_GetTopRecord(out int count, int limit, int offset) { throw new NotImplementedException(); }
        public static bool WebNews_pushtop(int id, bool top) { throw new NotImplementedException(); }
        public static bool clientNews_AddEdit(int id, string title, string content, string username) { throw new NotImplementedException(); }
        public static bool clientNews_AddNew(string title, string content, string username) { throw new NotImplementedException(); }
        public static bool clientNews_Delete(int id) { throw new NotImplementedException(); }
        public static bool clientNews_GetRecord(string id, out string title, out string content) { throw new NotImplementedException(); }
        public static DataTable clientNews_GetTopRecord(out int count, int limit, int offset) { throw new NotImplementedException(); }
        public static bool News_AddComputers(string newsid, string[] computerids) { throw new NotImplementedException(); }
        public static bool News_DeletePCs(string newsid, string computerid) { throw new NotImplementedException(); }
        public static DataTable News_GetPCs(string newsid) { throw new NotImplementedException(); }
        public static DataTable Newsd_SelectComputers(string newsid, out int count, int limit, int offset) { throw new NotImplementedException(); }
        public static bool GetNewForClient(string id, out string title, out string content) { throw new NotImplementedException(); }
    }
}
