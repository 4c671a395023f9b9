// ERP stand-in (stubs/): the ERP application server, which can't be had here, run in-process. Its
// tables are one DataSet seeded from seed.xml and kept in memory for the life of the process; every
// answer is computed from the request and those tables. Remote.Execute and SystemManage.Execute reach
// the public static methods of the classes below by name: the queries and procedures of MobileServer
// and the transactions of CMainTxn. An unknown name answers a non-success CResult.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Infinity.SM.Entity;
using Infinity.Shared.C.Globals;
using Infinity.Shared.Entity;
using Shared.Library;

namespace Infinity.Shared.S
{
    public static class AppServer
    {
        public static readonly DataSet Data = Seed();
        private static int mSeq;

        private static DataSet Seed()
        {
            DataSet ds = new DataSet();
            using (var s = typeof(AppServer).Assembly.GetManifestResourceStream("seed.xml"))
                ds.ReadXml(s);
            return ds;
        }

        public static CResult Invoke(string typeName, string method, object[] args)
        {
            Type type = typeof(AppServer).Assembly.GetType(typeName);
            MethodInfo m = type == null ? null : type.GetMethod(method, BindingFlags.Public | BindingFlags.Static);
            if (m == null || m.ReturnType != typeof(CResult))
                return Fail(typeName + "." + method + " олдсонгүй.");
            lock (Data)
            {
                try { return (CResult)m.Invoke(null, args); }
                catch (Exception ex)
                {
                    while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                    return Fail(ex.Message);
                }
            }
        }

        public static CResult Login(CGlobalsERP globals, string siteID, DateTime systemDate, string name, string password)
        {
            DataRow user = Find("SysUser", "UserID", name);
            if (user == null || user["Password"].ToString() != password)
                return new CResult((int)ErrorCodes.LOGIN_ERROR, "Нэвтрэх нэр эсвэл нууц үг буруу байна.");
            globals.UserID = user["UserID"].ToString();
            string date = systemDate.ToString("yyyy.MM.dd");
            return new CResult { retParams = new object[] { siteID, siteID, false, date, date } };
        }

        public static CResult GetSysUser(string userID)
        {
            DataRow user = Find("SysUser", "UserID", userID);
            if (user == null) return Fail("Хэрэглэгч олдсонгүй: " + userID);
            CSysUser entity = new CSysUser();
            entity.FillProperties(user);
            return new CResult((int)ErrorCodes.SUCCESS, "", entity);
        }

