/*
 * Gives a lighter view of purchase orders: POORderInfo holds a list of POOrder headers and a
 * separate list of POOrderDetail lines. A line keeps only the base-unit quantity, price and
 * amount, plus OrgPrice and ResultDescr text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DaldeVan.Classes
{
    [Serializable]
    public class POOrder
    {
        public string OrderNo;
        public string ReceiptNo;
        public string OrderDate;
        public string TabletNo;
        public string OrderEmpCode;
        public string VendID;
        public decimal TotalOrdUnitQty;
        public decimal TotalOrdUnitAmt;
        public string ShipSiteID;
        public int Status;
    }

    [Serializable]
    public class POOrderDetail
    {
        public string OrderItemID;
        public int ItemNo;
        public string InvtID;
        public string BarCode;
        public string UnitID;
        public string SiteID;
        public string BinCode;
        public string Descr;
        public string ExpireDate;
        public decimal BaseUnitQty;
        public decimal BaseUnitPrice;
        public decimal BaseUnitAmt;
        public decimal OrgPrice;
        public string ResultDescr;
    }

    [Serializable]
    public class POORderInfo
    {
        /// <summary>
        /// POOrderDetail has no OrderNo, so a line cannot be matched to a header from its own
        /// fields.
        /// </summary>
        public List<POOrder> OrderHeader;
        public List<POOrderDetail> OrderDetail;
    }
}
