using System;

namespace VellaLix.Utils.http
{
    /// <summary>
    /// A GET request: an address and no body.
    /// </summary>
    public class HttpGet : Request
    {
        public Uri Uri { get; private set; }

        public HttpGet(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");
            Uri = uri;
        }

        public byte[] getData()
        {
            return null;
        }

        public bool hasData()
        {
            return false;
        }
    }
}
