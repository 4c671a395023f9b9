using Infinity.Manager;
using Infinity.SM.C.Admin;
using Infinity.SM.Entity;
using Infinity.Shared.C.Globals;
using Infinity.Shared.C.Security;
using Infinity.Shared.Entity;
using Shared.Library;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.Script.Services;
using System.Web.Services;
using System.Xml.Linq;
using DaldeVan.Classes;
using System.Security.Cryptography;

namespace DaldeVan
{
    /// <summary>
    /// Every endpoint returns void and writes its own JSON body through SendResult, SendData,
    /// SendSuccess or a direct Response write. The wire format therefore comes from those helpers
    /// and not from a return value. ScriptService with ResponseFormat.Json lets script callers post
    /// JSON arguments, and UseHttpGet marks the methods that also accept query-string arguments.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]

    [ScriptService]
    public class UltimateService : System.Web.Services.WebService
    {
        /// <summary>
        /// Private envelope with snake_case member names. A parameterless instance starts with code
        /// 200 and description "Success", and data stays null until it is assigned.
        /// </summary>
        private class ResponseData
        {
            public int error_code { get; set; } = 200;
            public string description { get; set; } = "Success";
            public ResponseData() { }
            /// <summary>
            /// Overrides both defaults; data is still left unset.
            /// </summary>
            public ResponseData(int error_code, string description)
            {
                this.error_code = error_code;
                this.description = description;
            }
            public object data { get; set; }
        }

        /// <summary>
        /// Instance DataSet that ReadConfig fills from ERPConfig.xml. Code that runs later reads
        /// only row 0 of table 0 from it, through the columns Server, Port, CpnyID and
        /// ConnExpireMin, so any method that touches it must follow a successful ReadConfig on the
        /// same instance.
        /// </summary>
        System.Data.DataSet _ERPConfig = new DataSet();
        /// <summary>
        /// Static version string that InitGlobals copies into VersionID on every new session
        /// object.
        /// </summary>
        public static string mVersion = "2.0.0.7";
        /// <summary>
        /// Static and mutable, so any value written here is shared by every request in the
        /// application domain.
        /// </summary>
        public static string mTabletNo = "";
        public static string mTabletNoTransfer = "";

        /// <summary>
        /// Static, so every ExecuteQuery, ExecuteStoredProc and ExecuteStoredProcService call from
        /// every request and every session waits for the same monitor and reaches the remote server
        /// one at a time.
        /// </summary>
        private static readonly Object lockObj = new Object();

        /// <summary>
        /// Returns either a session token or an error as JSON. A valid existing token is reused
        /// without a new server login. Otherwise the name and password are checked against the
        /// application server, and a new token is created and cached with the session object.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void Login(string token, string Name, string Password)
        {
            bool IsSuccess = false;
            string flowType = "";
            CGlobalsERP __globals = null;
            try
            {
                // A non-empty token is looked up first. If it still maps to live globals, the same
                // token is sent back and no new connection is opened.
                if (!string.IsNullOrEmpty(token))
                    IsSuccess = CheckLogin(token, out __globals);

                if (!IsSuccess)
                {
                    // The config file must load before InitGlobals, because InitGlobals reads
                    // server, port and company from _ERPConfig row 0.
                    if (ReadConfig())
                    {
                        InitGlobals(out __globals);
                        // AppServerLogin returns the literal "success" or a message from the
                        // connection or login step. Any other text is sent as a LOGIN_ERROR
                        // description.
                        string lRes = AppServerLogin(Name, Password, __globals);
                        if (lRes != "success")
                        {
                            SendError((int)ErrorCodes.LOGIN_ERROR, lRes);
                            return;
                        }

                        // A new 32-character lowercase hex string that becomes the cache key for
                        // this session's globals.
                        token = GenerateToken();

                        // ConnExpireMin sets a sliding expiration. With 30, the entry is dropped
                        // after 30 minutes without a lookup, and each CheckLogin read restarts
                        // that timer. A value of 0 or less means no sliding expiration, and with
                        // NoAbsoluteExpiration the entry then stays until something removes it.
                        // NotRemovable keeps the cache from evicting it under memory pressure.
                        // When the entry is removed, the callback disconnects the remote
                        // connection it holds.
                        double connExpireMin = CShared.ToDouble(_ERPConfig.Tables[0].Rows[0]["ConnExpireMin"]);
                        HttpRuntime.Cache.Add(token, __globals, null, Cache.NoAbsoluteExpiration,
                            ((connExpireMin > 0) ? TimeSpan.FromMinutes(connExpireMin) : Cache.NoSlidingExpiration),
                            CacheItemPriority.NotRemovable,
                            (String key, Object value, CacheItemRemovedReason reason) => { if (value != null) (value as CGlobalsERP).Remote.Disconnect(); });
                    }
                    else
                        throw new Exception("Тохиргооны мэдээлэл олдсонгүй.");
                }
                // Looked up by the logged user's UserID. The result may be a LogisticType value,
                // null, "nope" or "error", as getUserModule returns, and it is passed to the
                // client unchanged.
                flowType = getUserModule(__globals, __globals.LoggedSysuser.UserID);

                // SendData wraps this anonymous object as the data of a success CResult. The token
                // is included so that the client can send it back on later calls.
                SendData(new
                {
                    FlowType = flowType,
                    EmpCode = __globals.LoggedSysuser.EmpCode,
                    EmpFLName = __globals.LoggedSysuser.EmpFLName,
                    EmpFName = __globals.LoggedSysuser.EmpFName,
                    EmpLName = __globals.LoggedSysuser.EmpLName,
                    UserName = __globals.LoggedSysuser.UserName,
                    UserID = __globals.LoggedSysuser.UserID,
                    Token = token
                });
            }
            catch (Exception ex)
            {
                // Also covers a missing or empty config file, whose exception text becomes the
                // description.
                SendError((int)ErrorCodes.ServiceError, ex.Message);
            }
        }

        /// <summary>
        /// Runs the same config load, server login and token caching as Login, but reports only
        /// through the out parameter. Rejected credentials give "", success gives the 32-character
        /// hex token, and any exception (including missing config) gives a fixed error text.
        /// Callers can tell a token from the error text by its length and character set.
        /// </summary>
        public void LoginNoToken(string Name, string Password, out string token)
        {
            CGlobalsERP __globals = null;
            try
            {
                if (ReadConfig())
                {
                    InitGlobals(out __globals);
                    string lRes = AppServerLogin(Name, Password, __globals);
                    if (lRes != "success")
                    {
                        token = "";
                        return;
                    }
                    token = GenerateToken();

                    double connExpireMin = CShared.ToDouble(_ERPConfig.Tables[0].Rows[0]["ConnExpireMin"]);
                    HttpRuntime.Cache.Add(token, __globals, null, Cache.NoAbsoluteExpiration,
                        ((connExpireMin > 0) ? TimeSpan.FromMinutes(connExpireMin) : Cache.NoSlidingExpiration),
                        CacheItemPriority.NotRemovable,
                        (String key, Object value, CacheItemRemovedReason reason) => { if (value != null) (value as CGlobalsERP).Remote.Disconnect(); });
                }
                else
                    throw new Exception("Тохиргооны мэдээлэл олдсонгүй.");
            }
            catch (Exception)
            {
                token = "Алдаа гарлаа";
            }
        }

