/*
 * Fills the form from AppUIState.ProxyInfo when it opens and turns the form back into a new
 * DBProxyInfo through ReadFields for both Test and Save. Each proxy kind has an enable flag,
 * stored as 1 or 0, beside its host and port. Test turns off its button and shows a loading line
 * until AppUIState answers. Save stores, applies and closes before raising YesClicked.
 */
using System;
using System.Windows;
using System.Windows.Input;
using NemoClient.View.PopupWindows;
using VellaLix.Service;
using VellaLix.Service.Types;

namespace NemoClient.View
{
    /// <summary>
    /// Proxy settings: HTTP, media (UDP) and SOCKS5 proxy, as kept in AppUIState.ProxyInfo
    /// (DBProxyInfo, stored as JSON through dbUpdateProxyInfo and read back by AppUIState at
    /// start). "Test" checks the SOCKS5 settings with validateSocksProxy; AppUIState answers with
    /// TestSuccess then EndLoading, or with OpenTestFeedbackWindow. "Save" stores and applies the
    /// settings and raises YesClicked (the settings page signs out so that the next sign-in runs
    /// through the proxy).
    /// </summary>
    public partial class ProxySetWindow : Window
    {
        public delegate void delYesClicked();
        public event delYesClicked YesClicked;

        public ProxySetWindow()
        {
            InitializeComponent();

            DBProxyInfo info = AppUIState.getIntance().ProxyInfo;
            // Flags are ints; 1 checks the box and any other value leaves it unchecked.
            cbHttpProxy.IsChecked = info.type == 1;
            tbHttpHost.Text = info.host;
            // Ports are shown as text; ReadFields parses them back.
            tbHttpPort.Text = info.port.ToString();
            cbMediaProxy.IsChecked = info.udpType == 1;
            tbMediaHost.Text = info.udpHost;
            tbMediaPort.Text = info.udpPort.ToString();
            cbSocks5Proxy.IsChecked = info.socks5Type == 1;
            tbSocks5Host.Text = info.socks5Host;
            tbSocks5Port.Text = info.socks5Port.ToString();
            cbAuth.IsChecked = info.authChecked == 1;
            tbUserName.Text = info.username;
            pbPassword.Password = info.password;
        }

        /// <summary>
        /// Reads the fields; returns null (and shows a hint) when a port is not a number.
        /// </summary>
        private DBProxyInfo ReadFields()
        {
            int httpPort, mediaPort, socks5Port;
            // All three ports must parse, even for a proxy left unchecked. "8080 " passes after
            // Trim, while "80a" or an empty field fails and nothing is tested or saved.
            if (!int.TryParse(tbHttpPort.Text.Trim(), out httpPort) ||
                !int.TryParse(tbMediaPort.Text.Trim(), out mediaPort) ||
                !int.TryParse(tbSocks5Port.Text.Trim(), out socks5Port))
            {
                tbErrorHint.Text = "A port must be a number.";
                return null;
            }
            // A good read clears any earlier hint.
            tbErrorHint.Text = string.Empty;

            DBProxyInfo info = new DBProxyInfo();
            // IsChecked is a nullable bool, so == true maps both false and null to 0.
            info.type = cbHttpProxy.IsChecked == true ? 1 : 0;
            info.host = tbHttpHost.Text.Trim();
            info.port = httpPort;
            info.udpType = cbMediaProxy.IsChecked == true ? 1 : 0;
            info.udpHost = tbMediaHost.Text.Trim();
            info.udpPort = mediaPort;
            info.socks5Type = cbSocks5Proxy.IsChecked == true ? 1 : 0;
            info.socks5Host = tbSocks5Host.Text.Trim();
            info.socks5Port = socks5Port;
            info.authChecked = cbAuth.IsChecked == true ? 1 : 0;
            // With authentication off, the user name and password are stored empty, so unchecking
            // the box clears them on save.
            info.username = info.authChecked == 1 ? tbUserName.Text.Trim() : string.Empty;
            info.password = info.authChecked == 1 ? pbPassword.Password : string.Empty;
            return info;
        }

        private void TestBtn_Click(object sender, RoutedEventArgs e)
        {
            DBProxyInfo info = ReadFields();
            if (info == null)
                return;
            // The old success line is hidden so it does not show during the new test. The button
            // stays off until EndLoading or OpenTestFeedbackWindow turns it on.
            tbTestSuccess.Visibility = Visibility.Collapsed;
            tbLoading.Visibility = Visibility.Visible;
            TestBtn.IsEnabled = false;
            // Only the SOCKS5 settings are tested, with the credentials from ReadFields, which are
            // empty when authentication is off.
            NemoServiceFactory.getNemoService().validateSocksProxy(info.socks5Host, info.socks5Port, info.username, info.password);
        }

        public void TestSuccess()
        {
            // Swaps the loading line for the success line; the Test button stays disabled.
            tbLoading.Visibility = Visibility.Collapsed;
            tbTestSuccess.Visibility = Visibility.Visible;
        }

        public void EndLoading()
        {
            tbLoading.Visibility = Visibility.Collapsed;
            tbTestSuccess.Visibility = Visibility.Collapsed;
            TestBtn.IsEnabled = true;
        }

        public void OpenTestFeedbackWindow(string msg)
        {
            // The form is reset before the modal feedback window opens; ShowDialog blocks until it
            // closes.
            EndLoading();
            ProxyTestFeedBack feedback = new ProxyTestFeedBack(msg);
            feedback.Owner = this;
            feedback.ShowDialog();
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            DBProxyInfo info = ReadFields();
            if (info == null)
                return;
            // The settings are stored as info.ToString(), then applied with CheckProxyConfig, then
            // the window is closed. YesClicked is raised last, after the window is gone.
            NemoServiceFactory.getNemoService().dbUpdateProxyInfo(info.ToString());
            AppUIState.getIntance().CheckProxyConfig();
            AppUIState.getIntance().CloseProxySetWindow();
            // With no subscriber, saving only stores and applies the settings.
            if (YesClicked != null)
                YesClicked();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseProxySetWindow();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs on every close, whether by Save, Cancel or the window itself.
            AppUIState.getIntance().SetMainWindowShadow(1);
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
