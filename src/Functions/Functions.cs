/*
 * Service helpers for inventory issues and transfers. The get methods turn request JSON into an
 * XML document rooted at NewDataSet and pass it to a stored procedure. The save methods post a
 * transaction through SystemManage.Execute, replace the returned DataSet with the request object
 * annotated from the result tables, and keep that CResult in the ASP.NET cache for 30 sliding
 * seconds. A repeat of the same request from the tablet that saved last is answered from that
 * cache instead of being posted again.
 */
using Infinity.Shared.C.Globals;
using Infinity.Shared.Entity;
using Infinity.Manager;
using Shared.Library;
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using DaldeVan.Classes;
using DaldeVan;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Runtime.CompilerServices;

namespace DaldeVan.Functions
{
    public class Functions
    {

        #region Issue

        public static CResult getIssue(String json, CGlobalsERP cglobals)
        {
            UltimateService ultimateService = new UltimateService();

            // DeserializeXNode wraps the JSON under a NewDataSet root element, and ToString gives
            // the XML text that is passed on to ExecuteStoredProc.
            System.Xml.Linq.XNode node = JsonConvert.DeserializeXNode(json, "NewDataSet");
            String value = node.ToString();

            CResult response = ultimateService.ExecuteStoredProc(cglobals, "uspws_GET_Issue_Service", "IN", value, "");

            return response;
        }

        /// <summary>
        /// Synchronized on a static method locks on the Functions type, so saveIssue and
        /// saveTransfer never run at the same time, and the last-tablet fields are checked and set
        /// under that one lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static CResult saveIssue(CInIssue inIssueEntity, CInIssueItems inIssueItemsEntity, INIssueInfo iNIssueInfo, string pTabletNo)
        {
            CResult response = null;
            // The cache key holds the request too, so only a resend of the same issue is found.
            string tRequest = inIssueEntity.TabletNo + JsonConvert.SerializeObject(iNIssueInfo);
            // mTabletNo is static, so it holds the last tablet to post an issue across all
            // requests.
            // A resend from that tablet gets its cached response from the lookup itself.
            if (UltimateService.mTabletNo != pTabletNo || !getIssueResponse(tRequest, "Issue", out response))
            {

                // Reached when the last tablet differs or nothing is cached. Example: tablet A
                // posts, then resends the same body within 30 seconds; mTabletNo is A and the
                // cache hits, so no post happens. If tablet B saves an issue in between, mTabletNo
                // becomes B and A's resend is posted again.
                response = SystemManage.Execute("Infinity.Shared.S.Txns", "CMainTxn", "DoTxn_IN_004", inIssueEntity, inIssueItemsEntity);

                if (response.retType != (int)ErrorCodes.SUCCESS)
                {
                    DataSet ds = response.retData as DataSet;

                    // Each line takes ResultDescr from the first row of the second table whose
                    // InvtID and CostLicenseNo match, with a null CostLicenseNo on the row side
                    // compared as empty.
                    if (ds.Tables.Count > 1 && ds.Tables[1].Rows.Count > 0)
                    {
                        foreach (INIssueItem iNIssueItem in iNIssueInfo.IssueItem)
                        {
                            DataRow[] rows = ds.Tables[1].Select("InvtID ='" + UltimateService.SqlText(iNIssueItem.InvtID) + "' AND ISNULL(CostLicenseNo, '') = '" + UltimateService.SqlText(iNIssueItem.CostLicenseNo) + "'");
                            if (rows.Length > 0)
                                iNIssueItem.ResultDescr = rows[0]["ResultDescr"].ToString();
                        }
                    }
                    // Both branches return the request object rather than the DataSet and cache
                    // that same CResult, so a resend gets the annotated lines or the new IssueNo.
                    response.retData = iNIssueInfo;
                    saveIssueResponse(tRequest, "Issue", response);
                    UltimateService.mTabletNo = pTabletNo;


                }
                else
                {
                    DataSet ds = response.retData as DataSet;
                    if (ds.Tables.Count > 0)
                        iNIssueInfo.Issue.IssueNo = ds.Tables[0].Rows[0]["IssueNo"].ToString();
                    response.retData = iNIssueInfo;
                    saveIssueResponse(tRequest, "Issue", response);
                    UltimateService.mTabletNo = pTabletNo;
                }
            }
            return response;
        }

