/*
 * Shows the live-broadcast list page in an embedded WebBrowser and intercepts three kinds of
 * navigation from it. OpenWebBrowser loads the list URL built by GetNemoLiveUrl.
 * WebBrowser_Navigating cancels torrera log links, and it passes the query of the live management
 * path to AppUIState to open the host-live window. It also rewrites ainemo-playback links into an
 * HTTP playback address on the configured server before opening the share-center playback window.
 */
using System;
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
    public partial class WebBorwerCreateLivePage : Page
    {
        private static ILog log = LogManager.GetLogger(typeof(WebBorwerCreateLivePage).Name);
        public WebBorwerCreateLivePage()
        {
            InitializeComponent();
            myWebBrowser.Navigating += WebBrowser_Navigating;
            myWebBrowser.LoadCompleted += (sender, e) =>
            {
            };
        }

#pragma warning disable CS0168 // is declared but never used

        /// <summary>
        /// Disposes the embedded browser; nothing on this page can navigate afterwards.
        /// </summary>
        public void CleanWebCache()
        {
            myWebBrowser.Dispose();
        }
        public void OpenWebBrowser()
        {
            string urlstring = GetNemoLiveUrl();
            if (urlstring == String.Empty)
            {
                log.Error("get share center url error !");
                return;
            }
            log.Info("nemo share center url: " + urlstring);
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
            if (e.Uri != null && e.Uri.Scheme != null)
            {
                // The log link returns early; the checks below are separate ifs rather than an
                // else chain, so they run for any scheme, including ordinary http pages.
                if (e.Uri.Scheme.Equals("torrera"))
                {
                    if (e.Uri.Host.Equals("log"))
                    {
                        e.Cancel = true;
                        if (e.Uri.Query != null)
                        {
                            log.Info(e.Uri.Query);
                        }
                        return;
                    }
                }
                // Matches on path alone, so a link to this path on any host or scheme is caught;
                // the query, leading '?' included, is passed on only when non-empty.
                if (e.Uri.LocalPath.Equals("/live/liveVideo/pcclient/manage"))
                {
                    e.Cancel = true;
                    string query = e.Uri.Query;
                    if (query != null && query != string.Empty)
                    {
                        AppUIState.getIntance().HostLiveQuery = query;
                        AppUIState.getIntance().OpenHostLiveWindow();
                    }
                }
                if (e.Uri.Scheme.Equals("ainemo-playback"))
                {
                    e.Cancel = true;
                    string query = e.Uri.Query;
                    string ip = VellaLix.Service.NemoServiceFactory.getNemoService().dbGetServerAddress();
                    AppUIState.getIntance().ShareCenterUrl = "http://" + ip + "/live/liveVideo/pcclient/playback" + query;
                    AppUIState.getIntance().OpenShareCenterPlayWindow();
                }
            }
        }
        private string GetNemoLiveUrl()
        {
            if (AppUIState.getIntance().Html5Urls.liveListUrl.Length != 0)
            {
                // This template is not formatted: the parameters start with '&', so liveListUrl
                // must already carry a query string, and UserInEnterprise is written by
                // string.Format, so a bool shows as True or False.
                int val = new Random().Next(1000, 9999);
                string queryParams = string.Format("&random={0}&locale={1}&userInEnterprise={2}",
                    val, System.Threading.Thread.CurrentThread.CurrentCulture.ToString(), AppUIState.getIntance().UserInEnterprise);
                return AppUIState.getIntance().Html5Urls.liveListUrl + queryParams;
            }
            else
            {
                return string.Empty;
            }
        }


    }
}
