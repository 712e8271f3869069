// Compile-only stubs for DBConn members; bodies to be implemented.
using System;
using System.Data;
using System.IO;

namespace DBSvr
{
    public static partial class DBConn
    {
        public static bool Computer_Add(string computerid, string pcGroup, string computerName, string winUser, string pcDomain, string pcPwd, string groupID) { throw new NotImplementedException(); }
        public static bool Computer_UpdatePCGroup(string computerid, string groupid) { throw new NotImplementedException(); }
        public static int GetpcGroupID(string computerid) { throw new NotImplementedException(); }
        public static string GetPCGroupJSON() { throw new NotImplementedException(); }
        public static bool GetComputerLockInfo(string computerid, out int outoftime, out int outofcard, out string img, out string text1, out string text2, out string showedit) { throw new NotImplementedException(); }
        public static string ComputerCard_GetCardList(string computerid, bool all) { throw new NotImplementedException(); }
        public static string ComputerCard_GetCardListForDel(string computerid) { throw new NotImplementedException(); }
        public static string ComputerCard_GetOneCardInfomation(string computerid, string cardno, out string cardholder) { throw new NotImplementedException(); }
        public static bool ComputerCard_TransferOK(string computerid, string cardno) { throw new NotImplementedException(); }
        public static bool ComputerCard_Del(string computerid, string cardno) { throw new NotImplementedException(); }
        public static bool GetCard_AdAccess(string cardno, out string user, out string pwd) { throw new NotImplementedException(); }
        public static bool UpdateCard_AdAccess(string cardno, string user, string pwd) { throw new NotImplementedException(); }
        public static bool GetUserGroup(string username, out string groupname) { throw new NotImplementedException(); }
        public static bool GetCardLogonInfo(string cardno, out string lastTime) { throw new NotImplementedException(); }
    }
}
