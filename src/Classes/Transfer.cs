/*
 * Models stock transfers: TransferInfo holds a list of Transfer headers and a separate list of
 * TransferItem lines. A header names the source and target sites and adds shipment, transport and
 * driver fields. A line names its own from and to sites and bins, with license and pick fields.
 * TransferItem has no TransferNo, so a line cannot be matched to its header from its own fields.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DaldeVan.Classes
{
    [Serializable]
    public class Transfer
    {
        public string TransferNo;
        public string CpnyID;
        public string FromSiteID;
        public string FromSiteName;
        public int Status;
        public int TxnType;
        public string ToSiteID;
        public string ToSiteName;
        public int PickType;
        public decimal TotalUnitQty;
        public string TransferDate;
        public string TabletNo;
        public string SourceNo;
        public string ShipmentNo;
        public string ShipmentType;
        public string TransportID;
        public string DriverCode;
        public string ScanBarCode;
        public string RowStatus;
    }

    [Serializable]
    public class TransferItem
    {
        public string TransferItemID;
        public decimal AvailableQty;
        public string BarCode;
        public string FromSiteID;
        public string ToSiteID;
        public string FromBinCode;
        public string InvtID;
        public string UnitID;
        public string Descr;
        public int ItemNo;
        public string ToBinCode;
        public decimal UnitQty;
        public string LicenseNo;
        /// <summary>
        /// A string, not a bool.
        /// </summary>
        public string PickChecked;
        public string PickLicenseNo;
        public string ResultDescr;
        public string RowStatus;
    }

    [Serializable]
    public class TransferInfo
    {
        public List<Transfer> TransferHeader;
        public List<TransferItem> TransferDetail;        
    }
}
