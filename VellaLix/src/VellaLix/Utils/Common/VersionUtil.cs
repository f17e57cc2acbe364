using System.Reflection;

namespace VellaLix.Utils.Common
{
    public static class VersionUtil
    {
        /// <summary>
        /// The version ("major.minor.build.revision") of the running program, or of this library
        /// when there is no entry assembly.
        /// </summary>
        public static string getSoftwareVersion()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? typeof(VersionUtil).Assembly;
            return assembly.GetName().Version.ToString();
        }
    }
}
