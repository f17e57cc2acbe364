using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using log4net;
using VellaLix.Utils.http;

namespace VellaLix.Utils.Common
{
    /// <summary>
    /// The library's HTTP engine over HttpWebRequest: one proxy setting for every request,
    /// synchronous execute, and the asynchronous content download.
    /// </summary>
    public static class HttpConnector
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(HttpConnector));

        public const int TIMEOUT_MS = 30000;

        private static readonly object sLock = new object();
        private static readonly HashSet<HttpWebRequest> sPending = new HashSet<HttpWebRequest>();
        private static IWebProxy sProxy = null;

        public static string UserAgent
        {
            get { return "VellaLix/" + VersionUtil.getSoftwareVersion() + " (Windows)"; }
        }

        /// <summary>
        /// Lets TLS 1.2 be used and logs every server certificate that fails validation (such a
        /// connection is refused).
        /// </summary>
        public static void initServerAuthCallback()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = onValidateServerCertificate;
        }

        private static bool onValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
                return true;
            log.Error("server certificate " + (certificate == null ? "none" : certificate.Subject) + " rejected: " + errors);
            return false;
        }

        /// <summary>
        /// Sends every later request through the HTTP proxy host:port; an empty host (or port 0)
        /// goes back to the system setting.
        /// </summary>
        public static void SetProxy(string host, int port)
        {
            lock (sLock)
            {
                if (string.IsNullOrEmpty(host) || port <= 0)
                    sProxy = null;
                else
                    sProxy = new WebProxy(host, port);
            }
        }

        /// <summary>
        /// Aborts the requests in flight; their callers get the exception.
        /// </summary>
        public static void shutdown()
        {
            List<HttpWebRequest> pending;
            lock (sLock)
            {
                pending = new List<HttpWebRequest>(sPending);
                sPending.Clear();
            }
            foreach (HttpWebRequest r in pending)
            {
                try { r.Abort(); } catch (Exception) { }
            }
        }

        /// <summary>
        /// Sends one request and returns the response, whatever its status. Throws on network
        /// failures (WebException) and timeouts.
        /// </summary>
        /// <param name="method">GET, POST, PUT or DELETE</param>
        /// <param name="contentType">the body's type, e.g. "application/json; charset=utf-8"</param>
        /// <param name="body">null for no body</param>
        /// <param name="headers">further request headers, or null</param>
        public static HttpResponse execute(string method, Uri uri, string contentType, byte[] body, IDictionary<string, string> headers = null)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            request.Timeout = TIMEOUT_MS;
            request.ReadWriteTimeout = TIMEOUT_MS;
            request.UserAgent = UserAgent;
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            lock (sLock)
            {
                if (sProxy != null)
                    request.Proxy = sProxy;
                sPending.Add(request);
            }
            try
            {
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (string.Equals(h.Key, "Accept", StringComparison.OrdinalIgnoreCase))
                            request.Accept = h.Value;
                        else
                            request.Headers[h.Key] = h.Value;
                    }
                }
                if (body != null)
                {
                    if (contentType != null)
                        request.ContentType = contentType;
                    request.ContentLength = body.Length;
                    using (Stream s = request.GetRequestStream())
                    {
                        s.Write(body, 0, body.Length);
                    }
                }
                else if (method != "GET" && method != "HEAD")
                {
                    request.ContentLength = 0;
                }

                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e)
                {
                    // A status outside 2xx still has a response with a body.
                    response = e.Response as HttpWebResponse;
                    if (response == null)
                        throw;
                }
                using (response)
                {
                    HttpResponse result = new HttpResponse();
                    result.StatusCode = (int)response.StatusCode;
                    using (Stream s = response.GetResponseStream())
                    using (MemoryStream ms = new MemoryStream())
                    {
                        if (s != null)
                            s.CopyTo(ms);
                        result.Data = ms.ToArray();
                    }
                    return result;
                }
            }
            finally
            {
                lock (sLock)
                {
                    sPending.Remove(request);
                }
            }
        }

        /// <summary>
        /// Downloads a content frame off the caller's thread. The content key goes along as the
        /// "contentKey" header. onDone (any status) or onException runs on a pool thread.
        /// </summary>
        public static void postExecuteForContentRecv(HttpGet req, string contentKey, Action<HttpResponse> onDone, Action<Exception> onException)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                HttpResponse response;
                try
                {
                    Dictionary<string, string> headers = null;
                    if (!string.IsNullOrEmpty(contentKey))
                    {
                        headers = new Dictionary<string, string>();
                        headers["contentKey"] = contentKey;
                    }
                    response = execute("GET", req.Uri, null, req.getData(), headers);
                }
                catch (Exception e)
                {
                    log.Warn("content download " + req.Uri + " fails: " + e.Message);
                    if (onException != null)
                        onException(e);
                    return;
                }
                if (onDone != null)
                    onDone(response);
            });
        }
    }
}
