/*
 * A keypad window that sends DTMF tones during an active call. Each button click maps the button's
 * Tag to a key character and appends it to the on-screen display. The key is then sent through the
 * nemo service, using the active call session's index and the active layout's remote ID.
 * Backspace, Enter and Space are swallowed before they reach the buttons. Both the close button
 * and the window's Closed event tell AppUIState to close the window and re-enable the call window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text;
using NemoClient.ViewModel;
using VellaLix.Service;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// DTMFWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DTMFWindow : Window
    {
        private string mAllContent;

        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(DTMFWindow).Name);

        public DTMFWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marking these keys handled in the preview phase stops them from reaching the focused
        /// keypad button. Otherwise Space or Enter could click that button again and send another
        /// tone.
        /// </summary>
        private void DTMFWindow_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Return || e.Key == Key.Enter || e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Only the twelve tags below set a key. Any other tag leaves key empty, so nothing is
            // appended and an empty key goes to dialDtmf.
            var tag = (sender as Button).Tag as string;

            string key = string.Empty;

            switch (tag)
            {
                case "1":
                    key = "1";
                    break;
                case "2":
                    key = "2";
                    break;
                case "3":
                    key = "3";
                    break;
                case "4":
                    key = "4";
                    break;
                case "5":
                    key = "5";
                    break;
                case "6":
                    key = "6";
                    break;
                case "7":
                    key = "7";
                    break;
                case "8":
                    key = "8";
                    break;
                case "9":
                    key = "9";
                    break;
                case "0":
                    key = "0";
                    break;
                case "*":
                    key = "*";
                    break;
                case "#":
                    key = "#";
                    break;
            }

            // Trim strips surrounding whitespace from the current display before the new key is
            // appended.
            this.input.Content = new StringBuilder(this.input.Content.ToString().Trim()).Append(key);

            // This keeps the display at 14 characters at most. For example, "123456789012345" (15
            // characters) becomes "..." plus its last 11 characters, "...56789012345", which is 14
            // characters.
            if (this.input.Content.ToString().Length > 14)
            {
                this.input.Content = "..." + this.input.Content.ToString().Substring(this.input.Content.ToString().Length - 11);
            }
            // The display is updated before this check, so a digit still appears when there is no
            // call. The tone is only sent when both the session and the layout are present.
            if (DataManager.GetInstance().ActiveCallSession == null || DataManager.GetInstance().ActiveLayoutInfo == null)
            {
                log.Info($"error =========  ActiveCallSession : {DataManager.GetInstance().ActiveCallSession},ActiveLayoutInfo = {DataManager.GetInstance().ActiveLayoutInfo}");
                return;
            }
            if (DataManager.GetInstance().ActiveCallSession != null)
                NemoServiceFactory.getNemoService().dialDtmf(DataManager.GetInstance().ActiveCallSession.mCallIndex, DataManager.GetInstance().ActiveLayoutInfo.remoteID, key);
        }

        private void windows_close(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseDTMFWindow();
            AppUIState.getIntance().SetCallWindowEnableStatus(true);
        }

        private void DTMFWindow_OnClosed(object sender, System.EventArgs e)
        {
            AppUIState.getIntance().CloseDTMFWindow();
            AppUIState.getIntance().SetCallWindowEnableStatus(true);
        }
        /// <summary>
        /// 实现拖动窗口
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
