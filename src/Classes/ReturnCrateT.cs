/*
 * Defines a second shape for return data, plus the shipment data it refers to. lgReturnHeader and
 * lgReturnDetail carry almost the same fields as ReturnCrate and ReturnCrateItem, but some members
 * are named or typed differently, so JSON keyed for one does not fully fill the other. lgShipmentT
 * carries lgShipmentItem entries and their lgShipmentItemDtl lines as two flat lists. ShipmentNo
 * and ShipmentItemID appear in both classes and link them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DaldeVan.Classes
{
    /// <summary>
    /// Differs from ReturnCrate in three ways: TabletReNo replaces TabletReturnNo, DeliveryEmpcode
    /// replaces DeliveryManEmpCode, and ShipSchdNo is added. Json.NET's name matching forgives only
    /// differences of case, so these members stay null when reading JSON in the other shape.
    /// </summary>
    [Serializable]
    public class lgReturnHeader
    {
        public string ReturnNo;
        public string BatchNo;
        public string TabletReNo;
        public string CpnyID;
        public string ToCpnyID;
        public string ShipSchdNo;
        public string ShipmentNo;
        public string PerPost;
        public string TxnType;
        public string TxnDate;
        public string TxnEmpCode;
        public string DeliveryManID;
        public string DeliveryEmpcode;
        public string CustID;
        public string VendID;
        public decimal TotalUnitQty;
        public decimal TotalUnitCost;
        public decimal TotalUnitCostVAT;
        public string Descr;
        public int Status;
        public int Rlsed;
        public string SourceType;
        public string SourceNo;
        public string CreatedProgID;
        public string CreatedDate;
        public string CreatedUserName;
        public string LastUpdate;
        public string LastUserName;
        public string IPAddress;
        public string MACAddress;
        public int RICount;        
    }

    /// <summary>
    /// Compared with ReturnCrateItem, this line adds ExpireDate, drops WHKeeperUnitQty and names
    /// the tablet number TabletReNo. It also swaps two types: TabletReItemNo is a string and
    /// ReceiptItemID an int.
    /// </summary>
    [Serializable]
    public class lgReturnDetail
    {
        public int ReturnItemID;
        public string ReturnNo;
        public int ItemNo;
        public string TabletReNo;
        public string TabletReItemNo;
        public string BatchNo;
        public string CpnyID;
        public string PerPost;
        public string TxnDate;
        public string SourceType;
        public string SourceNo;
        public int SourceItemID;
        public int SourceItemNo;
        public string RefNbr;
        public string InvtID;
        public string SiteID;
        public string BinCode;
        public string UnitID;
        public decimal QtyPerUnit;
        public decimal UnitQty;
        public decimal UnitCost;
        public decimal UnitTotalCost;
        public decimal UnitCostVAT;
        public decimal UnitTotalCostVAT;
        public string ReturnTypeNo;
        public string ReasonCD;
        public string Acct;
        public string Sub;
        public string BaseUnitID;
        public decimal BaseUnitQty;
        public decimal BaseUnitCost;
        public decimal BaseUnitTotalCost;
        public decimal BaseUnitCostVAT;
        public decimal BaseUnitTotalCostVAT;
        public int TxnCostID;
        public string PayTermID;
        public string ExpireDate;
        public string ReceiptNo;
        public int ReceiptItemID;
        public string CreatedProgID;
        public string CreatedDate;
        public string CreatedUserName;
        public string LastUpdate;
        public string LastUserName;
        public string IPAddress;
        public string MACAddress;
    }

    [Serializable]
    public class lgShipmentT
    {

        public List<lgShipmentItem> lgShipmentItem;
        public List<lgShipmentItemDtl> lgShipmentItemDtl;
    }

    /// <summary>
    /// One shipment entry for a customer, identified by ShipmentNo plus ShipmentItemID. Payment is
    /// split across CashAmount, CreditAmount, NonCashAmount and ARAmount beside several totals; all
    /// are independent stored values, and nothing in this type derives one from another.
    /// </summary>
    [Serializable]
    public class lgShipmentItem
    {
        public string ShipmentNo;
        public int ShipmentItemID;
        public string PaymentType;
        public string ReqDate;
        public string SREmpCode;
        public string SREmpName;

        public decimal ARAmount;

        public decimal CashAmount;
        public string ClassName;
        public decimal CreditAmount;
        public string CustID;
        public string CustName;
        public string Descr;
        public decimal NonCashAmount;
        public int NotReturnReason;
        public int Status;
        public decimal TotalAmount;
        public decimal TotalBottleAmount;
        public decimal TotalDueAmount;
        public decimal TotalEndAmount;
        public decimal TotalDiscountAmount;
        public decimal TotalHL;
        public decimal TotalOrderAmt;
        public decimal TotalQty;
        public decimal TotalWeight;
        public int ViewOrder;
        public string CreatedProgID;
        public string CreatedDate;
        public string CreatedUserName;
        public string LastUpdate;
        public string LastUserName;
        public string IPAddress;
        public string MACAddress;
        /// <summary>
        /// RowStatus is carried by lgShipmentItem only; lgShipmentItemDtl has none.
        /// </summary>
        public string RowStatus;
    }

    /// <summary>
    /// One line under a shipment entry, keyed by ShipmentDtlID and pointing up through
    /// ShipmentItemID. It keeps the ordered figures (UnitID, UnitQty, UnitPrice, UnitAmt) and the
    /// base-unit figures. A separate Delivery set has its own unit, quantity, amount and reason
    /// code, next to OrigQty and BreakageQty.
    /// </summary>
    [Serializable]
    public class lgShipmentItemDtl
    {
        public string ShipmentNo;
        public int ShipmentDtlID;
        public int ShipmentItemID;
        public decimal BaseUnitAmt;
        public string BaseUnitID;
        public decimal BaseUnitPrice;
        public decimal BaseUnitQty;
        /// <summary>
        /// A numeric change reason, paired with free text in ChangeDescr.
        /// </summary>
        public int ChangeReason;
        public string ChangeDescr;
        public decimal DeliveryQtyPerUnit;
        public string DeliveryReasonCode;
        public decimal DeliveryUnitAmt;
        public string DeliveryUnitID;
        public decimal DeliveryUnitQty;
        public decimal DeliveryTotalAmt;
        public decimal BreakageQty;
        public string InvtDescr;
        public string InvtID;
        public int ItemReason;
        public int ItemStatus;
        public decimal OrigQty;
        /// <summary>
        /// An int, while DeliveryQtyPerUnit above is a decimal, so the two cannot hold the same
        /// fractional values.
        /// </summary>
        public int QtyPerUnit;
        public string SiteID;
        public decimal StandardPrice;
        public decimal UnitAmt;
        public string UnitID;
        public decimal UnitPrice;
        public decimal UnitQty;

    }
}
