using System;
using System.Windows;
using System.Windows.Input;
using log4net;
using NemoClient.View.Common;
using VellaLix.Utils.http;

namespace NemoClient.View
{
    /// <summary>
    /// Plays a recording or live stream of the share center: the pages set
    /// AppUIState.ShareCenterUrl before opening this window, which loads it on each opening.
    /// </summary>
    public partial class ShareCenterPlayWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(ShareCenterPlayWindow).Name);

        public ShareCenterPlayWindow()
        {
            InitializeComponent();
            myWebBrowser.Navigating += WebBrowser_Navigating;
        }

        public void OpenWebBrowser()
        {
            string urlstring = AppUIState.getIntance().ShareCenterUrl;
            // Only an empty address is refused here. Any other text goes to Navigate, whose
            // exceptions are logged, and the window then stays blank.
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

        private void WebBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // The navigation is cancelled so the page stays loaded; only the query string reaches
            // the log.
            if (e.Uri != null && e.Uri.Scheme != null && e.Uri.Scheme.Equals("torrera") && e.Uri.Host.Equals("log"))
            {
                e.Cancel = true;
                if (e.Uri.Query != null)
                    log.Info(e.Uri.Query);
            }
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            myWebBrowser.Dispose();
            AppUIState.getIntance().CloseShareCenterPlayWindow();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove requires the left button to be down.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
