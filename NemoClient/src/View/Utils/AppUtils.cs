using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using VellaLix.Module.RestAPI;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// Small helpers shared by the windows and view models.
    /// </summary>
    public static class AppUtils
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(AppUtils).Name);

        /// <summary>
        /// Language of the string dictionary the application loads (Resources/Strings.xaml):
        /// "EN", "CN" or "TW".
        /// </summary>
        public static string slanguage = "EN";

        /// <summary>
        /// The edition of this build: "public" (the default cloud service, registration and the
        /// reset-to-default server button) or "private" (the user enters the server address at
        /// sign-in).
        /// </summary>
        private const string VersionSpec = "public";

        public static string getVersionSpec()
        {
            return VersionSpec;
        }

        /// <summary>
        /// Runs the action on the application's UI thread, after whatever is queued there.
        /// </summary>
        public static void RunOnUIThread(Action action)
        {
            Application.Current.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Splits a link such as "scheme://call?number=1&amp;pwd=YQ==" into its part before '?'
        /// (baseUrl) and its query parameters. Values are kept as they appear in the link, not
        /// URL-decoded, so Base64 values keep their '+' and '='.
        /// </summary>
        public static NameValueCollection ParseUrl(string url, out string baseUrl)
        {
            NameValueCollection nvc = new NameValueCollection();
            baseUrl = string.Empty;
            if (url == null)
                throw new ArgumentNullException("url");

            int questionMark = url.IndexOf('?');
            if (questionMark < 0)
            {
                baseUrl = url;
                return nvc;
            }

            baseUrl = url.Substring(0, questionMark);
            string query = url.Substring(questionMark + 1);
            int hash = query.IndexOf('#');
            if (hash >= 0)
                query = query.Substring(0, hash);

            foreach (string pair in query.Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int eq = pair.IndexOf('=');
                if (eq < 0)
                    nvc.Add(pair, string.Empty);
                else
                    nvc.Add(pair.Substring(0, eq), pair.Substring(eq + 1));
            }
            return nvc;
        }

        /// <summary>
        /// True when the text carries URL escapes ("%xx"), i.e. it still needs decoding.
        /// </summary>
        public static bool IsUrlEncode(string str)
        {
            if (string.IsNullOrEmpty(str))
                return false;
            return Regex.IsMatch(str, "%[0-9A-Fa-f]{2}");
        }

        /// <summary>
        /// Decodes a URL-encoded text as UTF-8.
        /// </summary>
        public static string UrlDecode2String(string str)
        {
            if (str == null)
                return string.Empty;
            return HttpUtility.UrlDecode(str, Encoding.UTF8);
        }

        /// <summary>
        /// True when the text is well-formed Base64: a non-empty multiple of four characters from
        /// the Base64 alphabet, with at most two '=' at the end.
        /// </summary>
        public static bool IsBase64Formatted(string str)
        {
            if (string.IsNullOrEmpty(str) || str.Length % 4 != 0)
                return false;
            if (!Regex.IsMatch(str, "^[A-Za-z0-9+/]*={0,2}$"))
                return false;
            try
            {
                Convert.FromBase64String(str);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// The device kind for a numberType the server reports ("NEMO", "CONFERENCE", ...).
        /// </summary>
        public static EDeviceType ToDeviceType(string numberType)
        {
            switch (numberType)
            {
                case "NEMO": return EDeviceType.EDTNemo;
                case "CONFERENCE": return EDeviceType.EDTCloudMeetingRoom;
                case "H323": return EDeviceType.EDTH323;
                case "BRUCE": return EDeviceType.EDTBRUCE;
                case "TVBOX": return EDeviceType.EDTTVBOX;
                case "APP": return EDeviceType.EDTAPP;
                case "GROUP": return EDeviceType.EDTGroup;
                default: return EDeviceType.EDTUnknown;
            }
        }

        /// <summary>
        /// Reads the device kind of a URL-info reply, and the number to show for it: a meeting
        /// room is shown by the number that was dialled, anything else by its own number, falling
        /// back to the dialled number when it has none. Values the reply does not carry are left
        /// as they were.
        /// </summary>
        public static void analysisDeviceType(CallUrlInfoResponse info, ref string number, ref EDeviceType deviceType)
        {
            if (info == null)
                return;

            if (info.numberType != null)
                deviceType = ToDeviceType(info.numberType);

            if (deviceType == EDeviceType.EDTCloudMeetingRoom && !string.IsNullOrEmpty(info.callNumber))
                number = info.callNumber;
            else if (!string.IsNullOrEmpty(info.number))
                number = info.number;
            else if (!string.IsNullOrEmpty(info.callNumber))
                number = info.callNumber;
        }

        /// <summary>
        /// Keeps the window inside the window that owns it: whenever it is moved, it is pushed
        /// back within the owner's bounds. A window without an owner moves freely.
        /// </summary>
        public static void registerCantMoveOutParentWindow(Window window)
        {
            window.LocationChanged += (sender, e) =>
            {
                Window owner = window.Owner;
                if (owner == null || owner.WindowState == WindowState.Minimized)
                    return;

                double ownerLeft = owner.WindowState == WindowState.Maximized ? 0 : owner.Left;
                double ownerTop = owner.WindowState == WindowState.Maximized ? 0 : owner.Top;
                double ownerWidth = owner.ActualWidth;
                double ownerHeight = owner.ActualHeight;

                double left = Math.Max(ownerLeft, Math.Min(window.Left, ownerLeft + ownerWidth - window.ActualWidth));
                double top = Math.Max(ownerTop, Math.Min(window.Top, ownerTop + ownerHeight - window.ActualHeight));
                if (left != window.Left)
                    window.Left = left;
                if (top != window.Top)
                    window.Top = top;
            };
        }

        /// <summary>
        /// Sends the embedded web browsers of this process through the given HTTP proxy
        /// ("host:port"); an empty value makes them connect directly.
        /// </summary>
        public static void SetWebbrowserProxy(string proxy)
        {
            INTERNET_PROXY_INFO info = new INTERNET_PROXY_INFO();
            if (string.IsNullOrEmpty(proxy))
            {
                info.dwAccessType = INTERNET_OPEN_TYPE_DIRECT;
                info.proxy = IntPtr.Zero;
            }
            else
            {
                info.dwAccessType = INTERNET_OPEN_TYPE_PROXY;
                info.proxy = Marshal.StringToHGlobalAnsi(proxy);
            }
            info.proxyBypass = Marshal.StringToHGlobalAnsi("local");

            int size = Marshal.SizeOf(info);
            IntPtr buffer = Marshal.AllocCoTaskMem(size);
            try
            {
                Marshal.StructureToPtr(info, buffer, false);
                int hr = UrlMkSetSessionOption(INTERNET_OPTION_PROXY, buffer, size, 0);
                if (hr != 0)
                    log.Warn("SetWebbrowserProxy failed, hr: " + hr);
            }
            catch (Exception ex)
            {
                log.Error("SetWebbrowserProxy " + proxy, ex);
            }
            finally
            {
                Marshal.FreeCoTaskMem(buffer);
                if (info.proxy != IntPtr.Zero)
                    Marshal.FreeHGlobal(info.proxy);
                Marshal.FreeHGlobal(info.proxyBypass);
            }
        }

        private const int INTERNET_OPTION_PROXY = 38;
        private const int INTERNET_OPEN_TYPE_DIRECT = 1;
        private const int INTERNET_OPEN_TYPE_PROXY = 3;

        [StructLayout(LayoutKind.Sequential)]
        private struct INTERNET_PROXY_INFO
        {
            public int dwAccessType;
            public IntPtr proxy;
            public IntPtr proxyBypass;
        }

        [DllImport("urlmon.dll", CharSet = CharSet.Ansi)]
        private static extern int UrlMkSetSessionOption(int dwOption, IntPtr pBuffer, int dwBufferLength, int dwReserved);
    }
}
