/*
 * Exercises the site end to end through the shared SiteFixture. Each test plays either a managed
 * PC posting signed JSON to the transfer handlers, or an admin posting forms and JSON to the
 * pages. It then checks the answers and, through DBSvr.DBConn in this process, the rows in the
 * database. The tests share one database and may run in any order, so each uses its own TP- card
 * and computer names and reads ids back instead of assuming them.
 */
using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SmartLogonServer.Tests
{
    [Collection("site")]
    public class TransferTests
    {
        readonly SiteFixture site;
        readonly HttpClient admin;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test logs in as admin again while the
        /// site and database stay shared.
        /// </summary>
        public TransferTests(SiteFixture site) { this.site = site; admin = site.Admin(); }

        /// <summary>
        /// The default CHK in Send is derived from this fixed stamp, so a CHK made from any other
        /// stamp does not match it; AWrongChkIsRefused relies on that.
        /// </summary>
        const string Stamp = "20261218110000";

        // what a managed PC sends: headers computerid, TimeStamp, CHK (base64 of text holding the time stamp), Mode; JSON body
        string Send(string path, string computerid, string mode, string json, string chk = null)
        {
            HttpRequestMessage m = new HttpRequestMessage(HttpMethod.Post, path) { Content = new StringContent(json, Encoding.UTF8) };
            m.Headers.Add("computerid", computerid);
            m.Headers.Add("TimeStamp", Stamp);
            m.Headers.Add("CHK", chk ?? Convert.ToBase64String(Encoding.ASCII.GetBytes("SL" + Stamp)));
            m.Headers.Add("Mode", mode);
            // This uses a fresh client with no admin cookies, so these requests carry no login
            // session.
            return site.Client().SendAsync(m).Result.Content.ReadAsStringAsync().Result;
        }

        JObject Pc(string pc, string mode, string json = "{}")
        {
            // JObject.Parse throws if the handler answers with an empty body.
            return JObject.Parse(Send("TranferDataSvr.ashx", pc, mode, json));
        }

        JObject Net(string path, string json)
        {
            // This is sent with the admin's session cookie, and the JSON is the raw body, with
            // username and action inside it.
            return JObject.Parse(admin.PostAsync(path, new StringContent(json)).Result.Content.ReadAsStringAsync().Result);
        }

        void Card(string cardno)
        {
            // Edit False creates a new card. OtherName "ad"+cardno is the AD user name GetCardAD
            // later returns, for example adTP-C2.
            SiteFixture.Post(admin, "CardEdit.aspx", "Edit", "False", "CardNo", cardno, "CardHolderName", "Holder " + cardno, "CardGroupID", "0", "OtherName", "ad" + cardno, "OtherPwd", "pw");
        }

        void OnPc(string pc, string cardno, int status)
        {
            // Writes straight into the table, bypassing the pages. As the tests read TransStatus:
            // 0 is listed by both allcard and changedcard, 1 by allcard only, and 2 by cardsfordel
            // only.
            DBSvr.DBConn.Execute("insert into ComputerCard (ComputerID, CardNo, CardConfig, TransStatus) values (@p0, @p1, 'Q0ZH', @p2)", pc, cardno, status);
        }

        [Fact]
        public void ManagedPcRegistersGetsItsCardsConfirmsOneAndUploadsALogonRecord()
        {
            SiteFixture.Post(admin, "PCGroupEdit.ashx", "Edit", "false", "PCGroupName", "TP-Lab");
            // The id is read back because the database assigns it.
            string lab = Convert.ToString(DBSvr.DBConn.Scalar("select ID from PCGroup where PCGroupName='TP-Lab'"));
            JObject reg = Pc("TP-PC1", "test", "{\"computername\":\"n1\",\"winuser\":\"u\",\"pcdomain\":\"d\",\"pcgroup\":\"g\",\"groupid\":\"0\"}");
            // Registering with groupid 0 is expected to return pcgroupid "0" and a groups text
            // that includes TP-Lab.
            Assert.Equal("0", (string)reg["pcgroupid"]);
            Assert.Contains("TP-Lab", (string)reg["groups"]);
            Assert.Equal("true", (string)Pc("TP-PC1", "upadtepcgroupid", "{\"groupid\":\"" + lab + "\"}")["Result"]);
            // Re-registering still sends groupid 0 but gets the lab's id back, so the stored group
            // wins; the name n2 replaces n1.
            Assert.Equal(lab, (string)Pc("TP-PC1", "test", "{\"computername\":\"n2\",\"winuser\":\"u\",\"pcdomain\":\"d\",\"pcgroup\":\"g\",\"groupid\":\"0\"}")["pcgroupid"]);
            Assert.Equal("n2", DBSvr.DBConn.Scalar("select ComputerName from Computer where ComputerID='TP-PC1'"));

            SiteFixture.Post(admin, "ComputerLockEdit.ashx", "ComputerID", "TP-PC1", "outoftime", "5", "outofcard", "1");
            // The outofcard value the admin set above comes back to the PC.
            Assert.Equal("1", (string)Pc("TP-PC1", "computer")["outofcard"]);

            Card("TP-C1");
            OnPc("TP-PC1", "TP-C1", 0);
            Assert.Equal("TP-C1", (string)Pc("TP-PC1", "allcard")["Cards"]);
            JObject one = Pc("TP-PC1", "getonecard", "{\"cardno\":\"TP-C1\"}");
            Assert.Equal("Q0ZH", (string)one["cardinfo"]);
            Assert.Equal("Holder TP-C1", (string)one["cardholder"]);
            Pc("TP-PC1", "onecardok", "{\"cardno\":\"TP-C1\"}");
            // onecardok moves TransStatus from 0 to 1. The expected value is written as 1L because
            // the column comes back as a 64-bit integer and Assert.Equal compares the boxed types.
            Assert.Equal(1L, DBSvr.DBConn.Scalar("select TransStatus from ComputerCard where ComputerID='TP-PC1'"));

            JObject row = Pc("TP-PC1", "uprow", "{\"id\":\"9\",\"cardNo\":\"TP-C1\",\"computerName\":\"n2\",\"winUser\":\"u\",\"logonTime\":\"2026-12-18 08:00\",\"logonType\":\"1\",\"logonResult\":\"ok\",\"cardholder\":\"Holder TP-C1\",\"groupid\":\"" + lab + "\"}");
            // The handler answers with a capitalised "True" here, unlike the "true" from
            // upadtepcgroupid; each assert matches its handler's exact text.
            Assert.Equal("True", (string)row["Result"]);
            Assert.Equal("n2", DBSvr.DBConn.Scalar("select ComputerName from Record where CardNo='TP-C1'"));
        }

        [Fact]
        public void CardAdHandlerGivesUpdatesAndTimesACardsAdAccount()
        {
            Card("TP-C2");
            OnPc("TP-PC2", "TP-C2", 1);
            // GetCardAD takes its mode from the JSON, so the computerid and Mode headers are left
            // empty; only the TimeStamp and CHK are filled.
            Func<string, JObject> ad = json => JObject.Parse(Send("GetCardAD.ashx", "", "", json));
            Assert.Equal("adTP-C2", (string)ad("{\"Mode\":\"GetCard\",\"CardNo\":\"TP-C2\"}")["UserName"]);
            // lastime is empty while the password has never been changed.
            Assert.Equal("", (string)ad("{\"Mode\":\"GetPwdTime\",\"CardNo\":\"TP-C2\"}")["lastime"]);
            Assert.Equal("True", (string)ad("{\"Mode\":\"Update\",\"CardNo\":\"TP-C2\",\"UserName\":\"new\",\"NewPassword\":\"np\"}")["result"]);
            Assert.Equal("np", (string)ad("{\"Mode\":\"GetCard\",\"CardNo\":\"TP-C2\"}")["Pwd"]);
            Assert.NotEqual("", (string)ad("{\"Mode\":\"GetPwdTime\",\"CardNo\":\"TP-C2\"}")["lastime"]);
            // Update put TransStatus from 1 back to 0, so the card waits for transfer again.
            Assert.Equal(0L, DBSvr.DBConn.Scalar("select TransStatus from ComputerCard where ComputerID='TP-PC2'"));
            Assert.Equal("False", (string)ad("{\"Mode\":\"GetCard\",\"CardNo\":\"TP-none\"}")["result"]);
        }

        [Fact]
        public void JsonHandlersManageCardsComputersAndRecordsForALoggedInAdmin()
        {
            // A client from Client() has no session, and the handler answers it with an empty
            // body.
            Assert.Equal("", site.Client().PostAsync("Getlogonrecord.ashx", new StringContent("{\"username\":\"admin\",\"action\":\"max\"}")).Result.Content.ReadAsStringAsync().Result);
            Assert.Equal("10000A", (string)Net("getgroupname.ashx", "{\"username\":\"admin\"}")["groupname"]);
            Assert.Equal("false", (string)Net("getgroupname.ashx", "{\"username\":\"TP-nobody\"}")["result"]);

            Assert.Equal("true", (string)Net("getcard.ashx", "{\"username\":\"admin\",\"action\":\"add\",\"CardNo\":\"TP-C3\",\"CardName\":\"Wang\"}")["result"]);
            JObject all = Net("getcard.ashx", "{\"username\":\"admin\",\"action\":\"getall\"}");
            // The first row equals the smallest CardNo in the table, whatever cards other tests
            // have added.
            Assert.Equal(DBSvr.DBConn.Scalar("select min(CardNo) from Card"), (string)all["rows"][0]["CardNo"]);
            Pc("TP-PC3", "test", "{\"computername\":\"n\",\"winuser\":\"u\",\"pcdomain\":\"d\",\"pcgroup\":\"g\",\"groupid\":\"0\"}");
            Assert.Equal("true", (string)Net("getcomputer.ashx", "{\"username\":\"admin\",\"action\":\"edit\",\"ComputerID\":\"TP-PC3\",\"ComputerName\":\"m\",\"PCGroupID\":\"9999\"}")["result"]);
            Assert.Equal("m", (string)Net("getcomputer.ashx", "{\"username\":\"admin\",\"action\":\"getone\",\"ComputerID\":\"TP-PC3\"}")["ComputerName"]);
            // PCGroupID 9999 is stored as sent.
            Assert.Equal(9999L, DBSvr.DBConn.Scalar("select PCGroupID from Computer where ComputerID='TP-PC3'"));

            Assert.Equal("true", (string)Net("getcomputercard.ashx", "{\"username\":\"admin\",\"action\":\"add\",\"ComputerID\":\"TP-PC3\",\"Cardno\":\"TP-C3\",\"CardValid\":\"2030-01-01\",\"Timespan1\":\"08:00-18:00\",\"AccessMode\":\"0\"}")["result"]);
            // Adding the card to TP-PC3 puts it into that PC's changedcard list.
            Assert.Equal("TP-C3", (string)Pc("TP-PC3", "changedcard")["Cards"]);
            Assert.Equal("false", (string)Net("getcomputercard.ashx", "{\"username\":\"admin\",\"action\":\"edit\",\"ComputerID\":\"TP-none\",\"Cardno\":\"TP-C3\",\"CardValid\":\"2030-01-01\",\"AccessMode\":\"0\"}")["result"]);
            // One unknown card in the comma-separated list makes the whole edit answer "false".
            Assert.Equal("false", (string)Net("getcomputercard.ashx", "{\"username\":\"admin\",\"action\":\"edit\",\"ComputerID\":\"TP-PC3\",\"Cardno\":\"TP-none,TP-C3\",\"CardValid\":\"2030-01-01\",\"AccessMode\":\"0\"}")["result"]);
            // cardinfo is still non-empty after the refused edits.
            Assert.NotEqual("", (string)Pc("TP-PC3", "getonecard", "{\"cardno\":\"TP-C3\"}")["cardinfo"]);

            Pc("TP-PC3", "uprow", "{\"id\":\"1\",\"cardNo\":\"TP-C3\",\"computerName\":\"m\",\"winUser\":\"w\",\"logonTime\":\"2026-12-18 09:00\",\"logonType\":\"1\",\"logonResult\":\"ok\",\"cardholder\":\"Wang\",\"groupid\":\"9999\"}");
            // Maxvalue is read back so the test does not assume which record ids other tests'
            // uploads took.
            string max = (string)Net("Getlogonrecord.ashx", "{\"username\":\"admin\",\"action\":\"max\"}")["Maxvalue"];
            Assert.Equal("TP-C3", (string)Net("Getlogonrecord.ashx", "{\"username\":\"admin\",\"action\":\"get\",\"idvalue\":\"" + max + "\"}")["CardNo"]);
        }

        [Fact]
        public void CardsWaitForTransferUntilConfirmedAndMarkedOnesAreListedUntilDeleted()
        {
            Card("TP-C4"); Card("TP-C5"); Card("TP-C6");
            OnPc("TP-PC4", "TP-C4", 0); OnPc("TP-PC4", "TP-C5", 1); OnPc("TP-PC4", "TP-C6", 2);
            // TP-C6, with status 2, is left out of allcard.
            Assert.Equal("TP-C4,TP-C5", (string)Pc("TP-PC4", "allcard")["Cards"]);
            Assert.Equal("TP-C4", (string)Pc("TP-PC4", "changedcard")["Cards"]);
            Assert.Equal("TP-C6", (string)Pc("TP-PC4", "cardsfordel")["Cards"]);

            // TP-C4 goes to status 1 and leaves changedcard, while TP-C6 stays in cardsfordel.
            Pc("TP-PC4", "onecardok", "{\"cardno\":\"TP-C4\"}");
            Pc("TP-PC4", "onecardok", "{\"cardno\":\"TP-C6\"}");
            Assert.Equal("", (string)Pc("TP-PC4", "changedcard")["Cards"]);
            Assert.Equal("TP-C6", (string)Pc("TP-PC4", "cardsfordel")["Cards"]);

            // deletecard leaves TP-C5 (status 1) in allcard; deleting TP-C6 empties cardsfordel.
            Pc("TP-PC4", "deletecard", "{\"cardno\":\"TP-C5\"}");
            Pc("TP-PC4", "deletecard", "{\"cardno\":\"TP-C6\"}");
            Assert.Equal("", (string)Pc("TP-PC4", "cardsfordel")["Cards"]);
            Assert.Equal("TP-C4,TP-C5", (string)Pc("TP-PC4", "allcard")["Cards"]);
            // A PC with no rows gets an empty list, not an error.
            Assert.Equal("", (string)Pc("TP-PC5", "allcard")["Cards"]);
        }

        [Fact]
        public void AWrongChkIsRefused()
        {
            // This CHK is well-formed but built from a time stamp other than the one in the
            // TimeStamp header.
            string wrong = Convert.ToBase64String(Encoding.ASCII.GetBytes("SL20250101000000"));
            // A refused request gets an empty body, which is why Send is called directly here
            // instead of Pc, whose parse would throw.
            Assert.Equal("", Send("TranferDataSvr.ashx", "TP-PC1", "allcard", "{}", wrong));
            Assert.Equal("", Send("GetCardAD.ashx", "", "", "{\"Mode\":\"GetAD\"}", wrong));
        }
    }
}
