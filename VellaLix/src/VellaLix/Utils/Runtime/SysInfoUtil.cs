/*
 * Reads the machine's model string from WMI and returns it trimmed, turning any query failure into
 * a logged warning rather than an exception.
 */
using System;
using System.Management;
using log4net;

namespace VellaLix.Utils.Runtime
{
    public static class SysInfoUtil
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SysInfoUtil));

        /// <summary>
        /// The computer's model name from WMI (Win32_ComputerSystem.Model); empty when it cannot
        /// be read.
        /// </summary>
        public static string getModelName()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Model FROM Win32_ComputerSystem"))
                {
                    // The first instance with a non-null Model gives the result, and later
                    // instances are not read.
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        object model = mo["Model"];
                        if (model != null)
                            return model.ToString().Trim();
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, not the stack trace, and the caller never sees the
                // failure.
                log.Warn("getModelName fails: " + e.Message);
            }
            return string.Empty;
        }
    }
}
