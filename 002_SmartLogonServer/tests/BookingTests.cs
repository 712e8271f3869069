/*
 * Booking tests through the site's handlers: an admin builds a time rule, ties a computer to it,
 * and card holders book its spans by index or by free time ranges. Setup, Holder, Status and Book
 * wrap the common requests. Status returns one code per span, which these tests read as 0 free, 1
 * booked, 2 held by the admin and 3 refused for that date. Booking dates come from Next, so they
 * always lie in the future. Each test uses its own rule, computer and card names because the
 * site's data is shared between tests.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SmartLogonServer.Tests
{
    [Collection("site")]
    public class BookingTests
    {
        readonly SiteFixture site;
        readonly HttpClient admin;
        /// <summary>
        /// xUnit builds a new instance per test, so site.Admin() runs again for every test.
        /// </summary>
        public BookingTests(SiteFixture site) { this.site = site; admin = site.Admin(); }

        /// <summary>
        /// Returns the first date after today that falls on d; if today is Tuesday,
        /// Next(DayOfWeek.Tuesday) is seven days ahead, never today.
        /// </summary>
        static string Next(DayOfWeek d)
        {
            DateTime t = DateTime.Today.AddDays(1);
            while (t.DayOfWeek != d) { t = t.AddDays(1); }
            return t.ToString("yyyy-MM-dd");
        }

        // 规则 08:00-11:30、时段 60 分钟；计算机用该规则；返回规则编号
        string Setup(string name, string pc, string needcheck = "0")
        {
            SiteFixture.Post(admin, "RulesEdit.ashx", "edit", "false", "rulename", name, "selectmode", "0", "span", "60", "starttime", "08:00", "endtime", "11:30");
            // The rule id is read back from the list by name, so rule names must differ between
            // tests.
            string id = (string)JObject.Parse(SiteFixture.Get(admin, "BookingRules.ashx"))["rows"].First(r => (string)r["RuleName"] == name)["ID"];
            SiteFixture.Post(admin, "ComputerEdit.aspx", "Edit", "False", "ComputerID", pc, "ComputerName", pc + "name", "PCGroupID", "0");
            // needcheck "1" makes bookings wait for an admin's approval, while the default "0"
            // lets them through at once.
            SiteFixture.Post(admin, "ComputerRuleEdit.ashx", "ComputerID", pc, "RuleID", id, "RuleDays", "7", "needcheck", needcheck, "codelogon", "1");
            return id;
        }

        /// <summary>
        /// Registers the card, then signs in with its number as password, which works for a card
        /// added without one.
        /// </summary>
        HttpClient Holder(string cardno)
        {
            string location;
            SiteFixture.Post(admin, "CardEdit.aspx", "Edit", "False", "CardNo", cardno, "CardHolderName", cardno + "name", "CardGroupID", "0");
            return site.Login(cardno, cardno, out location);
        }

        /// <summary>
        /// Posts deviceid and date and keeps only each span's status, in span order.
        /// </summary>
        static int[] Status(HttpClient c, string pc, string date)
        {
            return JArray.Parse(SiteFixture.Post(c, "getspan.ashx", "deviceid", pc, "date", date)).Select(s => (int)s["status"]).ToArray();
        }

        /// <summary>
        /// timeid is the rule id and timeindex the 1-based span; more appends extra form pairs,
        /// such as cardno for an admin booking on a holder's behalf.
        /// </summary>
        static JObject Book(HttpClient c, string pc, string date, string rule, string index, string start, string end, params string[] more)
        {
            return JObject.Parse(SiteFixture.Post(c, "bookingsave.ashx", new[] { "deviceid", pc, "date", date, "timeid", rule, "timeindex", index, "timestart", start, "timeend", end }.Concat(more).ToArray()));
        }

        [Fact]
        public void AdminMakesARuleWithSpansExceptedDatesAndASharedPeriodThenEditsAndDeletesIt()
        {
            string id = Setup("R-admin", "PC-R");
            JArray spans = JArray.Parse(SiteFixture.Get(admin, "RuleMonopolize.ashx", "{\"id\":" + id + "}"));
            // 08:00 to 11:30 in 60-minute steps gives three full spans and a last one cut short at
            // 11:30.
            Assert.Equal(new[] { "08:00-09:00", "09:00-10:00", "10:00-11:00", "11:00-11:30" }, spans.Select(s => (string)s["RuleStart"] + "-" + (string)s["RuleEnd"]));
            // RuleIndex is 1-based: index 2 shows up at array position 1.
            Assert.Contains("true", SiteFixture.Post(admin, "RuleMonopolizeEdit.ashx", "RuleID", id, "RuleIndex", "2", "RuleStat", "1"));
            Assert.Equal(1, (int)JArray.Parse(SiteFixture.Get(admin, "RuleMonopolize.ashx", "{\"id\":" + id + "}"))[1]["RuleStat"]);

            // sat true excepts Saturdays, dates lists excepted days, and whites lists days allowed
            // despite that; mode info reads the same fields back.
            Assert.Contains("true", SiteFixture.Post(admin, "RuleExceptDate.ashx", "RuleID", id, "mode", "save", "sat", "true", "dates", "2030-01-02", "whites", "2030-01-05"));
            JObject info = JObject.Parse(SiteFixture.Post(admin, "RuleExceptDate.ashx", "RuleID", id, "mode", "info"));
            Assert.True((bool)info["sat"]);
            Assert.False((bool)info["sun"]);
            Assert.Equal("2030-01-02", (string)info["dates"]);
            Assert.Equal("2030-01-05", (string)info["whites"]);
            // saveshare stores the period in which the rule applies, and share returns it.
            Assert.Contains("true", SiteFixture.Post(admin, "RulesData.ashx", "id", id, "mode", "saveshare", "startdate", "2030-01-01", "enddate", "2030-06-30"));
            JObject share = JObject.Parse(SiteFixture.Post(admin, "RulesData.ashx", "id", id, "mode", "share"));
            Assert.Equal("2030-01-01", (string)share["startdate"]);
            Assert.Equal("2030-06-30", (string)share["enddate"]);

            // Changing to 09:00-13:00 with 120-minute spans rebuilds the list as 09:00-11:00 and
            // 11:00-13:00.
            Assert.Contains("true", SiteFixture.Post(admin, "RulesEdit.ashx", "edit", "true", "id", id, "selectmode", "0", "span", "120", "starttime", "09:00", "endtime", "13:00"));
            Assert.Equal(2, JArray.Parse(SiteFixture.Get(admin, "RuleMonopolize.ashx", "{\"id\":" + id + "}")).Count);
            Assert.Contains("true", SiteFixture.Post(admin, "RulesEdit.ashx", "edit", "delete", "id", id));
            Assert.DoesNotContain("R-admin", SiteFixture.Get(admin, "BookingRules.ashx"));
            // Deleting the rule also clears its spans.
            Assert.Equal("[]", SiteFixture.Get(admin, "RuleMonopolize.ashx", "{\"id\":" + id + "}"));
        }

        [Fact]
        public void HolderBooksASpanThatIsThenTakenForAnotherListsAndCancelsIt()
        {
            string id = Setup("R-span", "PC-S");
            string day = Next(DayOfWeek.Tuesday);
            HttpClient h1 = Holder("BK01"), h2 = Holder("BK02");
            Assert.Equal(new[] { 0, 0, 0, 0 }, Status(h1, "PC-S", day));
            JObject booked = Book(h1, "PC-S", day, id, "1", "08:00", "09:00");
            Assert.True((bool)booked["result"]);
            // Needcheck is false because Setup used needcheck "0"; a six-character booking code
            // comes back.
            Assert.False((bool)booked["Needcheck"]);
            Assert.Equal(6, ((string)booked["bookingcode"]).Length);

            Assert.Equal(new[] { 1, 0, 0, 0 }, Status(h2, "PC-S", day));
            // Span 1 now shows as booked to another holder, and that holder's booking of it is
            // refused.
            Assert.False((bool)Book(h2, "PC-S", day, id, "1", "08:00", "09:00")["result"]);

            JObject mine = JObject.Parse(SiteFixture.Get(h1, "bookingrecord.ashx", "{\"limit\":10,\"offset\":0}"));
            Assert.Equal(1, (int)mine["total"]);
            Assert.Equal(day + " 08:00", (string)mine["rows"][0]["StartTime"]);
            Assert.Equal(1, (int)mine["rows"][0]["Status"]);
            // A date range outside the booking hides it from the list.
            Assert.Equal(0, (int)JObject.Parse(SiteFixture.Get(h1, "bookingrecord.ashx", "{\"start\":\"2000-01-01\",\"end\":\"2000-12-31\"}"))["total"]);

            // Only the holder who booked may cancel, and only once; the record then has status 2
            // and the span is free again.
            Assert.Contains("false", SiteFixture.Post(h2, "bookingcancel.ashx", "ID", (string)mine["rows"][0]["ID"]));
            Assert.Contains("true", SiteFixture.Post(h1, "bookingcancel.ashx", "ID", (string)mine["rows"][0]["ID"]));
            Assert.Contains("false", SiteFixture.Post(h1, "bookingcancel.ashx", "ID", (string)mine["rows"][0]["ID"]));
            Assert.Equal(2, (int)JObject.Parse(SiteFixture.Get(h1, "bookingrecord.ashx", "{}"))["rows"][0]["Status"]);
            Assert.Equal(new[] { 0, 0, 0, 0 }, Status(h2, "PC-S", day));
        }

        [Fact]
        public void FreeTimeShowsTheDaysTakenSpansAndTheFirstFreeHalfHour()
        {
            string id = Setup("R-self", "PC-F");
            string day = Next(DayOfWeek.Wednesday);
            HttpClient h = Holder("BK03");
            // The reply carries the span list as a JSON string in "data", so it is parsed twice;
            // the lambda reads day each time it is called.
            Func<JArray> spans = () => JArray.Parse((string)JObject.Parse(SiteFixture.Post(h, "getselfspan.ashx", "deviceid", "PC-F", "date", day))["data"]);
            // Converts a local time on day to Unix milliseconds, the unit of the start and end
            // fields.
            Func<string, ulong> ms = t => (ulong)(DateTime.Parse(day + " " + t).ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            // On an empty day the last entry starts at the rule's opening, 08:00.
            Assert.Equal(ms("08:00"), (ulong)spans().Last()["start"]);

            JObject booked = JObject.Parse(SiteFixture.Post(h, "bookingselfsave.ashx", "deviceid", "PC-F", "starttime", day + " 08:00", "endtime", day + " 09:15"));
            Assert.True((bool)booked["result"]);
            JArray now = spans();
            Assert.Contains(now, s => (ulong)s["start"] == ms("08:00") && (ulong)s["end"] == ms("09:15") && ((string)s["name"]).Contains("已预约"));
            // After booking 08:00-09:15, the last entry moves to the next free half hour,
            // 09:15-09:45.
            Assert.Equal(ms("09:15"), (ulong)now.Last()["start"]);
            Assert.Equal(ms("09:45"), (ulong)now.Last()["end"]);

            // A self booking of 09:00-09:30 and span 2 (09:00-10:00) both overlap 08:00-09:15, so
            // both are refused, and span 2 also shows as booked.
            Assert.Contains("false", SiteFixture.Post(h, "bookingselfsave.ashx", "deviceid", "PC-F", "starttime", day + " 09:00", "endtime", day + " 09:30"));
            Assert.False((bool)Book(h, "PC-F", day, id, "2", "09:00", "10:00")["result"]);
            Assert.Equal(new[] { 1, 1, 0, 0 }, Status(h, "PC-F", day));

            // Reassigning day also changes what spans and ms use, since both lambdas capture the
            // variable; that date is then excepted.
            day = Next(DayOfWeek.Thursday);
            SiteFixture.Post(admin, "RuleExceptDate.ashx", "RuleID", id, "mode", "save", "dates", day, "whites", "");
            // On the excepted day no entry carries the "我的预约" name.
            Assert.DoesNotContain(spans(), s => ((string)s["name"]).Contains("我的预约"));
        }

        [Fact]
        public void ExceptedDatesWeekendsAndDaysOutsideTheSharedPeriodAreRefusedWhiteDatesAreNot()
        {
            string id = Setup("R-except", "PC-E");
            string sat = Next(DayOfWeek.Saturday), sun = Next(DayOfWeek.Sunday), mon = Next(DayOfWeek.Monday), tue = Next(DayOfWeek.Tuesday);
            // Saturdays are excepted, Sundays are not, and Monday is listed as an excepted date.
            SiteFixture.Post(admin, "RuleExceptDate.ashx", "RuleID", id, "mode", "save", "sat", "true", "sun", "false", "dates", mon, "whites", "");
            HttpClient h = Holder("BK04");
            // Every span of an excepted day shows 3, while Sunday stays free.
            Assert.Equal(new[] { 3, 3, 3, 3 }, Status(h, "PC-E", sat));
            Assert.Equal(new[] { 3, 3, 3, 3 }, Status(h, "PC-E", mon));
            Assert.Equal(new[] { 0, 0, 0, 0 }, Status(h, "PC-E", sun));
            Assert.False((bool)Book(h, "PC-E", mon, id, "1", "08:00", "09:00")["result"]);
            Assert.Contains("false", SiteFixture.Post(h, "bookingselfsave.ashx", "deviceid", "PC-E", "starttime", sat + " 08:00", "endtime", sat + " 08:30"));

            // Listing Saturday in whites lifts the weekday exception for that date.
            SiteFixture.Post(admin, "RuleExceptDate.ashx", "RuleID", id, "mode", "save", "sat", "true", "dates", mon, "whites", sat);
            Assert.True((bool)Book(h, "PC-E", sat, id, "1", "08:00", "09:00")["result"]);

            // A shared period ending today leaves the future Tuesday outside it, so its spans show
            // 3.
            SiteFixture.Post(admin, "RulesData.ashx", "id", id, "mode", "saveshare", "startdate", "2000-01-01", "enddate", DateTime.Today.ToString("yyyy-MM-dd"));
            Assert.Equal(new[] { 3, 3, 3, 3 }, Status(h, "PC-E", tue));
        }

        [Fact]
        public void AHeldSpanIsRefusedToHoldersAndBookedByAnAdminForACard()
        {
            string id = Setup("R-held", "PC-H");
            string day = Next(DayOfWeek.Thursday);
            // RuleStat 1 holds span 2 (09:00-10:00).
            SiteFixture.Post(admin, "RuleMonopolizeEdit.ashx", "RuleID", id, "RuleIndex", "2", "RuleStat", "1");
            HttpClient h = Holder("BK05");
            Assert.Equal(new[] { 0, 2, 0, 0 }, Status(h, "PC-H", day));
            Assert.False((bool)Book(h, "PC-H", day, id, "2", "09:00", "10:00")["result"]);
            // The admin sees the held span as free, but an admin booking without cardno gets an
            // empty reply; with cardno, it is booked for that holder.
            Assert.Equal(new[] { 0, 0, 0, 0 }, Status(admin, "PC-H", day));
            Assert.Equal("", SiteFixture.Post(admin, "bookingsave.ashx", "deviceid", "PC-H", "date", day, "timeid", id, "timeindex", "2", "timestart", "09:00", "timeend", "10:00"));
            Assert.True((bool)Book(admin, "PC-H", day, id, "2", "09:00", "10:00", "cardno", "BK05")["result"]);

            // This books by dates and times. 10:30-11:30 overlaps span 3 (10:00-11:00) and span 4
            // (11:00-11:30), so both turn to 1 beside span 2, which is now booked.
            JObject bydate = JObject.Parse(SiteFixture.Post(admin, "bookingsave.ashx", "cardno", "BK05", "deviceid", "PC-H", "startdate", day, "starttime", "10:30", "enddate", day, "endtime", "11:30"));
            Assert.True((bool)bydate["result"]);
            Assert.Equal(new[] { 0, 1, 1, 1 }, Status(h, "PC-H", day));
            JObject list = JObject.Parse(SiteFixture.Get(admin, "bookingforadmin.ashx", "{\"cardno\":\"BK05\",\"startdate\":\"" + day + "\",\"enddate\":\"" + day + "\"}"));
            // The admin list for BK05 on that day finds both bookings, each with the holder's
            // name.
            Assert.Equal(2, (int)list["total"]);
            Assert.All(list["rows"], r => Assert.Equal("BK05name", (string)r["CardHolderName"]));
        }

        [Fact]
        public void ABookingThatNeedsCheckingWaitsForAnAdminsApproval()
        {
            string id = Setup("R-check", "PC-C", "1");
            string day = Next(DayOfWeek.Friday);
            HttpClient h = Holder("BK06");
            JObject booked = Book(h, "PC-C", day, id, "1", "08:00", "09:00");
            Assert.True((bool)booked["Needcheck"]);
            // Pending bookings already mark their spans as booked.
            Book(h, "PC-C", day, id, "3", "10:00", "11:00");
            Assert.Equal(new[] { 1, 0, 1, 0 }, Status(h, "PC-C", day));

            JArray waiting = (JArray)JObject.Parse(SiteFixture.Get(admin, "bookingforpass.ashx", "{\"pccode\":\"PC-C\"}"))["rows"];
            Assert.Equal(2, waiting.Count);
            // Holders get an empty reply from the admin lists and from approval.
            Assert.Equal("", SiteFixture.Get(h, "bookingforpass.ashx", "{\"pccode\":\"PC-C\"}"));
            Assert.Equal("", SiteFixture.Get(h, "bookingforadmin.ashx", "{\"pccode\":\"PC-C\"}"));
            Assert.All(waiting, r => Assert.Equal(0, (int)r["Status"]));
            string first = (string)waiting[0]["ID"], second = (string)waiting[1]["ID"];
            Assert.Equal("", SiteFixture.Post(h, "bookingpass.ashx", "ID", first, "pass", "1"));
            // pass 1 approves and pass 0 rejects; a booking already decided cannot be decided
            // again.
            Assert.Contains("true", SiteFixture.Post(admin, "bookingpass.ashx", "ID", first, "pass", "1"));
            Assert.Contains("true", SiteFixture.Post(admin, "bookingpass.ashx", "ID", second, "pass", "0"));
            Assert.Contains("false", SiteFixture.Post(admin, "bookingpass.ashx", "ID", first, "pass", "0"));
            Assert.Equal(0, (int)JObject.Parse(SiteFixture.Get(admin, "bookingforpass.ashx", "{\"pccode\":\"PC-C\"}"))["total"]);

            JArray all = (JArray)JObject.Parse(SiteFixture.Get(admin, "bookingforadmin.ashx", "{\"pccode\":\"PC-C\",\"startdate\":\"" + day + "\",\"enddate\":\"" + day + "\"}"))["rows"];
            // The approved booking has status 1 and records the approving admin in CheckUser; the
            // rejected one has status 3.
            Assert.Equal(1, (int)all.First(r => (string)r["ID"] == first)["Status"]);
            Assert.Equal("admin", (string)all.First(r => (string)r["ID"] == first)["CheckUser"]);
            Assert.Equal(3, (int)all.First(r => (string)r["ID"] == second)["Status"]);
            // Only span 1 stays booked, so waiting[0] was the 08:00 booking and the rejection
            // freed span 3.
            Assert.Equal(new[] { 1, 0, 0, 0 }, Status(h, "PC-C", day));
        }

        [Fact]
        public void AHolderSeesTheirDetailsAndChangesTheirPassword()
        {
            HttpClient h = Holder("BK07");
            // The holder's page shows the name given when the card was added.
            Assert.Contains("BK07name", h.GetStringAsync("Myusermsg.aspx").Result);
            // changemyuserpwd checks the old password, which starts as the card number.
            Assert.Contains("false", SiteFixture.Post(h, "changemyuserpwd.ashx", "useroldpwd", "bad", "userpwd1", "new7"));
            Assert.Contains("true", SiteFixture.Post(h, "changemyuserpwd.ashx", "useroldpwd", "BK07", "userpwd1", "new7"));
            string location;
            site.Login("BK07", "new7", out location);
            Assert.Equal("/Myusermsg.aspx", location);
        }
    }
}
