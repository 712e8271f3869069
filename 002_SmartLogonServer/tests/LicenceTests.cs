/*
 * Tests the licence and trial checks by changing licence values stored as system parameters
 * through DBConn. It then checks how SoftManage.aspx, setdescode.ashx, bookingsave.ashx and
 * DBConn's V1 and GetRestDays respond. With swaps one parameter in and restores it in a finally
 * block, so later tests see the trial values again even after a failed assertion. The tests expect
 * a trial with 30 days left.
 */
using System;
using System.Linq;
using System.Net.Http;
using DBSvr;
using Xunit;

namespace SmartLogonServer.Tests
{
    [Collection("site")]
    public class LicenceTests
    {
        static readonly string[] Keys = { "pid", "key", "des", "begin", "end", "eva", "sta" };
        readonly SiteFixture site;
        public LicenceTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// Joins all seven licence values with |, so a test can show that none of them changed.
        /// </summary>
        static string State() { return string.Join("|", Keys.Select(DBConn.GetSysParam)); }
        /// <summary>
        /// Gives today plus the given days as yyyy-MM-dd, the form used for the begin and end
        /// values and the page text.
        /// </summary>
        static string Day(int days) { return DateTime.Today.AddDays(days).ToString("yyyy-MM-dd"); }

        /// <summary>Sets licence values, runs the check, and puts the trial's values back.</summary>
        static void With(string key, string value, Action check)
        {
            // Nested With calls stack their changes and undo them in reverse order.
            string old = DBConn.GetSysParam(key);
            DBConn.SetSysParam(key, value);
            try { check(); } finally { DBConn.SetSysParam(key, old); }
        }

        [Fact]
        public void SoftManageShowsTheTrialWithItsDaysLeftAndValidUntilDate()
        {
            string page = site.Admin().GetStringAsync("SoftManage.aspx").Result;
            Assert.Contains("试用版本，到期日" + Day(30) + ",请续费，剩余30天", page);
            Assert.Contains(DBConn.GetSysParam("pid"), page);
            Assert.Contains("setdescode.ashx", page);
        }

        [Fact]
        public void MadeUpCodesAreRefusedAndTheLicenceStaysAsItWas()
        {
            string before = State();
            HttpClient c = site.Admin();
            // An arbitrary word, a base64-shaped string and an empty code are each refused with
            // result false.
            foreach (string code in new[] { "made-up-code", "QUJDREVGR0hJSktMTU5PUA==", "" })
            {
                Assert.Equal("{\"result\":false}", SiteFixture.Post(c, "setdescode.ashx", "descode", code));
            }
            Assert.Equal(before, State());
        }

        [Fact]
        public void BookingsAreSavedOnlyWhileTheLicenceHolds()
        {
            HttpClient c = site.Admin();
            // An empty answer from bookingsave.ashx means the booking was not saved.
            Func<string> save = () => SiteFixture.Post(c, "bookingsave.ashx", "cardno", "L1", "deviceid", "PC-L1", "date", Day(1), "timeid", "1", "timeindex", "0", "timestart", "08:00", "timeend", "09:00");
            Assert.True(DBConn.V1());
            Assert.NotEqual("", save());
            // An end date of yesterday makes V1 false, blocks bookings and shows the expired
            // message on SoftManage.aspx.
            With("end", Day(-1), () =>
            {
                Assert.False(DBConn.V1());
                Assert.Equal("", save());
                Assert.Contains("试用版本已过期，请注册", c.GetStringAsync("SoftManage.aspx").Result);
            });
            // A sta value of 2 also makes V1 fail.
            With("sta", "2", () => Assert.False(DBConn.V1()));
        }

        [Fact]
        public void RestDaysComeFromTheEndDateAndASystemDateBeforeTheStartIsReported()
        {
            int days, res;
            string valid;
            // With eva 0 and an end date ten days ahead, GetRestDays returns false, gives 10 days
            // and reports that end date as valid.
            With("eva", "0", () => With("end", Day(10), () =>
            {
                Assert.False(DBConn.GetRestDays(out days, out res, out valid));
                Assert.Equal(10, days);
                Assert.Equal(Day(10), valid);
            }));
            // A begin date of tomorrow is after today. GetRestDays then returns true with a
            // negative res, V1 fails, and the page shows the system-date message.
            With("begin", Day(1), () =>
            {
                Assert.True(DBConn.GetRestDays(out days, out res, out valid));
                Assert.True(res < 0);
                Assert.False(DBConn.V1());
                Assert.Contains("系统日期问题，暂停使用", site.Admin().GetStringAsync("SoftManage.aspx").Result);
            });
        }
    }
}
