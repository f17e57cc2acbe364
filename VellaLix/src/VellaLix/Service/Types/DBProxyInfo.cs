/*
 * Holds proxy settings for three channels, each with a type, host and port, plus one shared
 * username, password and auth flag.
 */
namespace VellaLix.Service.Types
{
    public class DBProxyInfo
    {
        public int type = 0;
        public string host = "";
        /// <summary>
        /// Default ports are 3128 for this entry and 5000 for the UDP and SOCKS5 entries.
        /// </summary>
        public int port = 3128;
        public int udpType = 0;
        public string udpHost = "";
        public int udpPort = 5000;
        public int socks5Type = 0;
        public string socks5Host = "";
        public int socks5Port = 5000;
        public string username = "";
        public string password = "";
        public int authChecked = 0;

        /// <summary>
        /// Builds a JSON-shaped string by concatenation; with defaults it starts {"type":0,
        /// "host":"", "port":3128, "udpType":0, and ends with "authChecked":0}.
        /// </summary>
        public override string ToString()
        {
            return "{\"type\":" + this.type + 
                ", \"host\":\"" + this.host +
                "\", \"port\":" + this.port + 
                ", \"udpType\":" + this.udpType + 
                ", \"udpHost\":\"" + this.udpHost + 
                "\", \"udpPort\":" + this.udpPort +
                ",\"socks5Type\":" + this.socks5Type + 
                ",\"socks5Host\":\"" + this.socks5Host + 
                "\",\"socks5Port\":" + this.socks5Port + 
                ",\"username\":\"" + this.username +
                "\",\"password\":\"" + this.password +
                "\",\"authChecked\":" + this.authChecked + "}";
        }
    }
}
