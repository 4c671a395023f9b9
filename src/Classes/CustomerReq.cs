/*
 * Customer request records, each a flat set of strings plus an int ViewOrder, with Customers
 * wrapping a list of them under lgCustomerReq.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace DaldeVan.Classes
{
    public class Customers
    {
        public List<CustomerReq> lgCustomerReq;
    }


    public class CustomerReq
    {

        public String CustID;
        public String VATPayerName;
        public String VATPayerNo;
        public String Name;
        public String Addr;
        public String Phone;
        public String ClassID;
        public String WeekDay;
        public Int32 ViewOrder;
        public String PrevCustID;
        public String isPrev;
        public String PrimaryCustID;
        public String PrimaryCustName;
        public String CreatedUserName;
        public String IPAddress;
        public String MACAddress;
        /// <summary>
        /// RowStatus is plain text here, and the same field name recurs on several request types in
        /// this namespace.
        /// </summary>
        public String RowStatus;
    }

}
