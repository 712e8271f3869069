// Compile-only stubs for DBConn members; bodies to be implemented.
using System;
using System.Data;
using System.IO;

namespace DBSvr
{
    public static partial class DBConn
    {
        public static DataTable Booking_GetRecordByDeviceID(string deviceid, string date) { throw new NotImplementedException(); }
        public static DataTable Booking_GetTopRecord(string pccode, string pcname, string cardno, string cardholder, string startdate, string enddate, out int count, int limit, int offset) { throw new NotImplementedException(); }
        public static bool BookingAdd(string cardno, string deviceid, string date, int ruleid, int ruleindex, string timestart, string timeend, int stat, string username, bool isAdmin, out string bookingcode, out bool needcheck) { throw new NotImplementedException(); }
        public static bool BookingAdd(string cardno, string deviceid, string date, string start, string end, int stat, string username, bool isAdmin, out string bookingcode, out bool needcheck) { throw new NotImplementedException(); }
        public static bool BookingAdd(string cardno, string deviceid, string start, string end, int stat, string username, bool isAdmin, out string bookingcode, out bool needcheck) { throw new NotImplementedException(); }
        public static bool BookingCancel(string id) { throw new NotImplementedException(); }
        public static DataTable Bookingforpass_GetTopRecord(string pccode, string pcname, string cardno, string cardholder, out int count, int limit, int offset) { throw new NotImplementedException(); }
        public static bool BookingPass(string id, string pass, string username) { throw new NotImplementedException(); }
        public static DataTable BookingRecord_GetTopRecord(string cardno, string startdate, string enddate, int type, out int count, int limit, int offset) { throw new NotImplementedException(); }
        public static int GetBookingStatus(int ruleid, string date, bool isAdmin) { throw new NotImplementedException(); }
        public static int GetBookingStatus(string deviceid, string date, object ruleid, object ruleindex, string start, string end, object stat, bool isAdmin) { throw new NotImplementedException(); }
        public static int GetComputerRuleID(string deviceid) { throw new NotImplementedException(); }
        public static DataTable GetRuleSpan(int ruleid) { throw new NotImplementedException(); }
        public static bool GetRuleTime(int ruleid, out string start, out string end) { throw new NotImplementedException(); }
        public static bool Rules_Add(string rulename, string selectmode, string span, string starttime, string endtime) { throw new NotImplementedException(); }
        public static bool Rules_Del(int id) { throw new NotImplementedException(); }
        public static bool Rules_Edit(int id, string selectmode, string span, string starttime, string endtime) { throw new NotImplementedException(); }
        public static DataTable Rules_GetMonopolizeRecord(int id) { throw new NotImplementedException(); }
        public static DataTable Rules_GetTopRecord(out int count, int limit, int offset) { throw new NotImplementedException(); }
        public static bool GetExceptDate(string ruleid, out bool sat, out bool sun, out string dates, out string whites) { throw new NotImplementedException(); }
        public static bool SetExceptDate(string ruleid, bool sat, bool sun, string dates, string whites) { throw new NotImplementedException(); }
        public static bool GetOneShareDetail(int id, out string startdate, out string enddate) { throw new NotImplementedException(); }
        public static bool SetOneShareDetail(int id, string startdate, string enddate) { throw new NotImplementedException(); }
        public static bool SetOneMonopolizeDetail(string ruleid, string index, string stat) { throw new NotImplementedException(); }
        public static UInt64 timestampwithms(string time) { throw new NotImplementedException(); }
    }
}
