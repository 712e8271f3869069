/*
 * Tests the card import by posting a spreadsheet as multipart form data to getupfile.ashx and
 * reading its JSON summary of new, edited and failed rows. One test imports the import.xls beside
 * the test project and checks the cards, groups and extra fields it creates. The other sends bytes
 * that are not a workbook and checks that the error is reported while the site keeps answering.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SmartLogonServer.Tests
{
    [Collection("site")]
    public class ImportTests
    {
        readonly SiteFixture site;
        public ImportTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// Posts the file under the field file_data with cardformat 1, blocks on the async calls,
        /// and parses the JSON answer.
        /// </summary>
        static JObject Upload(HttpClient c, string name, byte[] file)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(file), "file_data", name);
            form.Add(new StringContent("1"), "cardformat");
            return JObject.Parse(c.PostAsync("getupfile.ashx", form).Result.Content.ReadAsStringAsync().Result);
        }

        // import.xls, Sheet1: 91001 赵一 导入组A (phone, ID, address, domain user zhao / p1); 91002 钱二 导入组B; 91003 孙三 导入组A; x9 李四
        [Fact]
        public void AnExcelFileAddsNewCardsWithTheirGroupsUpdatesAnExistingOneAndCountsABadNumber()
        {
            HttpClient c = site.Admin();
            Assert.Contains("name=\"file_data\"", c.GetStringAsync("CardManage.aspx").Result);
            // Card 91003 exists before the import, so the file counts it as an edit rather than a
            // new card.
            SiteFixture.Post(c, "CardEdit.aspx", "Edit", "False", "CardNo", "91003", "CardHolderName", "Old", "CardGroupID", "0");

            JObject r = Upload(c, "import.xls", File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../import.xls")));
            // Two rows are new, 91003 is the edit, and x9 is the one failure. Counts come back as
            // strings, and the whole object is compared as compact JSON, so field order matters
            // too.
            Assert.Equal("{\"result\":\"True\",\"CountNew\":\"2\",\"CountEdit\":\"1\",\"CountFail\":\"1\",\"ImportError\":\"\"}", r.ToString(Newtonsoft.Json.Formatting.None));

            JArray rows = (JArray)JObject.Parse(SiteFixture.Get(c, "Card.aspx", "{\"cardno\":\"9100\",\"limit\":10,\"offset\":0}"))["rows"];
            Assert.Equal(new[] { "91001 赵一 导入组A 13900000001", "91002 钱二 导入组B ", "91003 孙三 导入组A 13900000003" },
                rows.Select(x => x["CardNo"] + " " + x["CardHolderName"] + " " + x["CardGroupName"] + " " + x["CardHolderPhone"]));
            Assert.Equal("zhao p1", string.Join(" ", DBSvr.DBConn.Query("select OtherName, OtherPwd from Card where CardNo='91001'").Rows[0].ItemArray));
        }

        [Fact]
        public void AFileThatIsNoWorkbookIsReportedAndTheSiteGoesOn()
        {
            HttpClient c = site.Admin();
            JObject r = Upload(c, "bad.xls", System.Text.Encoding.ASCII.GetBytes("not a workbook"));
            Assert.Equal("False", (string)r["result"]);
            Assert.Contains("Invalid file signature", (string)r["ImportError"]);
            Assert.Equal("0", (string)r["CountNew"]);
            Assert.Contains("\"total\"", SiteFixture.Get(c, "Card.aspx"));
            // A post without any file also answers result False.
            Assert.Equal("False", (string)JObject.Parse(SiteFixture.Post(c, "getupfile.ashx", "cardformat", "1"))["result"]);
        }
    }
}
