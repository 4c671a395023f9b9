/*
 * Holds one item's prices: standard, special and wholesale, each with an Enable flag kept as a
 * string, plus a special-price start and end and a WholeQty count.
 */
using System;
using Newtonsoft.Json;

namespace DaldeVan.Classes
{
    [Serializable]
    public class Price
    {
        public string InvtID;

        public string StandardPriceEnable;

        public decimal StandardPrice;

        public string SpecialPriceEnable;

        public string SpecialPriceStart;

        public string SpecialPriceEnd;

        public decimal SpecialPrice;

        public string WholePriceEnable;

        public decimal WholePrice;

        public int WholeQty;
    }    
}
