/*
 * End-to-end xUnit tests that drive the running site over HTTP through a shared SiteFixture. They
 * cover logging in as an admin or a card holder, then adding, finding, changing and deleting
 * cards, card groups and admins. Replies are checked either as raw text or as JSON carrying total
 * and rows. The raw text is "true" or "false", or "" when the session lacks rights. The site's
 * data is shared by the tests, so each test uses its own card numbers and names.
 */
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SmartLogonServer.Tests
{
    /// <summary>
    /// Shares one SiteFixture with the other classes in the "site" collection; xUnit runs the tests
    /// of one collection one at a time.
    /// </summary>
    [Collection("site")]
    public class AdminAndCardTests
    {
        readonly SiteFixture site;
        public AdminAndCardTests(SiteFixture site) { this.site = site; }

        [Fact]
        public void LoginSendsAdminsAndCardHoldersToTheirPagesAndRefusesAWrongPassword()
        {
            string location;
            // Login gives back the client and, through location, the page the login redirected to.
            HttpClient admin = site.Login("admin", "admin", out location);
            Assert.Equal("/CardManage.aspx", location);
            Assert.Contains("admin", SiteFixture.Get(admin, "adminmanage.ashx"));
            // Logout answers with a redirect to login.aspx; fetching login.aspx next ends the
            // session, after which the admin handler answers with an empty body.
            Assert.Contains("/login.aspx", admin.GetAsync("Logout.aspx").Result.Headers.Location.ToString());
            admin.GetAsync("login.aspx").Wait();
            Assert.Equal("", SiteFixture.Get(admin, "adminmanage.ashx"));

            HttpClient wrong = site.Login("admin", "nope", out location);
            // A wrong password yields no redirect, so location stays null and that client has no
            // rights.
            Assert.Null(location);
            Assert.Equal("", SiteFixture.Get(wrong, "adminmanage.ashx"));

            // The card is made without a password field, yet the holder then signs in with the
            // card number as password.
            SiteFixture.Post(site.Admin(), "CardEdit.aspx", "Edit", "False", "CardNo", "H100", "CardHolderName", "Holder", "CardGroupID", "0");
            site.Login("H100", "H100", out location);
            Assert.Equal("/Myusermsg.aspx", location);
        }

        [Fact]
        public void CardsAreAddedSearchedEditedAndDeleted()
        {
            HttpClient c = site.Admin();
            Assert.Contains("true", SiteFixture.Post(c, "CardGroupEdit.ashx", "Edit", "false", "CardGroupName", "Staff", "GroupMemo", "m", "GroupOrder", "1"));
            // Paged lists take their filter and limit/offset as a JSON string.
            JArray groups = (JArray)JObject.Parse(SiteFixture.Get(c, "CardGroup.ashx", "{\"limit\":10,\"offset\":0}"))["rows"];
            string staff = (string)groups.First(g => (string)g["CardGroupName"] == "Staff")["ID"];

            Assert.Contains("true", SiteFixture.Post(c, "CardEdit.aspx", "Edit", "False", "CardNo", "C001", "CardHolderName", "张三", "CardHolderPhone", "111", "CardGroupID", staff));
            Assert.Contains("true", SiteFixture.Post(c, "CardEdit.aspx", "Edit", "False", "CardNo", "C002", "CardHolderName", "李四", "CardHolderPhone", "222", "CardGroupID", "0"));
            // A second card with an existing number is refused.
            Assert.Contains("false", SiteFixture.Post(c, "CardEdit.aspx", "Edit", "False", "CardNo", "C001", "CardHolderName", "dup", "CardGroupID", "0"));

            // The holder-name search matches the part "张", so only C001 is found, reported with
            // its group name.
            JObject found = JObject.Parse(SiteFixture.Get(c, "Card.aspx", "{\"holdername\":\"张\",\"limit\":10,\"offset\":0}"));
            Assert.Equal(1, (int)found["total"]);
            Assert.Equal("Staff", (string)found["rows"][0]["CardGroupName"]);
            Assert.Equal(1, (int)JObject.Parse(SiteFixture.Get(c, "Card.aspx", "{\"cardgroup\":\"Staff\"}"))["total"]);
            // With limit 1 and offset 1 the page holds only the second match, C002.
            Assert.Equal("C002", (string)JObject.Parse(SiteFixture.Get(c, "Card.aspx", "{\"cardno\":\"C00\",\"limit\":1,\"offset\":1}"))["rows"].Single()["CardNo"]);
            // The same filter sent by hand as a percent-escaped query string, without paging,
            // counts both cards.
            Assert.Equal(2, (int)JObject.Parse(c.GetStringAsync("Card.aspx?" + System.Uri.EscapeDataString("{\"cardno\":\"C00\"}")).Result)["total"]);

            // Edit "True" updates the existing card, here moving C002 to Staff with a new name and
            // phone.
            Assert.Contains("true", SiteFixture.Post(c, "CardEdit.aspx", "Edit", "True", "CardNo", "C002", "CardHolderName", "王五", "CardHolderPhone", "333", "CardGroupID", staff));
            Assert.Equal("王五", (string)JObject.Parse(SiteFixture.Get(c, "Card.aspx", "{\"phone\":\"333\"}"))["rows"][0]["CardHolderName"]);

            // Edit "delete" removes the card and needs only CardNo.
            Assert.Contains("true", SiteFixture.Post(c, "CardEdit.aspx", "Edit", "delete", "CardNo", "C002"));
            Assert.Equal(0, (int)JObject.Parse(SiteFixture.Get(c, "Card.aspx", "{\"cardno\":\"C002\"}"))["total"]);
        }

        [Fact]
        public void CardGroupsAreEditedAndDeleted()
        {
            HttpClient c = site.Admin();
            SiteFixture.Post(c, "CardGroupEdit.ashx", "Edit", "false", "CardGroupName", "Temp", "GroupOrder", "5");
            // The group id is looked up by name because the site assigns ids.
            string id = (string)((JArray)JObject.Parse(SiteFixture.Get(c, "CardGroup.ashx"))["rows"]).First(g => (string)g["CardGroupName"] == "Temp")["ID"];
            Assert.Contains("true", SiteFixture.Post(c, "CardGroupEdit.ashx", "Edit", "true", "ID", id, "CardGroupName", "Temp2", "GroupOrder", "6"));
            Assert.Contains("Temp2", SiteFixture.Get(c, "CardGroup.ashx"));
            Assert.Contains("true", SiteFixture.Post(c, "CardGroupEdit.ashx", "Edit", "delete", "ID", id));
            Assert.DoesNotContain("Temp2", SiteFixture.Get(c, "CardGroup.ashx"));
        }

        [Fact]
        public void AdminsAreAddedChangedAndDeletedAndChangeTheirOwnPassword()
        {
            HttpClient c = site.Admin();
            Assert.Contains("true", SiteFixture.Post(c, "adminEdit.ashx", "Edit", "False", "admin", "op1", "pwd", "p1"));
            // Adding the same admin name twice is refused; Edit "True" then changes its password.
            Assert.Contains("false", SiteFixture.Post(c, "adminEdit.ashx", "Edit", "False", "admin", "op1", "pwd", "p1"));
            Assert.Contains("true", SiteFixture.Post(c, "adminEdit.ashx", "Edit", "True", "admin", "op1", "pwd", "p2"));
            Assert.Contains("10000A", SiteFixture.Get(c, "AdminGroup.ashx"));

            string location;
            HttpClient op = site.Login("op1", "p2", out location);
            // A signed-in admin changes their own password only when the old one matches.
            Assert.Contains("false", SiteFixture.Post(op, "Changeuserpwd.aspx", "useroldpwd", "bad", "userpwd1", "p3"));
            Assert.Contains("true", SiteFixture.Post(op, "Changeuserpwd.aspx", "useroldpwd", "p2", "userpwd1", "p3"));
            site.Login("op1", "p3", out location);
            Assert.Equal("/CardManage.aspx", location);

            // Edit "Delete" removes the admin, after which its login gets no redirect.
            Assert.Contains("true", SiteFixture.Post(c, "adminEdit.ashx", "Edit", "Delete", "admin", "op1"));
            site.Login("op1", "p3", out location);
            Assert.Null(location);
        }
    }
}