        /// <summary>
        /// Records return requests for the logged session. Every header's company, employee code,
        /// user name, IP and MAC are overwritten with the logged user's values before the whole
        /// header and item lists go to uspws_MOD_lgRequestReturn_Service as one XML document.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void ReturnRequest(string token, List<ReturnRequestHeader> lgRequestReturn, List<ReturnRequestDetail> lgRequestReturnItem)
        {
            try
            {
                CGlobalsERP __globals = null;
                // Session tokens come from Login. An unknown or expired token gets LOGIN_ERROR.
                if (CheckLogin(token, out __globals))
                {
                    // Points SystemManage at this session's globals for the rest of the request.
                    SystemManage.SystemGlobal = __globals;
                    CResult lRes = new CResult();
                    ReturnRequest JsonFormat = new ReturnRequest();
                    JsonFormat.lgRequestReturn = lgRequestReturn;
                    JsonFormat.lgRequestReturnItem = lgRequestReturnItem;
                    foreach (ReturnRequestHeader obj in JsonFormat.lgRequestReturn)
                    {
                        obj.CpnyID = __globals.LoggedSysuser.CpnyID;
                        obj.ReEmpCode = __globals.LoggedSysuser.EmpCode;
                        obj.LastUserName = __globals.LoggedSysuser.UserName;
                        obj.IPAddress = __globals.LoggedSysuser.IPAddress;
                        obj.MACAddress = __globals.LoggedSysuser.MACAddress;
                    }
                    // Newtonsoft writes each list property as repeated child elements named after
                    // the property, so the document holds one lgRequestReturn element per header
                    // and one lgRequestReturnItem element per item under NewDataSet.
                    string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(JsonFormat);
                    XNode xmlNode = Newtonsoft.Json.JsonConvert.DeserializeXNode(jsonString, "NewDataSet");
                    string pParams = xmlNode.ToString();
                    lRes = ExecuteStoredProc(__globals, "uspws_MOD_lgRequestReturn_Service", "IN", pParams);
                    // Both branches send lRes unchanged, so the stored procedure's own retType and
                    // description reach the client whether it failed or succeeded.
                    if (lRes.retType != (int)ErrorCodes.SUCCESS)
                    {
                        SendResult(lRes);
                        return;
                    }
                    SendResult(lRes);
                }
                else
                    SendError((int)ErrorCodes.LOGIN_ERROR, "Дахин нэвтэрнэ үү.");
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }

        /// <summary>
        /// Sends crate returns to uspws_MOD_lgRequestReturnCrate_Service. Each header is stamped
        /// with the session's company, employee and audit fields, and each item is linked to its
        /// header through TabletReturnNo so that it takes the header's date and posting period.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void ReturnCrate(string token, List<ReturnCrate> lgReturnCrate, List<ReturnCrateItem> lgReturnCrateItem)
        {
            CGlobalsERP __globals = null;
            try
            {
                if (CheckLogin(token, out __globals))
                {
                    SystemManage.SystemGlobal = __globals;
                    CResult lRes = new CResult();
                    lgReturnCrateT JsonFormat = new lgReturnCrateT();
                    JsonFormat.lgReturnCrate = lgReturnCrate;
                    JsonFormat.lgReturnCrateItem = lgReturnCrateItem;
                    foreach (ReturnCrate tRCobj in JsonFormat.lgReturnCrate)
                    {
                        tRCobj.CpnyID = __globals.LoggedSysuser.CpnyID;
                        tRCobj.ToCpnyID = __globals.LoggedSysuser.CpnyID;
                        tRCobj.TxnEmpCode = __globals.LoggedSysuser.EmpCode;
                        // PerPost is built by removing dots, left-padding to at least six
                        // characters and taking the first six. A yyyy.MM.dd value becomes yyyyMMdd
                        // and then yyyyMM. A string shorter than six characters after removing
                        // dots is padded with leading spaces. A null TxnDate throws here, and the
                        // catch sends ServiceError.
                        tRCobj.PerPost = tRCobj.TxnDate.Replace(".", "").PadLeft(6).Substring(0, 6);
                        // Divides the client's value in place, so 1100 is sent as 110. The
                        // division is applied once per header, every time this method runs.
                        tRCobj.TotalUnitCostVAT = tRCobj.TotalUnitCostVAT / 10;
                        tRCobj.Rlsed = 0;
                        tRCobj.CreatedUserName = __globals.LoggedSysuser.UserName;
                        tRCobj.IPAddress = __globals.LoggedSysuser.IPAddress;
                        tRCobj.MACAddress = __globals.LoggedSysuser.MACAddress;

                        // Scans every item for every header. Items whose TabletReturnNo matches no
                        // header keep their client values but are still serialized and sent. If
                        // two headers share a TabletReturnNo, the later header's date and period
                        // win.
                        foreach (ReturnCrateItem tRObj in JsonFormat.lgReturnCrateItem)
                        {
                            if (tRObj.TabletReturnNo != tRCobj.TabletReturnNo) continue;
                            // The item's own ItemNo is copied into TabletReItemNo before the
                            // document is built.
                            tRObj.TabletReItemNo = tRObj.ItemNo;
                            tRObj.CpnyID = __globals.LoggedSysuser.CpnyID;
                            tRObj.TxnDate = tRCobj.TxnDate;
                            tRObj.PerPost = tRCobj.TxnDate.Replace(".", "").PadLeft(6).Substring(0, 6);
                        }
                    }

                    string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(JsonFormat);
                    XNode xmlNode = Newtonsoft.Json.JsonConvert.DeserializeXNode(jsonString, "NewDataSet");
                    string pParams = xmlNode.ToString();
                    lRes = ExecuteStoredProc(__globals, "uspws_MOD_lgRequestReturnCrate_Service", "IN", pParams);
                    if (lRes.retType != (int)ErrorCodes.SUCCESS)
                    {
                        SendResult(lRes);
                        return;
                    }
                    SendResult(lRes);
                }
                else
                    SendError((int)ErrorCodes.LOGIN_ERROR, "Дахин нэвтэрнэ үү.");
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }

        /// <summary>
        /// Reads a transfer order by number, type and user ID through uspin_GET_inTransferOrder.
        /// The first two result tables are renamed so that the JSON output names them TransferOrder
        /// and TransferOrderItem.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void getTransferOrder(string token, string TransferOrderNo, string OrderType, string UserID)
        {
            CGlobalsERP __globals = null;
            try
            {
                if (CheckLogin(token, out __globals))
                {
                    // Each value passes through XmlText, so characters such as & and < in an order
                    // number arrive as entities rather than breaking the document.
                    string xml = "<NewDataSet>"
                             + "<BusinessObject>"
                             + "<TransferOrderNo>" + XmlText(TransferOrderNo) + "</TransferOrderNo>"
                             + "<OrderType>" + XmlText(OrderType) + "</OrderType>"
                             + "<UserID>" + XmlText(UserID) + "</UserID>"
                             + "</BusinessObject>"
                             + "</NewDataSet>";
                    CResult res = ExecuteStoredProc(__globals, "uspin_GET_inTransferOrder", "IN", xml);
                    if (res.retType != (int)ErrorCodes.SUCCESS)
                    {
                        SendResult(res);
                        return;
                    }
                    // Renaming the tables on this reference changes the same DataSet that
                    // res.retData points to, so SendResult serializes the new names. If retData is
                    // not a DataSet, the next line throws and the catch sends ServiceError.
                    DataSet dsData = res.retData as DataSet;
                    if (dsData.Tables.Count > 0) dsData.Tables[0].TableName = "TransferOrder";
                    if (dsData.Tables.Count > 1) dsData.Tables[1].TableName = "TransferOrderItem";
                    SendResult(res);
                }
                else
                    SendError((int)ErrorCodes.LOGIN_ERROR, "Дахин нэвтэрнэ үү.");
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }

        /// <summary>
        /// Server-side login used by the decrypted-token and fixed-account endpoints. On success it
        /// returns a newly cached token and also stores it in Context.Items["DLoginToken"] for the
        /// rest of the request. Otherwise it returns the server's message, a fixed config-missing
        /// text, or "" after an exception. Callers pass whatever comes back to CheckLogin, where
        /// any non-token string misses the cache, and several endpoints echo it as the LOGIN_ERROR
        /// description. Each successful call opens its own server connection and cache entry, which
        /// is disconnected only when that entry is removed.
        /// </summary>
        public string DLogin(string Name, string Password)
        {
            CGlobalsERP __globals = null;
            try
            {
                if (ReadConfig())
                {
                    InitGlobals(out __globals);
                    string lRes = AppServerLogin(Name, Password, __globals);
                    string token;
                    if (lRes != "success")
                    {
                        return lRes;
                    }
                    token = GenerateToken();

                    double connExpireMin = CShared.ToDouble(_ERPConfig.Tables[0].Rows[0]["ConnExpireMin"]);
                    HttpRuntime.Cache.Add(token, __globals, null, Cache.NoAbsoluteExpiration,
                        ((connExpireMin > 0) ? TimeSpan.FromMinutes(connExpireMin) : Cache.NoSlidingExpiration),
                        CacheItemPriority.NotRemovable,
                        (String key, Object value, CacheItemRemovedReason reason) => { if (value != null) (value as CGlobalsERP).Remote.Disconnect(); });
                    // Lets code that runs later in the same HTTP request read the token without it
                    // being passed along.
                    Context.Items["DLoginToken"] = token;

                    return token;
                }
                else
                    return "Тохиргооны мэдээлэл олдсонгүй.";
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Receives issue documents under the internal fixed account. For each document a check
        /// procedure runs first; the insert procedure runs only when the check did not succeed or
        /// returned no rows. The response is always the fixed body from SendSuccess.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void INIssue(List<INIssueInfo> Issues)
        {
            CGlobalsERP __globals = null;
            try
            {
                // The fixed account is logged in again on every request, creating a new cache
                // entry each time.
                string token = DLogin("Admin", "PASSWORD_PLACEHOLDER");
                if (CheckLogin(token, out __globals))
                {
                    DataTable dtIssues = new DataTable();
                    dtIssues.Columns.AddRange(new DataColumn[4] { new DataColumn("SourceTxnNo"), new DataColumn("Success"), new DataColumn("Descr"), new DataColumn("RowDescr") });
                    dtIssues.TableName = "Status";
                    dtIssues.AcceptChanges();
                    SystemManage.SystemGlobal = __globals;
                    CResult lRes = new CResult();
                    foreach (INIssueInfo tRObj in Issues)
                    {
                        DataSet dsCheck = new DataSet();
                        // The issue's SourceTxnNo is sent as IssueNo. A successful check with at
                        // least one row in its first table causes this issue to be skipped. If the
                        // check call fails, the insert is still attempted.
                        lRes = ExecuteStoredProc(__globals, "uspws_CHECK_DIssue_Service", "IN", "<NewDataSet><Issue><IssueNo>" + XmlText(tRObj.Issue.SourceTxnNo) + "</IssueNo></Issue></NewDataSet>");

                        if (lRes.retType == (int)ErrorCodes.SUCCESS)
                        {
                            dsCheck = lRes.retData as DataSet;
                            if (dsCheck.Tables[0].Rows.Count > 0)
                            {
                                continue;
                            }
                        }

                        string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(tRObj);
                        XNode xmlNode = Newtonsoft.Json.JsonConvert.DeserializeXNode(jsonString, "NewDataSet");
                        string pParams = xmlNode.ToString();
                        // The whole INIssueInfo object is serialized, so Issue and IssueItem
                        // appear as child elements of NewDataSet.
                        lRes = ExecuteStoredProc(__globals, "uspws_INSERT_DIssue_Service", "IN", pParams);
                    }
                    // SendSuccess ignores its argument and clears the response before writing
                    // {"retType":0}, so the outcome of each insert, and whether any issue was
                    // skipped, is not reported to the caller.
                    SendSuccess(lRes);
                }
                else
                    SendError((int)ErrorCodes.LOGIN_ERROR, "Дахин нэвтэрнэ үү.");
            }
            catch (Exception ex) { SendError(103, ex.Message); }
        }
        /// <summary>
        /// Returns the result of query SM_200 under the fixed account, with its first table renamed
        /// PriceType.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void soPriceType()
        {
            CGlobalsERP __globals = null;
            try
            {
                string token = DLogin("Admin", "PASSWORD_PLACEHOLDER");
                if (CheckLogin(token, out __globals))
                {
                    // With no XML argument, ExecuteQuery replaces the default "<NewDataSet/>" with
                    // a document that holds only the Permission element, whose ScreenID is empty.
                    CResult res = ExecuteQuery(__globals, "SM_200", "SM");
                    if (res.retType != (int)ErrorCodes.SUCCESS)
                    {
                        SendResult(res);
                        return;
                    }
                    DataSet dsData = res.retData as DataSet;
                    if (dsData.Tables.Count > 0) dsData.Tables[0].TableName = "PriceType";
                    SendResult(res);
                }
                else
                    SendError((int)ErrorCodes.LOGIN_ERROR, "Дахин нэвтэрнэ үү.");
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }
        /// <summary>
        /// Looks up a price for one customer and one inventory ID through
        /// uspws_GET_soSalesPrice_Service in module SM. The result table is also renamed PriceType.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void soSalesPrice(string CustID, string InvtID)
        {
            CGlobalsERP __globals = null;
            try
            {
                string token = DLogin("Admin", "PASSWORD_PLACEHOLDER");
                if (CheckLogin(token, out __globals))
                {
                    string strSQL = "<NewDataSet><Price><CustID>" + XmlText(CustID) + "</CustID><InvtID>" + XmlText(InvtID) + "</InvtID></Price></NewDataSet>";
                    CResult lRes = ExecuteStoredProc(__globals, "uspws_GET_soSalesPrice_Service", "SM", strSQL);
                    if (lRes.retType != (int)ErrorCodes.SUCCESS)
                    {
                        SendResult(lRes);
                        return;
                    }
                    DataSet dsData = lRes.retData as DataSet;
                    if (dsData.Tables.Count > 0) dsData.Tables[0].TableName = "PriceType";
                    SendResult(lRes);
                }
                else
                    SendError((int)ErrorCodes.LOGIN_ERROR, "Дахин нэвтэрнэ үү.");
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }

        /// <summary>
        /// Returns customer data for one CustID. The request element is named Price, and the first
        /// result table is renamed Customer.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void getCustomer(string CustID)
        {
            CGlobalsERP __globals = null;
            try
            {
                string token = DLogin("Admin", "PASSWORD_PLACEHOLDER");
                if (CheckLogin(token, out __globals))
                {
                    string strSQL = "<NewDataSet><Price><CustID>" + XmlText(CustID) + "</CustID></Price></NewDataSet>";
                    CResult lRes = ExecuteStoredProc(__globals, "uspws_GET_arCustomer_Service", "SM", strSQL);
                    if (lRes.retType != (int)ErrorCodes.SUCCESS)
                    {
                        SendResult(lRes);
                        return;
                    }
                    DataSet dsData = lRes.retData as DataSet;
                    if (dsData.Tables.Count > 0) dsData.Tables[0].TableName = "Customer";
                    SendResult(lRes);
                }
                else
                    SendError((int)ErrorCodes.LOGIN_ERROR, "Дахин нэвтэрнэ үү.");
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }
        /// <summary>
        /// Sends a list of customers to uspws_MODIFY_Customer_Service in one call and returns the
        /// result with its first table named CustInfo.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void customer(List<Customer> custinfo)
        {
            CGlobalsERP __globals = null;
            try
            {
                string token = DLogin("Admin", "PASSWORD_PLACEHOLDER");
                if (CheckLogin(token, out __globals))
                {
                    SystemManage.SystemGlobal = __globals;
                    CResult lRes = new CResult();
                    DataSet dsRes = new DataSet();
                    string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(custinfo);
                    // DeserializeXNode needs a JSON object at the top level, so the serialized
                    // array is wrapped under a custinfo property. With the NewDataSet root, each
                    // customer becomes its own custinfo element.
                    jsonString = "{ \"custinfo\":" + jsonString + "}";
                    XNode xmlNode = Newtonsoft.Json.JsonConvert.DeserializeXNode(jsonString, "NewDataSet");
                    string pParams = xmlNode.ToString();
                    lRes = ExecuteStoredProc(__globals, "uspws_MODIFY_Customer_Service", "SM", pParams);
                    if (lRes.retType != (int)ErrorCodes.SUCCESS)
                    {
                        SendResult(lRes);
                        return;
                    }
                    dsRes = lRes.retData as DataSet;
                    // Assumes the procedure returned at least one table. With none, this throws
                    // and the catch sends ServiceError.
                    dsRes.Tables[0].TableName = "CustInfo";
                    SendResult(lRes);
                }
                else
                    SendError((int)ErrorCodes.LOGIN_ERROR, "Дахин нэвтэрнэ үү.");
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }

        /// <summary>
        /// Writes a fixed psSales object with two products as bare JSON, whatever qr holds. The
        /// CResult built here is not what is written; the body is the psSales object itself, with
        /// no retType envelope.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void sales(string qr)
        {
            try
            {
                CResult tRes = new CResult();
                tRes.retType = (int)ErrorCodes.SUCCESS;
                tRes.retDesc = "Амжилттай";
                psSales obj = new psSales();
                obj.amount = 1000;
                obj.reference_number = "1";
                obj.branchId = "ABCDE3";
                obj.title = "GP";
                obj.sub_title = "GP 6";
                obj.bill_id = "1";
                obj.noat = "10";
                obj.nhat = "0";
                obj.ttd = "0000039";
                obj.worker_key = "123456789";

                product test = new product();
                test.quantity = 2;
                test.product_name = "test1";
                test.price = 600;
                test.tag = "";

                product test1 = new product();
                test1.quantity = 1;
                test1.product_name = "test2";
                test1.price = 400;
                test1.tag = "";

                List<product> tProd = new List<product>();
                tProd.Add(test);
                tProd.Add(test1);

                obj.products = tProd;

                tRes.retData = obj;

                string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(obj);
                byte[] buf = Encoding.UTF8.GetBytes(jsonString);

                // Clear drops anything already buffered. The Content-Length header is the UTF-8
                // byte count of the JSON, and the bytes are written unchanged.
                Context.Response.Clear();
                Context.Response.AppendHeader("content-length", buf.Length.ToString());
                Context.Response.ContentType = "application/json; charset=utf-8";
                Context.Response.BinaryWrite(buf);
                Context.Response.Flush();
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }


        /// <summary>
        /// Reads a held sale whose HoldDescr equals qr from the POS database and returns it as a
        /// psSales object with products. The response is written directly as bare JSON, not as a
        /// CResult.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void getsales(string qr)
        {
            try
            {
                Database.CheckConnection();
                // One batch with two SELECTs returns two tables. The first holds held-sale
                // headers. The second holds item rows with positive Qty and StageSendQty 1 or 2,
                // joined to inventory for the description. SqlText doubles single quotes, so a
                // value such as it's is sent as it''s and stays inside the quoted literal.
                DataSet ds = Database.QueryText("SELECT SalesNo, TerminalID, TotalDueAmount, CpnyID FROM InfinityPOS..psSalesHold WHERE HoldDescr = '" + SqlText(qr) + "'\r\n                SELECT A.SalesNo, ItemDueAmount, C.Descr, A.Qty, A.InvtID FROM InfinityPOS..psSalesItemHold A WITH(NOLOCK)\r\n                INNER JOIN InfinityPOS..psSalesHold B WITH(NOLOCK) ON A.SalesNo = B.SalesNo\r\n                INNER JOIN InfinitySystem..inInventory C WITH(NOLOCK) ON A.InvtID = C.InvtID\r\n                WHERE A.Qty > 0 AND(StageSendQty = 1 OR StageSendQty = 2) AND HoldDescr = '" + SqlText(qr) + "'");

                CResult tRes = new CResult();
                tRes.retData = ds;
                tRes.retType = (int)ErrorCodes.SUCCESS;
                tRes.retDesc = "Амжилттай";

                ds.Tables[0].TableName = "SalesInfo";
                psSales objfather = new psSales();
                // Only the first header row is used. With no matching header, objfather keeps its
                // default values, but products are still filled from the second table.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    objfather.amount = decimal.Parse(ds.Tables[0].Rows[0]["TotalDueAmount"].ToString());
                    objfather.reference_number = "1";
                    objfather.branchId = "aiezAk";
                    objfather.title = ds.Tables[0].Rows[0]["CpnyID"].ToString();
                    objfather.sub_title = ds.Tables[0].Rows[0]["CpnyID"].ToString() + " " + ds.Tables[0].Rows[0]["TerminalID"].ToString();
                    objfather.bill_id = "1";
                    // The total is divided by 11 without rounding: 11000 gives 1000, while 1000
                    // gives a long decimal string such as 90.90909….
                    objfather.noat = (decimal.Parse(ds.Tables[0].Rows[0]["TotalDueAmount"].ToString()) / 11).ToString();
                    objfather.nhat = "0";
                    objfather.ttd = "0000039";
                    objfather.worker_key = "WORKER_KEY_PLACEHOLDER";
                }

                List<product> tProd = new List<product>();
                product objProduct;
                // Every item row becomes a product, including rows that belong to other headers
                // with the same HoldDescr. decimal.Parse throws on an empty or non-numeric cell,
                // and the catch sends ServiceError.
                foreach (DataRow itm in ds.Tables[1].Rows)
                {
                    objProduct = new product();
                    objProduct.quantity = decimal.Parse(itm["Qty"].ToString());
                    objProduct.product_name = itm["Descr"].ToString();
                    objProduct.price = decimal.Parse(itm["ItemDueAmount"].ToString());
                    objProduct.tag = itm["InvtID"].ToString();
                    tProd.Add(objProduct);
                }
                objfather.products = tProd;

                tRes.retData = objfather;

                string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(objfather);
                byte[] buf = Encoding.UTF8.GetBytes(jsonString);

                Context.Response.Clear();
                Context.Response.AppendHeader("content-length", buf.Length.ToString());
                Context.Response.ContentType = "application/json; charset=utf-8";
                Context.Response.BinaryWrite(buf);
                Context.Response.Flush();
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }

        /// <summary>
        /// Stores the received txndata text unchanged as one row of psSalesMCHATResponse and
        /// answers with a success CResult. Database.QueryText runs the statement directly, without
        /// a session token.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void checksales(string txndata)
        {
            try
            {
                Database.CheckConnection();
                // The N prefix makes the literal Unicode, so Cyrillic text is kept. Quotes are
                // doubled by SqlText.
                DataSet ds = Database.QueryText("INSERT INTO InfinityPOS..psSalesMCHATResponse(TxnData) VALUES(N'" + SqlText(txndata) + "')");

                CResult tRes = new CResult();
                tRes.retType = (int)ErrorCodes.SUCCESS;
                tRes.retDesc = "Амжилттай";
                SendResult(tRes);
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }

        /// <summary>
        /// Posts purchase returns for the user and site carried in the encrypted token. Each return
        /// is first validated by uspws_GET_WSReturn_Service. Only returns whose items all come back
        /// without a ResultDescr go through transaction DoTxn_WS_015. The input list is sent back
        /// with every header and item annotated with its outcome.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void WSReturn(string token, List<PurchaseReturnInfo> purchaseReturnInfoList)
        {

            try
            {
                CGlobalsERP __globals = null;
                CResult retRes = new CResult();
                // The decrypted text must be "user,password,site". Fewer than three
                // comma-separated parts throw IndexOutOfRangeException, which the catch reports as
                // ServiceError. A comma inside the user name or password shifts the fields.
                string decodedString = Encryption.Decrypt("ENCRYPTION_KEY_PLACEHOLDER", token);
                string[] wordArray = decodedString.Split(',');
                string UserName = wordArray[0];
                string Password = wordArray[1];
                string SiteID = wordArray[2];
                // rowChk marks an error in the current return only, while rslt stays true once any
                // return has failed.
                bool rowChk = false;
                bool rslt = false;
                int returnNumber = 0;
                token = DLogin(UserName, Password);
                if (CheckLogin(token, out __globals))
                {
                    SystemManage.SystemGlobal = __globals;
                    DataSet ds = new DataSet();

                    foreach (PurchaseReturnInfo purchaseReturnInfo in purchaseReturnInfoList)
                    {
                        rowChk = false;

                        CWsPurchaseReturn pReturn = new CWsPurchaseReturn();
                        CWsPurchaseReturnItems pReturnItems = new CWsPurchaseReturnItems();

                        string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(purchaseReturnInfo);
                        XNode xmlNode = Newtonsoft.Json.JsonConvert.DeserializeXNode(jsonString, "NewDataSet");

                        string pParams = xmlNode.ToString();

                        // A failed call here stops the whole request with that result, even
                        // partway through the list. Returns processed earlier in the loop have
                        // already been posted.
                        CResult lRes = ExecuteStoredProc(__globals, "uspws_GET_WSReturn_Service", "IN", pParams);
                        if (lRes.retType != (int)ErrorCodes.SUCCESS)
                        {
                            SendResult(lRes);
                            return;
                        }
                        ds = lRes.retData as DataSet;

                        foreach (PurchaseReturnItem tPurchaseReturnItem in purchaseReturnInfo.ReturnDetail)
                        {
                            // Matches the validation row for each detail by BarCode and ItemNo.
                            // Any non-empty ResultDescr in the first match marks the return as
                            // invalid and copies the message onto the detail.
                            DataRow[] drs = ds.Tables[1].Select("BarCode='" + tPurchaseReturnItem.BarCode + "' AND ItemNo = '" + tPurchaseReturnItem.ItemNo.ToString() + "'");
                            if (drs.Length == 0) continue;

                            if (drs[0]["ResultDescr"].ToString() != "")
                            {
                                rowChk = true;
                                rslt = true;
                                tPurchaseReturnItem.ResultDescr = drs[0]["ResultDescr"].ToString();
                            }
                        }
                        // An invalid return gets only a fixed header message and is not posted.
                        if (rowChk == true)
                        {
                            purchaseReturnInfo.ReturnHeader.ResultDescr = "Жагсаалтанд алдаатай мэдээлэл байна!";
                        }
                        else
                        {
                            // Each header row is loaded into the same object, so with several rows
                            // the last one wins. CpnyID comes from the configured company, not
                            // from the client.
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                pReturn.FillProperties(dr);
                                pReturn.CpnyID = __globals.CompanyID;
                                pReturn.TxnEmpCode = __globals.LoggedSysuser.EmpCode;
                            }
                            // Every returned item row becomes a transaction item. The inner loop
                            // sets SiteID on every detail, and InvtID only on details whose
                            // barcode equals this row's barcode, so that failures can be matched
                            // by InvtID later.
                            foreach (DataRow dr in ds.Tables[1].Rows)
                            {
                                CWsPurchaseReturnItem item = new CWsPurchaseReturnItem();
                                item.FillProperties(dr);
                                item.SiteID = SiteID;
                                item.CpnyID = __globals.CompanyID;
                                pReturnItems.Add(item);
                                foreach (PurchaseReturnItem tPurchaseReturnItem in purchaseReturnInfo.ReturnDetail)
                                {
                                    tPurchaseReturnItem.SiteID = SiteID;
                                    if (dr["BarCode"].ToString() == tPurchaseReturnItem.BarCode.ToString())
                                        tPurchaseReturnItem.InvtID = dr["InvtID"].ToString();
                                }

                            }
                            // Runs the return transaction with the header and item collection
                            // built above. SystemGlobal was set at the start of the request.
                            lRes = SystemManage.Execute("Infinity.Shared.S.Txns", "CMainTxn", "DoTxn_WS_015", new object[] { pReturn, pReturnItems });
                            if (lRes.retType != (int)ErrorCodes.SUCCESS)
                            {
                                rslt = true;
                                rowChk = true;
                                purchaseReturnInfo.ReturnHeader.ResultDescr = lRes.retDesc;
                                // On failure, retData is expected to carry a second table of
                                // per-item messages, which are matched by InvtID and ItemNo and
                                // copied onto the details.
                                DataSet dsReturnItem = lRes.retData as DataSet;
                                foreach (PurchaseReturnItem tPurchaseReturnItem in purchaseReturnInfo.ReturnDetail)
                                {
                                    DataRow[] drs = dsReturnItem.Tables[1].Select("InvtID='" + tPurchaseReturnItem.InvtID + "' AND ItemNo = '" + tPurchaseReturnItem.ItemNo.ToString() + "'");
                                    if (drs.Length == 0) continue;
                                    tPurchaseReturnItem.ResultDescr = drs[0]["ResultDescr"].ToString();
                                }
                            }
                            else
                            {
                                // On success, item messages are cleared and the first row of the
                                // first table supplies PReturnNo. returnNumber counts the posted
                                // returns.
                                DataSet rsltds = lRes.retData as DataSet;
                                foreach (PurchaseReturnItem tPurchaseReturnItem in purchaseReturnInfo.ReturnDetail)
                                {
                                    tPurchaseReturnItem.ResultDescr = "";
                                    tPurchaseReturnItem.SiteID = SiteID;
                                }
                                if (rsltds.Tables.Count > 0)
                                    purchaseReturnInfo.ReturnHeader.PReturnNo = rsltds.Tables[0].Rows[0]["PReturnNo"].ToString();
                                returnNumber += 1;
                            }
                        }
                    }
                    // The response code is 101 if any return failed validation or posting. With
                    // three returns of which one fails, retType is 101 and affectedRows is 2.
                    if (rslt == true)
                    {
                        retRes.retType = 101;
                        retRes.retDesc = "Нийт буцаалтын хүсэлтэд алдаатай мэдээлэл байна!";
                    }
                    else
                    {
                        retRes.retType = (int)ErrorCodes.SUCCESS;
                        retRes.retDesc = "Буцаалт амжилттай хийгдлээ!";
                    }
                    retRes.retData = purchaseReturnInfoList;
                    retRes.affectedRows = returnNumber;
                    SendResult(retRes);
                }
                else
                    SendError((int)ErrorCodes.LOGIN_ERROR, token);
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }

        /// <summary>
        /// Creates a purchase order and then a receipt from it for each order, using the user and
        /// site from the encrypted token. Orders are independent, and each one's annotated copy is
        /// collected into the response list.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void INReceipt(string token, List<Order> Orders)
        {
            CGlobalsERP __globals = null;
            try
            {
                string decodedString = Encryption.Decrypt("ENCRYPTION_KEY_PLACEHOLDER", token);
                string[] wordArray = decodedString.Split(',');
                string UserName = wordArray[0];
                string Password = wordArray[1];
                string SiteID = wordArray[2];
                List<Order> listOrders = new List<Order>();
                token = DLogin(UserName, Password);
                if (CheckLogin(token, out __globals))
                {
                    SystemManage.SystemGlobal = __globals;
                    CResult lRes;
                    CResult retRes = new CResult();

                    int successCnt = 0;
                    int errorCnt = 0;
                    foreach (Order tRObj in Orders)
                    {
                        // DoReceiptOrder returns the order itself on failure and the transaction's
                        // DataSet on success. The DataSet is needed by DoReceipt to find OrderNo
                        // and ItemNo.
                        lRes = DoReceiptOrder(__globals, tRObj, SiteID);
                        if (lRes.retType != (int)ErrorCodes.SUCCESS)
                        {
                            retRes.retType = 101;
                            errorCnt += 1;
                            listOrders.Add(lRes.retData as Order);
                        }
                        else
                        {
                            DataSet ds = lRes.retData as DataSet;
                            // DoReceipt always returns the annotated order as retData, so the same
                            // list collects successes and failures.
                            CResult Receipt = DoReceipt(__globals, tRObj, ds);
                            if (Receipt.retType == (int)ErrorCodes.SUCCESS)
                            {
                                successCnt += 1;
                            }
                            else
                            {
                                retRes.retType = 101;
                                errorCnt += 1;
                            }
                            listOrders.Add(Receipt.retData as Order);
                        }
                    }
                    // When no order failed, retType keeps the value set when the CResult was
                    // created, and the count message below is used only if that value equals
                    // SUCCESS. With four good orders the counts read 4 and 0.
                    if (retRes.retType == 101) retRes.retDesc = "Нийт орлогын хүсэлтэд алдаатай мэдээлэл байна!";
                    if (retRes.retType == (int)ErrorCodes.SUCCESS) retRes.retDesc = "Нийт <" + successCnt.ToString() + "> орлого амжилттай авлаа. Алдаатай хүсэлт <" + errorCnt.ToString() + "> байна.";
                    retRes.retData = listOrders;
                    retRes.affectedRows = successCnt;
                    SendResult(retRes);
                }
                else
                    SendError((int)ErrorCodes.LOGIN_ERROR, token);
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }

        /// <summary>
        /// Builds a purchase order header and items from one client order, resolving each barcode
        /// to an inventory ID through uspws_GET_OrderItem_Service, and posts it with DoTxn_PO_002
        /// only if no item was flagged. The result is either the transaction DataSet with SUCCESS
        /// or the order annotated with messages and an error code.
        /// </summary>
        private CResult DoReceiptOrder(CGlobalsERP _globals, Order order, string siteID)
        {
            CPoOrder poOrder = new CPoOrder();
            CPoOrderItem poOrderItem;
            CPoOrderItems poOrderItems = new CPoOrderItems();
            CResult result;
            CResult rtnResult = new CResult();
            DataSet ds = new DataSet();

            poOrder.OrderNo = "";
            poOrder.CpnyID = _globals.CompanyID;
            poOrder.OrderDate = order.OrderHeader.OrderDate;
            poOrder.OrderType = "ST";  // Станц-с ирсэн өгөгдөл байхгүй тул ST-ээр авч
            poOrder.OrderEmpCode = _globals.LoggedSysuser.EmpCode;  // Нэвтэрсэн хэрэглэгч
            poOrder.ReqDate = DateTime.Today.ToString("yyyy.MM.dd");  // Системийн өнөөдөр авч
            poOrder.VendID = order.OrderHeader.VendID;
            poOrder.Descr = order.OrderHeader.Descr;
            poOrder.ShipToType = "S";  // Тухайн салбарт яг авах тул S
            poOrder.ShipSiteID = siteID;  // Тухайн X-Pos машин дээр нэвтэрч байгаа салбар
            poOrder.Status = 1;
            poOrder.MailStatus = 0;
            poOrder.PayTermID = "01";  // Default утга 01
            poOrder.RowStatus = "I";

            foreach (OrderItem itm in order.OrderItems)
            {
                poOrderItem = new CPoOrderItem();
                
                bool isErr = false;

                // The lookup is scoped to the token's site, so the same barcode can resolve
                // differently for another site.
                string pParams = "<NewDataSet><Inventory><SiteID>" + XmlText(siteID) + "</SiteID><BarCode>" + XmlText(itm.BarCode) + "</BarCode></Inventory></NewDataSet>";
                result = ExecuteStoredProc(_globals, "uspws_GET_OrderItem_Service", "IN", pParams);
                // A failed lookup flags the whole order as INVALID_PARAMS but does not stop the
                // loop. The item is still added below with an empty InvtID, and the flag makes
                // sure the transaction is skipped.
                if (result.retType != (int)ErrorCodes.SUCCESS)
                {
                    poOrder.ResultType = (int)ErrorCodes.INVALID_PARAMS;
                    itm.Descr = result.retDesc;
                }
                else
                {
                    ds = result.retData as DataSet;
                    if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        itm.InvtID = ds.Tables[0].Rows[0]["InvtID"].ToString();
                        poOrderItem.InvtID = ds.Tables[0].Rows[0]["InvtID"].ToString();
                        poOrderItem.UnitID = ds.Tables[0].Rows[0]["BaseUnitID"].ToString();
                        poOrderItem.BaseUnitID = ds.Tables[0].Rows[0]["BaseUnitID"].ToString();
                        // int.Parse throws on a non-integer QtyPerUnit, and that exception leaves
                        // this method and reaches INReceipt's catch, ending the whole request.
                        poOrderItem.QtyPerUnit = int.Parse(ds.Tables[0].Rows[0]["QtyPerUnit"].ToString());
                        poOrderItem.OrgPriceUnitID = ds.Tables[0].Rows[0]["BaseUnitID"].ToString();
                        itm.BaseUnitID = ds.Tables[0].Rows[0]["BaseUnitID"].ToString();
                        // A retType column other than "0" in the lookup row flags the order,
                        // though the item data has already been filled in.
                        if (ds.Tables[0].Rows[0]["retType"].ToString() != "0")
                        {
                            poOrder.ResultType = (int)ErrorCodes.INVALID_PARAMS;
                            order.OrderHeader.Descr = "Жагсаалтанд алдаатай бичлэг байна!";
                            itm.Descr = "Тухайн барааны MaterialType бүртгэлгүй байна!";
                        }
                    }
                    else
                    {
                        // A barcode with no inventory row ends the method at once with code 103.
                        // Items after it are not examined.
                        order.OrderHeader.Descr = "Жагсаалтанд алдаатай бичлэг байна!";
                        itm.Descr = "< " + itm.BarCode + " >  баркод-д харгалзах барааны мэдээлэл байхгүй байна.";
                        isErr = true;
                    }
                }
                if (isErr)
                {
                    rtnResult.retType = 103;
                    rtnResult.retData = order;
                    return rtnResult;
                }

                poOrderItem.CpnyID = _globals.CompanyID;
                poOrderItem.SiteID = siteID;
                poOrderItem.UnitQty = itm.UnitQty;
                poOrderItem.UnitPrice = itm.UnitPrice;
                // Amounts are quantity times price, so 3 units at 250 give 750. Base quantities
                // and amounts equal the unit values because the unit is set to the base unit and
                // QtyPerUnit is not applied.
                poOrderItem.UnitAmt = itm.UnitQty * itm.UnitPrice;
                poOrderItem.OrgPrice = itm.UnitPrice;
                poOrderItem.BaseUnitQty = itm.UnitQty;
                poOrderItem.BaseUnitAmt = itm.UnitQty * itm.UnitPrice;
                poOrderItem.RowStatus = "I";
                poOrderItems.Add(poOrderItem);
                
                // The client's order item is updated too, because it is serialized to XML by
                // DoReceipt.
                itm.CpnyID = _globals.CompanyID;
                itm.SiteID = siteID;
                itm.BaseUnitQty = itm.UnitQty;
                itm.BaseUnitPrice = itm.UnitPrice;
                itm.BaseUnitAmt = itm.UnitQty * itm.UnitPrice;
                itm.RowStatus = "I";
            }
            
            if (poOrder.ResultType != (int)ErrorCodes.INVALID_PARAMS)
            {
                // Posts the purchase order only when no item was flagged INVALID_PARAMS.
                result = SystemManage.Execute("Infinity.Shared.S.Txns", "CMainTxn", "DoTxn_PO_002", new object[] { poOrder, poOrderItems });
                          if (result.retType != (int)ErrorCodes.SUCCESS)
                {
                    // A failed post is expected to carry a second table whose ResultDescr is
                    // copied to each item with a matching InvtID.
                    DataSet retData = result.retData as DataSet;
                    order.OrderHeader.Descr = result.retDesc;
                    foreach (OrderItem itm in order.OrderItems)
                    {
                        DataRow[] drs = retData.Tables[1].Select("InvtID = '" + itm.InvtID + "'");
                        if (drs.Length > 0) itm.Descr = drs[0]["ResultDescr"].ToString();
                    }
                    rtnResult.retType = result.retType;
                    rtnResult.retData = order;
                    return rtnResult;
                }
                else
                {
                    rtnResult.retType = (int)ErrorCodes.SUCCESS;
                    rtnResult.retData = (result.retData as DataSet);
                    return rtnResult;
                }
            }
            else
            {
                rtnResult.retType = (int)ErrorCodes.INVALID_PARAMS;
                rtnResult.retData = order;
                return rtnResult;
            }
        }

        /// <summary>
        /// Turns a posted purchase order into a receipt. The order items take OrderNo and ItemNo
        /// from the order DataSet, uspws_GET_Reciept_from_Order_Service builds the receipt rows,
        /// lot numbers are copied across, and DoTxn_IN_008 posts the receipt. In every path the
        /// returned result carries the annotated order as retData.
        /// </summary>
        private CResult DoReceipt(CGlobalsERP _globals, Order order, DataSet ds)
        {
            CInReceipt inReceipt = new CInReceipt();
            CInReceiptItems inReceiptItems = new CInReceiptItems();
            order.OrderHeader.OrderNo = ds.Tables[0].Rows[0]["OrderNo"].ToString();
            foreach (OrderItem itm in order.OrderItems) 
            {
                itm.OrderNo = ds.Tables[0].Rows[0]["OrderNo"].ToString();
                // Each item takes the ItemNo of the first order row with the same InvtID, so two
                // items with one InvtID get the same ItemNo. An item with no matching row makes
                // drs[0] throw, which INReceipt's catch reports as ServiceError.
                DataRow[] drs = ds.Tables[1].Select("InvtID = '" + itm.InvtID + "'");
                itm.ItemNo = int.Parse(drs[0]["ItemNo"].ToString());
            }
            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(order);
            XNode xmlNode = Newtonsoft.Json.JsonConvert.DeserializeXNode(jsonString, "NewDataSet");
            string pParams = xmlNode.ToString();
            CResult result = ExecuteStoredProc(_globals, "uspws_GET_Reciept_from_Order_Service", "IN", pParams);
            if (result.retType != (int)ErrorCodes.SUCCESS)
            {
                order.OrderHeader.Descr = result.retDesc;
                result.retData = order;
                return result;
            }
            ds = result.retData as DataSet;
            // Several header rows overwrite the same object, so the last row wins.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                inReceipt.FillProperties(dr);
                inReceipt.CpnyID = _globals.CompanyID;
            }
            foreach (DataRow dr in ds.Tables[1].Rows)
            {
                CInReceiptItem item = new CInReceiptItem();
                item.FillProperties(dr);
                item.CpnyID = _globals.CompanyID;
                // LotNo comes from the order item with the same InvtID. If several items match,
                // the last one's lot is used.
                foreach (OrderItem itm in order.OrderItems)
                {
                    if (itm.InvtID == item.InvtID)
                        item.LotNo = itm.LotNo;
                }
                inReceiptItems.Add(item);
            }
            inReceipt.Status = 1;

            result = SystemManage.Execute("Infinity.Shared.S.Txns", "CMainTxn", "DoTxn_IN_008", new object[] { inReceipt, inReceiptItems });
            if (result.retType != (int)ErrorCodes.SUCCESS)
            {
                DataSet retData = result.retData as DataSet;
                order.OrderHeader.Descr = result.retDesc;
                foreach (OrderItem itm in order.OrderItems)
                {
                    // Per-item failure messages are matched by both InvtID and ItemNo. Items with
                    // no matching row keep their previous ResultDescr.
                    DataRow[] drs = retData.Tables[1].Select("InvtID='" + itm.InvtID + "' AND ItemNo = '" + itm.ItemNo.ToString() + "'");
                    if (drs.Length == 0) continue;
                    {
                        itm.ResultDescr = drs[0]["ResultDescr"].ToString();
                    }
                }
                result.retData = order;
                return result;
            }
            else
            {
                // The receipt number goes into the order header and is also returned as the
                // description.
                string receiptNo = (result.retData as DataSet).Tables[0].Rows[0]["ReceiptNo"].ToString();
                order.OrderHeader.ReceiptNo = receiptNo;
                result.retDesc = receiptNo;
                result.retData = order;
                return result;
            }
        }
        /// <summary>
        /// Creates or updates one inventory issue for the user and site in the encrypted token. The
        /// procedure expands the request into header and item rows, the header totals are
        /// recomputed from those item rows, and DoTxn_IN_004 posts the issue.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void Issue(string token, INIssue Issue, List<INIssueItem> IssueItem)
        {
            CGlobalsERP __globals = null;
            try
            {
                string decodedString = Encryption.Decrypt("ENCRYPTION_KEY_PLACEHOLDER", token);
                string[] wordArray = decodedString.Split(',');
                string UserName = wordArray[0];
                string Password = wordArray[1];
                string SiteID = wordArray[2];
                token = DLogin(UserName, Password);
                {
                    if (CheckLogin(token, out __globals))
                    {
                        SystemManage.SystemGlobal = __globals;
                        CResult lRes = new CResult();
                        DataSet dsIssue = new DataSet();
                        CInIssue inIssue = new CInIssue();
                        CInIssueItems inIssueItems = new CInIssueItems();
                        INIssueInfo tRObj = new INIssueInfo();
                        tRObj.Issue = Issue;
                        tRObj.IssueItem = IssueItem;
                        // Employee codes, the NOAT flag and the transaction type are forced here,
                        // overriding any client values.
                        tRObj.Issue.TxnEmpCode = __globals.LoggedSysuser.EmpCode;
                        tRObj.Issue.RelatedEmpCode = __globals.LoggedSysuser.EmpCode;
                        tRObj.Issue.IsNOATFree = "N";
                        tRObj.Issue.TxnType = "RI";
                        foreach (INIssueItem item in tRObj.IssueItem)
                        {
                            item.SiteID = SiteID;
                        }

                        string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(tRObj);
                        XNode xmlNode = Newtonsoft.Json.JsonConvert.DeserializeXNode(jsonString, "NewDataSet");
                        string pParams = xmlNode.ToString();
                        lRes = ExecuteStoredProc(__globals, "uspws_GET_Issue_Service", "IN", pParams);
                        if (lRes.retType != (int)ErrorCodes.SUCCESS)
                        {
                            SendResult(lRes);
                            return;
                        }
                        dsIssue = lRes.retData as DataSet;
                        foreach (DataRow dr in dsIssue.Tables[0].Rows)
                        {
                            inIssue.FillProperties(dr);
                        }
                        decimal totalUnitAmt = 0;
                        decimal totalUnitCost = 0;
                        decimal totalUnitQty = 0;
                        // Totals are summed over the procedure's item rows, not the client's
                        // items, and replace whatever the header row held. Rows with UnitQty 2 and
                        // 3 give TotalUnitQty 5. An empty or non-numeric cell makes decimal.Parse
                        // throw.
                        foreach (DataRow dr in dsIssue.Tables[1].Rows)
                        {
                            CInIssueItem item = new CInIssueItem();
                            item.FillProperties(dr);
                            item.CpnyID = __globals.CompanyID;
                            item.CreatedUserName = __globals.UserID;
                            item.LastUserName = __globals.UserID;

                            inIssueItems.Add(item);
                            totalUnitAmt += decimal.Parse(dr["UnitTotalAmt"].ToString());
                            totalUnitCost += decimal.Parse(dr["UnitTotalCost"].ToString());
                            totalUnitQty += decimal.Parse(dr["UnitQty"].ToString());
                        }
                        inIssue.CpnyID = __globals.CompanyID;
                        inIssue.CreatedUserName = __globals.UserID;
                        inIssue.LastUserName = __globals.UserID;
                        inIssue.TotalUnitAmt = totalUnitAmt;
                        inIssue.TotalUnitCost = totalUnitCost;
                        inIssue.TotalUnitQty = totalUnitQty;

                        // A client-supplied IssueNo marks the issue for update ("U"); a missing or
                        // empty one marks it for insert ("I").
                        if (tRObj.Issue.IssueNo != null && tRObj.Issue.IssueNo != "") inIssue.RowStatus = "U";
                        else inIssue.RowStatus = "I";

                        lRes = SystemManage.Execute("Infinity.Shared.S.Txns", "CMainTxn", "DoTxn_IN_004", new object[] { inIssue, inIssueItems });

                        if (lRes.retType != (int)ErrorCodes.SUCCESS)
                        {
                            DataSet retData = lRes.retData as DataSet;
                            // Each client item is matched by InvtID to a failure row. An item with
                            // no row makes drs[0] throw, and the catch then sends ServiceError in
                            // place of the transaction result.
                            if (retData.Tables.Count > 1)
                            {
                                foreach (INIssueItem itm in tRObj.IssueItem)
                                {
                                    DataRow[] drs = retData.Tables[1].Select("InvtID = '" + itm.InvtID + "'");
                                    itm.ResultDescr = drs[0]["ResultDescr"].ToString();
                                }
                            }
                            lRes.retData = tRObj;
                        }
                        else
                        {
                            DataSet retData = lRes.retData as DataSet;
                            // On success, IssueNo from the first result row is written back so
                            // that the client learns the new or existing number.
                            if (retData.Tables.Count > 0) tRObj.Issue.IssueNo = retData.Tables[0].Rows[0]["IssueNo"].ToString();
                            lRes.retData = tRObj;
                        }
                        SendResult(lRes);

                    }
                    else
                        SendError((int)ErrorCodes.LOGIN_ERROR, token);
                }
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }

        /// <summary>
        /// Creates POS sales one by one for the user and site in the encrypted token. Each sale is
        /// marked with a message and, on success, the new SalesNo, and the whole list is sent back.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void SalesOrder(string token, List<Sale> Sales)
        {
            CResult lRet = new CResult();
            try
            {
                string decodedString = Encryption.Decrypt("ENCRYPTION_KEY_PLACEHOLDER", token);
                string[] wordArray = decodedString.Split(',');
                string UserName = wordArray[0];
                string Password = wordArray[1];
                string SiteID = wordArray[2];
                int tRowNum = 0;
                string newToken = DLogin(UserName, Password);
                CGlobalsERP __globals = null;
                {
                    if (CheckLogin(newToken, out __globals))
                    {
                        foreach (Sale objSale in Sales)
                        {
                            objSale.SiteID = SiteID;
                            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(objSale);
                            // Wrapping the sale as the value of a NewDataSet property and calling
                            // DeserializeXNode with no root name makes NewDataSet the root
                            // element, with the sale's properties directly under it.
                            jsonString = "{ \"NewDataSet\":" + jsonString + "}";
                            XNode xmlNode = Newtonsoft.Json.JsonConvert.DeserializeXNode(jsonString);
                            string pParams = xmlNode.ToString();
                            lRet = ExecuteStoredProc(__globals, "uspis_SEL_psSales", "PS", pParams);
                            if (lRet.retType == (int)ErrorCodes.SUCCESS)
                            {
                                objSale.Result = "Борлуулалт амжилттай үүслээ.";
                                // The new sales number is read from the first cell of the first
                                // result table.
                                objSale.SalesNo = (lRet.retData as DataSet).Tables[0].Rows[0][0].ToString();
                                tRowNum += 1;
                            }
                            else
                            {
                                objSale.Result = lRet.retDesc;
                            }
                        }
                        // retType and retDesc are left from the last sale's call. With three sales
                        // where only the last fails, the response carries that failure code while
                        // affectedRows is 2.
                        lRet.retData = Sales;
                        lRet.affectedRows = tRowNum;

                        SendResult(lRet);
                    }
                    else
                        SendError((int)ErrorCodes.LOGIN_ERROR, newToken);
                }
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }
        /// <summary>
        /// Lists POS sales for one terminal and date range as nested objects. The procedure returns
        /// three tables (sales, items and payments), which are joined in memory on SalesNo.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void salesinfo(string token, string TerminalID, string StartDate, string EndDate)
        {
            try
            {
                // Only the user and password parts of the decrypted token are read, so two
                // comma-separated parts are enough here.
                string decodedString = Encryption.Decrypt("ENCRYPTION_KEY_PLACEHOLDER", token);
                string[] wordArray = decodedString.Split(',');
                string UserName = wordArray[0];
                string Password = wordArray[1];
                string newToken = DLogin(UserName, Password);
                CGlobalsERP __globals = null;
                {
                    if (CheckLogin(newToken, out __globals))
                    {
                        CResult lRet = new CResult();
                        string pParams = "<NewDataSet>"
                       + "<Sales>"
                       + "<TerminalID>" + XmlText(TerminalID) + "</TerminalID>"
                       + "<StartDate>" + XmlText(StartDate) + "</StartDate>"
                       + "<EndDate>" + XmlText(EndDate) + "</EndDate>"
                       + "</Sales>"
                       + "</NewDataSet>";
                        lRet = ExecuteStoredProc(__globals, "uspws_GET_psSales_Service", "PS", pParams);
                        if (lRet.retType != (int)ErrorCodes.SUCCESS)
                        {
                            SendResult(lRet);
                            return;
                        }
                        DataSet dsData = lRet.retData as DataSet;
                        List<sales> lsSales = new List<sales>();
                        sales objSale;
                        List<salesitem> lsSalesItem;
                        salesitem objSaleItem;
                        List<SalesPayment> lsSalesPayment;
                        SalesPayment objSalePayment;
                        foreach (DataRow dr in dsData.Tables[0].Rows)
                        {
                            objSale = new sales();
                            if (dsData.Tables[0].Rows.Count > 0)
                            {
                                objSale.amount = decimal.Parse(dr["TotalDueAmount"].ToString());
                                objSale.branchId = dr["TerminalID"].ToString();
                                objSale.TxnType = dr["TxnType"].ToString();
                                objSale.title = dr["SiteID"].ToString();
                                objSale.sub_title = dr["SiteID"].ToString() + "-" + dr["TerminalID"].ToString();
                                objSale.bill_id = dr["DDTDNo"].ToString();
                                // The amount divided by 11 is rounded to two decimals, so 1000
                                // gives 90.91. The same rule is applied to each item.
                                objSale.noat = decimal.Round(decimal.Parse(dr["TotalDueAmount"].ToString()) / 11, 2).ToString();
                                objSale.nhat = "0";

                                objSale.salesno = dr["SalesNo"].ToString();
                                objSale.ttd = dr["NoatusRegNo"].ToString();
                                objSale.CashierEmpCode = dr["CashierEmpCode"].ToString();
                                objSale.CashierName = dr["CashierName"].ToString();
                            }

                            lsSalesItem = new List<salesitem>();
                            // The item and payment tables must exist even when they are empty. A
                            // missing table throws, and the catch sends ServiceError.
                            if (dsData.Tables[1].Rows.Count > 0)
                            {
                                // Rows are selected by the current sale's number, so each sale
                                // gets only its own items and payments.
                                DataRow[] drsIT = dsData.Tables[1].Select("SalesNo = '" + objSale.salesno + "'");
                                foreach (DataRow drIT in drsIT)
                                {
                                    objSaleItem = new salesitem();
                                    objSaleItem.quantity = decimal.Parse(drIT["Qty"].ToString());
                                    objSaleItem.product_name = drIT["Descr"].ToString();
                                    objSaleItem.price = decimal.Parse(drIT["ItemDueAmount"].ToString());
                                    objSaleItem.noat = decimal.Round(decimal.Parse(drIT["ItemDueAmount"].ToString()) / 11, 2);
                                    objSaleItem.nhat = decimal.Parse(drIT["NHATAmt"].ToString());
                                    objSaleItem.tag = drIT["InvtID"].ToString();
                                    lsSalesItem.Add(objSaleItem);
                                }
                            }

                            lsSalesPayment = new List<SalesPayment>();
                            if (dsData.Tables[2].Rows.Count > 0)
                            {
                                DataRow[] drsSP = dsData.Tables[2].Select("SalesNo = '" + objSale.salesno + "'");
                                foreach (DataRow drSP in drsSP)
                                {
                                    objSalePayment = new SalesPayment();
                                    objSalePayment.PaymentTypeID = drSP["PaymentTypeID"].ToString();
                                    objSalePayment.PaymentTypeName = drSP["PaymentTypeName"].ToString();
                                    objSalePayment.CurrencyID = drSP["CurrencyID"].ToString();
                                    objSalePayment.PaymentAmount = decimal.Parse(drSP["PaymentAmount"].ToString());
                                    objSalePayment.CardID = drSP["CardID"].ToString();
                                    objSalePayment.AuthCode = drSP["AuthCode"].ToString();
                                    lsSalesPayment.Add(objSalePayment);
                                }
                            }
                            objSale.products = lsSalesItem;
                            objSale.payments = lsSalesPayment;
                            lsSales.Add(objSale);
                        }
                        // The procedure's retType and retDesc are kept; only the data is replaced
                        // by the built list.
                        lRet.retData = lsSales;
                        SendResult(lRet);
                    }

                    else
                        SendError((int)ErrorCodes.LOGIN_ERROR, newToken);
                }
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }

        /// <summary>
        /// Returns inventory records for the token's site, with an optional second field and value
        /// filter. Result columns are mapped into Inventory objects under some different names:
        /// StandardPrice becomes PSPrice, UnitPrice becomes SOPrice, BaseUnitID becomes SalesUnitID
        /// and RegNo becomes NoatRegister.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void InventoryInfo(string token, string Isfilter, string FieldName, string Value)
        {
            try
            {
                string decodedString = Encryption.Decrypt("ENCRYPTION_KEY_PLACEHOLDER", token);
                string[] wordArray = decodedString.Split(',');
                string UserName = wordArray[0];
                string Password = wordArray[1];
                string SiteID = wordArray[2];
                string newToken = DLogin(UserName, Password);
                CGlobalsERP __globals = null;
                {
                    if (CheckLogin(newToken, out __globals))
                    {
                        CResult lRet = new CResult();

                        string pParams = "";

                        // "N" means the site filter only. Any other value, including null,
                        // requires FieldName and Value.
                        if (Isfilter == "N")
                        {
                            pParams = "<NewDataSet><BusinessObject><FieldName>SiteID</FieldName><Value>" + XmlText(SiteID) + "</Value></BusinessObject></NewDataSet>";
                        }
                        else
                        {
                            // Only "" is rejected here. A null FieldName or Value passes this
                            // check, and XmlText turns it into an empty element.
                            if (FieldName == "" || Value == "")
                            {
                                lRet.retDesc = "FieldName эсвэл Value хоосон байна!";
                                lRet.retType = 99;
                                SendResult(lRet);
                                return;
                            }
                            else
                                pParams = "<NewDataSet><BusinessObject><FieldName>SiteID</FieldName><Value>" + XmlText(SiteID) + "</Value></BusinessObject><BusinessObject><FieldName>" + XmlText(FieldName) + "</FieldName><Value>" + XmlText(Value) + "</Value></BusinessObject></NewDataSet>";
                        }

                        lRet = ExecuteStoredProc(__globals, "uspis_GET_InventoryAPI", "SM", pParams);
                        if (lRet.retType != (int)ErrorCodes.SUCCESS)
                        {
                            SendResult(lRet);
                            return;
                        }
                        DataSet dsData = lRet.retData as DataSet;

                        List<Inventory> lsInventory = new List<Inventory>();
                        if (dsData.Tables[0].Rows.Count > 0)
                        {
                            Inventory objInventory;
                            foreach (DataRow dr in dsData.Tables[0].Rows)
                            {
                                objInventory = new Inventory();

                                objInventory.InvtID = dr["InvtID"].ToString();
                                objInventory.BarCode = dr["BarCode"].ToString();
                                objInventory.Descr = dr["Descr"].ToString();
                                objInventory.MaterialType = dr["MaterialType"].ToString();
                                objInventory.ClassID = dr["ClassID"].ToString();
                                objInventory.VendID = dr["VendID"].ToString();
                                objInventory.PrimaryBinCode = dr["PrimaryBinCode"].ToString();
                                objInventory.SalesUnitID = dr["BaseUnitID"].ToString();
                                // decimal.Parse throws on an empty price cell, and the catch sends
                                // ServiceError.
                                objInventory.PSPrice = decimal.Parse(dr["StandardPrice"].ToString());
                                objInventory.SOPrice = decimal.Parse(dr["UnitPrice"].ToString());
                                objInventory.CpnyID = dr["CpnyID"].ToString();
                                objInventory.PrimarySiteID = dr["PrimarySiteID"].ToString();
                                objInventory.TaxBarCode = dr["TaxBarCode"].ToString();
                                objInventory.isNoatus = dr["isNoatus"].ToString();
                                objInventory.NoatRegister = dr["RegNo"].ToString();
                                lsInventory.Add(objInventory);
                            }
                        }
                        lRet.retData = lsInventory;
                        lRet.affectedRows = dsData.Tables[0].Rows.Count;
                        SendResult(lRet);
                    }
                    else
                        SendError((int)ErrorCodes.LOGIN_ERROR, newToken);
                }
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }
        /// <summary>
        /// Saves a list of inventory items through one call to
        /// uspin_UPDATE_inInventory_NEW_Service, stamping the session company and the token's site
        /// on each item. Each item then takes the InvtID and message returned for its barcode.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void INInventory(string token, List<Inventory> Inventory)
        {
            try
            {
                string decodedString = Encryption.Decrypt("ENCRYPTION_KEY_PLACEHOLDER", token);
                string[] wordArray = decodedString.Split(',');
                string UserName = wordArray[0];
                string Password = wordArray[1];
                string SiteID = wordArray[2];
                string newToken = DLogin(UserName, Password);
                CGlobalsERP __globals = null;
                {
                    if (CheckLogin(newToken, out __globals))
                    {
                        SystemManage.SystemGlobal = __globals;
                        CResult lRet = new CResult();
                        DataSet dsRet = new DataSet();
                        foreach (Inventory itm in Inventory)
                        {
                            itm.CpnyID = __globals.CompanyID;
                            itm.PrimarySiteID = SiteID;
                        }
                        string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(Inventory);
                        // Wrapping the array under inInventory makes each item its own inInventory
                        // element below NewDataSet.
                        jsonString = "{ \"inInventory\":" + jsonString + "}";
                        int okCount = 0;
                        XNode xmlNode = Newtonsoft.Json.JsonConvert.DeserializeXNode(jsonString, "NewDataSet");
                        string pParams = xmlNode.ToString();
                        lRet = ExecuteStoredProc(__globals, "uspin_UPDATE_inInventory_NEW_Service", "SM", pParams);
                        if (lRet.retType != (int)ErrorCodes.SUCCESS)
                        {
                            SendResult(lRet);
                            return;
                        }
                        dsRet = lRet.retData as DataSet;
                        foreach (Inventory itm in Inventory)
                        {
                            // Results are matched by BarCode. A non-empty barcode with no result
                            // row makes drs[0] throw, and the catch sends ServiceError. An empty
                            // barcode gets a fixed message and is not counted.
                            if (itm.BarCode != "")
                            {
                                DataRow[] drs = dsRet.Tables[0].Select("BarCode = '" + itm.BarCode + "'");
                                itm.InvtID = drs[0]["InvtID"].ToString();
                                itm.ResultDescr = drs[0]["ResultDescr"].ToString();
                            }
                            else
                            {
                                itm.ResultDescr = "Бар код талбар хоосон байна.";
                            }
                            // affectedRows counts items that came back with an empty ResultDescr.
                            if (itm.ResultDescr == "")
                            {
                                okCount = okCount + 1;
                            }
                        }
                        lRet.retData = Inventory;
                        lRet.affectedRows = okCount;
                        SendResult(lRet);
                    }
                    else
                        SendError((int)ErrorCodes.LOGIN_ERROR, newToken);
                }
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }
        /// <summary>
        /// Updates POS prices one product at a time for the token's site. VersionID chooses which
        /// price-version object is attached before serialization. Each product's outcome is
        /// recorded as an InvtID and message row in a table that is sent back.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void changePrice(string token, string VersionID, List<InventoryProduct> InventoryProduct)
        {
            try
            {
                string decodedString = Encryption.Decrypt("ENCRYPTION_KEY_PLACEHOLDER", token);
                string[] wordArray = decodedString.Split(',');
                string UserName = wordArray[0];
                string Password = wordArray[1];
                string SiteID = wordArray[2];
                string newToken = DLogin(UserName, Password);
                DataTable tError = new DataTable();
                tError.Columns.Add("InvtID", typeof(string));
                tError.Columns.Add("ResultDescr", typeof(string));
                CResult lRet = new CResult();
                int rowValue = 0;
                CGlobalsERP __globals = null;
                {
                    if (CheckLogin(newToken, out __globals))
                    {
                        foreach (InventoryProduct objProd in InventoryProduct)
                        {
                            objProd.psSalesPrice.SiteID = SiteID;
                            // "2" and "1" choose the version type. Any other value keeps whatever
                            // psPriceVersion the client sent.
                            if (VersionID == "2") objProd.psPriceVersion = new psChangeStandardPrice();
                            if (VersionID == "1") objProd.psPriceVersion = new psChangeAllPrice();
                            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(objProd);
                            jsonString = "{ \"NewDataSet\":" + jsonString + "}";
                            XNode xmlNode = Newtonsoft.Json.JsonConvert.DeserializeXNode(jsonString);
                            string pParams = xmlNode.ToString();
                            lRet = ExecuteStoredProc(__globals, "uspps_UPDATE_psSalesPrice", "SM", pParams);
                            if (lRet.retType != (int)ErrorCodes.SUCCESS)
                            {
                                tError.Rows.Add(objProd.psSalesPrice.InvtID, lRet.retDesc);
                            }
                            else
                            {
                                tError.Rows.Add(objProd.psSalesPrice.InvtID, "ПОС-ын үнэ амжилттай өөрчилсөн.");
                                rowValue = rowValue + 1;
                            }
                        }
                        // retType and retDesc come from the last product's call, and affectedRows
                        // counts the products whose call succeeded.
                        lRet.retData = tError;
                        lRet.affectedRows = rowValue;
                        SendResult(lRet);
                    }
                    else
                        SendError((int)ErrorCodes.LOGIN_ERROR, newToken);
                }
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }

        /// <summary>
        /// Issues the encrypted token format that the other endpoints expect. The caller proves
        /// access with an existing encrypted token, and the method returns Encrypt of
        /// "UserID,Password,SiteID" in a table named NewDataSet with one Token column. A comma
        /// inside any of the three values would shift the fields when the token is later split.
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(UseHttpGet = true, ResponseFormat = ResponseFormat.Json)]
        public void GenerateToken(string token, string UserID, string Password, string SiteID)
        {
            CResult lRet = new CResult();
            try
            {
                string decodedString = Encryption.Decrypt("ENCRYPTION_KEY_PLACEHOLDER", token);
                string[] wordArray = decodedString.Split(',');
                string UserName = wordArray[0];
                string PsWord = wordArray[1];
                // The caller's token needs only user and password parts. The new token's
                // credentials are not checked here; they are checked when the new token is used.
                string newToken = DLogin(UserName, PsWord);
                CGlobalsERP __globals = null;
                if (CheckLogin(newToken, out __globals))
                {
                    DataSet dsRet = new DataSet();
                    DataTable dtToken = new DataTable("NewDataSet");
                    dtToken.Columns.Add("Token", typeof(string));

                    string tokenReturn = Encryption.Encrypt("ENCRYPTION_KEY_PLACEHOLDER", UserID + "," + Password + "," + SiteID);
                    dtToken.Rows.Add(tokenReturn);
                    dsRet.Tables.Add(dtToken);

                    lRet.retData = dsRet;
                    SendResult(lRet);
                }
                else
                {
                    // A failed login here is reported as ServiceError, not LOGIN_ERROR.
                    SendError((int)ErrorCodes.ServiceError, newToken);
                }
            }
            catch (Exception ex)
            {
                SendError((int)ErrorCodes.ServiceError, ex.Message);
            }
        }

        /// <summary>
        /// Runs any numbered query for a session token. The caller's JSON object becomes the XML
        /// parameters, with QueryID required and ModuleID defaulting to SM. Both stay inside the
        /// document that is passed on, and ScreenID is fixed to "WEB".
        /// </summary>
        [WebMethod(EnableSession = true)]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public void Execute_Query(string token, string json)
        {
            CGlobalsERP __globals = null;
            try
            {
                if (CheckLogin(token, out __globals))
                {
                    // The JSON must be an object. An array or a plain value throws inside
                    // DeserializeXNode, which the catch reports as ServiceError.
                    XDocument xmlNode = Newtonsoft.Json.JsonConvert.DeserializeXNode(json, "NewDataSet");
                    XElement xQueryId = xmlNode.Root.Element("QueryID");
                    XElement xModuleId = xmlNode.Root.Element("ModuleID");
                    if (xQueryId == null || xQueryId.Value == "")
                    {
                        SendError((int)ErrorCodes.ServiceError, "Хүсэлт алдаатай байна.");
                        return;
                    }
                    string moduleId = "SM";
                    if (xModuleId != null) moduleId = xModuleId.Value;
                    // Removes every element without content, such as one produced from an empty
                    // string or a null, so that those fields are not sent as parameters at all.
                    xmlNode.Descendants().Where(e => e.IsEmpty).Remove(); //remove empty tags
                    CResult lRes = ExecuteQuery(__globals, xQueryId.Value, moduleId, xmlNode.ToString(), "WEB");
                    if (lRes.retType != (int)ErrorCodes.SUCCESS)
                    {
                        SendResult(lRes);
                        return;
                    }
                    SendData(lRes.retData);
                }
                else
                    SendError((int)ErrorCodes.LOGIN_ERROR, "Дахин нэвтэрнэ үү.");
            }
            catch (Exception ex) { SendError((int)ErrorCodes.ServiceError, ex.Message); }
        }

        /// <summary>
        /// Wraps any object as the data of a success CResult with an empty description.
        /// </summary>
        private void SendData(object data)
        {
            SendResult(new CResult(lRet: (int)ErrorCodes.SUCCESS, desc: "", data: data));
        }
        /// <summary>
        /// Serializes any object as the body. Unlike SendSuccess, it does not clear output already
        /// buffered.
        /// </summary>
        private void SendResponse(object data)
        {
            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(data);

            byte[] buf = Encoding.UTF8.GetBytes(jsonString);

            Context.Response.AppendHeader("content-length", buf.Length.ToString());
            Context.Response.ContentType = "application/json; charset=utf-8";
            Context.Response.BinaryWrite(buf);
            Context.Response.Flush();
        }
        /// <summary>
        /// Serializes the whole CResult with Newtonsoft. The Content-Length header is the UTF-8
        /// byte count, in which each Cyrillic letter counts two bytes, so a nine-letter Cyrillic
        /// word adds 18. The body is written as a string with Response.Write, and the response is
        /// not cleared first.
        /// </summary>
        private void SendResult(CResult result)
        {
            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(result);
            byte[] buf = Encoding.UTF8.GetBytes(jsonString);

            Context.Response.AppendHeader("content-length", buf.Length.ToString());
            Context.Response.ContentType = "application/json; charset=utf-8";
            Context.Response.Write(jsonString);
            Context.Response.Flush();
        }

        /// <summary>
        /// The argument is ignored. The body is always the 13 bytes {"retType":0}, written after
        /// clearing the response.
        /// </summary>
        private void SendSuccess(CResult result)
        {
            byte[] buf = Encoding.UTF8.GetBytes("{\"retType\":0}");
            Context.Response.Clear();
            Context.Response.AppendHeader("content-length", buf.Length.ToString());
            Context.Response.ContentType = "application/json; charset=utf-8";
            Context.Response.BinaryWrite(buf);
            Context.Response.Flush();
        }
        /// <summary>
        /// The description is the only payload; data is not set.
        /// </summary>
        private void SendError(int errorno, string desc)
        {
            SendResult(new CResult(errorno, desc));
        }

        /// <summary>
        /// Doubles each single quote so that the value can sit inside a SQL string literal; it's
        /// becomes it''s, and null becomes "".
        /// </summary>
        internal static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// SecurityElement.Escape replaces &lt;, &gt;, &amp;, " and ' with XML entities, so a &amp;
        /// b becomes a &amp;amp; b. Null becomes "" so that optional parameters give empty
        /// elements.
        /// </summary>
        private static string XmlText(string value)
        {
            return value == null ? "" : System.Security.SecurityElement.Escape(value);
        }

        /// <summary>
        /// Formats the 16 GUID bytes as 32 lowercase hex characters in ToByteArray order. The
        /// result is therefore not the GUID's usual dashed text.
        /// </summary>
        private string GenerateToken()
        {
            byte[] guid = Guid.NewGuid().ToByteArray();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < guid.Length; i++) sb.Append(guid[i].ToString("x2"));
            return sb.ToString();
        }

        /// <summary>
        /// Connects the session object to the configured server, logs the user in, fills terminal
        /// details from the login's return parameters, and loads the user entity into
        /// LoggedSysuser. Every failure returns a message, and once connected it also disconnects.
        /// Success returns the literal "success" that callers compare against.
        /// </summary>
        private string AppServerLogin(string uname, string pass, CGlobalsERP _globals)
        {
            string conRes = _globals.Remote.Connect(_globals.Remote.IP, _globals.Remote.Port);

            // Connect returns "" on success; any other text is returned unchanged as the failure
            // message.
            if (conRes == "")
            {
                CResult lRet = null;
                CUserAccess userAccess = new CUserAccess(_globals);
                // The site and terminal are the empty strings set by InitGlobals.
                lRet = userAccess.Login(_globals.ProgID, _globals.CompanyID, _globals.LoggedTerminal.SiteID, _globals.LoggedTerminal.TerminalNo
                           , _globals.SystemDate, uname, pass, _globals.ConnectionMode);
                if (lRet.retType != (int)ErrorCodes.SUCCESS)
                {
                    _globals.Remote.Disconnect();
                    return lRet.retDesc;
                }

                _globals.UserID = _globals.UserID.Trim();
                // retParams must be an object array with at least five entries, in the order
                // Mongolian site name, English site name, lock flag, current date, last date. A
                // shorter array throws to the caller's catch.
                _globals.LoggedTerminal.SiteNameMon = CShared.ToStr(((object[])lRet.retParams)[0]);
                _globals.LoggedTerminal.SiteNameEng = CShared.ToStr(((object[])lRet.retParams)[1]);
                _globals.LoggedTerminal.IsLocked = CShared.ToBool(((object[])lRet.retParams)[2]);
                _globals.LoggedTerminal.CurrentDate = CShared.ToStr(((object[])lRet.retParams)[3]);
                _globals.LoggedTerminal.LastDate = CShared.ToStr(((object[])lRet.retParams)[4]);

                // The session is marked as logged before the user entity is loaded. GetEntity uses
                // the trimmed UserID.
                _globals.Remote.IsLogged = true;
                CSysUserCont userCont = new CSysUserCont(_globals);
                lRet = userCont.GetEntity(_globals.UserID);
                if (lRet.retType != (int)ErrorCodes.SUCCESS) { _globals.Remote.Disconnect(); return lRet.retDesc; }
                _globals.LoggedSysuser = lRet.retData as CSysUser;
            }
            else
                return conRes;
            return "success";
        }
        /// <summary>
        /// Loads bin/ERPConfig.xml into _ERPConfig and reports true only when the first table has
        /// at least one row. Malformed XML throws from ReadXml to the caller's catch instead of
        /// returning false.
        /// </summary>
        private bool ReadConfig()
        {
            string filePath = Path.Combine(Server.MapPath("~/bin"), "ERPConfig.xml");
            if (!File.Exists(filePath)) return false;

            _ERPConfig.ReadXml(filePath);
            if (_ERPConfig.Tables.Count == 0 || _ERPConfig.Tables[0].Rows.Count == 0) return false;
            return true;
        }

        /// <summary>
        /// Existence check only. Unlike the overload below, exceptions from the lookup are not
        /// caught.
        /// </summary>
        private bool CheckLogin(string token)
        {
            CGlobalsERP __globals = HttpRuntime.Cache[token] as CGlobalsERP;
            return __globals != null;
        }
        /// <summary>
        /// Looks up the session object for a token. A cache read also restarts a sliding
        /// expiration. A missing or expired token returns false, and exceptions from the lookup,
        /// such as those for a null key, are turned into false with null globals.
        /// </summary>
        private bool CheckLogin(string token, out CGlobalsERP __globals)
        {
            try
            {
                __globals = HttpRuntime.Cache[token] as CGlobalsERP;
                return __globals != null;
            }
            catch (Exception)
            {
                __globals = null;
                return false;
            }
        }

        /// <summary>
        /// Creates a new session object in manual-commit mode and sets its remote address, port and
        /// company from _ERPConfig row 0, so ReadConfig must have succeeded. Site and terminal are
        /// left empty for AppServerLogin. A non-numeric Port makes Convert.ToInt32 throw.
        /// </summary>
        private void InitGlobals(out CGlobalsERP __globals)
        {
            CGlobalsERP _globals = null;
            if (_globals != null) _globals.Dispose();
            _globals = new CGlobalsERP();
            _globals.ConnectionMode = EnumConnectionMode.MANUAL_COMMIT;
            _globals.Init(false);
            _globals.Remote.IP = _ERPConfig.Tables[0].Rows[0]["Server"].ToString();
            _globals.Remote.Port = Convert.ToInt32(_ERPConfig.Tables[0].Rows[0]["Port"]);
            _globals.AppName = "InfinityERP";
            _globals.Remote.TimeOutSeconds = 10000000;
            _globals.Remote.Key = "REMOTE_KEY_PLACEHOLDER";
            _globals.ProgID = "ERP";
            _globals.VersionID = mVersion;
            _globals.CompanyID = _ERPConfig.Tables[0].Rows[0]["CpnyID"].ToString();
            _globals.LoggedTerminal = new CLoggedTerminal();
            _globals.LoggedTerminal.SiteID = "";
            _globals.LoggedTerminal.TerminalNo = "";
            __globals = _globals;
        }

        /// <summary>
        /// Returns the first row's LogisticType from query SM_187 for the given user ID. It returns
        /// null for a blank ID, a failed query or null data, "nope" when there is no row or the
        /// value is empty, and "error" on any exception, such as a null ID or a result that is not
        /// a DataSet.
        /// </summary>
        private string getUserModule(CGlobalsERP _globals, string username)
        {
            try
            {
                DataSet ds = new DataSet();
                string flowType = "";
                if (username.Trim() == "")
                    return null;

                // The ID is inserted into the XML unescaped.
                CResult lRes = ExecuteQuery(_globals, "SM_187", "SM", "<NewDataSet><User><UserID>" + username + "</UserID></User></NewDataSet>");
                if (lRes.retType != (int)ErrorCodes.SUCCESS)
                    return null;
                if (lRes.retData == null)
                    return null;
                ds = lRes.retData as DataSet;

                if (ds.Tables[0].Rows.Count > 0)
                    flowType = ds.Tables[0].Rows[0]["LogisticType"].ToString();
                if (flowType == "")
                    flowType = "nope";
                return flowType;
            }
            catch (Exception)
            {
                return "error";
            }
        }

        /// <summary>
        /// Runs a numbered query on the remote MobileServer.ExecuteQuery with the arguments
        /// QueryID, ModuleId and parameters. Exceptions are not caught here and reach the
        /// endpoint's catch.
        /// </summary>
        public CResult ExecuteQuery(CGlobalsERP _globals, string QueryID, string ModuleId, string XmlParams = "<NewDataSet/>", string ScreenID = "")
        {
            CResult lRes;
            // An empty parameter document, in any letter case and with any spaces ("<newdataset
            // />" counts), is replaced by one holding only Permission. Otherwise Permission is
            // inserted before every "</NewDataSet>", and a document without that closing tag gets
            // none.
            if (XmlParams.Replace(" ", "").ToUpper() == "<NEWDATASET/>")
                XmlParams = string.Format("<NewDataSet><Permission><ScreenID>{0}</ScreenID><UserID>{1}</UserID><CpnyID>{2}</CpnyID></Permission></NewDataSet>", ScreenID, _globals.UserID, _globals.CompanyID);
            else
                XmlParams = XmlParams.Replace("</NewDataSet>", string.Format("<Permission><ScreenID>{0}</ScreenID><UserID>{1}</UserID><CpnyID>{2}</CpnyID></Permission></NewDataSet>", ScreenID, _globals.UserID, _globals.CompanyID));
            // The 300 ms pause runs while the lock is held, so calls are spaced at least 300 ms
            // apart across the whole application. Ten queued calls take at least three seconds.
            lock (lockObj)
            {
                lRes = _globals.Remote.Execute("Infinity.Shared.S.Txn", "MobileServer", "ExecuteQuery"
                        , "", (int)DataAccess.Table, new object[] { QueryID, ModuleId, XmlParams }
                        , _globals.ConnectionMode);
                System.Threading.Thread.Sleep(300);
            }
            return lRes;
        }

        /// <summary>
        /// Same Permission handling, lock and pause as ExecuteQuery, but calls
        /// ExecuteStoredProcedure with the arguments in the order procedure, parameters, module.
        /// Any exception becomes a CResult with code 1111 and the full exception text, which
        /// endpoints then send back as a non-SUCCESS result.
        /// </summary>
        public CResult ExecuteStoredProc(CGlobalsERP _globals, string ProcName, string ModuleId, string XmlParams = "<NewDataSet/>", string ScreenID = "")
        {
            try
            {
                if (XmlParams.Replace(" ", "").ToUpper() == "<NEWDATASET/>")
                    XmlParams = string.Format("<NewDataSet><Permission><ScreenID>{0}</ScreenID><UserID>{1}</UserID><CpnyID>{2}</CpnyID></Permission></NewDataSet>", ScreenID, _globals.UserID, _globals.CompanyID);
                else
                    XmlParams = XmlParams.Replace("</NewDataSet>", string.Format("<Permission><ScreenID>{0}</ScreenID><UserID>{1}</UserID><CpnyID>{2}</CpnyID></Permission></NewDataSet>", ScreenID, _globals.UserID, _globals.CompanyID));
                CResult lRes;
                lock (lockObj)
                {
                    lRes = _globals.Remote.Execute("Infinity.Shared.S.Txn", "MobileServer", "ExecuteStoredProcedure"
                    , "", (int)DataAccess.Table, new object[] { ProcName, XmlParams, ModuleId }
                    , _globals.ConnectionMode);
                    System.Threading.Thread.Sleep(300);
                }
                return lRes;
            }
            catch (Exception ex)
            {
                return new CResult(1111, ex.ToString());
            }
        }
        /// <summary>
        /// Identical to ExecuteStoredProc except that it calls the remote method
        /// ExecuteStoredProcedureService.
        /// </summary>
        public CResult ExecuteStoredProcService(CGlobalsERP _globals, string ProcName, string ModuleId, string XmlParams = "<NewDataSet/>", string ScreenID = "")
        {
            try
            {
                if (XmlParams.Replace(" ", "").ToUpper() == "<NEWDATASET/>")
                    XmlParams = string.Format("<NewDataSet><Permission><ScreenID>{0}</ScreenID><UserID>{1}</UserID><CpnyID>{2}</CpnyID></Permission></NewDataSet>", ScreenID, _globals.UserID, _globals.CompanyID);
                else
                    XmlParams = XmlParams.Replace("</NewDataSet>", string.Format("<Permission><ScreenID>{0}</ScreenID><UserID>{1}</UserID><CpnyID>{2}</CpnyID></Permission></NewDataSet>", ScreenID, _globals.UserID, _globals.CompanyID));
                CResult lRes;
                lock (lockObj)
                {
                    lRes = _globals.Remote.Execute("Infinity.Shared.S.Txn", "MobileServer", "ExecuteStoredProcedureService"
                    , "", (int)DataAccess.Table, new object[] { ProcName, XmlParams, ModuleId }
                    , _globals.ConnectionMode);
                    System.Threading.Thread.Sleep(300);
                }
                return lRes;
            }
            catch (Exception ex)
            {
                return new CResult(1111, ex.ToString());
            }
        }

        /// <summary>
        /// Returns server local time as yyyy.MM.dd HH:mm:ss on a 24-hour clock, the same
        /// dot-separated date style that DoReceiptOrder uses for ReqDate.
        /// </summary>
        public static string GetDateTime()
        {
            return DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
        }

        /// <summary>
        /// Reads the request body from the input stream's current position to the end and decodes
        /// it as UTF-8. Both the reader and the stream are disposed when reading ends.
        /// </summary>
        protected string GetJsonBody()
        {
            string body;
            using (Stream receiveStream = Context.Request.InputStream)
            {
                using (StreamReader readStream = new StreamReader(receiveStream, Encoding.UTF8))
                {
                    body = readStream.ReadToEnd();
                }
            }
            return body;
        }
    }
}
