/*
 * Models a sales order as SalesOrderHeader and SalesOrderItem lines; no type here holds them
 * together. The header carries the customer's credit position, ordered and supplied totals, and a
 * chain of approval and processing steps, most kept as an employee code plus a date. A line holds
 * its quantity several times, as ordered, base, plan, supplied, delivery and old values, each with
 * its own unit.
 */
using System;
using Newtonsoft.Json;

namespace DaldeVan.Classes
{
    [Serializable]
    public class SalesOrderHeader
    {        
        public string DeviceToken;
        public string SalesOrderNo;
        public string TabletSalesOrderNo;
        public string BatchNo;
        public string TxnDate;
        public string TxnEmpCode;
        public string TxnSalesRepID;
        public string CpnyID;
        public string CustID;
        public string CustRegNo;
        /// <summary>
        /// Customer credit limit, receivable amount and average sales amount are stored on the
        /// order itself, next to the order totals.
        /// </summary>
        public decimal CustCreditLimitation;
        public decimal CustARAmt;
        public decimal CustAvgSalesAmt;
        public decimal TotalCashDisPer;
        public decimal TotalCreditDisPer;
        public decimal TotalOrdFinalAmt;
        public string ParentCustID;
        public string PerPost;
        public int OrderPayType;
        public string ReqDate;
        public string IsUrgent;
        public string IsRouting;
        public string RegDate;
        public string Descr;
        public int Status;
        public int Reason;
        public decimal TotalOrdUnitQty;
        public decimal TotalOrdUnitAmt;
        public decimal TotalSuppUnitQty;
        public decimal TotalSuppUnitAmt;
        /// <summary>
        /// Finance, pick and ship approval each pair an employee code with a date string.
        /// ShipApprovedDate and ShipConfirmedDate spell the date member differently from
        /// FinanApproveDate and PickApproveDate.
        /// </summary>
        public string FinanApprovedEmpCode;
        public string FinanApproveDate;
        public string PickApprovedEmpCode;
        public string PickApproveDate;
        /// <summary>
        /// AllowShip, ShipConfirmed and QtyAllocated are ints, while IsUrgent and IsRouting are
        /// strings, so flags are not stored in one form.
        /// </summary>
        public int AllowShip;
        public string ShipApprovedEmpCode;
        public string ShipApprovedDate;
        public int ShipConfirmed;
        public string ShipConfirmedEmpCode;
        public string ShipConfirmedDate;
        public string ProcessRunEmpCode;
        public int ProcessStatus;
        public string ProcessRunDate;
        public decimal TotalPickCount;
        public decimal TotalPickedCount;
        public decimal TotalPalletCount;
        public decimal TotalCardCount;
        public decimal TotalPickVolume;
        public decimal TotalPickWeight;
        public decimal TotalCumulativeAmt;
        public int QtyAllocated;
        public string VoidDate;
        public string VoidEmpCode;
        public string VoidDescr;
        public string DeliveryDate;
        public string DeliveryEmpCode;
        public string DeliveryDescr;
        public int StatusOld;
        public string LastUpdate;
        public string LastUserName;
        public string IPAddress;
        public string MACAddress;
        public int OICount;
        public string RowStatus;
    }

    [Serializable]
    public class SalesOrderItem
    {
        public int SOItemID;
        public int TabletSOItemID;
        /// <summary>
        /// A line carries both SONo and SalesOrderNo, and TabletSOItemID alongside SOItemID.
        /// </summary>
        public string SONo;
        public string SalesOrderNo;
        public int ItemNo;
        public string CpnyID;
        public string InvtID;
        public string SiteID;
        public string UnitID;
        /// <summary>
        /// QtyPerUnit and DeliveryQtyPerUnit are ints, while PlanQtyPerUnit and SuppQtyPerUnit are
        /// decimals.
        /// </summary>
        public int QtyPerUnit;
        public decimal UnitQty;
        public decimal UnitPrice;
        public decimal UnitAmt;
        public string OrgPriceUnitID;
        public decimal OrgPrice;
        public decimal StandardPrice;
        public string BaseUnitID;
        public decimal BaseUnitQty;
        public decimal BaseUnitPrice;
        public decimal BaseUnitAmt;
        public string PlanUnitID;
        public decimal PlanQtyPerUnit;
        public decimal PlanUnitQty;
        public decimal PlanUnitAmt;
        public string SuppUnitID;
        public decimal SuppQtyPerUnit;
        public decimal SuppUnitQty;
        public decimal SuppUnitAmt;
        public string DeliveryUnitID;
        public int DeliveryQtyPerUnit;
        public decimal DeliveryUnitQty;
        public decimal DeliveryUnitAmt;
        public string DeliveryReasonCode;
        /// <summary>
        /// The Old fields hold a second unit price, price unit, price and quantity, apart from the
        /// current UnitPrice, OrgPrice and UnitQty.
        /// </summary>
        public decimal OldUnitPrice;
        public string OldPriceUnitID;
        public decimal OldPrice;
        public decimal OldQty;
        public int ItemStatus;
        public int ItemReason;
        /// <summary>
        /// These three fields form a status group separate from ItemStatus and ItemReason.
        /// </summary>
        public int ProcessItemStatus;
        public string ProcessItemDescr;
        public decimal ProcessMissingQty;
        public string ItemDescr;
        public string RowStatus;
    }
}
