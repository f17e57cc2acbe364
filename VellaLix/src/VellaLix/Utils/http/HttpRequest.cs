using VellaLix.Utils.Common;

namespace VellaLix.Utils.http
{
    public static class HttpRequest
    {
        /// <summary>
        /// The header lines (each ending in CRLF) that the HTTP connector sends with every request,
        /// for pages opened in an embedded browser.
        /// </summary>
        public static string GetAdditionalHeaders()
        {
            return "User-Agent: " + HttpConnector.UserAgent + "\r\n";
        }
    }
}
