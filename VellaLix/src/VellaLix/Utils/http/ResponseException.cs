using System;
using System.Net;
using System.Runtime.Serialization;

namespace VellaLix.Utils.http
{
    /// <summary>
    /// This class represents a response with status code >= 300.
    /// </summary>
    [Serializable]
    public class ResponseException : Exception
    {
        #region Constructor
        /// <summary>
        /// Creates an instance of a response exception.
        /// </summary>
        /// <param name="address">The address which returned this response.</param>
        /// <param name="status">The status code of the response.</param>
        public ResponseException(Uri address, HttpStatusCode status)
            : this(address, status, null, null)
        {
        }

        /// <summary>
        /// Creates an instance of a response exception.
        /// </summary>
        /// <param name="address">The address which returned this response.</param>
        /// <param name="status">The status code of the response.</param>
        /// <param name="reason">The reason from the status line or null if not available.</param>
        public ResponseException(Uri address, HttpStatusCode status, string reason)
            : this(address, status, reason, null)
        {
        }
        /// <summary>
        /// Creates an instance of a response exception.
        /// </summary>
        /// <param name="address">The address which returned this response.</param>
        /// <param name="status">The status code of the response.</param>
        /// <param name="reason">The reason from the status line or null if not available.</param>
        /// <param name="inner">If this exception was trigged by another one then the inner exception should be used.
        /// Othwerwise this should be null.</param>
        public ResponseException(Uri address, HttpStatusCode status, string reason, Exception inner)
            : base(GetErrorMessage(status, reason), inner)
        {
            // The check runs after the base constructor, so the message is already built when this
            // throws.
            if (address == null)
                throw new ArgumentNullException("address");

            // The status is stored for callers to inspect.
            this.Status = status;
            // The address that returned the response.
            this.Address = address;
            // The reason text, which may be null.
            this.Reason = reason;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The message is built before the object exists, so this must be static.
        /// </summary>
        private static string GetErrorMessage(HttpStatusCode status, string reason)
        {
            // Example: 404 with no reason gives "404 NotFound"; with "Gone" it gives "404 Gone".
            if (string.IsNullOrEmpty(reason))
                return ((int)status) + " " + status;
            else
                return ((int)status) + " " + reason;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The status code of the response.
        /// </summary>
        public HttpStatusCode Status { get; private set; }
        /// <summary>
        /// The request which has generated the response exception.
        /// </summary>
        public Uri Address { get; private set; }
        /// <summary>
        /// The reason send together with the status code.
        /// </summary>
        public string Reason { get; private set; }
        #endregion

        #region ISerializable Members
        /// <summary>
        /// Will be called by serializer when serializing this object.
        /// </summary>
        /// <param name="info">The <see cref="T: System.Runtime.Serialization.SerializationInfo"/></param>
        /// <param name="context">The <see cref="T: System.Runtime.Serialization.StreamingContext"/></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Stored together with Reason and Status beside the base exception data.
            info.AddValue("Address", this.Address);
            // The reason may be null.
            info.AddValue("Reason", this.Reason);
            // The status is serialized as the HttpStatusCode enum value.
            info.AddValue("Status", this.Status);
            // The base data is added after these fields.
            base.GetObjectData(info, context);
        }
        #endregion
    }
}
