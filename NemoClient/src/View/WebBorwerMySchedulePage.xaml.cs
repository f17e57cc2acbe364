/*
 * Hosts an embedded browser that loads the configured calendar page and catches custom-scheme
 * links clicked inside it. OpenWebBrowser builds the address with GetCalendarUrl, attaches zoom
 * handling and navigates with extra request headers. WebBrowser_Navigating then checks every
 * navigation: a "torrera" link with host "log" has its query written to the log, and any
 * "ainemo-open" link is decoded into the shared AppUIState, which then opens the share-center play
 * window. All other links load normally.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using NemoClient.View.Common;
using NemoClient.ViewModel;
using log4net;

namespace NemoClient.View
{
    /// <summary>
    /// webborwerpage.xaml 的交互逻辑
    /// </summary>
    public partial class WebBorwerMySchedulePage : Page
    {
        private static ILog log = LogManager.GetLogger(typeof(WebBorwerMySchedulePage).Name);
        public WebBorwerMySchedulePage()
        {
            InitializeComponent();
            // Navigating is hooked in the constructor, so links on the very first loaded page are
            // already intercepted.
            myWebBrowser.Navigating += WebBrowser_Navigating;
            myWebBrowser.LoadCompleted += (sender, e) =>
            {
            };
        }

#pragma warning disable CS0168 // is declared but never used

        /// <summary>
        /// Disposes the browser control itself, so the page's browser cannot be navigated after
        /// this call.
        /// </summary>
        public void CleanWebCache()
        {
            myWebBrowser.Dispose();
        }
        public void OpenWebBrowser()
        {
            // Empty means no calendar address is configured; nothing is loaded.
            string urlstring = GetCalendarUrl();
            if (urlstring == String.Empty)
            {
                log.Error("get share center url error !");
                return;
            }
            log.Info("nemo share center url: " + urlstring);
            // A failing navigation is caught and logged here, so it does not propagate out of
            // OpenWebBrowser.
            try
            {
                WebBrowserZoomInvoker.AddZoomInvoker(myWebBrowser);
                myWebBrowser.Navigate(urlstring, "", null, VellaLix.Utils.http.HttpRequest.GetAdditionalHeaders());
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
            // A navigation with a null Uri or scheme is neither handled nor cancelled.
            if (e.Uri != null && e.Uri.Scheme != null)
            {
                if (e.Uri.Scheme.Equals("torrera"))
                {
                    if (e.Uri.Host.Equals("log"))
                    {
                        // The link is cancelled even when it has no query, so the browser never
                        // tries to load it.
                        e.Cancel = true;
                        if (e.Uri.Query != null)
                        {
                            log.Info(e.Uri.Query);
                        }
                    }
                }
                else if (e.Uri.Scheme.Equals("ainemo-open"))
                {
                    // Unlike the torrera branch, the host is not checked: every ainemo-open link
                    // is cancelled and handled.
                    e.Cancel = true;
                    // The target address travels Base64-encoded in the url= parameter and is
                    // decoded as UTF-8.
                    AppUIState.getIntance().ShareCenterUrl = StringHandle.DecodeBase64(Encoding.UTF8, StringHandle.AnalysisCommon(e.Uri.Query, "url="));
                    // ShareCenterUrl must be set first, since the play window is opened after it.
                    AppUIState.getIntance().OpenShareCenterPlayWindow();
                }
            }
        }
        private string GetCalendarUrl()
        {
            if (AppUIState.getIntance().Html5Urls.pcCalendarUrl.Length != 0)
            {
                //防止浏览器缓存，增加随机数
                int val = new Random().Next(1000, 9999);
                // Four-digit anti-cache value placed into the {0} placeholder of the configured
                // address.
                string queryParams = "?random=" + val + "&locale=" + System.Threading.Thread.CurrentThread.CurrentCulture.ToString() + "&userInEnterprise=" + (AppUIState.getIntance().UserInEnterprise == true ? "true" : "false");
                // For example, a configured "base{0}" with value 1234 gives
                // "base?random=1234&locale=zh-CN&userInEnterprise=false".
                return String.Format(AppUIState.getIntance().Html5Urls.pcCalendarUrl, queryParams);
            }
            else
            {
                // OpenWebBrowser treats this empty result as "not configured" and loads nothing.
                return string.Empty;
            }
        }


    }
}
