using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using log4net;
using NemoClient.Locator;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using VellaLix.Service;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// Content-only session window: shows the content received from the far end (the SDK's
    /// video element for the content source, or the image frames of ContentRecvViewModel), the
    /// password prompt and the tool bar. The view model does the call work; this window holds the
    /// elements it looks up by name (layoutGrid, ContentToolBar).
    /// </summary>
    public partial class ContentRecvWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(ContentRecvWindow).Name);

        private const double TOOL_BAR_HEIGHT = 56;

        private DispatcherTimer mIncallTimer = new DispatcherTimer();
        private DateTime mConnectedTime;
        private bool mIsImageContent = true;

        public ContentRecvWindow()
        {
            InitializeComponent();
            // The view model reads its window for pop-up hints, the tool bar row and the screen
            // list, so it is handed over as soon as the window exists.
            VM.Window = this;

            mIncallTimer.Interval = TimeSpan.FromSeconds(1);
            mIncallTimer.Tick += (s, e) =>
            {
                tbTimer.Text = (DateTime.Now - mConnectedTime).ToString(@"hh\:mm\:ss");
            };
        }

        private ContentRecvViewModel VM
        {
            get { return DataContext as ContentRecvViewModel; }
        }

        /// <summary>
        /// Shows the window; a content-only session starts without its tool bar, which appears
        /// once the call is connected (ShowToolBar).
        /// </summary>
        public void Show(bool isHideToolBar)
        {
            ContentToolBar.Height = new GridLength(isHideToolBar ? 0 : TOOL_BAR_HEIGHT);
            Show();
        }

        public void ShowToolBar()
        {
            ContentToolBar.BeginAnimation(RowDefinition.HeightProperty, null);
            ContentToolBar.Height = new GridLength(TOOL_BAR_HEIGHT);
        }

        /// <summary>
        /// Call duration, counted from the moment the call is connected.
        /// </summary>
        public void StartTimer()
        {
            mConnectedTime = DateTime.Now;
            tbTimer.Text = "00:00:00";
            mIncallTimer.Start();
        }

        public void MinimizeWindow()
        {
            WindowState = WindowState.Minimized;
        }

        public void NormalWindow()
        {
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// While this side is sharing, the share buttons are disabled.
        /// </summary>
        public void DisableSharingStatus()
        {
            ContentNormalBtn.IsEnabled = false;
            screenCombo.IsEnabled = false;
        }

        public void EnableSharingStatus()
        {
            IsEnabled = true;
            ContentNormalBtn.IsEnabled = true;
            screenCombo.IsEnabled = true;
        }

        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            VM.onConfMgmtStateChanged(info);
        }

        /// <summary>
        /// A content-only session shows no participant list, so the roster is only logged.
        /// </summary>
        public void OnRosterChanged(RosterInfoManaged rosterInfo)
        {
            log.Info("OnRosterChanged in content-only session");
        }

        /// <summary>
        /// Content arriving as a video stream: the SDK's element for the content source is shown.
        /// An entry without a source id carries image content, shown from ContentImage.
        /// </summary>
        public void SetContentVideoResource(SDKLayoutInfoManaged contentInfo)
        {
            if (contentInfo == null || string.IsNullOrEmpty(contentInfo.dataSourceID))
            {
                SetContentImageResource();
                return;
            }

            FrameworkElement videoElement = NemoServiceFactory.getNemoService().getVideoElement(contentInfo.dataSourceID);
            if (videoElement == null)
            {
                log.Info("SetContentVideoResource: no video element for " + contentInfo.dataSourceID);
                return;
            }

            // The SDK hands out one element per source; it is taken from its former parent first.
            if (videoElement.Parent is Border && videoElement.Parent != contentBorder)
            {
                ((Border)videoElement.Parent).Child = null;
            }
            contentBorder.Child = videoElement;
            mIsImageContent = false;
        }

        /// <summary>
        /// Content arriving as image frames: the bound image is put back in place.
        /// </summary>
        public void SetContentImageResource()
        {
            if (mIsImageContent)
            {
                return;
            }
            contentBorder.Child = contentImage;
            mIsImageContent = true;
        }

        /// <summary>
        /// The screens that can be shared from this window; picking one shares it through the view
        /// model (shareContentExecute uses the same index order as the list).
        /// </summary>
        public void dealWithScreenList(ObservableCollection<ScreenInfo> screenList)
        {
            screenCombo.SelectionChanged -= screenCombo_SelectionChanged;
            screenCombo.ItemsSource = screenList;
            screenCombo.SelectedIndex = -1;
            screenCombo.SelectionChanged += screenCombo_SelectionChanged;
            screenCombo.Visibility = (screenList != null && screenList.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void screenCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (screenCombo.SelectedIndex >= 0)
            {
                VM.shareContentExecute(screenCombo.SelectedIndex);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            VM.LoadedCommand.Execute(this);
        }

        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            VM.Password = passwordBox.Password;
        }

        private void passwordBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                VM.ValidatePassword.Execute(null);
            }
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                BtnMainMax_Click(sender, e);
            }
            else
            {
                DragMove();
            }
        }

        private void BtnMainMin_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void BtnMainMax_Click(object sender, RoutedEventArgs e)
        {
            WindowState = (WindowState == WindowState.Maximized) ? WindowState.Normal : WindowState.Maximized;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            mIncallTimer.Stop();
            VM.CloseCaptionNotifyPopWin();
            // The session is over; the next content-only session starts with a fresh view model,
            // as the call window does with CallSessionVM.
            ViewModelLocator.Instance.ContentRecvVM = null;
        }
    }
}
