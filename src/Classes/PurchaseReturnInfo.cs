/*
 * Pairs a single PurchaseReturn header with its list of PurchaseReturnItem lines.
 */
using System;
using System.Collections.Generic;

namespace DaldeVan.Classes
{
    [Serializable]
    public class PurchaseReturnInfo
    {
        public PurchaseReturn ReturnHeader;
        public List<PurchaseReturnItem> ReturnDetail;
    }
}
