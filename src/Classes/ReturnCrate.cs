/*
 * Models crate returns: lgReturnCrateT carries a list of ReturnCrate headers and a separate list
 * of ReturnCrateItem lines. Both levels repeat ReturnNo, TabletReturnNo, BatchNo, CpnyID, PerPost,
 * TxnDate, SourceType and SourceNo, the fields through which a line can be tied to its header.
 * Both also end with the same audit fields: created program, date and user, last update and user,
 * and IP and MAC address.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DaldeVan.Classes
{
    [Serializable]
    public class lgReturnCrateT
    {
        public List<ReturnCrate> lgReturnCrate;
        public List<ReturnCrateItem> lgReturnCrateItem;
    }

    [Serializable]
    public class ReturnCrate
    {
        public string ReturnNo;
        public string BatchNo;
        public string TabletReturnNo;
        public string ShipmentNo;
        public string CpnyID;
        public string ToCpnyID;
        public string PerPost;
        public string TxnType;
        public string TxnDate;
        public string TxnEmpCode;
        public string CustID;
        public string VendID;
        public string DeliveryManID;
        public string DeliveryManEmpCode;
        /// <summary>
        /// Header totals for quantity, cost and cost with VAT are stored as given; nothing in these
        /// types sums them from the lines.
        /// </summary>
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

    [Serializable]
    public class ReturnCrateItem
    {
        public int ReturnItemID;
        public string ReturnNo;
        public string TabletReturnNo;
        /// <summary>
        /// An int here, while lgReturnDetail declares TabletReItemNo as a string.
        /// </summary>
        public int TabletReItemNo;
        public int ItemNo;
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
        /// <summary>
        /// Sits beside UnitQty and has no counterpart in lgReturnDetail.
        /// </summary>
        public decimal WHKeeperUnitQty;
        /// <summary>
        /// Cost is kept four ways: unit and total, each with and without VAT. The same four appear
        /// again for the base unit below.
        /// </summary>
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
        public string ReceiptNo;
        /// <summary>
        /// Declared decimal, whereas lgReturnDetail.ReceiptItemID is an int, so copying it there
        /// needs an explicit cast.
        /// </summary>
        public decimal ReceiptItemID;
        public string CreatedProgID;
        public string CreatedDate;
        public string CreatedUserName;
        public string LastUpdate;
        public string LastUserName;
        public string IPAddress;
        public string MACAddress;
    }
}
