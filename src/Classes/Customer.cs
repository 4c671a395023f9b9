/*
 * Flat customer record of string fields, with IsVatPayer kept as text rather than bool.
 */
using System;
using System.Web;

namespace DaldeVan.Classes
{
    public class Customer
    {
        public String CustID;
        public String Name;
        public String ClassID;
        public String CertNo;
        public String Addr1;
        public String Contact;
        public String Phone;
        public String Email;
        public String PriceTypeNo;
        public String IsVatPayer;
        public String CustType;
    }
}
