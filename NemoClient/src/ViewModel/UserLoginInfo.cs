/*
 * Holds one account's login settings (name, password, remember-password and auto-login flags,
 * country code and a login time in ticks) as a serializable record; the constructors either fill
 * in defaults or take every value, and only the full constructor ties auto-login to storing the
 * password.
 */
using System;
using System.Collections.Concurrent;

namespace NemoClient.ViewModel
{
    [Serializable]
    public class UserLoginInfo
    {

        private string name;

        /// <summary>
        /// Serialization skips the password, so a deserialized instance has this field at its
        /// default rather than the empty string the constructors set.
        /// </summary>
        [NonSerialized]
        private string password;

        private bool storePassword;

        private bool autoLogin;

        private string countryCode;

        /// <summary>
        /// Held as DateTime ticks; the constructors without a date take local time from
        /// DateTime.Now.
        /// </summary>
        private long loginDate;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public bool StorePassword
        {
            get { return storePassword; }
            set { storePassword = value; }
        }

        public bool AutoLogin
        {
            get { return autoLogin; }
            set { autoLogin = value; }
        }

        public string CountryCode
        {
            get { return countryCode; }
            set { countryCode = value; }
        }

        public long LoginDate
        {
            get { return loginDate; }
            set { loginDate = value; }
        }




        public UserLoginInfo()
        {
            name = string.Empty;
            password = string.Empty;
            storePassword = false;
            autoLogin = false;
            countryCode = "+86";
            loginDate = DateTime.Now.Ticks;
        }

        public UserLoginInfo(string code)
        {
            name = string.Empty;
            password = string.Empty;
            storePassword = false;
            autoLogin = false;
            countryCode = code;
            loginDate = DateTime.Now.Ticks;
        }

        public UserLoginInfo(string name, string password, bool storePassword, bool autoLogin, string countryCode, long date)
        {
            this.name = name;
            this.password = password;
            this.storePassword = storePassword;
            this.autoLogin = autoLogin;

            // Auto-login implies a stored password, so this overrides the storePassword argument;
            // the property setters do not keep this rule.
            if (autoLogin) this.storePassword = true;

            this.countryCode = countryCode;
            this.loginDate = date;
        }
    }
}
