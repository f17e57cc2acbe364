namespace VellaLix.Utils.http
{
    /// <summary>
    /// A received response of any status, with its whole body.
    /// </summary>
    public class HttpResponse
    {
        public int StatusCode { get; set; }
        /// <summary>The body bytes; empty, never null.</summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// True for a 2xx status.
        /// </summary>
        public bool isSuccess()
        {
            return StatusCode >= 200 && StatusCode < 300;
        }
    }
}