        #region Helpers
        public static decimal Dec(object value)
        {
            decimal d;
            return decimal.TryParse(CShared.ToStr(value), NumberStyles.Any, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        public static string NextNo(string prefix)
        {
            return prefix + (++mSeq).ToString("D6");
        }

        public static CResult Ok(params DataTable[] tables)
        {
            DataSet ds = new DataSet();
            ds.Tables.AddRange(tables);
            return new CResult((int)ErrorCodes.SUCCESS, "", ds);
        }

        public static CResult Fail(string desc, DataSet data = null)
        {
            return new CResult((int)ErrorCodes.ServiceError, desc, data);
        }

        public static DataTable Table(string name)
        {
            return Data.Tables.Contains(name) ? Data.Tables[name] : Data.Tables.Add(name);
        }

        public static DataRow Find(string table, string column, string value)
        {
            return Table(table).Rows.Cast<DataRow>().FirstOrDefault(r => r[column].ToString() == value);
        }

        /// <summary>A copy of the table's rows that pass the test.</summary>
        public static DataTable Where(string table, Func<DataRow, bool> test)
        {
            DataTable t = Table(table), answer = t.Clone();
            foreach (DataRow r in t.Rows)
                if (test(r)) answer.ImportRow(r);
            return answer;
        }

        /// <summary>The rows that match every non-empty leaf of the request, outside Permission, named as a column.</summary>
        public static DataTable Select(string table, XDocument request)
        {
            DataTable t = Table(table);
            var leaves = request.Root.Descendants()
                .Where(e => !e.HasElements && e.Value != "" && t.Columns.Contains(e.Name.LocalName) && !e.Ancestors("Permission").Any())
                .ToList();
            return Where(table, r => leaves.All(e => r[e.Name.LocalName].ToString() == e.Value));
        }

        /// <summary>The rows of a table whose key column holds the key of one of the parents.</summary>
        public static DataTable Children(DataTable parents, string table, string key)
        {
            var keys = new HashSet<string>(parents.Rows.Cast<DataRow>().Select(p => p[key].ToString()));
            return Where(table, r => keys.Contains(r[key].ToString()));
        }

        /// <summary>Sets a row's columns from the element's leaves, adding the columns it lacks; an update skips empty leaves.</summary>
        public static DataRow Put(DataTable t, XElement e, DataRow r = null)
        {
            bool isNew = r == null;
            if (isNew) r = t.NewRow();
            foreach (XElement leaf in e.Elements().Where(x => !x.HasElements))
            {
                string name = leaf.Name.LocalName;
                if (!t.Columns.Contains(name)) t.Columns.Add(name);
                if (isNew || leaf.Value != "") r[name] = leaf.Value;
            }
            if (isNew) t.Rows.Add(r);
            return r;
        }

        /// <summary>An element of the row's columns; "To=From" renames one.</summary>
        public static XElement Pick(DataRow r, params string[] columns)
        {
            return new XElement("Row", columns.Select(c => c.Split('=')).Select(c => new XElement(c[0], r[c[c.Length - 1]])));
        }

        public static string UnknownBarCode(string barCode)
        {
            return "< " + barCode + " > баркодтой бараа бүртгэлгүй байна.";
        }

        /// <summary>Stores each head element under a new number, and the item elements that share its link value (all when link is null) under the same number.</summary>
        public static CResult StoreDocs(XDocument doc, string head, string item, string noField, string itemNoField, string link, string prefix)
        {
            var stored = new List<DataRow>();
            foreach (XElement h in doc.Root.Elements(head))
            {
                string no = NextNo(prefix);
                h.SetElementValue(noField, no);
                stored.Add(Put(Table(head), h));
                foreach (XElement i in doc.Root.Elements(item).Where(i => link == null || (string)i.Element(link) == (string)h.Element(link)))
                {
                    i.SetElementValue(itemNoField, no);
                    Put(Table(item), i);
                }
            }
            return Ok(Where(head, stored.Contains));
        }
        #endregion
    }
}

namespace Infinity.Shared.S.Txn
{
    using static Infinity.Shared.S.AppServer;

    public static class MobileServer
    {
        public static CResult ExecuteQuery(string queryID, string moduleId, string xml)
        {
            if (!Data.Tables.Contains(queryID)) return Fail("Query олдсонгүй: " + queryID);
            return Ok(Select(queryID, XDocument.Parse(xml)));
        }

        public static CResult ExecuteStoredProcedure(string procName, string xml, string moduleId)
        {
            MethodInfo m = typeof(MobileServer).GetMethod(procName, new[] { typeof(XDocument) });
            if (m == null) return Fail("Процедур олдсонгүй: " + procName);
            return (CResult)m.Invoke(null, new object[] { XDocument.Parse(xml) });
        }

        public static CResult ExecuteStoredProcedureService(string procName, string xml, string moduleId)
        {
            return ExecuteStoredProcedure(procName, xml, moduleId);
        }

        #region Procedures
        public static CResult uspws_MOD_lgRequestReturn_Service(XDocument doc)
        {
            return StoreDocs(doc, "lgRequestReturn", "lgRequestReturnItem", "RENo", "ReNo", "TabletRENo", "RE");
        }

        public static CResult uspws_MOD_lgRequestReturnCrate_Service(XDocument doc)
        {
            return StoreDocs(doc, "lgReturnCrate", "lgReturnCrateItem", "ReturnNo", "ReturnNo", "TabletReturnNo", "CR");
        }

        public static CResult uspin_GET_inTransferOrder(XDocument doc)
        {
            DataTable orders = Select("inTransferOrder", doc);
            return Ok(orders, Children(orders, "inTransferOrderItem", "TransferOrderNo"));
        }

        public static CResult uspws_CHECK_DIssue_Service(XDocument doc)
        {
            string sourceTxnNo = (string)doc.Root.Element("Issue").Element("IssueNo");
            return Ok(Where("Issue", r => r["SourceTxnNo"].ToString() == sourceTxnNo));
        }

        public static CResult uspws_INSERT_DIssue_Service(XDocument doc)
        {
            return StoreDocs(doc, "Issue", "IssueItem", "IssueNo", "IssueNo", null, "IS");
        }

