/*
 * Bundles a connection flag, a WSError code and a local IP into one object; the constructor sets
 * all three, and each stays writable afterwards.
 */
namespace VellaLix.Service.Types
{
    public class WSConnectionStatus
    {
        public bool IsConnected { get; set; }
        public WSError ErrorCode { get; set; }
        public string LocalIP { get; set; }

        public WSConnectionStatus(bool isConnected, WSError errorCode, string localIP)
        {
            IsConnected = isConnected;
            ErrorCode = errorCode;
            LocalIP = localIP;
        }
    }
}
