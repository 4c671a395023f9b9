/*
 * Holds a purchase return: PurchaseReturn is the header with vendor, totals and status, and
 * PurchaseReturnItem is a single line. A line can point back to a receipt through ReceiptNo and
 * ReceiptItemID, and keeps ReceiptQty beside its own UnitQty. Both types carry ResultDescr text,
 * and lines add a RowStatus.
 */
using System;
using Newtonsoft.Json;

namespace DaldeVan.Classes
{
    [Serializable]
    public class PurchaseReturn
    {
        public string PReturnNo;
        public string TxnDate;
        public int TxnType;
        public string TxnName;
        public string TxnEmpCode;
        public string VendID;
        public string VendName;
        public decimal TotalUnitQty;
        public decimal TotalUnitCost;
        public int Status;
        public string ResultDescr;
    }

    [Serializable]
    public class PurchaseReturnItem
    {
        public string PReturnItemID;
        public int ItemNo;
        public string InvtID;
        public string SiteID;
        public string UnitID;
        public decimal UnitQty;
        public decimal UnitCost;
        public decimal UnitTotalCost;
        public string BinCode;
        public string Descr;
        public string BarCode;
        public string ReceiptNo;
        public string ReceiptItemID;
        public decimal ReceiptQty;
        public string FromSource;
        public string FromSourceName;
        public string ResultDescr;
        public string RowStatus;
    }
}
