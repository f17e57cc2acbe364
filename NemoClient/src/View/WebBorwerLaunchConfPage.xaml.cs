/*
 * Embeds the invite/launch meeting web page and turns its torrera call links into audio-video
 * calls. OpenWebBrowser loads the address from GetInviteMeetingUrl. WebBrowser_Navigating cancels
 * torrera links and either starts a call through the shared AppUIState or logs the link's query.
 * GetServerHost exposes the configured server address as a static method marked for ASP.NET script
 * access.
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
using System.Web.Services;
using System.Web.Script.Services;
using VellaLix.Utils.http;

namespace NemoClient.View
{
    /// <summary>
    /// webborwerpage.xaml 的交互逻辑
    /// </summary>
    public partial class WebBorwerLaunchConfPage: Page
    {
        private static ILog log = LogManager.GetLogger(typeof(WebBorwerLaunchConfPage).Name);

        /// <summary>
        /// Static and marked with WebMethod and ScriptMethod, it reads the server address through
        /// dbGetServerAddress on every call and touches no page state.
        /// </summary>
        [ScriptMethod]
        [WebMethod]
        public static String GetServerHost()
        {
            return VellaLix.Service.NemoServiceFactory.getNemoService().dbGetServerAddress();
        }
        public WebBorwerLaunchConfPage()
        {
            InitializeComponent();

            myWebBrowser.Navigating += WebBrowser_Navigating;
            myWebBrowser.LoadCompleted += (sender, e) =>
            {
            };
        }

#pragma warning disable CS0168 // is declared but never used

        /// <summary>
        /// Disposes the embedded browser, which ends this page's ability to navigate.
        /// </summary>
        public void CleanWebCache()
        {
            myWebBrowser.Dispose();
        }
        public void OpenWebBrowser()
        {
            // An empty URL means pcInviteMeetingUrl is not configured; the method logs and returns
            // without navigating.
            string urlstring = GetInviteMeetingUrl();
            if (urlstring == String.Empty)
            {
                log.Error("get share center url error !");
                return;
            }
            log.Info("nemo share center url: " + urlstring);
            try
            {
                // The zoom hook is attached on every open, before Navigate; both steps sit in the
                // try, so an exception is logged rather than thrown to the caller.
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
            // Only links with the "torrera" scheme are handled; every other navigation goes
            // through to the browser unchanged.
            if (e.Uri != null && e.Uri.Scheme != null && e.Uri.Scheme.Equals("torrera"))
            {
                // 发起呼叫	
                if (e.Uri.Host.Equals("call"))
                {
                    e.Cancel = true;
                    string number = e.Uri.Query;
                    number = StringHandle.AnalysisCommon(number, "number=");

                    // An empty number leaves the link cancelled with no call started.
                    if (number != string.Empty && number.Length > 0)
                    {
                        // GB2312 URL encoding turns "8001 A" into "8001+A", and non-ASCII
                        // characters become %XX pairs of GB2312 bytes.
                        string encodedNumber = System.Web.HttpUtility.UrlEncode(number, Encoding.GetEncoding("GB2312"));
                        // These shared fields are reset before PrepareToMakeCall, so no
                        // scheduled-meeting flag or call type left by another page carries into
                        // this audio-video, call-only, non-anonymous call.
                        AppUIState.getIntance().CallType = UIDialType.AudioVideo;
                        AppUIState.getIntance().IsScheduledMeeetingControl = false;
                        AppUIState.getIntance().CallSessionMode = UICallSessionMode.CallOnly;
                        AppUIState.getIntance().mAnonymousCall = false;
                        AppUIState.getIntance().PrepareToMakeCall(encodedNumber, false);
                    }
                }
                else if (e.Uri.Host.Equals("log"))
                {
                    // Log links are cancelled, and their query text is written to this page's log.
                    e.Cancel = true;
                    if (e.Uri.Query != null)
                    {
                        log.Info(e.Uri.Query);
                    }
                }
            }
        }
        private string GetInviteMeetingUrl()
        {
            if (AppUIState.getIntance().Html5Urls.pcInviteMeetingUrl.Length != 0)
            {
                //防止浏览器缓存，增加随机数
                // Next(1000, 9999) gives 1000..9998, a four-digit value added so the browser does
                // not serve a cached page.
                int val = new Random().Next(1000, 9999);
				string queryParams = "?random=" + val + "&locale=" + Thread.CurrentThread.CurrentCulture.ToString() + "&userInEnterprise=" + (AppUIState.getIntance().UserInEnterprise == true ? "true" : "false");
                // The query string, '?' included, fills the {0} placeholder of the configured
                // template.
                return String.Format(AppUIState.getIntance().Html5Urls.pcInviteMeetingUrl, queryParams);
            }
            else
            {
                return string.Empty;
            }
        }

    }
}
