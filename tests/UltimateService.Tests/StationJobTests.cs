/*
 * Tests the station-token methods of the running service over HTTP: token generation, inventory
 * listing and filtering, adding or updating items by barcode, price changes, creating sales and
 * reading them back. All tests share one host and its stored data, so changes made by one test
 * stay visible to the others, for example those to item I002.
 */
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;
using static UltimateService.Tests.ServiceFixture;

namespace UltimateService.Tests
{
    /// <summary>The jobs on the station token.</summary>
    [Collection("service")]
    public class StationJobTests
    {
        /// <summary>
        /// The anonymous object's property names become the JSON field names, so token, Isfilter,
        /// FieldName and Value must keep this spelling.
        /// </summary>
        private static JObject Inventory(string token, string field, string value)
        {
            return Post("InventoryInfo", new { token, Isfilter = "Y", FieldName = field, Value = value });
        }

        [Fact]
        public void GenerateTokenAnswersATokenThatTheOtherMethodsAccept()
        {
            // The station token is URL-encoded so that the encrypted text reaches the service
            // unchanged inside the query string.
            JObject res = Get("GenerateToken?token=" + WebUtility.UrlEncode(Station()) + "&UserID=Admin&Password=PASSWORD_PLACEHOLDER&SiteID=S01");
            // NewDataSet must hold exactly one row, or Single throws.
            string token = (string)res["retData"]["NewDataSet"].Single()["Token"];
            Assert.Equal(0, (int)Inventory(token, "InvtID", "I003")["retType"]);

            // A station token with a wrong password must be refused with retType 1 and the fixed
            // message.
            res = Get("GenerateToken?token=" + WebUtility.UrlEncode(Station(password: "wrong")) + "&UserID=Admin&Password=x&SiteID=S01");
            Assert.Equal(1, (int)res["retType"]);
            Assert.Equal("Нэвтрэх нэр эсвэл нууц үг буруу байна.", (string)res["retDesc"]);
        }

        [Fact]
        public void InventoryInfoAnswersTheSitesItemsOrTheFilteredOnes()
        {
            // With Isfilter N the service returns all items of the token's site, so site S09 gives
            // an empty list.
            JObject all = Post("InventoryInfo", new { token = Station(), Isfilter = "N", FieldName = "", Value = "" });
            Assert.Contains("I001", all["retData"].Select(i => (string)i["InvtID"]));
            Assert.Empty(Post("InventoryInfo", new { token = Station(siteID: "S09"), Isfilter = "N", FieldName = "", Value = "" })["retData"]);

            // The ClassID filter must match exactly one item, I003 priced at 450.
            JToken pack = Inventory(Station(), "ClassID", "PACK")["retData"].Single();
            Assert.Equal("I003", (string)pack["InvtID"]);
            Assert.Equal(450m, (decimal)pack["SOPrice"]);
        }

        [Fact]
        public void InventoryInfoRefusesAnEmptyOrUnknownField()
        {
            // An empty FieldName gives retType 99, and an unknown field name is echoed back in
            // retDesc.
            JObject res = Inventory(Station(), "", "PACK");
            Assert.Equal(99, (int)res["retType"]);
            Assert.Equal("FieldName эсвэл Value хоосон байна!", (string)res["retDesc"]);
            Assert.Equal("Талбар олдсонгүй: Bogus", (string)Inventory(Station(), "Bogus", "PACK")["retDesc"]);
        }

        [Fact]
        public void INInventoryAddsNewBarcodesAndUpdatesKnownOnes()
        {
            // Sends three rows: a new barcode, a barcode that belongs to I002, and an empty one.
            // affectedRows counts only the first two, and retData keeps one result per input row
            // in input order, so index 1 is I002 and index 2 carries the empty-barcode message.
            JObject res = Post("INInventory", new
            {
                token = Station(),
                Inventory = new[]
                {
                    new { BarCode = "8650009990001", Descr = "Ус & шүүс", PSPrice = 700m },
                    new { BarCode = "8650001000028", Descr = "Ус 1.5л", PSPrice = 1100m },
                    new { BarCode = "", Descr = "Баркодгүй", PSPrice = 1m }
                }
            });
            Assert.Equal(2, (int)res["affectedRows"]);
            Assert.Equal("I002", (string)res["retData"][1]["InvtID"]);
            Assert.Equal("Бар код талбар хоосон байна.", (string)res["retData"][2]["ResultDescr"]);

            // Reads the new item back by barcode and then by a description containing &, and
            // checks that both lookups find the InvtID that INInventory returned.
            JToken added = Inventory(Station(), "BarCode", "8650009990001")["retData"].Single();
            Assert.Equal((string)res["retData"][0]["InvtID"], (string)added["InvtID"]);
            Assert.Equal(700m, (decimal)added["PSPrice"]);
            Assert.Equal((string)added["InvtID"], (string)Inventory(Station(), "Descr", "Ус & шүүс")["retData"].Single()["InvtID"]);
            // The row with I002's barcode overwrote that item's description.
            Assert.Equal("Ус 1.5л", (string)Inventory(Station(), "InvtID", "I002")["retData"].Single()["Descr"]);
        }

