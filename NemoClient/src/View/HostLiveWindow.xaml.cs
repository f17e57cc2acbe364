/*
 * Loads the live-hosting page into an embedded WebBrowser and watches its navigations. Links with
 * the custom scheme tested in WebBrowser_Navigating are cancelled and handled here: a "call" host
 * starts a live call through AppUIState, and a "log" host writes its query to the client log.
 * OpenWebBrowser needs the page address and HostLiveQuery already set in AppUIState.
 * CloseHostLiveWeb disposes the browser control.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using log4net;
using NemoClient.View.Common;
using NemoClient.ViewModel;
using VellaLix.Utils.http;

namespace NemoClient.View
{
    /// <summary>
    /// The live-hosting web page (Html5Urls.liveHostUrl, whose {0} slot takes the query that the
    /// live list passed in AppUIState.HostLiveQuery). The main window is hidden while it is open
    /// and shown again when it closes. A call link from this page starts the live call
    /// (UICallSessionMode.NemoLive), with the same query for the in-call live information page.
    /// </summary>
    public partial class HostLiveWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(HostLiveWindow).Name);

        public HostLiveWindow()
        {
            InitializeComponent();
            myWebBrowser.Navigating += WebBrowser_Navigating;
        }

        public void CloseHostLiveWeb()
        {
            myWebBrowser.Dispose();
        }

        public void OpenWebBrowser()
        {
            // Without an address nothing is loaded and only an error is logged.
            if (AppUIState.getIntance().Html5Urls.liveHostUrl.Length == 0)
            {
                log.Error("get host live url error !");
                return;
            }
            // String.Format puts HostLiveQuery into the address's {0} slot; an address ending
            // "?{0}" with query "id=7" ends "?id=7".
            string urlstring = String.Format(AppUIState.getIntance().Html5Urls.liveHostUrl, AppUIState.getIntance().HostLiveQuery);
            log.Info("host live url: " + urlstring);
            try
            {
                // The zoom invoker is attached inside the same try as Navigate, so a throw from
                // either is logged instead of propagating.
                WebBrowserZoomInvoker.AddZoomInvoker(myWebBrowser);
                // No target frame and no post data; the extra request headers come from
                // HttpRequest.GetAdditionalHeaders.
                myWebBrowser.Navigate(urlstring, "", null, HttpRequest.GetAdditionalHeaders());
            }
            catch (Exception ex)
            {
                log.Error("web brower navigate error, url: " + urlstring, ex);
            }
        }

        private void WebBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Only this scheme is intercepted; every other navigation goes ahead unchanged.
            if (e.Uri != null && e.Uri.Scheme != null && e.Uri.Scheme.Equals("torrera"))
            {
                if (e.Uri.Host.Equals("call"))
                {
                    // Cancelled before any parsing, so the browser never tries to open the custom
                    // link itself, even when no number is found.
                    e.Cancel = true;
                    string number = StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                    string liveId = StringHandle.AnalysisCommon(e.Uri.Query, "liveId=");
                    if (number != string.Empty && number.Length > 0)
                    {
                        // The number is URL-encoded as GB2312 before PrepareToMakeCall gets it;
                        // the log line keeps the raw number.
                        string encodedNumber = System.Web.HttpUtility.UrlEncode(number, Encoding.GetEncoding("GB2312"));
                        // All call state is set on AppUIState before PrepareToMakeCall: audio and
                        // video, no scheduled-meeting control, live mode with this liveId, not
                        // anonymous, and the host query reused as LiveInfoQuery.
                        AppUIState.getIntance().CallType = UIDialType.AudioVideo;
                        AppUIState.getIntance().IsScheduledMeeetingControl = false;
                        AppUIState.getIntance().CallSessionMode = UICallSessionMode.NemoLive;
                        AppUIState.getIntance().NemoLiveId = liveId;
                        AppUIState.getIntance().LiveInfoQuery = AppUIState.getIntance().HostLiveQuery;
                        AppUIState.getIntance().mAnonymousCall = false;
                        AppUIState.getIntance().PrepareToMakeCall(encodedNumber, false);
                        log.Info("live call-------------callNumber: " + number + " liveId: " + liveId);
                    }
                }
                else if (e.Uri.Host.Equals("log"))
                {
                    // Lets the page write to the client log; Uri.Query keeps its leading "?", and
                    // it is logged at Info level.
                    e.Cancel = true;
                    if (e.Uri.Query != null)
                        log.Info(e.Uri.Query);
                }
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes this window, then reopens the main window that was hidden while it was open.
            AppUIState.getIntance().CloseHostLiveWindow();
            AppUIState.getIntance().OpenMainControlWindow();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
