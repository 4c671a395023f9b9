/*
 * Describes a point-of-sale sale: Sale names the site, terminal, cashier and transaction type, and
 * holds a list of SaleItems (barcode and quantity) and a list of SalePayments (payment type and
 * amount), plus a Result string.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DaldeVan.Classes
{
    [Serializable]
    public class Sale
    {
        public string SalesNo;
        public string SiteID;
        public string TerminalID;
        public string CashierEmpCode;
        public string TxnType;
        public string DDTDNo;
        public List<SaleItems> SaleItems;
        public List<SalePayments> SalePayments;
        public string Result;
    }

    [Serializable]
    public class SaleItems
    {
        public string BarCode;
        /// <summary>
        /// A string, so it must be parsed before it is used as a number.
        /// </summary>
        public string Qty;
    }

    [Serializable]
    public class SalePayments
    {
        public string PaymentTypeID;
        public decimal PaymentAmount;
    }
}