        public static CResult uspws_GET_soSalesPrice_Service(XDocument doc)
        {
            string custID = (string)doc.Root.Descendants("CustID").First(), invtID = (string)doc.Root.Descendants("InvtID").First();
            DataRow cust = Find("arCustomer", "CustID", custID);
            if (cust == null) return Fail("Харилцагч олдсонгүй: " + custID);
            return Ok(Where("soSalesPrice", r => r["PriceTypeNo"].ToString() == cust["PriceTypeNo"].ToString() && r["InvtID"].ToString() == invtID));
        }

        public static CResult uspws_GET_arCustomer_Service(XDocument doc)
        {
            return Ok(Select("arCustomer", doc));
        }

        public static CResult uspws_MODIFY_Customer_Service(XDocument doc)
        {
            var stored = new List<DataRow>();
            foreach (XElement c in doc.Root.Elements("custinfo"))
                stored.Add(Put(Table("arCustomer"), c, Find("arCustomer", "CustID", (string)c.Element("CustID"))));
            return Ok(Where("arCustomer", stored.Contains));
        }

        public static CResult uspis_GET_InventoryAPI(XDocument doc)
        {
            var pairs = doc.Root.Elements("BusinessObject").Select(b => new { Field = (string)b.Element("FieldName"), Value = (string)b.Element("Value") }).ToList();
            foreach (var p in pairs)
                if (!Table("inInventory").Columns.Contains(p.Field)) return Fail("Талбар олдсонгүй: " + p.Field);
            return Ok(Where("inInventory", r => pairs.All(p => r[p.Field].ToString() == p.Value)));
        }

        private static readonly Dictionary<string, string> InventoryColumns = new Dictionary<string, string>
        {
            { "PSPrice", "StandardPrice" }, { "SOPrice", "UnitPrice" }, { "SalesUnitID", "BaseUnitID" }, { "NoatRegister", "RegNo" }
        };

        public static CResult uspin_UPDATE_inInventory_NEW_Service(XDocument doc)
        {
            DataTable answer = new DataTable("inInventory");
            answer.Columns.AddRange(new[] { new DataColumn("BarCode"), new DataColumn("InvtID"), new DataColumn("ResultDescr") });
            foreach (XElement e in doc.Root.Elements("inInventory"))
            {
                string barCode = (string)e.Element("BarCode");
                if (string.IsNullOrEmpty(barCode)) continue;
                foreach (var c in InventoryColumns)
                    if (e.Element(c.Key) != null) e.Element(c.Key).Name = c.Value;
                e.Elements("ResultDescr").Remove();
                DataRow item = Find("inInventory", "BarCode", barCode);
                e.SetElementValue("InvtID", item == null ? NextNo("IN") : item["InvtID"]);
                if (item == null) e.SetElementValue("SiteID", (string)e.Element("PrimarySiteID"));
                item = Put(Table("inInventory"), e, item);
                answer.Rows.Add(barCode, item["InvtID"], "");
            }
            return Ok(answer);
        }

        public static CResult uspps_UPDATE_psSalesPrice(XDocument doc)
        {
            XElement price = doc.Root.Element("psSalesPrice"), version = doc.Root.Element("psPriceVersion");
            string invtID = (string)price.Element("InvtID");
            DataRow item = Find("inInventory", "InvtID", invtID);
            if (item == null) return Fail("Бараа олдсонгүй: " + invtID);
            if (version != null && (string)version.Element("UseStandardPrice") == "Y")
                item["StandardPrice"] = Dec((string)price.Element("NStandardPrice"));
            return Ok();
        }

        public static CResult uspis_SEL_psSales(XDocument doc)
        {
            XElement sale = doc.Root;
            var lines = new List<XElement>();
            decimal total = 0;
            foreach (XElement i in sale.Elements("SaleItems"))
            {
                string barCode = (string)i.Element("BarCode");
                DataRow item = Find("inInventory", "BarCode", barCode);
                if (item == null) return Fail(UnknownBarCode(barCode));
                decimal qty = decimal.Parse((string)i.Element("Qty"), CultureInfo.InvariantCulture), amount = qty * Dec(item["StandardPrice"]);
                total += amount;
                lines.Add(new XElement("Item", new XElement("InvtID", item["InvtID"]), new XElement("Descr", item["Descr"]),
                    new XElement("Qty", qty), new XElement("ItemDueAmount", amount), new XElement("NHATAmt", 0)));
            }
            string salesNo = NextNo("PS");
            DataRow cashier = Find("SysUser", "EmpCode", (string)sale.Element("CashierEmpCode"));
            XElement head = new XElement("Sale", sale.Elements().Where(e => !e.HasElements && e.Name != "Result"),
                new XElement("TxnDate", DateTime.Today.ToString("yyyy.MM.dd")), new XElement("TotalDueAmount", total),
                new XElement("CashierName", cashier == null ? "" : cashier["EmpFLName"]));
            head.SetElementValue("SalesNo", salesNo);
            Put(Table("psSales"), head);
            foreach (XElement line in lines.Concat(sale.Elements("SalePayments")))
            {
                line.SetElementValue("SalesNo", salesNo);
                Put(Table(line.Name == "Item" ? "psSalesItem" : "psSalesPayment"), line);
            }
            DataTable answer = new DataTable("psSales");
            answer.Columns.Add("SalesNo");
            answer.Rows.Add(salesNo);
            return Ok(answer);
        }

