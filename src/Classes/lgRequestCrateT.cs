/*
 * Crate request shapes: lgRequestCrateT pairs header and item lists, which data also carries as
 * lgRequestCrate and lgRequestCrateItem. Headers and items connect through RENo or ReNo and
 * TabletRENo. The header keeps totals and audit fields, while each item records the requested,
 * solved and returned quantities side by side.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace DaldeVan.Classes
{
    public class lgRequestCrateT
    {
        public List<lgRequestCrateHeader> lgRequestCrate;
        public List<lgRequestCrateDetail> lgRequestCrateItem;
    }

    public class lgRequestCrateHeader
    {

        public string RENo;
        public string TabletRENo;
        public string CpnyID;
        public string ToSiteID;
        public string ReDate;
        public string ShipmentNo;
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
        public Int32 Status;
        public Int32 Reason;
        /// <summary>
        /// TotalUnitQty and TotalRcvdUnitQty are stored values; nothing here sums them from the
        /// items.
        /// </summary>
        public Decimal TotalUnitQty;
        public Decimal TotalRcvdUnitQty;
        public string ReceivedDate;
        public string RcptStage;
        public string CreatedProgID;
        public string CreatedDate;
        public string CreatedUserName;
        public string LastUpdate;
        public string LastUserName;
        public string IPAddress;
        public string MACAddress;
        public Int32 RICount;
        public String RowStatus;

    }

    public class lgRequestCrateDetail
    {
        public Int32 ReItemID;
        public Int32 TabletReItemID;
        public string TabletRENo;
        /// <summary>
        /// This field is spelt ReNo, while the header uses RENo; Json.NET falls back to
        /// case-insensitive name matching when reading, so either spelling in the JSON fills it.
        /// </summary>
        public string ReNo;
        public Int32 ItemNo;
        public string CpnyID;
        public string InvtID;
        public string SiteID;
        public string UnitID;
        public Decimal QtyPerUnit;
        public Decimal UnitQty;
        public string ReturnTypeNo;
        public string ExpireDate;
        /// <summary>
        /// Requested, solved and returned amounts each carry their own unit, quantity per unit and
        /// unit quantity.
        /// </summary>
        public string SolvedType;
        public string SolvedUnitID;
        public Decimal SolvedQtyPerUnit;
        public Decimal SolvedUnitQty;
        public string VendID;
        public string SolvedDescr;
        public string SolvedDate;
        public string SolvedEmpCode;
        public string ReturnedUnitID;
        public Decimal ReturnedQtyPerUnit;
        public Decimal ReturnedUnitQty;
        public string BaseUnitID;
        /// <summary>
        /// BaseUnitQty is a string, unlike the decimal quantity fields.
        /// </summary>
        public string BaseUnitQty;
        public Int32 ItemStatus;
        public Int32 ItemReason;
        public string CreatedProgID;
        public string CreatedDate;
        public string CreatedUserName;
        public string LastUpdate;
        public string LastUserName;
        public string IPAddress;
        public string MACAddress;
    }


}
