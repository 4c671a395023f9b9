// ERP stand-in (stubs/): the ERP application server, which can't be had here, run in-process. Its
// tables are one DataSet seeded from seed.xml and kept in memory for the life of the process; every
// answer is computed from the request and those tables. Remote.Execute and SystemManage.Execute reach
// the public static methods of the classes below by name: the queries and procedures of MobileServer
// and the transactions of CMainTxn. An unknown name answers a non-success CResult.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Infinity.SM.Entity;
using Infinity.Shared.C.Globals;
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
                catch (TargetInvocationException ex) { return Fail(ex.InnerException.Message); }
                catch (Exception ex) { return Fail(ex.Message); }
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
            return StoreDocs(doc, "lgReturnCrate", "lgReturnCrateItem", "ReturnNo", "ReturnNo", "TabletReturnNo", "RC");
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
        #endregion
    }
}
