/*
 * Models return requests: ReturnRequest carries a list of ReturnRequestHeader records and a
 * separate list of ReturnRequestDetail lines under the keys lgRequestReturn and
 * lgRequestReturnItem. Header and line share TabletRENo and CpnyID, and the line repeats the
 * request number as ReNo. A line holds three quantity sets, requested, solved and returned, each
 * with its own unit and quantity per unit.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DaldeVan.Classes
{
    [Serializable]
    public class ReturnRequest
    {
        public List<ReturnRequestHeader> lgRequestReturn;
        public List<ReturnRequestDetail> lgRequestReturnItem;
    }

    [Serializable]
    public class ReturnRequestHeader
    {
        public string RENo;
        public string TabletRENo;
        public string CpnyID;
        public string ToSiteID;
        public string ReDate;
        public string ReEmpCode;
        public string SalesRepID;
        public string SalesRepEmpCode;
        public string DeliveryManID;
        public string DeliveryManEmpCode;
        public string ReType;
        public string CustID;
        public string ReqDate;
        public string RegDate;
        public string Descr;
        public int Status;
        /// <summary>
        /// Starts at 0, the int default anyway, and stays 0 when incoming JSON omits Reason.
        /// </summary>
        public int Reason = 0;
        public decimal TotalUnitQty;
        /// <summary>
        /// The requested total sits next to the received total; both are stored values, not sums
        /// computed here.
        /// </summary>
        public decimal TotalRcvdUnitQty;
        public string ReceivedDate;
        public string RcptStage;
        public string CreatedProgID;
        public string CreatedDate;
        public string CreatedUserName;
        public string LastUpdate;
        public string LastUserName;
        public string IPAddress;
        public string MACAddress;
        public int RICount;
        public string RowStatus;
    }

    [Serializable]
    public class ReturnRequestDetail
    {
        public int ReItemID;
        public int TabletReItemID;
        public string TabletRENo;
        public string ReNo;
        public int ItemNo;
        public string CpnyID;
        public string InvtID;
        public string SiteID;
        public string UnitID;
        public int QtyPerUnit;
        public decimal UnitQty;
        public string ReturnTypeNo;
        public string ExpireDate;
        /// <summary>
        /// The Solved group has its own type, unit, quantity per unit, quantity, description, date
        /// and employee code, kept apart from the requested UnitID and UnitQty.
        /// </summary>
        public string SolvedType;
        public string SolvedUnitID;
        public decimal SolvedQtyPerUnit;
        public decimal SolvedUnitQty;
        public string VendID;
        public string SolvedDescr;
        public string SolvedDate;
        public string SolvedEmpCode;
        public string ReturnedUnitID;
        public decimal ReturnedQtyPerUnit;
        public decimal ReturnedUnitQty;
        /// <summary>
        /// A string here, unlike the decimal quantities around it, so any arithmetic on it needs
        /// parsing first.
        /// </summary>
        public string BaseUnitQty;
        public string BaseUnitID;
        public int ItemStatus;
        public int ItemReason;
        public string CreatedProgID;
        public string CreatedDate;
        public string CreatedUserName;
        public string LastUpdate;
        public string LastUserName;
        public string IPAddress;
        public string MACAddress;
    }
}
