/*
 * Hosts the scheduled-meeting web page in an embedded WebBrowser and turns the page's custom
 * "torrera" links into calls. OpenWebBrowser builds the address with GetConferenceSchedulerUrl and
 * navigates to it. From then on, each navigation the page starts passes through
 * WebBrowser_Navigating. That handler cancels torrera links, writes the meeting id, title and call
 * settings into the shared AppUIState singleton, and then asks it to place the call. CleanWebCache
 * disposes the browser, so it belongs at the end of the page's use.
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
    public partial class WebBorwerAppointmentPage : Page
    {
        private static ILog log = LogManager.GetLogger(typeof(WebBorwerAppointmentPage).Name);
        public WebBorwerAppointmentPage()
        {
            InitializeComponent();

            // Navigating must be attached before OpenWebBrowser runs, because the page's torrera
            // links are only handled through this subscription.
            myWebBrowser.Navigating += WebBrowser_Navigating;
            myWebBrowser.LoadCompleted += (sender, e) =>
            {
            };
        }

#pragma warning disable CS0168 // is declared but never used

        /// <summary>
        /// Disposes the embedded browser control rather than clearing a cache, so this page should
        /// not be opened again afterwards.
        /// </summary>
        public void CleanWebCache()
        {
            myWebBrowser.Dispose();
        }
        public void OpenWebBrowser()
        {
            string urlstring = GetConferenceSchedulerUrl();
            // An empty result means no scheduler URL is configured; nothing is loaded and only an
            // error is logged.
            if (urlstring == String.Empty)
            {
                log.Error("get share center url error !");
                return;
            }
            log.Info("nemo share center url: " + urlstring);
            try
            {
                // Any exception from attaching the zoom hook or from Navigate is logged and
                // swallowed, leaving the browser on whatever it showed before.
                WebBrowserZoomInvoker.AddZoomInvoker(myWebBrowser);
                // An empty target frame and null post data make this a plain GET, sent with the
                // extra request headers from HttpRequest.GetAdditionalHeaders.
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
            // Only "torrera" links are intercepted here.
            if (e.Uri != null && e.Uri.Scheme != null && e.Uri.Scheme.Equals("torrera"))
            {
                // 发起呼叫	
                if (e.Uri.Host.Equals("hostmeeting"))
                {
                    // Cancelling stops the browser from loading the custom-scheme link itself; the
                    // link is consumed even when the number or meeting id turns out to be missing.
                    e.Cancel = true;
                    string number = e.Uri.Query;
                    // Uri.Query keeps its leading '?', so keys are looked up in text such as
                    // "?number=123&scheduledMeetingId=9"; the number is passed on without URL
                    // encoding.
                    number = StringHandle.AnalysisCommon(number, "number=");
                    string ScheduledMeeetingId = StringHandle.AnalysisCommon(e.Uri.Query, "scheduledMeetingId=");
                    string title = StringHandle.AnalysisCommon(e.Uri.Query, "title=");

                    // Both number and scheduled meeting id must be present, while the title is
                    // stored even when empty; with either one missing, the click does nothing.
                    if (number != null && number != string.Empty && ScheduledMeeetingId != null && ScheduledMeeetingId != string.Empty)
                    {
                        // These AppUIState fields are set before PrepareToMakeCall, so the call it
                        // prepares is a scheduled, non-anonymous, call-only meeting-manager call.
                        AppUIState.getIntance().IsScheduledMeeetingControl = true;
                        AppUIState.getIntance().ScheduledMeeetingId = ScheduledMeeetingId;
                        AppUIState.getIntance().ScheduledMeeetingTitle = title;
                        AppUIState.getIntance().CallType = UIDialType.MeetingMgr;
                        AppUIState.getIntance().CallSessionMode = UICallSessionMode.CallOnly;
                        AppUIState.getIntance().mAnonymousCall = false;
                        AppUIState.getIntance().PrepareToMakeCall(number, false);
                    }
                }
                else if (e.Uri.Host.Equals("call"))
                {
                    e.Cancel = true;
                    string number = e.Uri.Query;

                    number = StringHandle.AnalysisCommon(number, "number=");
                    string ScheduledMeeetingAnonyId = StringHandle.AnalysisCommon(e.Uri.Query, "scheduledMeetingId=");
                    string password = StringHandle.AnalysisCommon(e.Uri.Query, "password=");
                    string title = StringHandle.AnalysisCommon(e.Uri.Query, "title=");
                    // The password is stored before the check, so it reaches ScheduledEvent even
                    // when no call starts.
                    AppUIState.getIntance().ScheduledEvent.password = password;
                    if (number != null && number != string.Empty && ScheduledMeeetingAnonyId != null && ScheduledMeeetingAnonyId != string.Empty)
                    {
                        AppUIState.getIntance().IsScheduledMeeetingControl = true;
                        AppUIState.getIntance().ScheduledMeeetingId = ScheduledMeeetingAnonyId;
                        AppUIState.getIntance().ScheduledMeeetingTitle = title;
                        // This is the same shared-state setup as the hostmeeting branch, except
                        // that the call type is AudioVideo.
                        AppUIState.getIntance().CallType = UIDialType.AudioVideo;
                        AppUIState.getIntance().CallSessionMode = UICallSessionMode.CallOnly;
                        AppUIState.getIntance().mAnonymousCall = false;
                        AppUIState.getIntance().PrepareToMakeCall(number, false);
                    }
                }
                else if (e.Uri.Host.Equals("log"))
                {
                    e.Cancel = true;
                    if (e.Uri.Query != null)
                    {
                        log.Info(e.Uri.Query);
                    }
                }
            }
        }

        private string GetConferenceSchedulerUrl()
        {
            if (AppUIState.getIntance().Html5Urls.pcScheduledMeetingUrl.Length != 0)
            {
                //防止浏览器缓存，增加随机数
                int val = new Random().Next(1000, 9999);
                // Example: random 4321, culture zh-CN and an enterprise user give
                // "?random=4321&locale=zh-CN&userInEnterprise=true"; the random value makes each
                // open a new URL.
                string queryParams = "?random=" + val + "&locale=" + System.Threading.Thread.CurrentThread.CurrentCulture.ToString() + "&userInEnterprise=" + (AppUIState.getIntance().UserInEnterprise == true ? "true" : "false");
                // The configured URL is a format template whose {0} receives the whole query
                // string, '?' included.
                return String.Format(AppUIState.getIntance().Html5Urls.pcScheduledMeetingUrl, queryParams);
            }
            else
            {
                return string.Empty;
            }
        }


    }
}
