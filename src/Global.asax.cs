/*
 * Loads the static Database connection settings from four appSettings keys once at startup, and
 * after each request evicts the runtime-cache entry named by the request's DLoginToken item, when
 * one was set.
 */
using System;
using System.Configuration;
using System.Web;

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

        /// <summary>
        /// Cache.Remove on a key that is already gone just returns null, so a token evicted earlier
        /// does no harm here.
        /// </summary>
        protected void Application_EndRequest(object sender, EventArgs e)
        {
            // The session that UltimateService.DLogin opened serves this request alone.
            if (Context.Items["DLoginToken"] != null)
                HttpRuntime.Cache.Remove(Context.Items["DLoginToken"].ToString());
        }
    }
}
