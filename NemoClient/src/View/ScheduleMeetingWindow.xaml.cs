using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using log4net;
using NemoClient.View.Common;
using VellaLix.Utils.http;

namespace NemoClient.View
{
    /// <summary>
    /// The web page for scheduling a meeting (Html5Urls.pcEditScheduledMeetingUrl, or the edit
    /// address kept in AppUIState.EditScheduledMeeetingUrl), shown over the dimmed main window.
    /// Closing goes through AppUIState.CloseScheduleMeetingWindow, which restores the main window.
    /// </summary>
    public partial class ScheduleMeetingWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(ScheduleMeetingWindow).Name);

        public ScheduleMeetingWindow()
        {
            InitializeComponent();
            myWebBrowser.Navigating += WebBrowser_Navigating;
        }

        public void Init()
        {
            string urlstring = GetScheduleMeetingUrl();
            // GetScheduleMeetingUrl reports failure with an empty string rather than null, and the
            // window then stays blank.
            if (urlstring == String.Empty)
            {
                log.Error("get schedule meeting url error !");
                return;
            }
            log.Info("schedule meeting url: " + urlstring);
            try
            {
                WebBrowserZoomInvoker.AddZoomInvoker(myWebBrowser);
                // An empty target frame and no post data make this a plain GET into this browser,
                // carrying the headers from GetAdditionalHeaders.
                myWebBrowser.Navigate(urlstring, "", null, HttpRequest.GetAdditionalHeaders());
            }
            catch (Exception ex)
            {
                log.Error("web brower navigate error, url: " + urlstring, ex);
            }
        }

        private void WebBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (e.Uri != null && e.Uri.Scheme != null && e.Uri.Scheme.Equals("torrera"))
            {
                if (e.Uri.Host.Equals("log"))
                {
                    e.Cancel = true;
                    if (e.Uri.Query != null)
                        log.Info(e.Uri.Query);
                }
            }
        }

        private string GetScheduleMeetingUrl()
        {
            // An edit address, when set, wins and is used unchanged; otherwise the template gets
            // the query. For example, a draw of 4321 with culture en-US for an enterprise user
            // gives ?random=4321&locale=en-US&userInEnterprise=true. Next(1000, 9999) yields 1000
            // to 9998.
            if (AppUIState.getIntance().EditScheduledMeeetingUrl.Length != 0)
                return AppUIState.getIntance().EditScheduledMeeetingUrl;

            if (AppUIState.getIntance().Html5Urls.pcEditScheduledMeetingUrl.Length != 0)
            {
                // Same anti-cache query as the meeting pages, placed into the {0} slot.
                int val = new Random().Next(1000, 9999);
                string queryParams = "?random=" + val + "&locale=" + Thread.CurrentThread.CurrentCulture.ToString() + "&userInEnterprise=" + (AppUIState.getIntance().UserInEnterprise == true ? "true" : "false");
                return String.Format(AppUIState.getIntance().Html5Urls.pcEditScheduledMeetingUrl, queryParams);
            }
            return string.Empty;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            myWebBrowser.Dispose();
            AppUIState.getIntance().CloseScheduleMeetingWindow();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove is only valid while the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
