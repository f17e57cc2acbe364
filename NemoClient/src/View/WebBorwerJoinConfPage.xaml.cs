/*
 * Embeds the join-meeting web page and handles three torrera links from it. A call link joins an
 * audio-video meeting with the page's mute choices, a sharecontent link starts a content-only
 * call, and a log link writes a message to this page's log. OpenWebBrowser loads the address from
 * GetJoinMeetingUrl. WebBrowser_Navigating cancels each torrera link, records call details in
 * DataManager and AppUIState, and then calls PrepareToMakeCall with a GB2312 URL-encoded number.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using NemoClient.View.Common;
using NemoClient.ViewModel;
using System.Threading;
using log4net;
using VellaLix.Utils.http;

namespace NemoClient.View
{
    /// <summary>
    /// webborwerpage.xaml 的交互逻辑
    /// </summary>
    public partial class WebBorwerJoinConfPage : Page
    {
        private static ILog log = LogManager.GetLogger(typeof(WebBorwerJoinConfPage).Name);
        public WebBorwerJoinConfPage()
        {
            InitializeComponent();
            myWebBrowser.Navigating += WebBrowser_Navigating;
            myWebBrowser.LoadCompleted += (sender, e) =>
            {
            };
        }

#pragma warning disable CS0168 // is declared but never used

        /// <summary>
        /// Disposes the hosted browser; after this, the page holds no usable browser.
        /// </summary>
        public void CleanWebCache()
        {
            myWebBrowser.Dispose();
        }
        public void OpenWebBrowser()
        {
            string urlstring = GetJoinMeetingUrl();
            // Without a configured join URL, nothing is loaded and only an error is logged.
            if (urlstring == String.Empty)
            {
                log.Error("get share center url error !");
                return;
            }
            log.Info("nemo share center url: " + urlstring);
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
                if (e.Uri.Host.Equals("call"))
                {
                    e.Cancel = true;
                    // The query keys autoMute and closeCamera carry the mic and camera choices as
                    // text, and number names the meeting to join.
                    string micMute = StringHandle.AnalysisCommon(e.Uri.Query, "autoMute=");
                    string videoMute = StringHandle.AnalysisCommon(e.Uri.Query, "closeCamera=");
                    string number = StringHandle.AnalysisCommon(e.Uri.Query, "number=");

                    // A missing or empty number leaves the link cancelled with no call started.
                    if (number != string.Empty && number.Length > 0)
                    {
                        string encodedNumber = System.Web.HttpUtility.UrlEncode(number, Encoding.GetEncoding("GB2312"));
                        // DataManager keeps the raw number, while the call gets the encoded form;
                        // for example, a space stays a space here but becomes '+' in
                        // encodedNumber.
                        DataManager.GetInstance().callNumber = number;
                        // Only the exact lowercase text "true" mutes; "True", "1" or an empty
                        // value leaves the camera or mic on.
                        DataManager.GetInstance().InCallVideoMute = (videoMute.Equals("true") ? true : false);
                        DataManager.GetInstance().InCallMicMute = (micMute.Equals("true") ? true : false);

                        // AppUIState is filled before PrepareToMakeCall, which prepares an
                        // audio-video, call-only, non-anonymous call that is not under
                        // scheduled-meeting control.
                        AppUIState.getIntance().CallType = UIDialType.AudioVideo;
                        AppUIState.getIntance().IsScheduledMeeetingControl = false;
                        AppUIState.getIntance().CallSessionMode = UICallSessionMode.CallOnly;
                        AppUIState.getIntance().mAnonymousCall = false;
                        AppUIState.getIntance().PrepareToMakeCall(encodedNumber, false);
                        log.Info("call-------------callNumber: " + number + "  micMute: " + micMute + "  videoMute: " + videoMute);
                    }
                }
                else if (e.Uri.Host.Equals("sharecontent"))
                {
                    e.Cancel = true;
                    string number = StringHandle.AnalysisCommon(e.Uri.Query, "number=");

                    if (number != string.Empty && number.Length > 0)
                    {
                        string encodedNumber = System.Web.HttpUtility.UrlEncode(number, Encoding.GetEncoding("GB2312"));
                        // This is the same setup as the call branch but ContentOnly, and it leaves
                        // the DataManager mute fields and callNumber as they were.
                        AppUIState.getIntance().CallType = UIDialType.ContentOnly;
                        AppUIState.getIntance().IsScheduledMeeetingControl = false;
                        AppUIState.getIntance().CallSessionMode = UICallSessionMode.CallOnly;
                        AppUIState.getIntance().mAnonymousCall = false;
                        AppUIState.getIntance().PrepareToMakeCall(encodedNumber, false);
                        log.Info("sharecontent-------------callNumber: " + number);
                    }
                }
                else if (e.Uri.Host.Equals("log"))
                {
                    // Log links are cancelled, and their query, '?' included, is written to this
                    // page's log.
                    e.Cancel = true;
                    if (e.Uri.Query != null)
                    {
                        log.Info(e.Uri.Query);
                    }
                }
            }
        }
        private string GetJoinMeetingUrl()
        {
            if (AppUIState.getIntance().Html5Urls.pcJoinMeetingUrl.Length != 0)
            {
                //防止浏览器缓存，增加随机数
                int val = new Random().Next(1000, 9999);
                // Example: random 5678, culture zh-CN and an enterprise user give
                // "?random=5678&locale=zh-CN&userInEnterprise=true", inserted at {0} of
                // pcJoinMeetingUrl; the random part makes each open a new URL, so the browser does
                // not reuse a cached page.
                string queryParams = "?random=" + val + "&locale=" + Thread.CurrentThread.CurrentCulture.ToString() + "&userInEnterprise=" + (AppUIState.getIntance().UserInEnterprise == true ? "true" : "false");
                return String.Format(AppUIState.getIntance().Html5Urls.pcJoinMeetingUrl, queryParams);
            }
            else
            {
                return string.Empty;
            }
        }

    }
}
