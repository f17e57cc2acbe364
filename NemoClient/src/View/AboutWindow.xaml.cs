using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using log4net;
using NemoClient.Locator;
using VellaLix.Service;
using VellaLix.Utils.Common;

namespace NemoClient.View
{
    /// <summary>
    /// About box: product title, software version and the client download address that the server
    /// configuration sets on ViewModelLocator.AboutVM. "Check for updates" asks the server for the
    /// latest version; the answer opens the upgrade window (AppUIState.updateVersionInfo).
    /// </summary>
    public partial class AboutWindow : Window
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AboutWindow).Name);

        public AboutWindow()
        {
            InitializeComponent();
            tbProductName.Text = (string)Application.Current.FindResource("UserWindowTitle");
            tbVersion.Text = "Version " + VersionUtil.getSoftwareVersion();
        }

        private void DownloadLink_Click(object sender, RoutedEventArgs e)
        {
            string url = ViewModelLocator.Instance.AboutVM.ClientDownloadUrl;
            if (string.IsNullOrEmpty(url))
                return;
            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                log.Warn("fail to open download url " + ex.Message);
            }
        }

        private void CheckUpdateBtn_Click(object sender, RoutedEventArgs e)
        {
            NemoServiceFactory.getNemoService().restGetLatestVersion("desktop_pc");
            this.Close();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
