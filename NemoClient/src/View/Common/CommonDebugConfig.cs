namespace NemoClient.View.Common
{
    /// <summary>
    /// Debug settings read from %USERPROFILE%\nemoDebug.config (JSON) by ConfigHandle; without
    /// that file the defaults below apply.
    /// </summary>
    public class CommonDebugConfig
    {
        public class ProxyConfig
        {
            public bool enable = false;
            public string host = string.Empty;
            public int port = 0;
        }

        /// <summary>
        /// Proxy for the signalling and web traffic.
        /// </summary>
        public ProxyConfig tcpProxyConfig = null;

        /// <summary>
        /// Proxy for the media traffic.
        /// </summary>
        public ProxyConfig udpProxyConfig = null;

        /// <summary>
        /// Whether the client looks for a newer version.
        /// </summary>
        public bool upgradeEnable = true;
    }
}
