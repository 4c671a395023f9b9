/*
 * Models a purchase order as an Order that owns exactly one OrderHeader and a list of OrderItem
 * lines. Header and lines both repeat OrderNo and CpnyID, and both carry a RowStatus string. A
 * line keeps its quantity and price twice, in its own UnitID and in BaseUnitID, together with
 * QtyPerUnit. These are stored values; nothing in these types recomputes one from another.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DaldeVan.Classes
{
    [Serializable]
    public class Order
    {
        public OrderHeader OrderHeader;
        public List<OrderItem> OrderItems;
    }

    [Serializable]
    public class OrderHeader
    {
        public string UserReceiptNo;
        public string OrderNo;
        public string ReceiptNo;
        public string CpnyID;
        public string OrderDate;
        public string OrderType;
        public string OrderEmpCode;
        public string ReqDate;
        public string VendID;
        public string Descr;
        public string ShipToType;
        public string ShipSiteID;
        /// <summary>
        /// A string here, while POOrder.Status is an int, so moving a status between the two needs
        /// a conversion.
        /// </summary>
        public string Status;
        public string MailStatus;
        public string PayTermID;
        public string RowStatus;
    }

    [Serializable]
    public class OrderItem
    {
        public string OrderItemID;
        public string OrderNo;
        public int ItemNo;
        public string CpnyID;
        public string SiteID;
        public string InvtID;
        public string BarCode;
        public string BinCode;
        public string ExpireDate;
        public string UnitID;
        public decimal QtyPerUnit;
        public decimal UnitQty;
        public decimal UnitPrice;
        public decimal UnitAmt;
        public string OrgPriceUnitID;
        public decimal OrgPrice;
        public string BaseUnitID;
        public decimal BaseUnitQty;
        public decimal BaseUnitPrice;
        public decimal BaseUnitAmt;
        public int ResultType;
        public string ResultDescr;
        public string Descr;
        public decimal AvailableQty;
        public decimal PurchasePlanQty;
        public decimal Substraction;
        public string LotNo;
        public string RowStatus;
    }
}
