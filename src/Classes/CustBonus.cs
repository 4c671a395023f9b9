/*
 * Plain data holders for a customer bonus: a header with totals and payments, its detail lines,
 * and two item lists, all carrying CustBonusNo. CustBonus bundles the four lists, and the same
 * four types also appear as the soCustBonus lists of the data request type. Dates are kept as
 * strings and amounts as decimal. None of the types checks or computes anything, so totals hold
 * whatever the sender put in them.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace DaldeVan.Classes
{
    public class CustBonus
    {
        /// <summary>
        /// Each list is a public field, so Json.NET reads and writes it by name; a list missing
        /// from the JSON stays null rather than empty.
        /// </summary>
        public List<Bonus> Bonus;
        public List<BonusDetail> BonusDetail;
        public List<CustPOSMItem> CustPOSMItem;
        public List<CustItem> CustItem;
    }

    public class Bonus
    {
        public String CustBonusNo;
        public String TxnEmpCode;
        public String TxnDate;
        public String StartDate;
        public String EndDate;
        public String BonusType;
        public String CustName;
        public String CustID;
        public String SONO;
        public String TabletSalesOrderNo;
        public String ShipmentNo;
        public String ShipmentItemID;
        /// <summary>
        /// The three Total_ amounts sit beside the three PayAmount fields; nothing in these classes
        /// ties them to the per-line amounts in BonusDetail.
        /// </summary>
        public decimal Total_Cumulative_Amount;
        public decimal Total_Activation_Amount;
        public decimal Total_POSM_Amount;
        public decimal PayAmountPOSM;
        public decimal PayAmountAR;
        public decimal PayAmountItem;
        public int Status;
        public String Note;
        public String CreatedUserName;
        public String IPAddress;
        public String MACAddress;
    }
    public class BonusDetail
    {
        public String CustBonusNo;
        /// <summary>
        /// ItemNo is an int, so a value missing from the JSON deserializes as 0.
        /// </summary>
        public Int32 ItemNo;
        public String BonusID;
        public Int32 BonusLineNbr;
        public String CustID;
        public String SONO;
        public String TabletSalesOrderNo;
        public String BonusType;
        public String PayPOSM;
        public String PayAR;
        public String PayItem;
        public decimal Cumulative_SalesBegin;
        public decimal Cumulative_SalesEnd;
        public decimal Cumulative_Percent;
        public decimal Cumulative_SalesAmount;
        public decimal Cumulative_Amount;
        public decimal POSM_BegAmt;
        public decimal POSM_EndAmt;
        public decimal POSM_TargetAmt;
        public String POSM_Descr;
        public decimal POSM_DueAmt;
        public decimal POSM_SalesAmount;
        public decimal POSM_Amount;
        public decimal PayAmountPOSM;
        public decimal PayAmountAR;
        public decimal PayAmountItem;
        public String ConfirmDate;
        public String ConfirmEmpCode;
        public String PresentDate;
        public String PresentEmpCode;
        public String PresentSalesRepID;
    }
    /// <summary>
    /// CustPOSMItem differs from CustItem only by UsePOSM; every other field matches name for name
    /// and type for type.
    /// </summary>
    public class CustPOSMItem
    {
        public String CustBonusNo;
        public Int32 ItemNo;
        public String CpnyID;
        public String SONO;
        public String TabletSalesOrderNo;
        public String UsePOSM;
        public String InvtID;
        public String InvtName;
        public Decimal CustPrice;
        public Decimal UnitQty;
        public String UnitID;
        public Decimal UnitAmt;
        public String Descr;
    }
    public class CustItem
    {
        public String CustBonusNo;
        public Int32 ItemNo;
        public String CpnyID;
        public String SONO;
        public String TabletSalesOrderNo;
        public String InvtID;
        public String InvtName;
        public Decimal CustPrice;
        public Decimal UnitQty;
        public String UnitID;
        public Decimal UnitAmt;
        public String Descr;

    }

}