        public static CResult uspws_GET_psSales_Service(XDocument doc)
        {
            XElement req = doc.Root.Element("Sales");
            string terminalID = (string)req.Element("TerminalID");
            DateTime start = Day((string)req.Element("StartDate")), end = Day((string)req.Element("EndDate"));
            DataTable sales = Where("psSales", r => r["TerminalID"].ToString() == terminalID && Day(r["TxnDate"].ToString()) >= start && Day(r["TxnDate"].ToString()) <= end);
            return Ok(sales, Children(sales, "psSalesItem", "SalesNo"), Children(sales, "psSalesPayment", "SalesNo"));
        }

        public static CResult uspws_GET_WSReturn_Service(XDocument doc)
        {
            DataTable head = new DataTable("ReturnHeader"), lines = new DataTable("ReturnDetail");
            Put(head, doc.Root.Element("ReturnHeader"));
            foreach (XElement d in doc.Root.Elements("ReturnDetail"))
            {
                string barCode = (string)d.Element("BarCode");
                DataRow item = Find("inInventory", "BarCode", barCode);
                d.SetElementValue("InvtID", item == null ? "" : item["InvtID"]);
                d.SetElementValue("ResultDescr", item == null ? UnknownBarCode(barCode) : "");
                Put(lines, d);
            }
            return Ok(head, lines);
        }

        public static CResult uspws_GET_OrderItem_Service(XDocument doc)
        {
            DataTable items = Select("inInventory", doc);
            items.Columns.Add("retType");
            foreach (DataRow r in items.Rows)
                r["retType"] = r["MaterialType"].ToString() == "" ? "1" : "0";
            return Ok(items);
        }

        public static CResult uspws_GET_Reciept_from_Order_Service(XDocument doc)
        {
            string orderNo = (string)doc.Root.Element("OrderHeader").Element("OrderNo");
            DataRow order = Find("poOrder", "OrderNo", orderNo);
            if (order == null) return Fail("Захиалга олдсонгүй: " + orderNo);
            DataTable head = new DataTable("inReceipt"), items = new DataTable("inReceiptItem");
            Put(head, Pick(order, "SourceNo=OrderNo", "VendID", "SiteID=ShipSiteID", "TxnDate=OrderDate"));
            foreach (DataRow line in Where("poOrderItem", r => r["OrderNo"].ToString() == orderNo).Rows)
                Put(items, Pick(line, "InvtID", "ItemNo", "SiteID", "UnitID", "UnitQty", "UnitCost=UnitPrice", "UnitTotalCost=UnitAmt"));
            return Ok(head, items);
        }

        public static CResult uspws_GET_Issue_Service(XDocument doc)
        {
            DataTable head = new DataTable("Issue"), lines = new DataTable("IssueItem");
            Put(head, doc.Root.Element("Issue"));
            foreach (XElement i in doc.Root.Elements("IssueItem"))
            {
                string invtID = (string)i.Element("InvtID");
                DataRow item = Find("inInventory", "InvtID", invtID);
                if (item == null) return Fail("Бараа олдсонгүй: " + invtID);
                decimal qty = Dec((string)i.Element("UnitQty"));
                i.SetElementValue("UnitTotalAmt", qty * Dec((string)i.Element("UnitPrice")));
                i.SetElementValue("UnitTotalCost", qty * Dec(item["UnitCost"]));
                Put(lines, i);
            }
            return Ok(head, lines);
        }

