/*
 * Tests how an admin assigns cards to computers, either one by one or as a whole card group, with
 * weekly time windows and an access mode. Each assignment is a ComputerCard row whose TransStatus
 * these tests read straight from the database. A new row has TransStatus 0, a removed one 2, and a
 * test may write 1 directly. Saving times or access mode puts a row back to 0, and the GetCounts
 * totals move with these changes.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SmartLogonServer.Tests
{
    [Collection("site")]
    public class ComputerCardTests
    {
        readonly SiteFixture site;
        public ComputerCardTests(SiteFixture site) { this.site = site; }

        // 计算机编号不带 "-"：CardSelect/Selector 取 "-" 前的部分
        static void AddPC(HttpClient c, string id)
        {
            // The computer's account user, password and domain are what an access-mode 0 card
            // config carries.
            SiteFixture.Post(c, "ComputerEdit.aspx", "Edit", "False", "ComputerID", id, "ComputerName", "n", "PCGroupID", "0",
                "ComputerUserName", "pcuser", "ComputerUserPwd", "pcpwd", "ComputerDomain", "PCDOM");
        }

        static void AddCard(HttpClient c, string no, string group)
        {
            // OtherName and OtherPwd are the card's own account, used in access mode 1.
            SiteFixture.Post(c, "CardEdit.aspx", "Edit", "False", "CardNo", no, "CardHolderName", "h", "CardGroupID", group, "OtherName", no + "u", "OtherPwd", no + "p");
        }

        /// <summary>
        /// Returns the GetCounts totals; tests compare before and after because other tests add to
        /// the same site.
        /// </summary>
        static JObject Counts(HttpClient c) { return JObject.Parse(SiteFixture.Get(c, "GetCounts.ashx")); }

        static DataRow Entry(string pc, string card)
        {
            // Reads the assignment row directly; Rows[0] throws when the pair has no row.
            return DBSvr.DBConn.Query("select * from ComputerCard where ComputerID=@p0 and CardNo=@p1", pc, card).Rows[0];
        }

        /// <summary>
        /// Builds the CardTime form: the valid date and, for days 1 to 7, windows 08:00-12:30
        /// (VTime{d}1a/1b) and 13:00-18:00 (VTime{d}2a/2b).
        /// </summary>
        static string[] TimeForm(string pc, string card, string accessmode)
        {
            var pairs = new[] { "computerid", pc, "cardno", card, "CardValid", "2030-06-01", "accessmode", accessmode }.ToList();
            for (int d = 1; d <= 7; d++)
            {
                pairs.AddRange(new[] { "VTime" + d + "1a", "08:00", "VTime" + d + "1b", "12:30", "VTime" + d + "2a", "13:00", "VTime" + d + "2b", "18:00" });
            }
            return pairs.ToArray();
        }

        static string CardNos(string json) { return string.Join(",", JArray.Parse(json).Select(r => (string)r["CardNo"])); }

        [Fact]
        public void AnAdminPutsCardsAndACardGroupOnAComputerAndTheCountsFollow()
        {
            HttpClient c = site.Admin();
            JObject before = Counts(c);
            AddPC(c, "CCPC1");
            SiteFixture.Post(c, "CardGroupEdit.ashx", "Edit", "false", "CardGroupName", "CC-G1");
            string group = (string)JObject.Parse(SiteFixture.Get(c, "CardGroup.ashx", "{\"limit\":0,\"offset\":0}"))["rows"].First(g => (string)g["CardGroupName"] == "CC-G1")["ID"];
            AddCard(c, "CC-A1", "0");
            AddCard(c, "CC-A2", "0");
            AddCard(c, "CC-A3", group);
            AddCard(c, "CC-A4", group);

            // Before assignment the computer lists no cards, while the four CC-A cards and the
            // CC-G1 group are offered as candidates.
            Assert.Equal(0, (int)JObject.Parse(SiteFixture.Get(c, "ComputerCardpc.aspx", "{\"pccode\":\"CCPC1\",\"limit\":10,\"offset\":0}"))["rows"][0]["CardCount"]);
            Assert.Equal(4, (int)JObject.Parse(SiteFixture.Get(c, "CardSelect.aspx", "{\"computerid\":\"CCPC1\",\"keystr\":\"CC-A\",\"limit\":10,\"offset\":0}"))["total"]);
            Assert.Equal(1, (int)JObject.Parse(SiteFixture.Get(c, "Selector.ashx", "{\"computerid\":\"CCPC1\",\"keystr\":\"CC-G1\",\"limit\":10,\"offset\":0}"))["total"]);

            // Card numbers are joined with #; in group mode, cards holds the group id and brings
            // in all of that group's cards with access mode 1.
            Assert.Contains("true", SiteFixture.Post(c, "ComputerCardEdit.aspx", "mode", "card", "cards", "CC-A1#CC-A2", "computerid", "CCPC1", "accessmode", "0"));
            Assert.Contains("true", SiteFixture.Post(c, "ComputerCardEdit.aspx", "mode", "group", "cards", group, "computerid", "CCPC1", "accessmode", "1"));

            JArray cards = JArray.Parse(c.GetStringAsync("ComputerCard.aspx?computerid=CCPC1&_=1").Result);
            Assert.Equal("CC-A1,CC-A2,CC-A3,CC-A4", string.Join(",", cards.Select(r => (string)r["CardNo"])));
            // New rows start at TransStatus 0, which the waittrans count reflects.
            Assert.All(cards, r => Assert.Equal(0, (int)r["TransStatus"]));
            Assert.Equal("0,0,1,1", string.Join(",", cards.Select(r => (string)r["AccessMode"])));
            Assert.Equal(4, (int)JObject.Parse(SiteFixture.Get(c, "ComputerCardpc.aspx", "{\"pccode\":\"CCPC1\",\"limit\":10,\"offset\":0}"))["rows"][0]["CardCount"]);
            // Assigned cards and the group no longer appear as candidates.
            Assert.Equal(0, (int)JObject.Parse(SiteFixture.Get(c, "CardSelect.aspx", "{\"computerid\":\"CCPC1\",\"keystr\":\"CC-A\",\"limit\":10,\"offset\":0}"))["total"]);
            Assert.Equal(0, (int)JObject.Parse(SiteFixture.Get(c, "Selector.ashx", "{\"computerid\":\"CCPC1\",\"keystr\":\"CC-G1\",\"limit\":10,\"offset\":0}"))["total"]);

            JObject after = Counts(c);
            Assert.Equal(1, (int)after["computer"] - (int)before["computer"]);
            Assert.Equal(4, (int)after["card"] - (int)before["card"]);
            Assert.Equal(4, (int)after["waittrans"] - (int)before["waittrans"]);
            Assert.Equal((int)before["trans"], (int)after["trans"]);
        }

        [Fact]
        public void TimeSpansAreSetWithTheCardConfigAndReadBack()
        {
            HttpClient c = site.Admin();
            AddPC(c, "CCPC2");
            AddCard(c, "CC-B1", "0");
            SiteFixture.Post(c, "ComputerCardEdit.aspx", "mode", "card", "cards", "CC-B1", "computerid", "CCPC2", "accessmode", "0");
            // Sets the row to 1 so the next save can be seen resetting it to 0.
            DBSvr.DBConn.Execute("update ComputerCard set TransStatus=1 where ComputerID='CCPC2'");

            Assert.Contains("true", SiteFixture.Post(c, "CardTime.ashx", TimeForm("CCPC2", "CC-B1", "0")));
            JObject config = JObject.Parse(SiteFixture.Post(c, "GetCardConfig.ashx", "computerid", "CCPC2", "cardno", "CC-B1"));
            // result is the text "True", and the times come back under Time{d}{n}a/b names.
            Assert.Equal("True", (string)config["result"]);
            Assert.Equal("2030-06-01", (string)config["CardValid"]);
            Assert.Equal("08:00", (string)config["Time11a"]);
            Assert.Equal("18:00", (string)config["Time72b"]);
            Assert.Equal(0, Convert.ToInt32(Entry("CCPC2", "CC-B1")["TransStatus"]));

            CardMem mem = new CardMem((byte)0);
            // Decoding with the card's GetCardUIDCheck value succeeds for an access-mode 0 config
            // and yields the computer's account and the valid date without dashes.
            Assert.True(mem.DecodeAllBytes(Convert.FromBase64String((string)Entry("CCPC2", "CC-B1")["CardConfig"]), mem.GetCardUIDCheck("CC-B1")));
            Assert.Equal(new[] { "pcuser", "pcpwd", "PCDOM", "20300601" }, new[] { mem.UserName, mem.Password, mem.Domain, mem.ValidDate });
            // Each window packs hour, minute, hour, minute into four bytes: 0x08000C1E is
            // 08:00-12:30 for day 1, window 1, and 0x0D001200 is 13:00-18:00 for day 7, window 2.
            Assert.Equal(0x08000C1E, mem.ValidTime[0, 0]);
            Assert.Equal(0x0D001200, mem.ValidTime[6, 1]);

            // 卡的帐号登录：配置里是卡的 OtherName/OtherPwd 与计算机的域
            Assert.Contains("true", SiteFixture.Post(c, "CardTime.ashx", TimeForm("CCPC2", "CC-B1", "1")));
            // An access-mode 1 config decodes with 0 rather than the card's check value.
            Assert.True(mem.DecodeAllBytes(Convert.FromBase64String((string)Entry("CCPC2", "CC-B1")["CardConfig"]), 0));
            Assert.Equal(new[] { "CC-B1u", "CC-B1p", "PCDOM" }, new[] { mem.UserName, mem.Password, mem.Domain });
            Assert.Equal("1", (string)Entry("CCPC2", "CC-B1")["AccessMode"]);

            DBSvr.DBConn.Execute("update ComputerCard set TransStatus=1 where ComputerID='CCPC2'");
            // Changing only the access mode also resets TransStatus to 0.
            Assert.Contains("true", SiteFixture.Post(c, "ComputerCardEditAccessMode.ashx", "ComputerID", "CCPC2", "CardNo", "CC-B1", "AccessMode", "0"));
            Assert.Equal("0", (string)Entry("CCPC2", "CC-B1")["AccessMode"]);
            Assert.Equal(0, Convert.ToInt32(Entry("CCPC2", "CC-B1")["TransStatus"]));
        }

        [Fact]
        public void ACardMarkedForDeletionWaitsForDeletionAndStaysSo()
        {
            HttpClient c = site.Admin();
            AddPC(c, "CCPC3");
            AddCard(c, "CC-C1", "0");
            SiteFixture.Post(c, "ComputerCardEdit.aspx", "mode", "card", "cards", "CC-C1", "computerid", "CCPC3", "accessmode", "0");
            JObject before = Counts(c);

            // Removal marks the row with TransStatus 2 instead of deleting it, moving it from
            // waittrans to waitdelete.
            Assert.Contains("true", SiteFixture.Post(c, "ComputerCardDel.aspx", "Card", "CC-C1", "ComputerID", "CCPC3"));
            Assert.Equal(2, Convert.ToInt32(Entry("CCPC3", "CC-C1")["TransStatus"]));
            JObject after = Counts(c);
            Assert.Equal(1, (int)after["waitdelete"] - (int)before["waitdelete"]);
            Assert.Equal(-1, (int)after["waittrans"] - (int)before["waittrans"]);

            // 待删除的卡：改时段、改登录方式、再加都不让它重新待下发
            Assert.Contains("false", SiteFixture.Post(c, "CardTime.ashx", TimeForm("CCPC3", "CC-C1", "0")));
            Assert.Contains("false", SiteFixture.Post(c, "ComputerCardEditAccessMode.ashx", "ComputerID", "CCPC3", "CardNo", "CC-C1", "AccessMode", "1"));
            Assert.Contains("false", SiteFixture.Post(c, "ComputerCardEdit.aspx", "mode", "card", "cards", "CC-C1", "computerid", "CCPC3", "accessmode", "0"));
            Assert.Equal(2, Convert.ToInt32(Entry("CCPC3", "CC-C1")["TransStatus"]));
        }
    }
}
