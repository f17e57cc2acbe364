/*
 * Runs the topmost, maximized window shown while content is shared, with a manager bar that slides
 * out of view after a while and back in while the mouse is over it. The constructor binds the
 * window to either the content-receive or the call-session view model, and Show and Window_Closed
 * hide and restore that same model's toolbar. A 100 ms System.Timers.Timer drives the bar
 * animation by marshalling each tick to the UI thread. Closing the window, including through the
 * stop-share button, stops the document-sharing send stream during an active call and closes the
 * related whiteboard, camera, media and annotation windows.
 */
namespace NemoClient.View
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using VellaLix.Service;
    using WinXYSDK;
    using Locator;
    using ViewModel;
    using log4net;

    public partial class ContentSendWindow : Window
    {
        //The timer for managerBar hiding and showing.
        System.Timers.Timer managerBarTimer;
        /// <summary>
        /// Counts timer ticks since the bar was last fully shown. At 100 ticks, about 10 seconds at
        /// the 100 ms interval, the bar starts sliding up.
        /// </summary>
        UInt32 managerBarTimerCnt = 0;
        /// <summary>
        /// Set by the MouseEnter and MouseLeave handlers and read inside the dispatched timer
        /// callback, so every access happens on the UI thread.
        /// </summary>
        private bool managerBarMouseIn = false;
        private static ILog log = LogManager.GetLogger(typeof(ContentSendWindow).Name);

        private static int DEFAULT_CLIENT_ID = 0;

        /// <summary>
        /// Chooses the view model in the constructor and decides which toolbar Show and
        /// Window_Closed hide and restore.
        /// </summary>
        private bool IsContentOnly;

        /// <summary>
        /// Sets DataContext and the toolbar Tag ("1" for content-only, "0" otherwise), and starts
        /// the bar timer at once, before the window is loaded.
        /// </summary>
        public ContentSendWindow(bool isContentOnly = false)
        {
            this.InitializeComponent();

            this.IsContentOnly = isContentOnly;
            if (isContentOnly)
            {
                uc_toolbar.Tag = "1";
                this.DataContext = ViewModelLocator.Instance.ContentRecvVM;
            }
            else
            {
                uc_toolbar.Tag = "0";
                this.DataContext = ViewModelLocator.Instance.CallSessionVM;
            }

            this.Topmost = true;

            this.managerBarTimer = new System.Timers.Timer();
            this.startManagerBarTimer();

            // The title changes only for the listed customer keys; for the TorreRa key or any
            // unlisted key the XAML title stays. FindResource throws if a listed key has no
            // matching resource.
            if (!AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().TorreRaCustomizedName))
            {
                if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().RENREDEXCustomizedName))
                {
                    this.Title = (string)Application.Current.FindResource("CUSTOM_RENREDEX_TITLE");
                }
                else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().LorleliaCustomizedName))
                {
                    this.Title = (string)Application.Current.FindResource("CUSTOM_LORLELIA_TITLE");
                }
                else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().ValsaZaCustomizedName))
                {
                    this.Title = (string)Application.Current.FindResource("CUSTOM_VALSAZA_TITLE");
                }
                else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().MitaRoCustomizedName))
                {
                    this.Title = (string)Application.Current.FindResource("CUSTOM_MITARO_TITLE");
                }
            }
        }

        /// <summary>
        /// Declared without override, so it hides Window.Show. The toolbar is hidden only when Show
        /// is called through a ContentSendWindow reference, and base.Show runs first so the window
        /// is up before the toolbar is hidden.
        /// </summary>
        public void Show()
        {
            base.Show();

            if (this.IsContentOnly)
            {
                ViewModelLocator.Instance.ContentRecvVM.HideToolBarWithAnimation();
            }
            else
            {
                ViewModelLocator.Instance.CallSessionVM.HideToolBarWithAnimation();
            }
        }

        //Stop sharing the media, whiteboard or the camera view right now.
        public void StopSending()
        {
            // A CallIndex of -1 means there is no active call, so the stream is left alone and
            // only a log line is written.
            if (AppUIState.getIntance().CallIndex != -1)
            {
                NemoServiceFactory.getNemoService().dualStreamStop(AppUIState.getIntance().CallIndex, DualStreamModeManaged.DUALSTREAM_MODE_DOC_SHARING, DualStreamTypeManaged.SEND_ONLY);
            }
            else
            {
                log.Info("StopSendingContentExecute invalid call index");
            }
        }

        //Start a timer for control the managerBar transit.
        private void startManagerBarTimer()
        {
            // Elapsed is raised on a thread-pool thread, which is why OnManagerBarEvent goes
            // through Dispatcher.Invoke. Calling this method a second time would add another
            // handler and double the animation steps.
            this.managerBarTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnManagerBarEvent);
            this.managerBarTimer.Interval = 100;
            this.managerBarTimer.AutoReset = true;
            this.managerBarTimer.Enabled = true;
            this.managerBarTimer.Start();
        }

        private void OnManagerBarEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            // Invoke runs the margin and counter updates on the UI thread and blocks the timer
            // thread until they finish.
            Dispatcher.Invoke(new Action(() =>
            {
                if (this.managerBarMouseIn)
                {
                    Thickness margin = this.ManagerBar.Margin;
                    // Shows the bar by 28 units per tick. From -86 the top goes -58, -30, -2, then
                    // 26, which overshoots, so it is pinned to 10 and the counter is reset. A top
                    // of 0 or more only resets the counter, which keeps the bar shown while the
                    // mouse stays over it.
                    if (margin.Top < 0)
                    {
                        margin.Top += 28;
                        if (margin.Top > 0)
                        {
                            margin.Top = 10;
                            this.managerBarTimerCnt = 0;
                        }
                        this.ManagerBar.Margin = margin;
                    }
                    else
                    {
                        this.managerBarTimerCnt = 0;
                    }
                }

                // After 100 ticks without a reset, the bar rises 14 units per tick and the toolbar
                // popups are closed at each step. From 10 the top goes -4, -18 … -74, then -88 is
                // clamped to -86. If the mouse comes in while the counter is past 100, both
                // branches run in one tick, for a net move of 14 toward shown.
                if (this.managerBarTimerCnt >= 100)
                {
                    Thickness margin = this.ManagerBar.Margin;
                    if (margin.Top > -86)
                    {
                        this.uc_toolbar.HidePop();
                        margin.Top -= 14;
                        if (margin.Top < -86)
                        {
                            margin.Top = -86;
                        }
                        this.ManagerBar.Margin = margin;
                    }
                    else
                    {
                        // The bar is fully hidden, and returning here skips the increment, so the
                        // counter stops at its current value instead of growing without limit.
                        return;
                    }
                }

                ++this.managerBarTimerCnt;
            }));
        }

        private void BtnStopShare_Click(object sender, RoutedEventArgs e)
        {
            log.Info("StopSendingContentExecute");

            // StopSending stops the stream here, and Close then raises Window_Closed, which runs
            // the full teardown.
            this.StopSending();

            this.Close();
        }

        private void ManagerBar_MouseEnter(object sender, RoutedEventArgs e)
        {
            this.managerBarMouseIn = true;
        }

        private void ManagerBar_MouseLeave(object sender, RoutedEventArgs e)
        {
            this.managerBarMouseIn = false;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Resets curCategory on the call-session view model even in content-only mode.
            ViewModelLocator.Instance.CallSessionVM.curCategory = -1;

            // The whiteboard, camera and media windows and the screen capture are closed only
            // during a call, while the content-send and annotation windows below are closed either
            // way.
            if (AppUIState.getIntance().CallIndex != -1)
            {
                AppUIState.getIntance().CloseWhiteboardWindow();

                AppUIState.getIntance().CloseShareCameraWindow();

                AppUIState.getIntance().CloseShareMediaWindow();

                NemoServiceFactory.getNemoService().stopScreenCapture();

                NemoServiceFactory.getNemoService().dualStreamStop(AppUIState.getIntance().CallIndex, DualStreamModeManaged.DUALSTREAM_MODE_DOC_SHARING, DualStreamTypeManaged.SEND_ONLY);
            }
            else
            {
                log.Info("StopSendingContentExecute invalid call index");
            }

            // Without this stop the timer would keep dispatching margin updates to the closed
            // window.
            this.managerBarTimer.Stop();

            AppUIState.getIntance().CloseContentSendWindow();

            AppUIState.getIntance().CloseAnnotationWindow();

            // Restores the toolbar of whichever view model the constructor chose.
            if (this.IsContentOnly)
            {
                ViewModelLocator.Instance.ContentRecvVM.ShowToolBarWithAnimation();
            }
            else
            {
                ViewModelLocator.Instance.CallSessionVM.ShowToolBarWithAnimation();
            }
        }

        private void BtnAnnotationBoard_Click(object sender, RoutedEventArgs e)
        {
            log.Info("BtnAnnotationBoard_Click");
            AppUIState uiState = AppUIState.getIntance();

            // A visible annotation window means annotation is already running, so the button
            // toggles its toolbar instead of starting a new session.
            if (uiState.AnnotationWindow.Visibility == Visibility.Visible)
            {
                uiState.AnnotationWindow.SwithToolbar();
            }
            else
            {
                uiState.StartAnnotation();
            }
        }

        /// <summary>
        /// Places the window on the rectangle held by DataManager. It is minimized first so that
        /// Left and Top can move it, then maximized there. The state check is always true right
        /// after minimizing, so the window always ends maximized.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            System.Drawing.Rectangle rect = DataManager.GetInstance().Rect;
            this.WindowState = System.Windows.WindowState.Minimized;
            this.Left = rect.Left;
            this.Top = rect.Top;
            if (this.WindowState != System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Maximized;
            }
        }

        /// <summary>
        /// Same minimize, move, maximize sequence as Window_Loaded, for moving the open window to a
        /// given rectangle.
        /// </summary>
        public void SetLocation(System.Drawing.Rectangle rect)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
            this.Left = rect.Left;
            this.Top = rect.Top;
            if (this.WindowState != System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Maximized;
            }
        }
    }
}
