/*
 * Tests the web methods that take a login token or act for the service account, over HTTP, through
 * the shared fixture's Post, Get and Login helpers; each helper hands back the JSON body with
 * retType, retDesc and retData. Posted tablet documents are keyed by tablet numbers and come back
 * under numbers the service gave them, with company and employee fields filled in. Reads pass
 * their keys in the query string. The collection attribute makes xUnit run these tests one after
 * another with the other "service" tests, so rows added here, such as customer C100, are seen by
 * later tests.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using static UltimateService.Tests.ServiceFixture;

namespace UltimateService.Tests
{
    /// <summary>The jobs on the login token and on the service account.</summary>
    [Collection("service")]
    public class AccountJobTests
    {
        [Fact]
        public void ReturnRequestStoresTheRequestsUnderNewNumbers()
        {
            // Both lists carry TabletRENo "TR-1", which ties the item to its head. The answer
            // gives the head back with an RE number and with company, employee code and user name
            // that the request never sent.
            JObject res = Post("ReturnRequest", new
            {
                token = Login(),
                lgRequestReturn = new[] { new { TabletRENo = "TR-1", CustID = "C001" } },
                lgRequestReturnItem = new[] { new { TabletRENo = "TR-1", ItemNo = 1, InvtID = "I001", UnitQty = 2 } }
            });
            JToken head = res["retData"]["lgRequestReturn"].Single();
            Assert.StartsWith("RE", (string)head["RENo"]);
            Assert.Equal("DV01", (string)head["CpnyID"]);
            Assert.Equal("E0102", (string)head["ReEmpCode"]);
            Assert.Equal("Болд", (string)head["LastUserName"]);
            // An unknown token is checked only through retDesc, the sign-in-again text. Empty
            // lists are enough, because the token is refused first.
            Assert.Equal("Дахин нэвтэрнэ үү.", (string)Post("ReturnRequest", new { token = "nope", lgRequestReturn = new object[0], lgRequestReturnItem = new object[0] })["retDesc"]);
        }

        [Fact]
        public void ReturnCrateStoresWhatTheServiceComputed()
        {
            // TotalUnitCostVAT is sent as 1100 but expected back as 110, and PerPost as the year
            // and month of TxnDate. The stored head therefore holds values the service worked out,
            // not the posted ones.
            JObject res = Post("ReturnCrate", new
            {
                token = Login(),
                lgReturnCrate = new[] { new { TabletReturnNo = "TC-1", TxnDate = "2026.12.14", TotalUnitCostVAT = 1100 } },
                lgReturnCrateItem = new[] { new { TabletReturnNo = "TC-1", ItemNo = 1, InvtID = "I003", UnitQty = 5 } }
            });
            JToken head = res["retData"]["lgReturnCrate"].Single();
            Assert.StartsWith("CR", (string)head["ReturnNo"]);
            Assert.Equal("202612", (string)head["PerPost"]);
            Assert.Equal(110m, (decimal)head["TotalUnitCostVAT"]);
            Assert.Equal("DV01", (string)head["CpnyID"]);
            Assert.Equal("E0102", (string)head["TxnEmpCode"]);
        }

        [Fact]
        public void GetTransferOrderAnswersTheOrderAndItsItems()
        {
            string token = Login();
            JToken data = Get("getTransferOrder?token=" + token + "&TransferOrderNo=TO-1001&OrderType=T&UserID=tablet01")["retData"];
            Assert.Equal("S02", (string)data["TransferOrder"].Single()["ToSiteID"]);
            Assert.Equal(new[] { "I001", "I002" }, data["TransferOrderItem"].Select(i => (string)i["InvtID"]));

            // TO%260 reaches the service as "TO&0". The escaped ampersand must stay inside the
            // parameter, and with no such order both lists come back empty rather than missing.
            data = Get("getTransferOrder?token=" + token + "&TransferOrderNo=TO%260&OrderType=T&UserID=tablet01")["retData"];
            Assert.Empty(data["TransferOrder"]);
            Assert.Empty(data["TransferOrderItem"]);
        }

        [Fact]
        public void SoSalesPriceAnswersThePriceOfTheCustomersPriceType()
        {
            // C002's price type is expected to be 02, and the answer is I001's unit price under
            // that type.
            JToken price = Get("soSalesPrice?CustID=C002&InvtID=I001")["retData"]["PriceType"].Single();
            Assert.Equal("02", (string)price["PriceTypeNo"]);
            Assert.Equal(1450m, (decimal)price["UnitPrice"]);
        }

        [Fact]
        public void GetCustomerAnswersTheCustomer()
        {
            Assert.Equal("Номин ХХК", (string)Get("getCustomer?CustID=C001")["retData"]["Customer"].Single()["Name"]);
        }

        [Fact]
        public void CustomerAddsAndUpdatesCustomers()
        {
            // C100 is new and C002 already exists. C002 is sent with an empty Name, and the
            // read-back shows the new Phone but the old name, so an empty field leaves the stored
            // value in place.
            JObject res = Post("customer", new { custinfo = new[] { new { CustID = "C100", Name = "Шинэ дэлгүүр", Phone = "" }, new { CustID = "C002", Name = "", Phone = "95551234" } } });
            Assert.Equal(2, res["retData"]["CustInfo"].Count());
            Assert.Equal("Шинэ дэлгүүр", (string)Get("getCustomer?CustID=C100")["retData"]["Customer"].Single()["Name"]);
            JToken updated = Get("getCustomer?CustID=C002")["retData"]["Customer"].Single();
            Assert.Equal("95551234", (string)updated["Phone"]);
            Assert.Equal("Сүхээ дэлгүүр", (string)updated["Name"]);
        }

        [Fact]
        public void INIssueInsertsNewIssuesAndSkipsStoredOnes()
        {
            var issue = new { Issue = new { SourceTxnNo = "TAB-77", TabletNo = "TB7" }, IssueItem = new[] { new { InvtID = "I001", UnitQty = 2 } } };
            // Both posts of SourceTxnNo TAB-77 succeed. The Single() on the read-back proves the
            // second post stored no second row.
            Assert.Equal(0, (int)Post("INIssue", new { Issues = new[] { issue } })["retType"]);
            Assert.Equal(0, (int)Post("INIssue", new { Issues = new[] { issue } })["retType"]);

            JObject stored = Post("Execute_Query", new { token = Login(), json = "{\"QueryID\":\"Issue\",\"SourceTxnNo\":\"TAB-77\"}" });
            Assert.Equal("TB7", (string)stored["retData"]["Issue"].Single()["TabletNo"]);
        }
    }
}
