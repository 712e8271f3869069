/*
 * Integration tests for logon records and news. Records are added directly through
 * DBConn.Record_AddNew and read back through LogonList.ashx, its filters and the CSV export. Web
 * and client news are managed through the edit endpoints and shown by webnewsinfo.ashx and
 * News.aspx. The helpers build dates, fetch lists and sort card numbers so that filter results
 * compare as fixed arrays.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using DBSvr;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SmartLogonServer.Tests
{
    [Collection("site")]
    public class RecordAndNewsTests
    {
        readonly SiteFixture site;
        public RecordAndNewsTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// Builds "yyyy-MM-dd 09:00:00" for today plus the given days, in the text form
        /// Record_AddNew is given.
        /// </summary>
        static string Day(int days) { return DateTime.Now.AddDays(days).ToString("yyyy-MM-dd") + " 09:00:00"; }

        static JObject List(HttpClient c, string json) { return JObject.Parse(SiteFixture.Get(c, "LogonList.ashx", json)); }

        /// <summary>
        /// Sorting makes the comparison independent of the list's row order.
        /// </summary>
        static string[] Cards(JObject list) { return list["rows"].Select(r => (string)r["CardNo"]).OrderBy(s => s).ToArray(); }

        [Fact]
        public void LogonRecordsOfTheLastWeekAreListedOnTheRecordsPage()
        {
            HttpClient c = site.Admin();
            Assert.Contains("LogonList.ashx", c.GetStringAsync("exportdata.aspx").Result);
            // Records are added for today, six days ago and seven days ago. With no start or end
            // given, only the first two are listed.
            DBConn.Record_AddNew("L1", "甲", "LPC1", "机一", "u", "", Day(0), "", "5", "成功", "1", "0");
            DBConn.Record_AddNew("L2", "甲", "LPC1", "机一", "u", "", Day(-6), "", "5", "成功", "1", "0");
            DBConn.Record_AddNew("L3", "甲", "LPC1", "机一", "u", "", Day(-7), "", "5", "成功", "1", "0");
            JObject list = List(c, "{\"pccode\":\"LPC1\",\"limit\":10,\"offset\":0}");
            Assert.Equal(new[] { "L1", "L2" }, Cards(list));
            Assert.Equal("机一", (string)list["rows"][0]["ComputerName"]);
        }

        [Fact]
        public void EachRecordFilterAndTheDateRangeNarrowTheList()
        {
            HttpClient c = site.Admin();
            // F1's last Record_AddNew argument is the new PC group's ID, and its card belongs to
            // the new card group, so both group filters can find it.
            DBConn.Execute("insert into PCGroup (PCGroupName) values ('F楼')");
            string pcgroup = DBConn.Scalar("select ID from PCGroup where PCGroupName='F楼'").ToString();
            SiteFixture.Post(c, "CardGroupEdit.ashx", "Edit", "false", "CardGroupName", "F卡组", "GroupOrder", "1");
            string cardgroup = DBConn.Scalar("select ID from CardGroup where CardGroupName='F卡组'").ToString();
            SiteFixture.Post(c, "CardEdit.aspx", "Edit", "False", "CardNo", "F1", "CardHolderName", "赵一", "CardGroupID", cardgroup);
            // F2 at 23:59 on the end date is listed, while F3 at midnight the next day is not, so
            // the end date counts as a whole day.
            DBConn.Record_AddNew("F1", "赵一", "FPC1", "甲机", "u", "", "2020-03-01 08:00:00", "", "5", "成功", "1", pcgroup);
            DBConn.Record_AddNew("F2", "钱二", "FPC2", "乙机", "u", "", "2020-03-02 23:59:00", "", "5", "失败", "2", "0");
            DBConn.Record_AddNew("F3", "孙三", "FPC3", "丙机", "u", "", "2020-03-03 00:00:00", "", "5", "成功", "1", "0");
            string range = "\"start\":\"2020-03-01\",\"end\":\"2020-03-02\"";

            Assert.Equal(new[] { "F1", "F2" }, Cards(List(c, "{" + range + "}")));
            Assert.Equal(new[] { "F2" }, Cards(List(c, "{" + range + ",\"pccode\":\"FPC2\"}")));
            Assert.Equal(new[] { "F2" }, Cards(List(c, "{" + range + ",\"name\":\"乙\"}")));
            Assert.Equal(new[] { "F1" }, Cards(List(c, "{" + range + ",\"holdername\":\"赵\"}")));
            Assert.Equal(new[] { "F2" }, Cards(List(c, "{" + range + ",\"cardno\":\"F2\"}")));
            // type 2 matches only F2, the one record added with 2 instead of 1.
            Assert.Equal(new[] { "F2" }, Cards(List(c, "{" + range + ",\"type\":\"2\"}")));
            // The pcgroup filter takes either the group name or its ID.
            Assert.Equal(new[] { "F1" }, Cards(List(c, "{" + range + ",\"pcgroup\":\"F楼\"}")));
            Assert.Equal(new[] { "F1" }, Cards(List(c, "{" + range + ",\"pcgroup\":\"" + pcgroup + "\"}")));
            // "全部" given as pcgroup does not narrow the list, so the card group alone picks F1.
            Assert.Equal(new[] { "F1" }, Cards(List(c, "{" + range + ",\"cardgroup\":\"F卡组\",\"pcgroup\":\"全部\"}")));
            // The list row also carries the card group name, found through card F1.
            Assert.Equal("F卡组", (string)List(c, "{" + range + ",\"cardno\":\"F1\"}")["rows"][0]["CardGroupName"]);
        }

        [Fact]
        public void ExportWritesTheFilteredRecordsToTheCsvFileTheAnswerNames()
        {
            HttpClient c = site.Admin();
            DBConn.Record_AddNew("E1", "导出甲", "EPC1", "导出机", "u", "", "2021-05-05 10:00:00", "", "5", "成功", "1", "0");
            DBConn.Record_AddNew("E2", "导出乙", "EPC2", "导出机", "u", "", "2021-05-05 11:00:00", "", "5", "成功", "1", "0");
            // The export answers with the CSV file name, which is then fetched relative to the
            // site.
            string file = SiteFixture.Post(c, "exportrecord.ashx", "pccode", "EPC1", "name", "", "holdername", "", "cardno", "",
                "start", "2021-05-01", "end", "2021-05-31", "type", "0");
            Assert.Equal("recorddown.csv", file);
            string csv = c.GetStringAsync(file).Result;
            // The file starts with a header of column names and quotes each value, and it holds
            // only EPC1's record.
            Assert.StartsWith("ID,CardNo,CardHolderName", csv);
            Assert.Contains("\"E1\",\"导出甲\",\"EPC1\"", csv);
            Assert.DoesNotContain("E2", csv);
        }

        static int NewsID(string table, string title)
        {
            // Looks the news ID up by title in the given table, so tests can address news by the
            // titles they posted.
            return Convert.ToInt32(DBConn.Scalar("select ID from " + table + " where Title=@p0", title));
        }

        [Fact]
        public void WebNewsAreAddedEditedPushedTopReadAndDeleted()
        {
            HttpClient c = site.Admin();
            Assert.Contains("webNewsEdit.ashx", c.GetStringAsync("webnews.aspx").Result);
            // Two web news are added, and the newer one, W新, is listed first.
            Assert.Contains("true", SiteFixture.Post(c, "webNewsEdit.ashx", "Edit", "new", "tab", "web", "Title", "W旧", "Content", "<p>旧</p>"));
            Assert.Contains("true", SiteFixture.Post(c, "webNewsEdit.ashx", "Edit", "new", "tab", "web", "Title", "W新", "Content", "新"));
            string old = NewsID("WebNews", "W旧").ToString();
            Assert.Equal("W新", (string)JObject.Parse(SiteFixture.Get(c, "webnews1.ashx", "{\"tab\":\"web\"}"))["rows"][0]["Title"]);

            // Pushing W旧 to the top lists it first. It is unpinned afterwards so later lists keep
            // the date order.
            Assert.Contains("true", SiteFixture.Post(c, "webnewspushtop.ashx", "id", old, "PushTop", "true"));
            JArray rows = (JArray)JObject.Parse(SiteFixture.Get(c, "webnews1.ashx", "{\"tab\":\"web\",\"limit\":10,\"offset\":0}"))["rows"];
            Assert.Equal("W旧", (string)rows[0]["Title"]);
            SiteFixture.Post(c, "webnewspushtop.ashx", "id", old, "PushTop", "false");

            Assert.Contains("true", SiteFixture.Post(c, "webNewsEdit.ashx", "Edit", "edit", "tab", "web", "ID", old, "Title", "W改", "Content", "改"));
            // webnewsinfo.ashx is called through site.Client() and needs tab. Without tab the
            // answer is empty.
            JObject info = JObject.Parse(SiteFixture.Post(site.Client(), "webnewsinfo.ashx", "id", old, "tab", "web"));
            Assert.Equal("W改", (string)info["title"]);
            Assert.Equal("改", (string)info["content"]);
            Assert.Equal("", SiteFixture.Post(site.Client(), "webnewsinfo.ashx", "id", old));

            Assert.Contains("true", SiteFixture.Post(c, "webNewsEdit.ashx", "Edit", "delete", "tab", "web", "ID", old));
            // A second delete of the same ID answers false.
            Assert.Contains("false", SiteFixture.Post(c, "webNewsEdit.ashx", "Edit", "delete", "tab", "web", "ID", old));
        }

        [Fact]
        public void AnEditorPictureIsSavedUnderUpimagesAndOtherFilesAreRefused()
        {
            HttpClient c = site.Admin();
            byte[] gif = { 71, 73, 70, 56, 57, 97, 1, 0, 1, 0, 0, 0, 0, 59 };
            MultipartFormDataContent form = new MultipartFormDataContent();
            // The upload goes under the field wangeditor-uploaded-image. The answer's data field
            // is itself a JSON string holding the url.
            form.Add(new ByteArrayContent(gif), "wangeditor-uploaded-image", "a.gif");
            JObject answer = JObject.Parse(c.PostAsync("webimageupload.ashx", form).Result.Content.ReadAsStringAsync().Result);
            Assert.Equal(0, (int)answer["errno"]);
            string url = (string)JObject.Parse((string)answer["data"])["url"];
            Assert.StartsWith("/upimages/", url);
            // The url is site-rooted, so its leading slash is dropped to fetch it relative to the
            // client; the saved bytes must equal the upload.
            Assert.Equal(gif, c.GetByteArrayAsync(url.Substring(1)).Result);
            // A second upload with different bytes leaves the first file as it was, so an upload
            // does not overwrite an earlier one.
            form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(new byte[] { 1, 2 }), "wangeditor-uploaded-image", "b.gif");
            c.PostAsync("webimageupload.ashx", form).Wait();
            Assert.Equal(gif, c.GetByteArrayAsync(url.Substring(1)).Result);

            form = new MultipartFormDataContent();
            // A .txt name is refused with errno 1 although the bytes are the same, so the check
            // goes by the file name.
            form.Add(new ByteArrayContent(gif), "wangeditor-uploaded-image", "a.txt");
            Assert.Equal(1, (int)JObject.Parse(c.PostAsync("webimageupload.ashx", form).Result.Content.ReadAsStringAsync().Result)["errno"]);
        }

        [Fact]
        public void AClientNewsIsSentToTwoPCsAndShownByNewsAspx()
        {
            HttpClient c = site.Admin();
            Assert.Contains("NewsPCSelect.ashx", c.GetStringAsync("clientNews.aspx").Result);
            // Three computers are inserted directly, and NPC3 stays unassigned for the selector
            // check.
            DBConn.Execute("insert into Computer (ComputerID, ComputerName, PCGroupID) values ('NPC1','新1',0),('NPC2','新2',0),('NPC3','新3',0)");
            // The content is posted HTML-escaped, and News.aspx later shows it unescaped as
            // <b>下机</b>.
            Assert.Contains("true", SiteFixture.Post(c, "webNewsEdit.ashx", "Edit", "new", "tab", "client", "Title", "C通知", "Content", "&lt;b&gt;下机&lt;/b&gt;"));
            string id = NewsID("ClientNews", "C通知").ToString();
            Assert.Contains("C通知", SiteFixture.Get(c, "webnews1.ashx", "{\"tab\":\"client\"}"));

            // The computers are posted as IDs, each followed by #.
            Assert.Contains("true", SiteFixture.Post(c, "NewsComputerEdit.ashx", "newsid", id, "computers", "NPC1#NPC2#"));
            Assert.Equal(new[] { "NPC1", "NPC2" }, JArray.Parse(c.GetStringAsync("NewsComputer.ashx?newsid=" + id).Result).Select(r => (string)r["ComputerID"]).ToArray());
            // The selector for this news offers only computers not yet assigned: NPC3, but not
            // NPC1.
            string choice = SiteFixture.Get(c, "NewsPCSelect.ashx", "{\"newsid\":\"" + id + "\"}");
            Assert.Contains("NPC3", choice);
            Assert.DoesNotContain("NPC1", choice);

            Assert.Contains("<b>下机</b>", site.Client().GetStringAsync("News.aspx?ID=" + id).Result);

            // Removing NPC2 drops it from this news's computer list without deleting the news.
            Assert.Contains("true", SiteFixture.Post(c, "NewsComputerEditDel.ashx", "newsid", id, "computerid", "NPC2"));
            Assert.DoesNotContain("NPC2", c.GetStringAsync("NewsComputer.ashx?newsid=" + id).Result);
            Assert.Contains("true", SiteFixture.Post(c, "webNewsEdit.ashx", "Edit", "edit", "tab", "client", "ID", id, "Title", "C改", "Content", "x"));
            Assert.Equal("C改", (string)JObject.Parse(SiteFixture.Post(c, "webnewsinfo.ashx", "id", id, "tab", "client"))["title"]);
            Assert.Contains("true", SiteFixture.Post(c, "webNewsEdit.ashx", "Edit", "delete", "tab", "client", "ID", id));
        }

        [Fact]
        public void NewsAspxAnswers404ForAMissingOrUnknownNewsID()
        {
            HttpClient c = site.Client();
            // Both an unknown ID and a missing ID give 404.
            Assert.Equal(HttpStatusCode.NotFound, c.GetAsync("News.aspx?ID=999999").Result.StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, c.GetAsync("News.aspx").Result.StatusCode);
        }
    }
}