        /// <summary>
        /// The key is requestKey (the TabletNo and the request's JSON) + txnType. Any existing entry
        /// under that key is removed first, so Cache.Add stores the new one. The 30 seconds are
        /// sliding and reset on each read.
        /// </summary>
        private static void saveIssueResponse(String requestKey, String txnType, Object response)
        {
            // Removing an existing entry fires its removal callback, so the previous CResult under
            // this key gets retType 1 before the new one is added.
            System.Web.HttpRuntime.Cache.Remove(requestKey + txnType);
            System.Web.HttpRuntime.Cache.Add(requestKey + txnType
                , response
                , null
                , System.Web.Caching.Cache.NoAbsoluteExpiration
                , TimeSpan.FromSeconds(30)
                , System.Web.Caching.CacheItemPriority.NotRemovable
                , delegate (string key, object value, System.Web.Caching.CacheItemRemovedReason reason)
                {
                    // The callback changes the stored object itself, so a caller still holding
                    // that CResult sees retType become 1 when the entry expires or is replaced.
                    if (value != null)
                        ((CResult)value).retType = 1;
                }
            );


        }

        public static bool getIssueResponse(String requestKey, String txnType, out CResult result)
        {
            try
            {
                // A missing key, or a value of another type, gives null from the as cast, which
                // becomes false.
                result = System.Web.HttpRuntime.Cache[requestKey + txnType] as CResult;
                return result != null;
            }
            catch (Exception)
            {
                result = null;
                return false;
            }
        }

        #endregion


        #region Transfer

        public static CResult getTransfer(String json, CGlobalsERP cglobals)
        {

            UltimateService ultimateService = new UltimateService();

            XDocument document = JsonConvert.DeserializeXNode(json, "NewDataSet");
            // Any Permission elements from the client are dropped, and one is rebuilt with the
            // logged-in user's UserID; ScreenID and CpnyID get the literal texts {0} and {2},
            // which nothing here formats.
            document.Root.Descendants("Permission").Remove();
            document.Root.Add(new XElement("Permission",
                new XElement("ScreenID", "{0}"),
                new XElement("UserID", cglobals.LoggedSysuser.UserID),
                new XElement("CpnyID", "{2}")));
            String value = document.ToString();

            CResult response = ultimateService.ExecuteStoredProcService(cglobals, "uspws_GET_TransferData_Service", "IN", value, "");

            return response;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static CResult saveTransfer(CInTransfer pInTransfer, CInTransferItems pInTransferItems, TransferInfo tranInfo, string pTabletNo)
        {
            CResult response = null;
            string tRequest = pInTransfer.TabletNo + JsonConvert.SerializeObject(tranInfo);

            // Transfers use their own last-tablet field and the Tran key suffix, so an issue save
            // never displaces a transfer's dedup state.
            if (UltimateService.mTabletNoTransfer != pTabletNo || !getIssueResponse(tRequest, "Tran", out response))
            {
                response = SystemManage.Execute("Infinity.Shared.S.Txns", "CMainTxn", "DoTxn_IN_002", pInTransfer, pInTransferItems);


                if (response.retType != (int)ErrorCodes.SUCCESS)
                {
                    DataSet ds = response.retData as DataSet;


                    // Here result rows match on InvtID and ItemNo, and a match also fills
                    // TransferItemID; an empty second table yields no matches from Select.
                    if (ds.Tables.Count > 1)
                    {
                        foreach (TransferItem tt in tranInfo.TransferDetail)
                        {
                            DataRow[] rows = ds.Tables[1].Select("InvtID='" + UltimateService.SqlText(tt.InvtID) + "' AND ItemNo = '" + tt.ItemNo.ToString() + "'");
                            if (rows.Length > 0)
                            {
                                tt.TransferItemID = rows[0]["TransferItemID"].ToString();
                                tt.ResultDescr = rows[0]["ResultDescr"].ToString();
                            }
                        }
                    }


                    response.retData = tranInfo;
                    saveIssueResponse(tRequest, "Tran", response);
                    UltimateService.mTabletNoTransfer = pTabletNo;

                }
                else
                {
                    DataSet ds = response.retData as DataSet;

                    // On success, every line's ResultDescr is cleared, and the new TransferNo goes
                    // into both the first header and retDesc.
                    foreach (TransferItem tt in tranInfo.TransferDetail)
                    {
                        tt.ResultDescr = "";
                    }

                    if (ds.Tables.Count > 0)
                        tranInfo.TransferHeader[0].TransferNo = ds.Tables[0].Rows[0]["TransferNo"].ToString();
                    response.retDesc = ds.Tables[0].Rows[0]["TransferNo"].ToString();
                    response.retData = tranInfo;
                    saveIssueResponse(tRequest, "Tran", response);
                    UltimateService.mTabletNoTransfer = pTabletNo;
                }
            }
            return response;
        }

        #endregion
    }
}
