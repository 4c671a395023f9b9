/*
 * Wrapper pairing return header and detail lists.
 */
using System.Collections.Generic;
using System.Web;

namespace DaldeVan.Classes
{
    public class lgReturnT
    {
        public List<lgReturnHeader> lgReturn;
        public List<lgReturnDetail> lgReturnItem;
    }
}
