/*
 * Describes a sale serialized under lower-case keys: psSales carries the total amount, reference
 * number, branchId, a products list and several text fields. product is one line with name,
 * quantity, price and tag.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DaldeVan.Classes
{
    [Serializable]
    public class psSales
    {
        public decimal amount;
        public string reference_number;
        public string branchId;
        public List<product> products;

        public string title;
        public string sub_title;
        public string bill_id;
        public string noat;
        public string nhat;
        public string ttd;
        public string worker_key;
        
    }

    [Serializable]
    public class product
    {
        public string product_name;
        public decimal quantity;
        public decimal price;
        public string tag;
    }
}
