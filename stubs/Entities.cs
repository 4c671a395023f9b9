// ERP stand-in (stubs/): the document entities of the ERP client library, which can't be had here.
// The fields that src/ sets or reads, and the document number, date and site that the stand-in's
// transactions store; FillProperties copies each column of a row into the field of that name.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;

namespace Infinity.Shared.Entity
{
    public class CEntity
    {
        public void FillProperties(DataRow dr)
        {
            foreach (DataColumn col in dr.Table.Columns)
            {
                FieldInfo field = GetType().GetField(col.ColumnName);
                if (field == null || dr.IsNull(col) || dr[col].ToString() == "") continue;
                field.SetValue(this, Convert.ChangeType(dr[col], field.FieldType, CultureInfo.InvariantCulture));
            }
        }
    }

    public class CInIssue : CEntity
    {
        public string IssueNo;
        public string SourceTxnNo;
        public string TabletNo;
        public string TxnDate;
        public string TxnType;
        public string TxnEmpCode;
        public string CustID;
        public string Descr;
        public string CpnyID;
        public decimal TotalUnitQty;
        public decimal TotalUnitAmt;
        public decimal TotalUnitCost;
        public string CreatedUserName;
        public string LastUserName;
        public string RowStatus;
    }

    public class CInIssueItem : CEntity
    {
        public string IssueNo;
        public int ItemNo;
        public string CpnyID;
        public string SiteID;
        public string InvtID;
        public string CostLicenseNo;
        public string UnitID;
        public decimal UnitQty;
        public decimal UnitPrice;
        public decimal UnitTotalAmt;
        public decimal UnitTotalCost;
        public string CreatedUserName;
        public string LastUserName;
    }

    public class CInIssueItems : List<CInIssueItem> { }

    public class CInTransfer : CEntity
    {
        public string TransferNo;
        public string TabletNo;
        public string CpnyID;
        public string FromSiteID;
        public string ToSiteID;
        public string TransferDate;
    }

    public class CInTransferItem : CEntity
    {
        public string TransferNo;
        public string TransferItemID;
        public int ItemNo;
        public string InvtID;
        public string FromSiteID;
        public string ToSiteID;
        public string UnitID;
        public decimal UnitQty;
    }

    public class CInTransferItems : List<CInTransferItem> { }

    public class CPoOrder : CEntity
    {
        public string OrderNo;
        public string CpnyID;
        public string OrderDate;
        public string OrderType;
        public string OrderEmpCode;
        public string ReqDate;
        public string VendID;
        public string Descr;
        public string ShipToType;
        public string ShipSiteID;
        public int Status;
        public int MailStatus;
        public string PayTermID;
        public string RowStatus;
        public int ResultType;
    }

    public class CPoOrderItem : CEntity
    {
        public string OrderNo;
        public int ItemNo;
        public string CpnyID;
        public string SiteID;
        public string InvtID;
        public string UnitID;
        public decimal QtyPerUnit;
        public decimal UnitQty;
        public decimal UnitPrice;
        public decimal UnitAmt;
        public string OrgPriceUnitID;
        public decimal OrgPrice;
        public string BaseUnitID;
        public decimal BaseUnitQty;
        public decimal BaseUnitAmt;
        public string RowStatus;
    }

    public class CPoOrderItems : List<CPoOrderItem> { }

    public class CInReceipt : CEntity
    {
        public string ReceiptNo;
        public string SourceNo;
        public string CpnyID;
        public string TxnDate;
        public string VendID;
        public string SiteID;
        public int Status;
    }

    public class CInReceiptItem : CEntity
    {
        public string ReceiptNo;
        public int ItemNo;
        public string CpnyID;
        public string SiteID;
        public string InvtID;
        public string UnitID;
        public decimal UnitQty;
        public decimal UnitCost;
        public decimal UnitTotalCost;
        public string LotNo;
    }

    public class CInReceiptItems : List<CInReceiptItem> { }

    public class CWsPurchaseReturn : CEntity
    {
        public string PReturnNo;
        public string CpnyID;
        public string TxnDate;
        public string TxnEmpCode;
        public string VendID;
        public decimal TotalUnitQty;
        public decimal TotalUnitCost;
    }

    public class CWsPurchaseReturnItem : CEntity
    {
        public string PReturnNo;
        public int ItemNo;
        public string CpnyID;
        public string SiteID;
        public string InvtID;
        public string UnitID;
        public decimal UnitQty;
        public decimal UnitCost;
        public decimal UnitTotalCost;
    }

    public class CWsPurchaseReturnItems : List<CWsPurchaseReturnItem> { }
}
