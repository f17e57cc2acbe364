/*
 * Lets the user view and change the server address the client connects to. The constructor fills
 * the text box from the stored address. Unless the version spec is "private", it also shows the
 * built-in host as a hint and keeps the reset button visible. Confirming trims the entry, saves
 * it, applies it to the running service and then reinitializes the login window before closing.
 * Cancel and close leave everything unchanged.
 */
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// serverSetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ServerSetWindow : Window
    {
        private string mServerAddress;

        public ServerSetWindow()
        {
            InitializeComponent();
            // Binding the window to itself lets the XAML reach the ServerAddress property.
            this.DataContext = this;

            this.tbServerAddress.Text = VellaLix.Service.NemoServiceFactory.getNemoService().dbGetServerAddress();
            // The "private" spec gets no hint text and no reset button, so it offers no built-in
            // host to fall back to.
            if (NemoClient.View.Utils.AppUtils.getVersionSpec().Equals("private"))
            {
                this.tbServerHint.Text = "";
            }
            else
            {
                this.tbServerHint.Text = VellaLix.Module.RestAPI.GlobalDefs.ServerHost;
            }
            if (NemoClient.View.Utils.AppUtils.getVersionSpec().Equals("private"))
            {
                this.btn_reset_default.Visibility = System.Windows.Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Recomputed on every read from the version spec, overwriting mServerAddress each time:
        /// empty for "private", otherwise a fixed host name.
        /// </summary>
        public string ServerAddress
        {
            get
            {
                if (NemoClient.View.Utils.AppUtils.getVersionSpec().Equals("private"))
                {
                    mServerAddress = string.Empty;
                }
                else
                {
                    mServerAddress = "www.videoconf.example";
                }
                return mServerAddress;
            }
        }

        private void TitleBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void EnsureBtn_click(object sender, RoutedEventArgs e)
        {
            // Trimmed so stray spaces around a pasted address are neither saved nor used.
            string serverAddress = this.tbServerAddress.Text.Trim();
            // The address is saved through the service's db call first, then set on the live
            // service.
            VellaLix.Service.NemoServiceFactory.getNemoService().dbUpdateServerAddress(serverAddress);
            VellaLix.Service.NemoServiceFactory.getNemoService().setServerAddress(serverAddress);
            // Runs after both updates, so anything InitLoginWindow reads from the service already
            // sees the new address.
            AppUIState.getIntance().LoginWindow.InitLoginWindow();
            this.Close();
        }

        private void RestoreBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only refills the text box; nothing is saved until the confirm button is pressed.
            this.tbServerAddress.Text = VellaLix.Module.RestAPI.GlobalDefs.ServerHost;
        }



        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
