/*
 * 预约规则与预约。
 * 预约状态 Booking.Status：0 待审核，1 已预约，2 已取消，3 未通过。
 * 时段状态（GetBookingStatus）：0 可预约，1 已被预约，2 独占（只由管理员预约），3 当天不可预约。
 */
using System;
using System.Data;

namespace DBSvr
{
    public static partial class DBConn
    {
        /// <summary>
        /// Shared select for booking lists; the left joins keep bookings whose card or computer row
        /// is missing, with null names.
        /// </summary>
        const string BookingSelect = "select b.ID, b.CardNo, c.CardHolderName, b.ComputerID, p.ComputerName, b.BookingDate, b.TimespanID, b.TimeSpanIndex,"
            + " b.StartTime, b.EndTime, b.Status, b.BookingCode, b.UserName, b.CheckUser, b.CreateTime"
            + " from Booking b left join Card c on c.CardNo=b.CardNo left join Computer p on p.ComputerID=b.ComputerID";

        public static DataTable Rules_GetTopRecord(out int count, int limit, int offset)
        {
            return Page("select ID, RuleName, SelectMode, Span, StartTime, EndTime from BookingRule order by ID", out count, limit, offset);
        }

        public static bool Rules_Add(string rulename, string selectmode, string span, string starttime, string endtime)
        {
            // The new rule's ID is taken as max(ID) after the insert, and its time slots are built
            // only if the insert succeeded, because && short-circuits.
            return Done("insert into BookingRule (RuleName, SelectMode, Span, StartTime, EndTime) values (@p0, @p1, @p2, @p3, @p4)", rulename, selectmode, span, starttime, endtime)
                && RuleSpans(Convert.ToInt32(Scalar("select max(ID) from BookingRule")), span, starttime, endtime);
        }

        public static bool Rules_Edit(int id, string selectmode, string span, string starttime, string endtime)
        {
            return Done("update BookingRule set SelectMode=@p1, Span=@p2, StartTime=@p3, EndTime=@p4 where ID=@p0", id, selectmode, span, starttime, endtime)
                && RuleSpans(id, span, starttime, endtime);
        }

        public static bool Rules_Del(int id)
        {
            // Slots are removed together with the rule.
            Execute("delete from RuleSpan where RuleID=@p0", id);
            return Done("delete from BookingRule where ID=@p0", id);
        }

        /// <summary>
        /// 按起止时间和时段长（分钟）重排规则的时段
        /// </summary>
        static bool RuleSpans(int id, string span, string starttime, string endtime)
        {
            // Old slots are cleared even when the new settings are invalid; the rule is then left
            // with no slots and true is still returned.
            Execute("delete from RuleSpan where RuleID=@p0", id);
            TimeSpan start, end;
            int minutes = ToInt(span);
            if (minutes <= 0 || !TimeSpan.TryParse(starttime, out start) || !TimeSpan.TryParse(endtime, out end))
            {
                return true;
            }
            // Example: span 45 from 08:00 to 09:30 gives slot 1 08:00-08:45 and slot 2
            // 08:45-09:30; up to 09:00 the last slot is cut to 08:45-09:00. Indexes start at 1.
            for (int index = 1; start < end; index++)
            {
                TimeSpan next = start.Add(TimeSpan.FromMinutes(minutes));
                Execute("insert into RuleSpan (RuleID, RuleIndex, RuleStart, RuleEnd) values (@p0, @p1, @p2, @p3)",
                    id, index, start.ToString(@"hh\:mm"), (next < end ? next : end).ToString(@"hh\:mm"));
                start = next;
            }
            return true;
        }

        public static DataTable Rules_GetMonopolizeRecord(int id)
        {
            return Query("select RuleID, RuleIndex, RuleStart, RuleEnd, RuleStat from RuleSpan where RuleID=@p0 order by RuleIndex", id);
        }

        public static DataTable GetRuleSpan(int ruleid)
        {
            return Rules_GetMonopolizeRecord(ruleid);
        }

        public static bool SetOneMonopolizeDetail(string ruleid, string index, string stat)
        {
            return Done("update RuleSpan set RuleStat=@p2 where RuleID=@p0 and RuleIndex=@p1", ToInt(ruleid), ToInt(index), ToInt(stat));
        }