        [Fact]
        public void ChangePriceSetsTheStandardPrice()
        {
            // Sends one existing product, I002, and one unknown product, NOPE: affectedRows is 1,
            // and each result sits at its input's position.
            JObject res = Post("changePrice", new
            {
                token = Station(),
                VersionID = "2",
                InventoryProduct = new[] { new { psSalesPrice = new { InvtID = "I002", NStandardPrice = 1234m } }, new { psSalesPrice = new { InvtID = "NOPE", NStandardPrice = 1m } } }
            });
            Assert.Equal(1, (int)res["affectedRows"]);
            Assert.Equal("ПОС-ын үнэ амжилттай өөрчилсөн.", (string)res["retData"][0]["ResultDescr"]);
            Assert.Equal("Бараа олдсонгүй: NOPE", (string)res["retData"][1]["ResultDescr"]);
            // Reading PSPrice back shows that NStandardPrice is stored as the POS price.
            Assert.Equal(1234m, (decimal)Inventory(Station(), "InvtID", "I002")["retData"].Single()["PSPrice"]);
        }

        /// <summary>
        /// Builds one sale per barcode, all on the given terminal. Each sale has quantity "2", sent
        /// as a string, and one payment of 3000.
        /// </summary>
        private static JObject Sell(string terminalID, params string[] barCodes)
        {
            return Post("SalesOrder", new
            {
                token = Station(),
                Sales = barCodes.Select(b => new
                {
                    TerminalID = terminalID,
                    CashierEmpCode = "E0102",
                    SaleItems = new[] { new { BarCode = b, Qty = "2" } },
                    SalePayments = new[] { new { PaymentTypeID = "01", PaymentAmount = 3000m } }
                })
            });
        }

        [Fact]
        public void SalesOrderMakesTheSalesWithKnownBarcodes()
        {
            // The known barcode makes a sale with a SalesNo, and the unknown barcode is reported
            // in the second result without counting toward affectedRows.
            JObject res = Sell("T05", "8650001000011", "0000000000000");
            Assert.Equal(1, (int)res["affectedRows"]);
            Assert.Equal("Борлуулалт амжилттай үүслээ.", (string)res["retData"][0]["Result"]);
            Assert.False(string.IsNullOrEmpty((string)res["retData"][0]["SalesNo"]));
            Assert.Equal("< 0000000000000 > баркодтой бараа бүртгэлгүй байна.", (string)res["retData"][1]["Result"]);
        }

        [Fact]
        public void SalesInfoAnswersTheTerminalsSalesInTheRange()
        {
            string salesNo = (string)Sell("T07", "8650001000011")["retData"][0]["SalesNo"];
            // Dates are sent as yyyy.MM.dd. Single requires the sale just made to be the only T07
            // sale in today's range.
            string today = DateTime.Today.ToString("yyyy.MM.dd");
            JToken sale = Post("salesinfo", new { token = Station(), TerminalID = "T07", StartDate = today, EndDate = today })["retData"].Single();
            Assert.Equal(salesNo, (string)sale["salesno"]);
            // The reply uses lowercase keys, salesno, products and tag; barcode 8650001000011 maps
            // to item I001.
            Assert.Equal("I001", (string)sale["products"].Single()["tag"]);
            Assert.Equal(3000m, (decimal)sale["payments"].Single()["PaymentAmount"]);
            // A range in 2020 holds none of this run's sales, so retData is empty.
            Assert.Empty(Post("salesinfo", new { token = Station(), TerminalID = "T07", StartDate = "2020.01.01", EndDate = "2020.12.31" })["retData"]);
        }
    }
}
