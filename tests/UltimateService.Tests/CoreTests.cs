/*
 * Tests login, token reuse, the generic Execute_Query call and the sales bill lookups over HTTP
 * through the fixture helpers. One test reads back directly from the database with SqlClient,
 * against the same server the service uses and on the database and login shown in its connection
 * string.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using static UltimateService.Tests.ServiceFixture;

namespace UltimateService.Tests
{
    [Collection("service")]
    public class CoreTests
    {
        [Fact]
        public void LoginAnswersTheUserAndItsTokenSignsInAgain()
        {
            // An empty token means sign in by name and password. The second call sends only the
            // token it got back and must answer the same user and the same token.
            JObject res = Get("Login?token=&Name=tablet01&Password=tab1234");
            Assert.Equal(0, (int)res["retType"]);
            JToken user = res["retData"];
            Assert.Equal("2", (string)user["FlowType"]);
            Assert.Equal("E0102", (string)user["EmpCode"]);
            Assert.Equal("Б.Болд", (string)user["EmpFLName"]);
            Assert.Equal("tablet01", (string)user["UserID"]);

            JObject again = Get("Login?token=" + user["Token"] + "&Name=&Password=");
            Assert.Equal(0, (int)again["retType"]);
            Assert.Equal("tablet01", (string)again["retData"]["UserID"]);
            Assert.Equal((string)user["Token"], (string)again["retData"]["Token"]);
        }

        [Fact]
        public void LoginWithAWrongPasswordIsRefused()
        {
            JObject res = Get("Login?token=&Name=tablet01&Password=wrong");
            // Type 2 is ErrorCodes.LOGIN_ERROR.
            Assert.Equal(2, (int)res["retType"]);
            Assert.Equal("Нэвтрэх нэр эсвэл нууц үг буруу байна.", (string)res["retDesc"]);
        }

        [Fact]
        public void ExecuteQueryAnswersTheQuerysRows()
        {
            JObject res = Post("Execute_Query", new { token = Login(), json = "{\"QueryID\":\"SM_200\"}" });
            Assert.Equal(0, (int)res["retType"]);
            // Rows come back under retData keyed by the QueryID, here two price types in order.
            Assert.Equal(new[] { "01", "02" }, res["retData"]["SM_200"].Select(r => (string)r["PriceTypeNo"]));
        }

        [Fact]
        public void ExecuteQueryRefusesAnEmptyQueryIDAndAnUnknownToken()
        {
            // An empty QueryID gets the invalid-request text. An unknown token gets the
            // sign-in-again text, whatever the query.
            Assert.Equal("Хүсэлт алдаатай байна.", (string)Post("Execute_Query", new { token = Login(), json = "{\"QueryID\":\"\"}" })["retDesc"]);
            Assert.Equal("Дахин нэвтэрнэ үү.", (string)Post("Execute_Query", new { token = "nope", json = "{\"QueryID\":\"SM_200\"}" })["retDesc"]);
        }

        [Fact]
        public void SoPriceTypeAnswersThePriceTypes()
        {
            JObject res = Get("soPriceType");
            Assert.Equal("Жижиглэнгийн үнэ", (string)res["retData"]["PriceType"][1]["Descr"]);
        }

        [Fact]
        public void SalesAnswersTheSampleBill()
        {
            JObject res = Get("sales?qr=1");
            Assert.Equal(1000m, (decimal)res["amount"]);
            Assert.Equal(2, res["products"].Count());
        }

        [Fact]
        public void GetsalesAnswersTheHeldSalesBillAndNothingForAnUnknownQR()
        {
            JObject res = Get("getsales?qr=QR1001");
            Assert.Equal(15000m, (decimal)res["amount"]);
            Assert.Equal("DV01", (string)res["title"]);
            Assert.Equal("DV01 T01", (string)res["sub_title"]);
            // noat must be exactly the amount divided by 11 as decimal text: 15000 / 11 formatted
            // by decimal.ToString. The service has to compute and format it the same way.
            Assert.Equal((15000m / 11).ToString(), (string)res["noat"]);
            Assert.Equal(new[] { "1001:Ус 0.5л:2:10000", "1002:Талх:1:5000" },
                res["products"].Select(p => p["tag"] + ":" + p["product_name"] + ":" + (decimal)p["quantity"] + ":" + (decimal)p["price"]));

            Assert.Empty(Get("getsales?qr=QR9999")["products"]);

            // Ten concurrent requests for the same QR must each get the full 15000, so answers
            // from parallel requests must not interfere.
            decimal[] together = Task.WhenAll(Enumerable.Range(0, 10).Select(i => Task.Run(() => (decimal)Get("getsales?qr=QR1001")["amount"]))).Result;
            Assert.All(together, amount => Assert.Equal(15000m, amount));
        }

        [Fact]
        public void ChecksalesStoresTheText()
        {
            // The Guid makes the row unique to this run so Contains finds it, and the quotes check
            // that apostrophes are stored intact.
            string text = "Төлөгдсөн 'QR1001' " + Guid.NewGuid();
            JObject res = Get("checksales?txndata=" + Uri.EscapeDataString(text));
            Assert.Equal(0, (int)res["retType"]);
            Assert.Equal("Амжилттай", (string)res["retDesc"]);

            var stored = new List<string>();
            // Reads the table straight from the server, in the A..B three-part form the service's
            // own SQL uses.
            using (var conn = new SqlConnection("Server=127.0.0.1; uid=sa; pwd=; database=InfinitySystem"))
            {
                conn.Open();
                using (SqlDataReader reader = new SqlCommand("SELECT TxnData FROM InfinityPOS..psSalesMCHATResponse", conn).ExecuteReader())
                    while (reader.Read()) stored.Add(reader.GetString(0));
            }
            Assert.Contains(text, stored);
        }
    }
}
