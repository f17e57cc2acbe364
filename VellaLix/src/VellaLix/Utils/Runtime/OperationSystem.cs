using System;

namespace VellaLix.Utils.Runtime
{
    public static class OperationSystem
    {
        /// <summary>
        /// The operating system's name and version, e.g. "Microsoft Windows NT 10.0.19045.0".
        /// </summary>
        public static string getOSVersion()
        {
            return Environment.OSVersion.VersionString;
        }
    }
}
