/*
 * Describes a sale under lower-case keys like psSales in ProSales. It adds a sale number, TxnType,
 * cashier code and name, and a payments list. salesitem adds a discount, and noat and nhat appear
 * twice: as strings on sales and as decimals on salesitem. SalesPayment records type, name,
 * currency, amount, card and authorisation code.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DaldeVan.Classes
{
    [Serializable]
    public class sales
    {
        public string salesno;
        public decimal amount;
        public string branchId;
        public string TxnType;
        public List<salesitem> products;
        public List<SalesPayment> payments;

        public string title;
        public string sub_title;
        public string bill_id;
        public string noat;
        public string nhat;
        public string ttd;

        public string CashierEmpCode;
        public string CashierName;
    }

    [Serializable]
    public class salesitem
    {
        public string product_name;
        public decimal quantity;
        public decimal discount;
        public decimal price;
        public decimal noat;
        public decimal nhat;
        public string tag;
    }

    [Serializable]
    public class SalesPayment
    {
        public string PaymentTypeID;
        public string PaymentTypeName;
        public string CurrencyID;
        public decimal PaymentAmount;
        public string CardID;
        public string AuthCode;
    }
}