        public static bool GetExceptDate(string ruleid, out bool sat, out bool sun, out string dates, out string whites)
        {
            DataTable dt = Query("select Sat, Sun, ExceptDates, WhiteDates from BookingRule where ID=@p0", ToInt(ruleid));
            // With no rule row, both flags are false, both lists are empty and the result is
            // false.
            bool found = dt.Rows.Count > 0;
            sat = found && Convert.ToInt32(dt.Rows[0]["Sat"]) != 0;
            sun = found && Convert.ToInt32(dt.Rows[0]["Sun"]) != 0;
            dates = found ? Convert.ToString(dt.Rows[0]["ExceptDates"]) : "";
            whites = found ? Convert.ToString(dt.Rows[0]["WhiteDates"]) : "";
            return found;
        }

        public static bool SetExceptDate(string ruleid, bool sat, bool sun, string dates, string whites)
        {
            return Done("update BookingRule set Sat=@p1, Sun=@p2, ExceptDates=@p3, WhiteDates=@p4 where ID=@p0", ToInt(ruleid), sat ? 1 : 0, sun ? 1 : 0, dates ?? "", whites ?? "");
        }

        public static bool GetOneShareDetail(int id, out string startdate, out string enddate)
        {
            DataTable dt = Query("select ShareStart, ShareEnd from BookingRule where ID=@p0", id);
            startdate = dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["ShareStart"]) : "";
            enddate = dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["ShareEnd"]) : "";
            return dt.Rows.Count > 0;
        }

        public static bool SetOneShareDetail(int id, string startdate, string enddate)
        {
            return Done("update BookingRule set ShareStart=@p1, ShareEnd=@p2 where ID=@p0", id, startdate ?? "", enddate ?? "");
        }

        public static int GetComputerRuleID(string deviceid)
        {
            // A computer with no row yields 0 as its rule ID.
            return Convert.ToInt32(Scalar("select RuleID from Computer where ComputerID=@p0", deviceid) ?? 0);
        }

        public static bool GetRuleTime(int ruleid, out string start, out string end)
        {
            DataTable dt = Query("select StartTime, EndTime from BookingRule where ID=@p0", ruleid);
            start = dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["StartTime"]) : "";
            end = dt.Rows.Count > 0 ? Convert.ToString(dt.Rows[0]["EndTime"]) : "";
            return dt.Rows.Count > 0;
        }

        /// <summary>
        /// 某天按规则可否预约：没有该规则、不在共享日期段内、排除的周六周日或日期（白名单日期除外）为 3，否则 0
        /// </summary>
        public static int GetBookingStatus(int ruleid, string date, bool isAdmin)
        {
            DataTable dt = Query("select Sat, Sun, ExceptDates, WhiteDates, ShareStart, ShareEnd from BookingRule where ID=@p0", ruleid);
            DateTime day;
            // An unknown rule and an unparsable date both count as not bookable (3).
            if (dt.Rows.Count == 0 || !DateTime.TryParse(date, out day))
            {
                return 3;
            }
            DataRow r = dt.Rows[0];
            string sharestart = Convert.ToString(r["ShareStart"]), shareend = Convert.ToString(r["ShareEnd"]);
            // Share bounds are compared as ordinal strings, so date must use the same format as
            // ShareStart/ShareEnd, such as yyyy-MM-dd; an empty bound is left open.
            if ((sharestart != "" && string.CompareOrdinal(date, sharestart) < 0) || (shareend != "" && string.CompareOrdinal(date, shareend) > 0))
            {
                return 3;
            }
            // This is a substring match on the stored list. A whitelisted date skips the
            // except-date and weekend checks, but not the share range above.
            if (Convert.ToString(r["WhiteDates"]).Contains(date))
            {
                return 0;
            }
            bool except = Convert.ToString(r["ExceptDates"]).Contains(date)
                || (day.DayOfWeek == DayOfWeek.Saturday && Convert.ToInt32(r["Sat"]) != 0)
                || (day.DayOfWeek == DayOfWeek.Sunday && Convert.ToInt32(r["Sun"]) != 0);
            return except ? 3 : 0;
        }

        /// <summary>
        /// 计算机某天一段时间的状态；start/end 为 HH:mm 时算在 date 当天
        /// </summary>
        public static int GetBookingStatus(string deviceid, string date, object ruleid, object ruleindex, string start, string end, object stat, bool isAdmin)
        {
            // The day-level result decides first; only a bookable day (0) goes on to the slot
            // check.
            int day = GetBookingStatus(Convert.ToInt32(ruleid), date, isAdmin);
            if (day != 0)
            {
                return day;
            }
            // Counts pending or booked entries that overlap the slot, meaning one that starts
            // before end and ends after start. Back-to-back slots, where one ends as the next
            // starts, don't clash. A 5-character HH:mm time gets the date prefixed so it compares
            // as text with stored "yyyy-MM-dd HH:mm" values.
            if (Convert.ToInt32(Scalar("select count(*) from Booking where ComputerID=@p0 and Status in (0, 1) and StartTime<@p2 and EndTime>@p1",
                deviceid, start.Length > 5 ? start : date + " " + start, end.Length > 5 ? end : date + " " + end)) > 0)
            {
                return 1;
            }
            // A slot marked exclusive (nonzero RuleStat) gives 2 for non-admins; admins see it as
            // 0.
            return Convert.ToInt32(stat) != 0 && !isAdmin ? 2 : 0;
        }

        /// <summary>
        /// 按规则的时段预约
        /// </summary>
        public static bool BookingAdd(string cardno, string deviceid, string date, int ruleid, int ruleindex, string timestart, string timeend, int stat, string username, bool isAdmin, out string bookingcode, out bool needcheck)
        {
            bookingcode = "";
            needcheck = false;
            // The slot's RuleStat feeds the exclusive check, and an unknown slot is refused.
            DataTable dt = Query("select RuleStat from RuleSpan where RuleID=@p0 and RuleIndex=@p1", ruleid, ruleindex);
            if (dt.Rows.Count == 0 || GetBookingStatus(deviceid, date, ruleid, ruleindex, timestart, timeend, dt.Rows[0]["RuleStat"], isAdmin) != 0)
            {
                return false;
            }
            // Start and end are stored as full date-time text built from the day and the slot's
            // HH:mm.
            return Book(cardno, deviceid, date, ruleid, ruleindex, date + " " + timestart, date + " " + timeend, stat, username, isAdmin, out bookingcode, out needcheck);
        }

        /// <summary>
        /// 按起止日期时间（yyyy-MM-dd HH:mm）预约
        /// </summary>
        public static bool BookingAdd(string cardno, string deviceid, string date, string start, string end, int stat, string username, bool isAdmin, out string bookingcode, out bool needcheck)
        {
            bookingcode = "";
            needcheck = false;
            int ruleid = GetComputerRuleID(deviceid);
            // Ordinal text comparison rejects empty or reversed ranges when both sides use the
            // same format. Passing stat 0 means the exclusive rule never applies here, and
            // ruleindex 0 marks a booking tied to no slot.
            if (string.CompareOrdinal(start, end) >= 0 || GetBookingStatus(deviceid, date, ruleid, 0, start, end, 0, isAdmin) != 0)
            {
                return false;
            }
            return Book(cardno, deviceid, date, ruleid, 0, start, end, stat, username, isAdmin, out bookingcode, out needcheck);
        }

        /// <summary>
        /// 自由时间预约：日期取开始时间的日期
        /// </summary>
        public static bool BookingAdd(string cardno, string deviceid, string start, string end, int stat, string username, bool isAdmin, out string bookingcode, out bool needcheck)
        {
            // A null start ends with the booking refused, because the date becomes empty and can't
            // be parsed.
            return BookingAdd(cardno, deviceid, (start ?? "").Split(' ')[0], start, end, stat, username, isAdmin, out bookingcode, out needcheck);
        }

        /// <summary>
        /// 写入预约：计算机要求审核且不是管理员所订时待审核（Status 0），否则为 stat
        /// </summary>
        static bool Book(string cardno, string deviceid, string date, int ruleid, int ruleindex, string start, string end, int stat, string username, bool isAdmin, out string bookingcode, out bool needcheck)
        {
            // An admin never needs approval, and a missing computer row counts as no approval
            // required.
            needcheck = !isAdmin && Convert.ToInt32(Scalar("select NeedCheck from Computer where ComputerID=@p0", deviceid) ?? 0) != 0;
            // The code has six digits, from 100000 to 999999.
            bookingcode = new Random().Next(100000, 1000000).ToString();
            // A booking that needs approval is stored as pending (0), whatever stat was passed.
            return Done("insert into Booking (CardNo, ComputerID, BookingDate, TimespanID, TimeSpanIndex, StartTime, EndTime, Status, BookingCode, UserName, CreateTime)"
                + " values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, datetime('now','localtime'))",
                cardno, deviceid, date, ruleid, ruleindex, start, end, needcheck ? 0 : stat, bookingcode, username);
        }

        public static bool BookingCancel(string id, string cardno)
        {
            // Only the card's own booking can be cancelled, and only while it is pending or
            // booked.
            return Done("update Booking set Status=2 where ID=@p0 and CardNo=@p1 and Status in (0, 1)", ToInt(id), cardno);
        }

        /// <summary>
        /// 审核：pass 为 1 时通过（Status 1），否则不通过（Status 3）
        /// </summary>
        public static bool BookingPass(string id, string pass, string username)
        {
            // Only pending rows change, so a booking already decided is not decided again.
            return Done("update Booking set Status=@p1, CheckUser=@p2 where ID=@p0 and Status=0", ToInt(id), pass == "1" ? 1 : 3, username);
        }

        /// <summary>
        /// 某计算机某天的有效预约，按开始时间排列
        /// </summary>
        public static DataTable Booking_GetRecordByDeviceID(string deviceid, string date)
        {
            // Cancelled and rejected bookings are left out.
            return Query("select StartTime, EndTime from Booking where ComputerID=@p0 and BookingDate=@p1 and Status in (0, 1) order by StartTime", deviceid, date);
        }

        public static DataTable Booking_GetTopRecord(string pccode, string pcname, string cardno, string cardholder, string startdate, string enddate, out int count, int limit, int offset)
        {
            // Each filter is wrapped in %…%, so an empty one matches everything; ifnull lets rows
            // with no joined name still match an empty filter. The dates compare as text against
            // BookingDate.
            return Page(BookingSelect + " where b.ComputerID like @p0 and ifnull(p.ComputerName,'') like @p1 and b.CardNo like @p2 and ifnull(c.CardHolderName,'') like @p3"
                + " and b.BookingDate>=@p4 and b.BookingDate<=@p5 order by b.StartTime desc",
                out count, limit, offset, "%" + pccode + "%", "%" + pcname + "%", "%" + cardno + "%", "%" + cardholder + "%", startdate, enddate);
        }

        public static DataTable Bookingforpass_GetTopRecord(string pccode, string pcname, string cardno, string cardholder, out int count, int limit, int offset)
        {
            return Page(BookingSelect + " where b.Status=0 and b.ComputerID like @p0 and ifnull(p.ComputerName,'') like @p1 and b.CardNo like @p2 and ifnull(c.CardHolderName,'') like @p3 order by b.StartTime",
                out count, limit, offset, "%" + pccode + "%", "%" + pcname + "%", "%" + cardno + "%", "%" + cardholder + "%");
        }

        /// <summary>
        /// 持卡人自己的预约：type 0 为 startdate 到 enddate，type 1 为 startdate 以后
        /// </summary>
        public static DataTable BookingRecord_GetTopRecord(string cardno, string startdate, string enddate, int type, out int count, int limit, int offset)
        {
            // When type is 1, (@p3=1 or …) is true for every row, which drops the end bound.
            return Page(BookingSelect + " where b.CardNo=@p0 and b.BookingDate>=@p1 and (@p3=1 or b.BookingDate<=@p2) order by b.StartTime desc",
                out count, limit, offset, cardno, startdate, enddate, type);
        }

        /// <summary>
        /// 本地时间（yyyy-MM-dd HH:mm）距 1970-01-01 UTC 的毫秒数
        /// </summary>
        public static UInt64 timestampwithms(string time)
        {
            // The text is parsed as local time, converted to UTC and measured from the epoch; the
            // cast drops fractions of a millisecond.
            return (UInt64)(DateTime.Parse(time).ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }
    }
}
