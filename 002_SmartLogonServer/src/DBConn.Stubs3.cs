// Compile-only stubs for DBConn members; bodies to be implemented.
using System;
using System.Data;
using System.IO;

namespace DBSvr
{
    public static partial class DBConn
    {
        public static DataTable Admin_GetAll() { throw new NotImplementedException(); }
        public static bool adminAddnew(string admin, string pwd) { throw new NotImplementedException(); }
        public static bool adminChangePwd(string admin, string pwd) { throw new NotImplementedException(); }
        public static bool adminDel(string admin) { throw new NotImplementedException(); }
        public static DataTable AdminGroup_GetTopRecord(out int count, int limit, int offset) { throw new NotImplementedException(); }
        public static bool Card_AddEdit(string cardno, string holder, string phone, string idcard, string addr, string username, string group, string otherName, string otherPwd) { throw new NotImplementedException(); }
        public static bool Card_AddNew(string cardno, string holder, string phone, string idcard, string addr, string groupname, string username, string group, string otherName, string otherPwd) { throw new NotImplementedException(); }
        public static bool Card_Delete(string cardno) { throw new NotImplementedException(); }
        public static DataTable Card_GetTopRecord(string username, string groupname, string cardno, string holdername, string phone, string cardgroup, out int count, int limit, int offset) { throw new NotImplementedException(); }
        public static bool CardGroup_AddNew(string cardGroupName, string groupMemo, int orderNo, string groupname, string username) { throw new NotImplementedException(); }
        public static bool CardGroup_Delete(int id) { throw new NotImplementedException(); }
        public static bool CardGroup_Edit(int id, string cardGroupName, string groupMemo, int orderNo, string groupname, string username) { throw new NotImplementedException(); }
        public static DataTable CardGroup_GetTopRecord(string username, string groupname, out int count, int limit, int offset) { throw new NotImplementedException(); }
        public static bool UserChangePwd(string username, string oldpwd, string newpwd) { throw new NotImplementedException(); }
        public static int GetCardGroupIDCreate(string cardGroupName, string groupMemo, int orderNo, string groupname, string username) { throw new NotImplementedException(); }
    }
}
