// Compile-only stubs for DBConn members; bodies to be implemented.
using System;
using System.Data;
using System.IO;

namespace DBSvr
{
    public static partial class DBConn
    {
        public static bool Computer_AddEdit(string computerid, string pcdomain, string group, string computername, string username1, string pwd, string domain, string memo, int pcgroup, string username) { throw new NotImplementedException(); }
        public static bool Computer_AddNew(string computerid, string pcdomain, string group, string computername, string username1, string pwd, string domain, string memo, int pcgroup, string username) { throw new NotImplementedException(); }
        public static bool Computer_Delete(string computerid) { throw new NotImplementedException(); }
        public static bool Computer_EditRule(string computerid, int days, int ruleid, int needcheck, int codecheck) { throw new NotImplementedException(); }
        public static bool Computer_EditStatus(string computerid, int stat) { throw new NotImplementedException(); }
        public static DataTable Computer_GetallID(string keystr) { throw new NotImplementedException(); }
        public static DataTable Computer_GetOne(string computerid) { throw new NotImplementedException(); }
        public static DataTable Computer_GetOthers(string srcid, string keystr) { throw new NotImplementedException(); }
        public static DataTable Computer_GetTopRecord(string username, string groupname, string pccode, string name, string memo, string pcgroup, out int count, int limit, int offset) { throw new NotImplementedException(); }
        public static bool Computer_LockEdit(string computerid, string outoftime, string outofcard) { throw new NotImplementedException(); }
        public static bool Computer_UIEdit(string computerid, string img, string text1, string text2, int showEdit) { throw new NotImplementedException(); }
        public static bool ComputerBand_AddMainpc(string computerid) { throw new NotImplementedException(); }
        public static bool ComputerBand_Addsubpc(string computerid, string subids) { throw new NotImplementedException(); }
        public static bool ComputerBand_DeleteMainpc(string computerid) { throw new NotImplementedException(); }
        public static DataTable ComputerBand_GetMainpc(string keystr) { throw new NotImplementedException(); }
        public static DataTable ComputerBand_GetTop(string keystr) { throw new NotImplementedException(); }
        public static bool ComputerBand_removepc(string computerid, string mainid) { throw new NotImplementedException(); }
        public static DataTable ComputerSubBand_GetTop(string mainpccode) { throw new NotImplementedException(); }
        public static bool PCGroup_AddNew(string pcgroupname, string groupmemo, int groupOrder, string groupname, string username) { throw new NotImplementedException(); }
        public static bool PCGroup_Delete(int id) { throw new NotImplementedException(); }
        public static bool PCGroup_Edit(int id, string pcgroupname, string groupmemo, int groupOrder, string groupname, string username) { throw new NotImplementedException(); }
        public static DataTable PCGroup_GetTopRecord(string username, string groupname, out int count, int limit, int offset) { throw new NotImplementedException(); }
        public static bool SetCard_AdAuth(string user, string pwd) { throw new NotImplementedException(); }
        public static bool GetCard_AdAuth(out string user, out string pwd) { throw new NotImplementedException(); }
        public static string SysParam_Get(string key, string defaultValue) { throw new NotImplementedException(); }
        public static bool SysParam_Save(string key, string value) { throw new NotImplementedException(); }
        public static bool ComputerCard_Copyto(string computerid, string[] others, string username) { throw new NotImplementedException(); }
    }
}
