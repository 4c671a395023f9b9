/*
 * Wraps one site ID; the sole constructor requires it, so there is no parameterless way to create
 * one.
 */
using System;

namespace DaldeVan.Classes
{
    [Serializable]
    public class Permission
    {
        public string SiteID;

        public Permission(string SiteID)
        {
            this.SiteID = SiteID;
        }
    }
}
