/*
 * Holds a saved login entry: user id, whether the password is stored, the password, an auto-login
 * flag, a date value, and the user's display name and number.
 */
namespace VellaLix.Service.Types
{
    public class DBLoginUserInfo
    {
        public string userID
        {
            get;
            set;
        }
        public bool storePassword
        {
            get;
            set;
        }
        public string password
        {
            get;
            set;
        }
        public bool autoLogin
        {
            get;
            set;
        }
        public long date
        {
            get;
            set;
        }
        public string userDisplayName
        {
            get;
            set;
        }
        public string userNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Auto-properties would start as null strings; setting them to empty here means a fresh
        /// entry holds no null strings, with flags false and date zero.
        /// </summary>
        public DBLoginUserInfo()
        {
            userID = string.Empty;
            storePassword = false;
            password = string.Empty;
            autoLogin = false;
            date = 0;
            userDisplayName = string.Empty;
            userNumber = string.Empty;
        }
    }
}
