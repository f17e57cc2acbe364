/*
 * Builds a NemoServiceImpl from the observer, app data path, dev-environment flag and device type,
 * keeps it in a static field, and hands that same instance to later callers.
 */
using VellaLix.Service.Types;
using System;

namespace VellaLix.Service
{
    public class  NemoServiceFactory
    {
        private static INemoService gNemoService = null;

        public static INemoService createNemoService(INemoServiceObserver nemoObServer, String appDataPath, 
            bool bDevEnv, WinDeviceType deviceType)
        {
            NemoServiceImpl svr = new NemoServiceImpl(nemoObServer, appDataPath, bDevEnv, deviceType);
            gNemoService = svr;
            return svr;
        }

        /// <summary>
        /// Returns null until createNemoService has run; each later create call replaces the stored
        /// instance.
        /// </summary>
        public static INemoService getNemoService()
        {
            return gNemoService;
        }
    }
}
