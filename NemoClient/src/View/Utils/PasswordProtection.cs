using System;
using System.Security.Cryptography;
using System.Text;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// Protects the passwords the client stores in its database: they are encrypted for the
    /// current Windows user (DPAPI) and kept as Base64 text.
    /// </summary>
    public static class PasswordProtection
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(PasswordProtection).Name);
        private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("NemoClient.LoginPassword");

        public static string protect(string password)
        {
            if (string.IsNullOrEmpty(password))
                return string.Empty;
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(password), Entropy, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Returns the stored password in clear, or an empty string when the text cannot be
        /// decrypted (written by another user or machine, or damaged).
        /// </summary>
        public static string unprotect(string protectedPassword)
        {
            if (string.IsNullOrEmpty(protectedPassword))
                return string.Empty;
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(protectedPassword), Entropy, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (Exception ex)
            {
                log.Warn("stored password cannot be read: " + ex.Message);
                return string.Empty;
            }
        }
    }
}
