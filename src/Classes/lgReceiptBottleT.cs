/*
 * Bottle receipt transfer shapes: lgReceiptBottleT pairs a list of headers with a list of detail
 * rows, the same pair that data and shipmentdata carry as lgReceiptBottle and lgReceiptBottleItem.
 * A header holds no list of its details, so the only link between them is the shared ReceiptNo,
 * TabletReNo, BatchNo, CpnyID and PerPost values.
 */
using System.Collections.Generic;
using System.Web;
using DaldeVan;

namespace DaldeVan.Classes
{
    public class lgReceiptBottleT
    {
        public  List<lgReceiptBottleHeader> lgReceiptBottle;
        public  List<lgReceiptBottleDetail> lgReceiptBottleItem;
    }

    public class lgReceiptBottleHeader
    {
        public string ReceiptNo;
        public string TabletReNo;
        public string BatchNo;
        public string CpnyID;
        public string ShipmentNo;
        public string FromCpnyID;
        public string PerPost;
        public int TxnType;
        public string TxnDate;
        public string TxnEmpCode;
        public string DeliveryManID;
        public string DeliveryEmpcode;
        public string VendID;
        /// <summary>
        /// Header totals are separate fields and are not derived from the detail rows anywhere in
        /// these classes.
        /// </summary>
        public decimal TotalQty;
        public decimal TotalCost;
        public decimal TotalCostVAT;
        public string Descr;
        public int Status;


        /// <summary>
        /// IsCash and CashAmount are both strings, so the cash amount travels as text, unlike the
        /// decimal totals above.
        /// </summary>
        public string IsCash;
        public string CashAmount;

        public int Rlsed;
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

    public class lgReceiptBottleDetail
    {
        public int ReceiptItemID;
        public string ReceiptNo;
        public int ItemNo;
        public string TabletReNo;
        public int TabletReItemNo;
        public string BatchNo;
        public string CpnyID;
        public string PerPost;
        public string TxnDate;
        public string RefNbr;
        public string VendID;
        public string InvtID;
        public string SiteID;
        public string BinCode;
        public string UnitID;
        /// <summary>
        /// QtyPerUnit is an int here, while UnitQty and the cost fields are decimal.
        /// </summary>
        public int QtyPerUnit;
        public decimal UnitQty;
        public decimal UnitCost;
        public decimal UnitTotalCost;
        public decimal UnitCostVAT;
        public decimal UnitTotalCostVAT;
        /// <summary>
        /// Each unit-based quantity and cost has a Base counterpart, and BaseUnitQtyRet is an extra
        /// base quantity with no unit-side twin.
        /// </summary>
        public string BaseUnitID;
        public decimal BaseUnitQty;
        public decimal BaseUnitQtyRet;
        public decimal BaseUnitCost;
        public decimal BaseUnitTotalCost;
        public decimal BaseUnitCostVAT;
        public decimal BaseUnitTotalCostVAT;
        public string ExpireDate;
        public string LicenseNo;
        public string ReasonCD;
        public string Acct;
        public string Sub;
        public int TxnCostID;
        public string ReasonTypeID;

        public string CreatedProgID;
        public string CreatedDate;
        public string CreatedUserName;
        public string LastUpdate;
        public string LastUserName;
        public string IPAddress;
        public string MACAddress;

    }
}
