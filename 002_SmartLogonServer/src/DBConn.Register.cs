// Compile-only stubs for DBConn members; bodies to be implemented.
using System;
using System.Data;
using System.IO;

namespace DBSvr
{
    public static partial class DBConn
    {
        public static string SoftID = "";
        public static string Ver = "";
        public static int isForCloud = 0;
        public static string GetSysParam(string key) { throw new NotImplementedException(); }
        public static bool SetSysParam(string key, string value) { throw new NotImplementedException(); }
        public static void Register_CHK() { throw new NotImplementedException(); }
        public static string Register_GetBeginDate() { throw new NotImplementedException(); }
        public static bool Register_Inputdes(string des) { throw new NotImplementedException(); }
        public static bool GetRestDays(out int restDays, out int restRes, out string validDate) { throw new NotImplementedException(); }
        public static bool V1() { throw new NotImplementedException(); }
    }
}
