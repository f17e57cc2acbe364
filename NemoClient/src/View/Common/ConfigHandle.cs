/*
 * Manages optional debug configuration files in the user profile folder. It can create or delete
 * an echo-cancellation log config. It can also load a JSON debug config, which may set a TCP and a
 * UDP proxy on the nemo service and is then stored in AppUIState.
 */
using NemoClient.ViewModel;
using VellaLix.Service;
using VellaLix.Utils.Common;
using System;
using System.IO;

namespace NemoClient.View.Common
{
    internal class ConfigHandle
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(ConfigHandle).Name);

        /// <summary>
        /// Overwrites aelog.config with three lines, "Enabled 1", "DumpMask 3" and "All 3", using
        /// the system default encoding.
        /// </summary>
        public static void CreateAecDebugConfigFile()
        {
            string configFile = Environment.ExpandEnvironmentVariables("%USERPROFILE%") + @"\aelog.config";
            string content = "Enabled " + 1 + "\n" +
                             "DumpMask " + 3 + "\n" +
                             "All " + 3 + "\n";
            System.IO.File.WriteAllText(configFile, content, System.Text.Encoding.Default);
        }

        public static void DeleteAecDebugConfigFile()
        {
            string configFile = Environment.ExpandEnvironmentVariables("%USERPROFILE%") + @"\aelog.config";
            if (File.Exists(configFile))
                File.Delete(configFile);
        }

        /// <summary>
        /// Does nothing if nemoDebug.config is missing. Any read, parse or service error is logged
        /// at debug level and swallowed, so a malformed file simply has no effect.
        /// </summary>
        public static void CheckCommonDebugConfigFile()
        {
            string configFile = Environment.ExpandEnvironmentVariables("%USERPROFILE%") + @"\nemoDebug.config";
            try
            {
                if (File.Exists(configFile))
                {
                    String cfgContent = System.IO.File.ReadAllText(configFile, System.Text.Encoding.UTF8);
                    log.Debug("common debug file cfgContent:　" + cfgContent);

                    CommonDebugConfig commonDebugConfig = (CommonDebugConfig)JsonUtil.toObject(cfgContent, typeof(CommonDebugConfig));
                    if (commonDebugConfig != null)
                    {
                        // Each proxy is applied only if its section exists, is enabled and has a
                        // non-empty host. The parsed config is stored even when neither proxy is
                        // applied.
                        if (commonDebugConfig.tcpProxyConfig != null && commonDebugConfig.tcpProxyConfig.enable)
                            if (commonDebugConfig.tcpProxyConfig.host != null && commonDebugConfig.tcpProxyConfig.host.Length > 0)
                                NemoServiceFactory.getNemoService().setWebProxy(commonDebugConfig.tcpProxyConfig.host, commonDebugConfig.tcpProxyConfig.port, 1024);
                        if (commonDebugConfig.udpProxyConfig != null && commonDebugConfig.udpProxyConfig.enable)
                            if (commonDebugConfig.udpProxyConfig.host != null && commonDebugConfig.udpProxyConfig.host.Length > 0)
                                NemoServiceFactory.getNemoService().setMediaProxy(commonDebugConfig.udpProxyConfig.host, commonDebugConfig.udpProxyConfig.port);
                        AppUIState.getIntance().CommonDebugConfig = commonDebugConfig;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Debug("common debug file error:　" + ex.ToString());
            }
        }
    }
}
