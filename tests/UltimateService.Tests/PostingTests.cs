/*
 * Posts stock documents (issues, receipts against purchase orders, purchase returns) through HTTP
 * with a station token and checks the numbers and per-line messages in the answers. A second class
 * calls the Functions methods directly. Its SignIn builds a full ERP session against the local
 * server on port 9100 and publishes it as SystemManage.SystemGlobal before each test. Its save
 * tests check that a repeated identical save is answered from a cache, with the same result
 * object, instead of posting again.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DaldeVan.Classes;
using DaldeVan.Functions;
using Infinity.Manager;
using Infinity.SM.C.Admin;
using Infinity.SM.Entity;
using Infinity.Shared.C.Globals;
using Infinity.Shared.C.Security;
using Infinity.Shared.Entity;
using Newtonsoft.Json.Linq;
using Shared.Library;
using Xunit;
using static UltimateService.Tests.ServiceFixture;

namespace UltimateService.Tests
{
    /// <summary>Issue, INReceipt and WSReturn through HTTP.</summary>
    [Collection("service")]
    public class PostingTests
    {
        /// <summary>
        /// The first line is always 2 at 1500. Only the second line's quantity varies. An empty
        /// issueNo asks for a new issue, and a given one names the issue to update.
        /// </summary>
        private static JObject PostIssue(decimal secondQty, string issueNo = "")
        {
            return Post("Issue", new
            {
                token = Station(),
                Issue = new { IssueNo = issueNo, TabletNo = "TB-H1", CustID = "C001" },
                IssueItem = new[] { new { InvtID = "I001", ItemNo = 1, UnitQty = 2m, UnitPrice = 1500m }, new { InvtID = "I002", ItemNo = 2, UnitQty = secondQty, UnitPrice = 1000m } }
            });
        }

        [Fact]
        public void IssuePostsAndAnswersTheNewIssueNoAndUpdatesANamedOne()
        {
            JObject res = PostIssue(1);
            Assert.Equal(0, (int)res["retType"]);
            string issueNo = (string)res["retData"]["Issue"]["IssueNo"];
            Assert.StartsWith("IS", issueNo);

            res = PostIssue(3, issueNo);
            Assert.Equal(0, (int)res["retType"]);
            Assert.Equal(issueNo, (string)res["retData"]["Issue"]["IssueNo"]);
        }

        [Fact]
        public void IssueWithAZeroLineAnswersThatLinesErrorAndNoIssueNo()
        {
            // A zero quantity on the second line fails the whole issue: a non-zero retType, no
            // IssueNo, and an error text on that line only, while the good first line keeps an
            // empty ResultDescr.
            JObject res = PostIssue(0);
            Assert.NotEqual(0, (int)res["retType"]);
            Assert.Equal("", (string)res["retData"]["Issue"]["IssueNo"]);
            Assert.Equal("", (string)res["retData"]["IssueItem"][0]["ResultDescr"]);
            Assert.NotEmpty((string)res["retData"]["IssueItem"][1]["ResultDescr"]);
        }

        private static object Order(string barCode)
        {
            return new { OrderHeader = new { OrderDate = "2026.12.14", VendID = "V001" }, OrderItems = new[] { new { BarCode = barCode, UnitQty = 10m, UnitPrice = 1000m } } };
        }

        [Fact]
        public void INReceiptOrdersAndReceivesEachOrder()
        {
            // Three orders: a known barcode, an all-zero barcode with no item, and a known barcode
            // whose item has no MaterialType. affectedRows of 1 counts only the first, which gets
            // both a PO and an RC number. The others carry their reason on their item.
            JObject res = Post("INReceipt", new { token = Station(), Orders = new[] { Order("8650001000011"), Order("0000000000000"), Order("8650001000035") } });
            Assert.Equal(1, (int)res["affectedRows"]);
            JToken received = res["retData"][0]["OrderHeader"];
            Assert.StartsWith("PO", (string)received["OrderNo"]);
            Assert.StartsWith("RC", (string)received["ReceiptNo"]);
            Assert.Equal("< 0000000000000 >  баркод-д харгалзах барааны мэдээлэл байхгүй байна.", (string)res["retData"][1]["OrderItems"][0]["Descr"]);
            Assert.Equal("Тухайн барааны MaterialType бүртгэлгүй байна!", (string)res["retData"][2]["OrderItems"][0]["Descr"]);
        }

        [Fact]
        public void WSReturnPostsEachReturnAndRefusesUnknownBarcodes()
        {
            // Builds one purchase return with a single line of quantity 1 for the given barcode.
            object Return(string barCode) => new { ReturnHeader = new { TxnDate = "2026.12.14", VendID = "V001" }, ReturnDetail = new[] { new { ItemNo = 1, BarCode = barCode, UnitQty = 1m } } };
            JObject res = Post("WSReturn", new { token = Station(), purchaseReturnInfoList = new[] { Return("8650001000011") } });
            Assert.Equal("Буцаалт амжилттай хийгдлээ!", (string)res["retDesc"]);
            Assert.StartsWith("PR", (string)res["retData"][0]["ReturnHeader"]["PReturnNo"]);

            res = Post("WSReturn", new { token = Station(), purchaseReturnInfoList = new[] { Return("0000000000000") } });
            // An unknown barcode gives retType 101, and the reason goes on the failing detail
            // line.
            Assert.Equal(101, (int)res["retType"]);
            Assert.Equal("< 0000000000000 > баркодтой бараа бүртгэлгүй байна.", (string)res["retData"][0]["ReturnDetail"][0]["ResultDescr"]);
        }
    }

    /// <summary>The public Functions calls, made as a caller would with a session signed in through the stand-in.</summary>
    public class FunctionsTests
    {
        /// <summary>
        /// The order matters: the session is initialised and given its company and terminal, then
        /// the remote connection is made. Connect answers an empty string on success. Only then do
        /// the tablet01 login and the system-user load run. The session goes into
        /// SystemManage.SystemGlobal last, once it is complete.
        /// </summary>
        private static CGlobalsERP SignIn()
        {
            var g = new CGlobalsERP();
            g.Init(false);
            g.CompanyID = "DV01";
            g.LoggedTerminal = new CLoggedTerminal();
            Assert.Equal("", g.Remote.Connect("127.0.0.1", 9100));
            Assert.Equal(0, new CUserAccess(g).Login("ERP", g.CompanyID, "", "", g.SystemDate, "tablet01", "tab1234", g.ConnectionMode).retType);
            g.Remote.IsLogged = true;
            g.LoggedSysuser = new CSysUserCont(g).GetEntity(g.UserID).retData as CSysUser;
            SystemManage.SystemGlobal = g;
            return g;
        }

        [Fact]
        public void GetIssueAndGetTransferAnswerTheTabletsDocuments()
        {
            CGlobalsERP g = SignIn();
            DataSet issue = Functions.getIssue("{\"Issue\":{\"TabletNo\":\"TB-F\"},\"IssueItem\":[{\"InvtID\":\"I002\",\"UnitQty\":3,\"UnitPrice\":1000}]}", g).retData as DataSet;
            // Tables[1] holds the items. UnitTotalAmt is expected as quantity times price: 3 ×
            // 1000 = 3000.
            Assert.Equal(3000m, decimal.Parse(issue.Tables[1].Rows[0]["UnitTotalAmt"].ToString()));
            DataSet transfer = Functions.getTransfer("{\"TransferHeader\":[{\"FromSiteID\":\"S01\"}],\"TransferDetail\":[{\"BarCode\":\"8650001000011\",\"UnitQty\":5}]}", g).retData as DataSet;
            // The transfer line gives only a barcode, and the answer resolves it to item I001.
            Assert.Equal("I001", transfer.Tables[1].Rows[0]["InvtID"]);
        }

        private static CResult SaveIssue(string tabletNo, decimal qty)
        {
            // The entity pair and the INIssueInfo are built from the same tablet number and
            // quantity, so the direct call sees the same request in both forms.
            var info = new INIssueInfo { Issue = new INIssue { TabletNo = tabletNo }, IssueItem = new List<INIssueItem> { new INIssueItem { InvtID = "I001", UnitQty = qty } } };
            return Functions.saveIssue(new CInIssue { TabletNo = tabletNo }, new CInIssueItems { new CInIssueItem { InvtID = "I001", UnitQty = qty } }, info, tabletNo);
        }

        [Fact]
        public void SaveIssuePostsOnceAndAnswersAResendFromTheCache()
        {
            SignIn();
            CResult first = SaveIssue("TB-I1", 2);
            string issueNo = ((INIssueInfo)first.retData).Issue.IssueNo;
            Assert.StartsWith("IS", issueNo);
            // A second identical save returns the very same CResult object, which shows it was
            // answered from the cache. A different quantity or tablet posts anew and gets another
            // number.
            Assert.Same(first, SaveIssue("TB-I1", 2));
            Assert.NotEqual(issueNo, ((INIssueInfo)SaveIssue("TB-I1", 3).retData).Issue.IssueNo);
            Assert.NotEqual(issueNo, ((INIssueInfo)SaveIssue("TB-I2", 2).retData).Issue.IssueNo);
            // After two other saves, TB-I1 with quantity 2 posts again with a new result object,
            // and the next identical save returns that one.
            CResult again = SaveIssue("TB-I1", 2);
            Assert.NotSame(first, again);
            Assert.Same(again, SaveIssue("TB-I1", 2));

            INIssueInfo failed = (INIssueInfo)SaveIssue("TB-I3", 0).retData;
            // A zero quantity leaves IssueNo null here, where the HTTP answer shows an empty
            // string, and puts the reason on the line.
            Assert.Null(failed.Issue.IssueNo);
            Assert.NotEmpty(failed.IssueItem[0].ResultDescr);
        }

        private static CResult SaveTransfer(string tabletNo, decimal qty)
        {
            var info = new TransferInfo { TransferHeader = new List<Transfer> { new Transfer { TabletNo = tabletNo } }, TransferDetail = new List<TransferItem> { new TransferItem { InvtID = "I001", ItemNo = 1, UnitQty = qty } } };
            var items = new CInTransferItems { new CInTransferItem { InvtID = "I001", ItemNo = 1, TransferItemID = "7", UnitQty = qty } };
            return Functions.saveTransfer(new CInTransfer { TabletNo = tabletNo }, items, info, tabletNo);
        }

        [Fact]
        public void SaveTransferPostsOnceAndAnswersAResendFromTheCache()
        {
            SignIn();
            CResult first = SaveTransfer("TB-T1", 5);
            string transferNo = ((TransferInfo)first.retData).TransferHeader[0].TransferNo;
            Assert.StartsWith("TR", transferNo);
            // The new transfer number is also returned in retDesc, which the later asserts
            // compare.
            Assert.Equal(transferNo, first.retDesc);
            Assert.Same(first, SaveTransfer("TB-T1", 5));
            Assert.NotEqual(transferNo, SaveTransfer("TB-T1", 6).retDesc);
            Assert.NotEqual(transferNo, SaveTransfer("TB-T2", 5).retDesc);

            TransferItem failed = ((TransferInfo)SaveTransfer("TB-T3", 0).retData).TransferDetail[0];
            // The failed line keeps the TransferItemID "7" taken from the item entity, so the
            // caller can match the error to its line.
            Assert.Equal("7", failed.TransferItemID);
            Assert.NotEmpty(failed.ResultDescr);
        }
    }
}
