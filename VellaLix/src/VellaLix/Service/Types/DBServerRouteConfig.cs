/*
 * Pairs a location with a site code, and keeps a string-to-string map of site codes.
 */
using System.Collections.Generic;

namespace VellaLix.Service.Types
{
    public class DBServerRouteItem
    {
        public string mLocation;
        public string mSiteCode;
    }
    public class DBServerRouteConfig
    {
        /// <summary>
        /// Created empty, so callers can add entries without a null check.
        /// </summary>
        public Dictionary<string, string> mUserSelectedSiteCode = new Dictionary<string, string>();
    }
}
