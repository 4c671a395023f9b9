/*
 * Request and transfer shapes for the service. data bundles every kind of list a device can send
 * in one body, and shipmentdata carries only the shipment, bottle receipt and crate return lists.
 * The IN issue, inventory, price and accessory types describe single records. INIssueInfo pairs
 * one INIssue header with its lines; Functions.saveIssue serializes that pair into its cache key
 * and writes IssueNo and ResultDescr back into it. Most list types are reused from the other class
 * files, so a field rename there changes the JSON these wrappers accept.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace DaldeVan.Classes
{
    public class data
    {
        /// <summary>
        /// devicetoken is the only scalar member; every other member is a list that stays null when
        /// its key is absent from the JSON.
        /// </summary>
        public String devicetoken;
        public List<SalesOrderHeader> lgSalesOrder;
        public List<SalesOrderItem> lgSalesOrderItem;
        public List<CustomerReq> CustomerReq;
        public List<arCustomer> arCustomers;
        public List<lgRequestCrateHeader> lgRequestCrate;
        public List<lgRequestCrateDetail> lgRequestCrateItem;
        public List<ReturnRequestHeader> lgRequestReturn;
        public List<ReturnRequestDetail> lgRequestReturnItem;
        public List<lgReceiptBottleHeader> lgReceiptBottle;
        public List<lgReceiptBottleDetail> lgReceiptBottleItem;
        public List<lgReturnHeader> lgReturn;
        public List<lgReturnDetail> lgReturnItem;
        public List<ReturnCrate> lgReturnCrate;
        public List<ReturnCrateItem> lgReturnCrateItem;
        public List<lgShipmentItem> lgShipmentItem;
        public List<lgShipmentItemDtl> lgShipmentItemDtl;
        /// <summary>
        /// The soCustBonus lists use the same four types that CustBonus groups, under different
        /// member names.
        /// </summary>
        public List<Bonus> soCustBonus;
        public List<BonusDetail> soCustBonusItem;
        public List<CustPOSMItem> soCustBonusPOSMItem;
        public List<CustItem> soCustItem;
        public List<lgAccessory> lgAccessory;
    }

    /// <summary>
    /// shipmentdata repeats six of the data lists with identical names and types.
    /// </summary>
    public class shipmentdata
    {
        public List<lgShipmentItem> lgShipmentItem;
        public List<lgShipmentItemDtl> lgShipmentItemDtl;
        public List<lgReceiptBottleHeader> lgReceiptBottle;
        public List<lgReceiptBottleDetail> lgReceiptBottleItem;
        public List<ReturnCrate> lgReturnCrate;
        public List<ReturnCrateItem> lgReturnCrateItem;
    }

    /// <summary>
    /// saveIssue writes IssueNo into this header after a successful post, taking it from the first
    /// row of the first result table.
    /// </summary>
    public class INIssue
    {
        public String IssueNo;
        public String SourceTxnNo;
        public String TxnDate;
        public String TabletNo;
        public String TabletNoCurr;
        public String TxnEmpCode;
        public String CustID;
        public String TxnType;
        public Int32 PaymentType;
        public Int32 Status;
        public String Descr;
        public String SourceNo;
        public String PriceType;
        public String RelatedEmpCode;
        public String COGSAcct;
        public String COGSSub;
        public String UserID;
        public String SalesAcct;
        public String SalesSub;
        public String DfltARAcct;
        public String DfltARSub;
        public String DiscAcct;
        public Decimal DiscAmt;
        public Decimal DiscPercent;
        public Decimal Ship_ActualCashAmount;
        public Decimal Ship_ActualNonCashAmount;
        public Decimal Ship_ActualCreditAmount;
        public String IsNOATFree;
        public String RowStatus;
    }
    public class INIssueItem
    {
        public String IssueNo;
        public Int32 IssueItemID;
        public Int32 ItemNo;
        public String CostLicenseNo;
        public String InvtID;
        public String SiteID;
        public String BinCode;
        public String UnitID;
        public Decimal UnitQty;
        public Decimal QtyPerUnit;
        public Decimal UnitPrice;
        public Decimal UnitTotalAmt;
        public String RowStatus;
        public String PickChecked;
        public String PickLicenseNo;
        /// <summary>
        /// saveIssue fills ResultDescr from the second result table when a post fails.
        /// </summary>
        public String ResultDescr;
    }
    public class INIssueItems
    {
        public List<INIssueItem> INIssueDetail;
    }

    /// <summary>
    /// This pair is serialized into saveIssue's cache key, so two requests share a cache entry only
    /// when every field here serializes identically.
    /// </summary>
    public class INIssueInfo
    {
        public INIssue Issue;
        public List<INIssueItem> IssueItem;
    }

    public class INIssueInfoList
    {
        public List<INIssueInfo> Issues;
    }



    /// <summary>
    /// PSPrice and SOPrice are the only numeric fields.
    /// </summary>
    public class Inventory
    {
        public String InvtID;
        public String BarCode;
        public String TaxBarCode;
        public String Descr;
        public String MaterialType;
        public String ClassID;
        public String VendID;
        public String PrimaryBinCode;
        public String SalesUnitID;
        public decimal PSPrice;
        public decimal SOPrice;
        public String isNoatus;
        public String NoatRegister;
        public String CpnyID;
        public String PrimarySiteID;
        public String ResultDescr;
    }

    /// <summary>
    /// psPriceVersion is declared as the empty base class, so either psChangeStandardPrice or
    /// psChangeAllPrice can be assigned; Json.NET writes the fields of the runtime object, so the
    /// chosen subclass decides which flags are serialized.
    /// </summary>
    public class InventoryProduct
    {
        public psSalesPrice psSalesPrice { get; set; }
        public psPriceVersion psPriceVersion { get; set; }
    }

    public class psSalesPrice
    {
        /// <summary>
        /// Field initializers preset IsSelected and the standard price Use and Enable flags to Y;
        /// the sale, whole and special price flags have no initializer and stay null until set.
        /// </summary>
        public String IsSelected = "Y";
        public String SiteID;
        public String InvtID;
        public String UnitID;
        public decimal NNewCost;
        public decimal NStandardPrice;
        public String NUseStandardPrice = "Y";
        public String NEnableStandardPrice = "Y";
        public String EnableStandardPrice = "Y";
        public String NUseSalePrice1;
        public String NEnableSalePrice1;
        /// <summary>
        /// Each sale price slot has the same group of price, start and end date, time limit, and
        /// start and end time fields, with dates and times as strings.
        /// </summary>
        public decimal NSalePrice1;
        public String NSaleStartDate1;
        public String NSaleEndDate1;
        public String NSaleTimeLimited1;
        public String NSaleStartTime1;
        public String NSaleEndTime1;
        public String NUseSalePrice2;
        public String NEnableSalePrice2;
        public decimal NSalePrice2;
        public String NSaleStartDate2;
        public String NSaleEndDate2;
        public String NSaleTimeLimited2;
        public String NSaleStartTime2;
        public String NSaleEndTime2;
        public String NUseWholePrice;
        public String NEnableWholePrice;
        public decimal NWholePrice;
        public String NWholeQty;
        public String NUseSalePrice3;
        public String NEnableSalePrice3;
        public decimal NSalePrice3;
        public String NSaleStartDate3;
        public String NSaleEndDate3;
        public String NSaleTimeLimited3;
        public String NSaleStartTime3;
        public String NSaleEndTime3;
        public String NUseSpecialPrice;
        public String NEnableSpecialPrice;
        public decimal NSpecialPrice;
        public String NSpecialStartDate;
        public String NSpecialEndDate;
        public String NSpecialTimeLimited;
        public String NSpecialStartTime;
        public String NSpecialEndTime;

    }

    /// <summary>
    /// Has no members; its only use here is as the declared type of
    /// InventoryProduct.psPriceVersion.
    /// </summary>
    public class psPriceVersion
    {

    }

    /// <summary>
    /// Only UseStandardPrice defaults to Y; the other eleven Use flags, UseStandardPriceCard
    /// included, default to N.
    /// </summary>
    public class psChangeStandardPrice : psPriceVersion
    {
        public String VersionID = "2";
        public String UseStandardPrice = "Y";
        public String UseWholePrice = "N";
        public String UseSalePrice1 = "N";
        public String UseSalePrice2 = "N";
        public String UseSalePrice3 = "N";
        public String UseSpecialPrice = "N";
        public String UseStandardPriceCard = "N";
        public String UseWholePriceCard = "N";
        public String UseSalePrice1Card = "N";
        public String UseSalePrice2Card = "N";
        public String UseSalePrice3Card = "N";
        public String UseSpecialPriceCard = "N";
        public String CpnyID = "VELVILIX";
        public String ProgID = "ERP";
        public String LastUserName = "";
        public String IPAddress = "";
        public String MACAddress = "";
    }

    /// <summary>
    /// VersionID 1 with all twelve Use flags set to Y; the company, program and audit defaults
    /// match psChangeStandardPrice.
    /// </summary>
    public class psChangeAllPrice : psPriceVersion
    {
        public String VersionID = "1";
        public String UseStandardPrice = "Y";
        public String UseWholePrice = "Y";
        public String UseSalePrice1 = "Y";
        public String UseSalePrice2 = "Y";
        public String UseSalePrice3 = "Y";
        public String UseSpecialPrice = "Y";
        public String UseStandardPriceCard = "Y";
        public String UseWholePriceCard = "Y";
        public String UseSalePrice1Card = "Y";
        public String UseSalePrice2Card = "Y";
        public String UseSalePrice3Card = "Y";
        public String UseSpecialPriceCard = "Y";
        public String CpnyID = "VELVILIX";
        public String ProgID = "ERP";
        public String LastUserName = "";
        public String IPAddress = "";
        public String MACAddress = "";
    }




    /// <summary>
    /// This wrapper names its list lgAccessories, while data names its list of the same type
    /// lgAccessory.
    /// </summary>
    public class lgAccessorys
    {
        public List<lgAccessory> lgAccessories;
    }


    public class lgAccessory
    {
        public String RENo;
        public String TabletRENo;
        public String CpnyID;
        public String CustID;
        public String AccessId;
        /// <summary>
        /// ReqAssetType and Status are ints; the four Req size fields are decimals with no unit
        /// given.
        /// </summary>
        public Int32 ReqAssetType;
        public String ReqDate;
        public String ReqEmpCode;
        public String ReqDescr;
        public Decimal ReqLong;
        public Decimal ReqHeight;
        public Decimal ReqWidth;
        public Decimal ReqDoorWidth;
        public String TransferCustID;
        public String AllocateChecked;
        public String AllocateDate;
        public String AllocateEmpCode;
        public String AllocateDescr;
        public String Descr;
        public int Status;
        public String RowStatus;
        public String CreatedUserName;
        public String IPAddress;
        public String MACAddress;
    }


}
