using System;
using System.Threading;
using System.Windows;
using log4net;
using NemoClient.View.Common;
using VellaLix.Utils.http;

namespace NemoClient.View
{
    /// <summary>
    /// The meeting-control web page of the call's meeting room (or the live-control page), hosted
    /// like the WebBorwer*Page views: the page address comes from AppUIState.Html5Urls and is
    /// opened with the service's additional headers.
    /// </summary>
    public partial class MeetingManagerWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(MeetingManagerWindow).Name);

        public MeetingManagerWindow()
        {
            InitializeComponent();
            myWebBrowser.Navigating += WebBrowser_Navigating;
        }

        /// <summary>
        /// isLiveControl: the live page of the call (LiveInfoQuery); otherwise the control page of
        /// the meeting room in MeetingRoomNumber: the host's page for the owner or when hosting
        /// one's own meeting, the participants' page for the others.
        /// </summary>
        public void OpenMeetingMgrWebBrowser(bool isLiveControl, bool isHostMyMeeting)
        {
            AppUIState uiState = AppUIState.getIntance();
            Title = uiState.MeetingRoomDisplayName.Length > 0 ? uiState.MeetingRoomDisplayName : "Meeting control";

            string queryParams = string.Format("&random={0}&locale={1}&userInEnterprise={2}",
                new Random().Next(1000, 9999), Thread.CurrentThread.CurrentCulture.ToString(),
                uiState.UserInEnterprise == true ? "true" : "false");
            string urlstring = string.Empty;
            if (isLiveControl)
            {
                if (uiState.Html5Urls.liveInfoUrl.Length > 0 && uiState.LiveInfoQuery.Length > 0)
                    urlstring = string.Format(uiState.Html5Urls.liveInfoUrl, uiState.LiveInfoQuery) + queryParams;
            }
            else
            {
                string template = uiState.Html5Urls.meetingControlUrl;
                if (!isHostMyMeeting && !uiState.IsMeetingOwner && uiState.Html5Urls.participantControlUrl.Length > 0)
                    template = uiState.Html5Urls.participantControlUrl;
                if (template.Length > 0 && uiState.MeetingRoomNumber.Length > 0)
                    urlstring = string.Format(template, uiState.MeetingRoomNumber) + queryParams;
            }

            if (urlstring == string.Empty)
            {
                log.Error("get meeting control url error, live: " + isLiveControl + ", number: " + uiState.MeetingRoomNumber);
                return;
            }
            log.Info("meeting control url: " + urlstring);
            try
            {
                WebBrowserZoomInvoker.AddZoomInvoker(myWebBrowser);
                myWebBrowser.Navigate(urlstring, "", null, HttpRequest.GetAdditionalHeaders());
            }
            catch (Exception ex)
            {
                log.Error("web brower navigate error, url: " + urlstring, ex);
            }
        }

        public void CloseMeettingMgrWeb()
        {
            myWebBrowser.Dispose();
        }

        private void WebBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // The page writes its log through "torrera://log?..." links.
            if (e.Uri != null && e.Uri.Scheme != null && e.Uri.Scheme.Equals("torrera"))
            {
                e.Cancel = true;
                if (e.Uri.Host.Equals("log") && e.Uri.Query != null)
                {
                    log.Info(e.Uri.Query);
                }
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseMeetingManagerWindow();
        }
    }
}
