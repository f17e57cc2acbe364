using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using log4net;
using NemoClient.ViewModel;
using VellaLix.Utils.Common;

namespace NemoClient.View
{
    /// <summary>
    /// Result of a version check (AppUIState.updateVersionInfo): a newer version to download, a
    /// mandatory upgrade (UpgradeViewModel.State), or "already the latest version" for a check the
    /// user started. "Upgrade now" opens the download address in the browser; a mandatory upgrade
    /// then ends the program, since this version may no longer be used.
    /// </summary>
    public partial class UpgradeWindow : Window
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(UpgradeWindow).Name);

        public UpgradeWindow()
        {
            InitializeComponent();
            this.DataContext = new UpgradeViewModel();
        }

        private bool IsMandatory
        {
            get
            {
                return AppUIState.getIntance().MandatoryUpgrade ||
                    ((UpgradeViewModel)DataContext).State == UpgradeState.E_MANDATORY_UPGRADE;
            }
        }

        /// <summary>
        /// Fills the window from the last version check; called before each Show.
        /// </summary>
        public void Init()
        {
            string url = AppUIState.getIntance().LatestVersionUrl;
            tbVersion.Text = "Installed version: " + VersionUtil.getSoftwareVersion();
            if (string.IsNullOrEmpty(url))
            {
                tbMessage.Text = "You are using the latest version.";
                UpgradeBtn.Visibility = Visibility.Collapsed;
                LaterBtn.Content = "OK";
                LaterBtn.Visibility = Visibility.Visible;
            }
            else if (IsMandatory)
            {
                tbMessage.Text = string.Format("This version can no longer be used. Please upgrade to version {0}.",
                    AppUIState.getIntance().LatestVersionName);
                UpgradeBtn.Visibility = Visibility.Visible;
                LaterBtn.Content = "Exit";
                LaterBtn.Visibility = Visibility.Visible;
            }
            else
            {
                tbMessage.Text = string.Format("Version {0} is available.", AppUIState.getIntance().LatestVersionName);
                UpgradeBtn.Visibility = Visibility.Visible;
                LaterBtn.Content = "Later";
                LaterBtn.Visibility = Visibility.Visible;
            }
        }

        private void UpgradeBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(AppUIState.getIntance().LatestVersionUrl);
            }
            catch (Exception ex)
            {
                log.Warn("fail to open upgrade url " + ex.Message);
            }
            LaterBtn_Click(sender, e);
        }

        private void LaterBtn_Click(object sender, RoutedEventArgs e)
        {
            bool mandatory = IsMandatory && !string.IsNullOrEmpty(AppUIState.getIntance().LatestVersionUrl);
            AppUIState.getIntance().CloseUpgradeWindow();
            if (mandatory)
            {
                Application.Current.Shutdown();
            }
            else if (AppUIState.getIntance().mIsLoginSuccessed && AppUIState.getIntance().ClientWindowStat == ClientWindowState.Login)
            {
                // A sign-in that finished while this window was active left the main window closed.
                AppUIState.getIntance().OpenMainControlWindow();
            }
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
