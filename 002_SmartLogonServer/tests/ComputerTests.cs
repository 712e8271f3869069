/*
 * Integration tests drive the running site over HTTP as an administrator and check the results in
 * two places: the JSON the list endpoints return, and the database read directly through
 * DBSvr.DBConn. They cover computer groups, adding, searching, editing and deleting computers,
 * lock and rule settings, logon pictures, copying cards between computers, main/sub binding, and
 * the AD account and system parameters. AddPC, PC and PCGroupID wrap the common add post, the raw
 * row lookup and the group-ID lookup. The database is shared, so most tests keep their rows apart
 * with their own ID prefix (S-, L-, U-, C-, B-) or TF- group names.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SmartLogonServer.Tests
{
    /// <summary>
    /// Membership in the "site" collection makes xUnit run these tests one after another with the
    /// other classes of that collection and hand them the shared SiteFixture.
    /// </summary>
    [Collection("site")]
    public class ComputerTests
    {
        readonly SiteFixture site;
        public ComputerTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// Goes four levels up from the test binary folder into src/Images. The picture tests
        /// delete files here and then expect them to reappear, so this path must match where the
        /// site writes.
        /// </summary>
        static readonly string Images = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/Images"));
        // 2x2 像素的 24 位 BMP
        const string Bmp = "data:image/bmp;base64,Qk1GAAAAAAAAADYAAAAoAAAAAgAAAAIAAAABABgAAAAAABAAAAAAAAAAAAAAAAAAAAAAAAAAAAD/AAD/AAAAAP8AAP8AAA==";

        /// <summary>
        /// Adds a computer with fixed user, password, domain and group fields, so tests vary only
        /// the ID, name, memo and PC group. It returns the raw answer, which contains "true" on
        /// success and "false" for an ID that already exists, as the duplicate S-1 add shows.
        /// </summary>
        static string AddPC(HttpClient c, string id, string name, string memo, string group)
        {
            return SiteFixture.Post(c, "ComputerEdit.aspx", "Edit", "False", "ComputerID", id, "ComputerName", name, "ComputerMemo", memo, "PCGroupID", group,
                "ComputerUserName", "u", "ComputerUserPwd", "p", "ComputerDomain", "D", "PCDomain", "dev", "ComputerGroup", "10000A");
        }

        /// <summary>
        /// Reads the stored row straight from the database, bypassing the site. Rows[0] throws when
        /// the ID has no row.
        /// </summary>
        static DataRow PC(string id)
        {
            return DBSvr.DBConn.Query("select * from Computer where ComputerID=@p0", id).Rows[0];
        }

        /// <summary>
        /// Asks PCGroup.ashx for rows with limit 0 and offset 0 and takes the ID of the first group
        /// with that name. First throws when no group matches.
        /// </summary>
        static string PCGroupID(HttpClient c, string name)
        {
            return (string)((JArray)JObject.Parse(SiteFixture.Get(c, "PCGroup.ashx", "{\"limit\":0,\"offset\":0}"))["rows"]).First(g => (string)g["PCGroupName"] == name)["ID"];
        }

        [Fact]
        public void PCGroupsAreAddedEditedAndDeleted()
        {
            // A second add with the same name answers "false", so group names must be unique. The
            // rename and the delete both address the group by ID and are then checked against the
            // group list text.
            HttpClient c = site.Admin();
            Assert.Contains("true", SiteFixture.Post(c, "PCGroupEdit.ashx", "Edit", "false", "PCGroupName", "TF-Room", "GroupMemo", "m", "GroupOrder", "3"));
            Assert.Contains("false", SiteFixture.Post(c, "PCGroupEdit.ashx", "Edit", "false", "PCGroupName", "TF-Room"));
            string id = PCGroupID(c, "TF-Room");
            Assert.Contains("true", SiteFixture.Post(c, "PCGroupEdit.ashx", "Edit", "true", "ID", id, "PCGroupName", "TF-Room2", "GroupOrder", "4"));
            Assert.Contains("TF-Room2", SiteFixture.Get(c, "PCGroup.ashx"));
            Assert.Contains("true", SiteFixture.Post(c, "PCGroupEdit.ashx", "Edit", "delete", "ID", id));
            Assert.DoesNotContain("TF-Room2", SiteFixture.Get(c, "PCGroup.ashx"));
        }

        [Fact]
        public void ComputersAreAddedSearchedByEveryFilterEditedAndDeleted()
        {
            // S-1 and S-2 go into TF-Lab and S-3 into TF-Office; the filter counts below depend on
            // this split.
            HttpClient c = site.Admin();
            SiteFixture.Post(c, "PCGroupEdit.ashx", "Edit", "false", "PCGroupName", "TF-Lab");
            SiteFixture.Post(c, "PCGroupEdit.ashx", "Edit", "false", "PCGroupName", "TF-Office");
            string lab = PCGroupID(c, "TF-Lab"), office = PCGroupID(c, "TF-Office");
            Assert.Contains("true", AddPC(c, "S-1", "Lab one", "front", lab));
            Assert.Contains("true", AddPC(c, "S-2", "Lab two", "back", lab));
            Assert.Contains("true", AddPC(c, "S-3", "Office", "boss", office));
            Assert.Contains("false", AddPC(c, "S-1", "dup", "", lab));

            // The S- code prefix finds all three computers. The group filter accepts a name
            // (TF-Lab gives 2) or an ID (office plus S- gives only S-3). Name "Lab" with memo
            // "back" narrows the list to S-2.
            Assert.Equal(3, (int)JObject.Parse(SiteFixture.Get(c, "Computer.aspx", "{\"pccode\":\"S-\",\"limit\":10,\"offset\":0}"))["total"]);
            Assert.Equal(2, (int)JObject.Parse(SiteFixture.Get(c, "Computer.aspx", "{\"pcgroup\":\"TF-Lab\"}"))["total"]);
            Assert.Equal("S-3", (string)JObject.Parse(SiteFixture.Get(c, "Computer.aspx", "{\"pccode\":\"S-\",\"pcgroup\":\"" + office + "\"}"))["rows"].Single()["ComputerID"]);
            Assert.Equal("S-2", (string)JObject.Parse(SiteFixture.Get(c, "Computer.aspx", "{\"name\":\"Lab\",\"memo\":\"back\"}"))["rows"].Single()["ComputerID"]);

            // 修改后，该计算机上的卡（待删除的除外）重新待下发
            DBSvr.DBConn.Execute("insert into ComputerCard (ComputerID, CardNo, TransStatus) values ('S-1','S-K1',1), ('S-1','S-K2',2)");
            // Edit=True updates S-1: it is renamed, moved to TF-Office and given a new user name.
            // The two seeded cards start with TransStatus 1 and 2.
            Assert.Contains("true", SiteFixture.Post(c, "ComputerEdit.aspx", "Edit", "True", "ComputerID", "S-1", "ComputerName", "Renamed", "PCGroupID", office, "ComputerUserName", "u2"));
            JToken row = JObject.Parse(SiteFixture.Get(c, "Computer.aspx", "{\"pccode\":\"S-1\"}"))["rows"][0];
            Assert.Equal("Renamed|TF-Office|u2", row["ComputerName"] + "|" + row["PCGroupName"] + "|" + row["ComputerUserName"]);
            // Ordered by CardNo, S-K1 goes from 1 to 0 while S-K2 keeps 2, giving "0,2".
            Assert.Equal("0,2", string.Join(",", DBSvr.DBConn.Query("select TransStatus from ComputerCard where ComputerID='S-1' order by CardNo").Rows.Cast<DataRow>().Select(r => r[0])));

            // 删除计算机也删除它的卡记录和绑定
            SiteFixture.Post(c, "computerbandedit.ashx", "mode", "addmain", "computerid", "S-1");
            // S-1 is first made a main computer with S-2 as its sub, so band rows exist for both
            // IDs before the delete.
            SiteFixture.Post(c, "computerbandedit.ashx", "mode", "addsub", "computerid", "S-1", "subids", "S-2");
            Assert.Contains("true", SiteFixture.Post(c, "ComputerEdit.aspx", "Edit", "delete", "ComputerID", "S-1"));
            Assert.Equal(0, (int)JObject.Parse(SiteFixture.Get(c, "Computer.aspx", "{\"pccode\":\"S-1\"}"))["total"]);
            // Scalar results are compared with 0L, so count(*) comes back as a long.
            Assert.Equal(0L, DBSvr.DBConn.Scalar("select count(*) from ComputerCard where ComputerID='S-1'"));
            Assert.Equal(0L, DBSvr.DBConn.Scalar("select count(*) from ComputerBand where ComputerID in ('S-1','S-2')"));
            // Deleting the same ID again answers "false", so a missing computer is not reported as
            // success.
            Assert.Contains("false", SiteFixture.Post(c, "ComputerEdit.aspx", "Edit", "delete", "ComputerID", "S-1"));
        }

        [Fact]
        public void LockRuleAndStatusAreSaved()
        {
            // L-1 is put in group "0". The three endpoints each save a different part of the row,
            // and the list then reads all seven values back.
            HttpClient c = site.Admin();
            AddPC(c, "L-1", "n", "", "0");
            Assert.Contains("true", SiteFixture.Post(c, "ComputerLockEdit.ashx", "ComputerID", "L-1", "outoftime", "30", "outofcard", "1"));
            Assert.Contains("true", SiteFixture.Post(c, "ComputerRuleEdit.ashx", "ComputerID", "L-1", "RuleDays", "14", "RuleID", "3", "needcheck", "1", "codelogon", "0"));
            Assert.Contains("true", SiteFixture.Post(c, "computereditstatus.ashx", "ComputerID", "L-1", "BookStatus", "2"));
            JToken row = JObject.Parse(SiteFixture.Get(c, "Computer.aspx", "{\"pccode\":\"L-1\"}"))["rows"][0];
            // Each value is read from the list row as a string. "30,1,14,3,1,0,2" matches the
            // posted outoftime, outofcard, RuleDays, RuleID, needcheck, codelogon and BookStatus,
            // in that order.
            Assert.Equal("30,1,14,3,1,0,2", string.Join(",", new[] { "OutOfTime", "OutOfCard", "RuleDays", "RuleID", "NeedCheck", "CodeLogon", "BookStatus" }.Select(k => (string)row[k])));
            // An unknown computer ID makes the lock endpoint answer "false".
            Assert.Contains("false", SiteFixture.Post(c, "ComputerLockEdit.ashx", "ComputerID", "L-none", "outoftime", "1", "outofcard", "1"));
        }

        [Fact]
        public void LogonPictureFromADataUrlIsSavedUnderImagesAndABmpPathIsStoredAsGiven()
        {
            HttpClient c = site.Admin();
            AddPC(c, "U-1", "n", "", "0");
            // Removes any U-1.bmp left by an earlier run, so the File.Exists check proves this
            // post wrote it.
            File.Delete(Path.Combine(Images, "U-1.bmp"));
            Assert.Contains("true", SiteFixture.Post(c, "ComputerUIEdit.ashx", "ComputerID", "U-1", "LogonUIImage", Bmp, "LogonUIText1", "Hello", "LogonUIText2", "World", "LogonUIShowEdit", "1"));
            Assert.True(File.Exists(Path.Combine(Images, "U-1.bmp")));
            DataRow r = PC("U-1");
            // The data URL ends up as a file named after the computer ID. Its path is stored with
            // a backslash, next to the two texts and the show-edit flag.
            Assert.Equal(@"Images\U-1.bmp|Hello|World|1", string.Join("|", r["LogonUIImage"], r["LogonUIText1"], r["LogonUIText2"], r["LogonUIShowEdit"]));

            // A plain path instead of a data URL is stored unchanged, forward slash included. The
            // two texts left out of this post are stored empty, so they are not kept from the
            // earlier save.
            SiteFixture.Post(c, "ComputerUIEdit.ashx", "ComputerID", "U-1", "LogonUIImage", "Images/other.bmp");
            Assert.Equal("Images/other.bmp||", string.Join("|", PC("U-1")["LogonUIImage"], PC("U-1")["LogonUIText1"], PC("U-1")["LogonUIText2"]));
        }

        [Fact]
        public void CardsAreCopiedToTheChosenComputersAsWaitingForTransfer()
        {
            HttpClient c = site.Admin();
            // All three names start with "copy", which the selector matches through keystr.
            foreach (string id in new[] { "C-src", "C-a", "C-b" }) { AddPC(c, id, "copy " + id, "", "0"); }
            // The selector leaves out srcid itself and returns C-a, then C-b.
            JArray others = JArray.Parse(SiteFixture.Get(c, "computerselect.ashx", "{\"srcid\":\"C-src\",\"keystr\":\"copy\"}"));
            Assert.Equal("C-a,C-b", string.Join(",", others.Select(o => (string)o["ComputerID"])));

            // Seeds two source cards: CK1 with full settings in state 1, and CK2 with nulls in
            // state 2.
            DBSvr.DBConn.Execute("insert into ComputerCard (ComputerID, CardNo, AccessMode, Time11a, CardConfig, TransStatus) values ('C-src','CK1','1','08:00','cfg',1), ('C-src','CK2','0',null,null,2)");
            // The target list names C-a and also C-src itself.
            Assert.Contains("true", SiteFixture.Post(c, "ComputerCopyToEdit.ashx", "computerid", "C-src", "others", "C-a,C-src"));
            // C-a receives only CK1, with its settings, TransStatus 0 and UserName admin. C-src's
            // own rows keep their states and an empty user, so listing the source among the
            // targets changes nothing.
            Assert.Equal("C-a|CK1|1|08:00|cfg|0|admin;C-src|CK1|1|08:00|cfg|1|;C-src|CK2|0|||2|", string.Join(";", DBSvr.DBConn.Query(
                "select ComputerID, CardNo, AccessMode, Time11a, CardConfig, TransStatus, UserName from ComputerCard where ComputerID like 'C-%' order by ComputerID, CardNo")
                .Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray))));
        }

        [Fact]
        public void SubComputersAreBoundToAMainOneOnlyOnceAndRemoved()
        {
            HttpClient c = site.Admin();
            foreach (string id in new[] { "B-main", "B-s1", "B-s2" }) { AddPC(c, id, "band", "", "0"); }
            // B-main becomes a main computer. B-none was never added and is refused.
            Assert.Contains("true", SiteFixture.Post(c, "computerbandedit.ashx", "mode", "addmain", "computerid", "B-main"));
            Assert.Contains("false", SiteFixture.Post(c, "computerbandedit.ashx", "mode", "addmain", "computerid", "B-none"));
            // B-main is already a main, so only the two subs are offered as candidates for main.
            Assert.Equal("B-s1,B-s2", string.Join(",", JArray.Parse(SiteFixture.Get(c, "computerbandmainselect.ashx", "{\"keystr\":\"B-\"}")).Select(o => (string)o["ComputerID"])));
            Assert.Contains("true", SiteFixture.Post(c, "computerbandedit.ashx", "mode", "addsub", "computerid", "B-main", "subids", "B-s1,B-s2"));
            // 已绑定的计算机不能再绑，副机不能做主机
            Assert.Contains("false", SiteFixture.Post(c, "computerbandedit.ashx", "mode", "addsub", "computerid", "B-s1", "subids", "B-s2"));
            Assert.Contains("false", SiteFixture.Post(c, "computerbandedit.ashx", "mode", "addmain", "computerid", "B-s1"));
            // With both subs bound, the sub selector for B-main has nothing left and answers an
            // empty JSON array.
            Assert.Equal("[]", SiteFixture.Get(c, "computerbandsubselect.ashx", "{\"keystr\":\"B-\",\"computerid\":\"B-main\"}"));
            // computerband.ashx reports each main's SubCount, which is 2 here.
            Assert.Equal(2, (int)JArray.Parse(SiteFixture.Get(c, "computerband.ashx")).First(o => (string)o["ComputerID"] == "B-main")["SubCount"]);

            // Unbinding B-s1 from B-main leaves B-s2 as the only sub. Deleting the main then frees
            // all three, so the main selector finds 3 again.
            Assert.Contains("true", SiteFixture.Post(c, "computerbandedit.ashx", "mode", "deleteband", "computerid", "B-s1", "mainid", "B-main"));
            Assert.Equal("B-s2", (string)JArray.Parse(c.GetStringAsync("computerbandsub.ashx?mainpccode=B-main").Result).Single()["ComputerID"]);
            Assert.Contains("true", SiteFixture.Post(c, "computerbandedit.ashx", "mode", "deletemain", "computerid", "B-main"));
            Assert.Equal(3, JArray.Parse(SiteFixture.Get(c, "computerbandmainselect.ashx", "{\"keystr\":\"B-\"}")).Count);
        }

        [Fact]
        public void ADAccountAndSystemParametersAreSavedAndReadBack()
        {
            HttpClient c = site.Admin();
            // Stores the AD service account that managed computers later read back.
            Assert.Contains("true", SiteFixture.Post(c, "ADAuthEdit.ashx", "userold", @"corp\svc", "userpwd1", "s3cret"));
            // 受管计算机以 GetCardAD.ashx 的 GetAD 读回
            HttpRequestMessage m = new HttpRequestMessage(HttpMethod.Post, "GetCardAD.ashx") { Content = new StringContent("{\"Mode\":\"GetAD\"}") };
            // TimeStamp carries a yyyyMMddHHmmss value. CHK is the Base64 of the ASCII text "SL"
            // followed by that same timestamp, so the two headers must change together.
            m.Headers.Add("TimeStamp", "20261218110000");
            m.Headers.Add("CHK", Convert.ToBase64String(Encoding.ASCII.GetBytes("SL20261218110000")));
            // The request is sent with site.Client() rather than the admin client.
            JObject ad = JObject.Parse(site.Client().SendAsync(m).Result.Content.ReadAsStringAsync().Result);
            Assert.Equal(@"corp\svc|s3cret", (string)ad["UserName"] + "|" + (string)ad["Pwd"]);

            // getsysparam answers with all parameters as one JSON object. line2 starts at its
            // default and is then overwritten, and this test does not put it back.
            JObject p = JObject.Parse(SiteFixture.Post(c, "getsysparam.ashx", "get", "1"));
            Assert.Equal("MIREVIK", (string)p["line2"]);
            Assert.Contains("true", SiteFixture.Post(c, "savesysparam.ashx", "key", "line2", "value", "Welcome"));
            Assert.Equal("Welcome", (string)JObject.Parse(SiteFixture.Post(c, "getsysparam.ashx", "get", "1"))["line2"]);

            File.Delete(Path.Combine(Images, "logoui.bmp"));
            // A data URL saved under the img key is written to Images/logoui.bmp. That path is
            // stored with a forward slash, unlike the per-computer picture above.
            Assert.Contains("true", SiteFixture.Post(c, "savesysparam.ashx", "key", "img", "value", Bmp));
            Assert.True(File.Exists(Path.Combine(Images, "logoui.bmp")));
            Assert.Equal("Images/logoui.bmp", DBSvr.DBConn.SysParam_Get("img", null));
        }
    }
}
