using System;
using System.Configuration;

namespace DaldeVan
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            Database.Server = ConfigurationManager.AppSettings["DbServer"];
            Database.DatabaseName = ConfigurationManager.AppSettings["DbName"];
            Database.LoginID = ConfigurationManager.AppSettings["DbLogin"];
            Database.LoginPassword = ConfigurationManager.AppSettings["DbPassword"];
        }
    }
}
