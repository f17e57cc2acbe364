/*
 * Embeds the host-meeting web page and turns its torrera hostmeeting links into meeting-manager
 * calls. OpenWebBrowser navigates to the address built by GetHostMeetingUrl. WebBrowser_Navigating
 * cancels torrera links and clears the scheduled-meeting fields in the shared AppUIState. It then
 * passes a URL-encoded number to prepareMeetingMgrCall.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Threading;
using NemoClient.View.Common;
using NemoClient.ViewModel;
using log4net;
using VellaLix.Utils.http;

namespace NemoClient.View
{
    /// <summary>
    /// webborwerpage.xaml 的交互逻辑
    /// </summary>
    public partial class WebBorwerHostConfPage : Page
    {
        private static ILog log = LogManager.GetLogger(typeof(WebBorwerHostConfPage).Name);
        public WebBorwerHostConfPage()
        {
            InitializeComponent();

            myWebBrowser.Navigating += WebBrowser_Navigating;
            myWebBrowser.LoadCompleted += (sender, e) =>
            {
            };
        }

#pragma warning disable CS0168 // is declared but never used

        /// <summary>
        /// Disposes the browser control, so the page cannot load content again afterwards.
        /// </summary>
        public void CleanWebCache()
        {
            myWebBrowser.Dispose();
        }
        public void OpenWebBrowser()
        {
            string urlstring = GetHostMeetingUrl();
            if (urlstring == String.Empty)
            {
                log.Error("get share center url error !");
                return;
            }
            log.Info("nemo share center url: " + urlstring);
            try
            {
                WebBrowserZoomInvoker.AddZoomInvoker(myWebBrowser);
                // Sends a GET with the extra headers from HttpRequest.GetAdditionalHeaders;
                // failures here are logged and not rethrown.
                myWebBrowser.Navigate(urlstring, "", null, HttpRequest.GetAdditionalHeaders());
            }
            catch (Exception ex)
            {
                log.Error("web brower navigate error, url: " + urlstring, ex);
            }
        }
#pragma warning restore
        /// <summary>
        /// 导航监听
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Only "torrera" links are intercepted; all other navigations are left to the browser.
            if (e.Uri != null && e.Uri.Scheme != null && e.Uri.Scheme.Equals("torrera"))
            {
                // 发起呼叫	
                if (e.Uri.Host.Equals("hostmeeting"))
                {
                    e.Cancel = true;
                    string number = e.Uri.Query;
                    number = StringHandle.AnalysisCommon(number, "number=");

                    // Only a non-empty number starts a call; any other hostmeeting link is still
                    // cancelled and then ignored.
                    if (number != string.Empty && number.Length > 0)
                    {
                        // The number is URL-encoded using GB2312 bytes: digits and ASCII letters
                        // pass unchanged, a space becomes '+', and each Chinese character becomes
                        // two %XX bytes.
                        string encodedNumber = System.Web.HttpUtility.UrlEncode(number, Encoding.GetEncoding("GB2312"));
                        // Resetting the scheduled-meeting flag and id clears anything an earlier
                        // scheduled call left in the shared AppUIState singleton.
                        AppUIState.getIntance().IsScheduledMeeetingControl = false;
                        AppUIState.getIntance().ScheduledMeeetingId = string.Empty;
                        AppUIState.getIntance().CallType = UIDialType.MeetingMgr;
                        AppUIState.getIntance().mAnonymousCall = false;
                        AppUIState.getIntance().prepareMeetingMgrCall(encodedNumber);
                    }
                }
                else if (e.Uri.Host.Equals("log"))
                {
                    // Log links are cancelled, and their query text, '?' included, is written to
                    // this page's log.
                    e.Cancel = true;
                    if (e.Uri.Query != null)
                    {
                        log.Info(e.Uri.Query);
                    }
                }
            }
        }
        private string GetHostMeetingUrl()
        {
            if (AppUIState.getIntance().Html5Urls.pcHostMeetingUrl.Length != 0)
            {
                //防止浏览器缓存，增加随机数
                int val = new Random().Next(1000, 9999);
                // Example: random 1234, culture en-US and a non-enterprise user give
                // "?random=1234&locale=en-US&userInEnterprise=false", which fills the {0} slot of
                // pcHostMeetingUrl.
                string queryParams = "?random=" + val + "&locale=" + Thread.CurrentThread.CurrentCulture.ToString() + "&userInEnterprise=" + (AppUIState.getIntance().UserInEnterprise == true ? "true" : "false");
                return String.Format(AppUIState.getIntance().Html5Urls.pcHostMeetingUrl, queryParams);
            }
            else
            {
                return string.Empty;
            }
        }

    }
}
