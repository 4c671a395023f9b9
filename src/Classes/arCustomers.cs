/*
 * Customer master records with nested bank accounts: arCustomers wraps a list of arCustomer, and
 * each arCustomer owns its own list of CustBank rows.
 */
using Infinity.Shared.Entity;
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;

namespace DaldeVan.Classes
{
    public class arCustomers
    {
        public List<arCustomer> arCustomer;
    }

    public class arCustomer
    {
        public string Addr1;
        public string ClassID;
        public string CustAcct;
        public string CustAcctName;
        /// <summary>
        /// Bank rows also repeat CustID, so a row still names its customer when read outside its
        /// parent.
        /// </summary>
        public List<CustBank> CustBank;
        public string CustID;
        public string CustOrgType;
        public string DelegatePerson;
        public string DelegatePerson2;
        public string DelegatePersonPhone1;
        public string DelegatePersonPhone2;
        public string Email;
        public string IsVatPayer;
        public string Note;
        public string PriceTypeNo;
        public string RegNo;
        public string Status;
        /// <summary>
        /// Year is the only numeric field in arCustomer.
        /// </summary>
        public Int32 Year;
        public string ZoneID;
        public string RowStatus;
    }
    public class CustBank
    {
        public String CustID;
        public String BankNo;
        public String AcctNo;
        public String Name;
    }
}