        public static CResult uspws_GET_TransferData_Service(XDocument doc)
        {
            DataTable head = new DataTable("TransferHeader"), lines = new DataTable("TransferDetail");
            foreach (XElement h in doc.Root.Elements("TransferHeader"))
                Put(head, h);
            foreach (XElement d in doc.Root.Elements("TransferDetail"))
            {
                string barCode = (string)d.Element("BarCode");
                DataRow item = Find("inInventory", "BarCode", barCode);
                if (item == null) return Fail(UnknownBarCode(barCode));
                d.SetElementValue("InvtID", item["InvtID"]);
                Put(lines, d);
            }
            return Ok(head, lines);
        }

        private static DateTime Day(string date)
        {
            return DateTime.Parse(date.Replace('.', '-'), CultureInfo.InvariantCulture).Date;
        }
        #endregion
    }
}

namespace Infinity.Shared.S.Txns
{
    using static Infinity.Shared.S.AppServer;

    /// <summary>The posting transactions: each stores the document and its lines under a new number.</summary>
    public static class CMainTxn
    {
        public static CResult DoTxn_IN_004(CInIssue issue, CInIssueItems items) { return Post(issue, items, "Issue", "IssueNo", "IS"); }

        public static CResult DoTxn_IN_002(CInTransfer transfer, CInTransferItems items) { return Post(transfer, items, "inTransfer", "TransferNo", "TR"); }

        public static CResult DoTxn_WS_015(CWsPurchaseReturn pReturn, CWsPurchaseReturnItems items) { return Post(pReturn, items, "wsPurchaseReturn", "PReturnNo", "PR"); }

        public static CResult DoTxn_PO_002(CPoOrder order, CPoOrderItems items) { return Post(order, items, "poOrder", "OrderNo", "PO"); }

        public static CResult DoTxn_IN_008(CInReceipt receipt, CInReceiptItems items) { return Post(receipt, items, "inReceipt", "ReceiptNo", "RC"); }

        /// <summary>
        /// A line whose UnitQty is not above 0 fails the whole document. Table 0 holds the number,
        /// table 1 every line with its keys and ResultDescr. RowStatus "U" replaces the document it names.
        /// </summary>
        private static CResult Post<T>(CEntity head, List<T> lines, string table, string noField, string prefix) where T : CEntity
        {
            DataTable answer = new DataTable(table), result = new DataTable(table + "Item");
            answer.Columns.Add(noField);
            string[] keys = new[] { "InvtID", "ItemNo", "CostLicenseNo", "TransferItemID" }.Where(k => typeof(T).GetField(k) != null).ToArray();
            foreach (string k in keys.Concat(new[] { "ResultDescr" }))
                result.Columns.Add(k);
            bool failed = false;
            for (int n = 0; n < lines.Count; n++)
            {
                if ((int)Get(lines[n], "ItemNo") == 0) Set(lines[n], "ItemNo", n + 1);
                bool bad = (decimal)Get(lines[n], "UnitQty") <= 0;
                failed |= bad;
                result.Rows.Add(keys.Select(k => Get(lines[n], k)).Concat(new object[] { bad ? "Тоо хэмжээ 0-ээс их байх ёстой." : "" }).ToArray());
            }
            if (failed)
            {
                DataSet ds = new DataSet();
                ds.Tables.AddRange(new[] { answer, result });
                return Fail("Баримтад алдаатай мөр байна.", ds);
            }
            string no = (string)Get(head, noField);
            if ((string)Get(head, "RowStatus") == "U")
            {
                DataRow old = Find(table, noField, no);
                if (old == null) return Fail("Баримт олдсонгүй: " + no);
                Table(table).Rows.Remove(old);
                foreach (DataRow r in Table(table + "Item").Rows.Cast<DataRow>().Where(r => r[noField].ToString() == no).ToList())
                    Table(table + "Item").Rows.Remove(r);
            }
            else
                no = NextNo(prefix);
            Set(head, noField, no);
            Put(Table(table), ToXml(head));
            foreach (T line in lines)
            {
                Set(line, noField, no);
                Put(Table(table + "Item"), ToXml(line));
            }
            answer.Rows.Add(no);
            return Ok(answer, result);
        }

        private static object Get(object entity, string field)
        {
            FieldInfo f = entity.GetType().GetField(field);
            return f == null ? null : f.GetValue(entity);
        }

        private static void Set(object entity, string field, object value)
        {
            entity.GetType().GetField(field).SetValue(entity, value);
        }

        private static XElement ToXml(object entity)
        {
            return new XElement("Row", entity.GetType().GetFields().Select(f => new XElement(f.Name, Convert.ToString(f.GetValue(entity), CultureInfo.InvariantCulture))));
        }
    }
}
