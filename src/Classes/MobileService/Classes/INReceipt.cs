/*
 * Holds a goods receipt as public fields that Json.NET reads and writes by name: Receipt is the
 * header, ReceiptItem a single line, and ReceiptInfo carries both as separate lists. ReceiptItem
 * has no ReceiptNo, so a line cannot be matched to its header from its own fields. A field missing
 * from incoming JSON keeps its default: null for strings and 0 for numbers.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DaldeVan.Classes.MobileService.Classes
{
    [Serializable]
    public class Receipt
    {
        public string CpnyID;
        public string EmpLName;
        public string SourceNo;
        public string ReceiptNo;
        public int Status;
        public decimal TotalCost;
        public decimal TotalQty;
        public string TxnDate;
        public string TxnEmpCode;
        public string VendID;
        public string VendName;
    }

    [Serializable]
    public class ReceiptItem
    {
        public string Acct;
        public string BarCode;
        public string BinCode;
        public string Descr;
        public decimal DiffUnitQty;
        public string ExpireDate;
        public string InvtID;
        public string ItemNo;
        public string ReceiptItemID;
        public string SiteID;
        public string SiteName;
        public string Sub;
        public string TxnDate;
        public decimal UnitCost;
        public decimal UnitCostVAT;
        public string UnitID;
        public decimal UnitQty;
        public decimal UnitTotalCost;
        public decimal UnitTotalCostVAT;
        public string ResultDescr;
    }

    [Serializable]
    public class ReceiptInfo
    {
        public List<Receipt> INReceiptHeader;
        public List<ReceiptItem> INReceiptDetail;
    }
}
