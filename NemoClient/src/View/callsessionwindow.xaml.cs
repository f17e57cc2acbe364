/*
 * Code-behind for the call window. Almost every public method passes its call straight to the
 * CallSessionVM held by ViewModelLocator, so call state lives in that view model and not in the
 * window. The window itself handles clicks, drags, resize rectangles and password entry. It also
 * computes the on-screen rectangle of the received content cell; whenever the window moves or that
 * cell resizes, the rectangle is recomputed so a visible annotation window stays placed over it.
 * The constructor hands the window to the view model, and Unloaded sets the locator's
 * CallSessionVM to null.
 */
using log4net;
using NemoClient.Locator;
using NemoClient.ViewModel;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace NemoClient.View
{
    /// <summary>
    /// CallSessionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CallSessionWindow
    {
        /// <summary>
        /// Logger named after the class's short name; in this class only GetContentWindowRect
        /// writes to it.
        /// </summary>
        private static ILog log = LogManager.GetLogger((typeof(CallSessionWindow).Name));

        /// <summary>
        /// The content cell the view model drew last; GetContentWindowRect gives an empty rect
        /// while there is none.
        /// </summary>
        Border mContentRecvViewBorder
        {
            // Read from the locator on every access rather than cached, so it always reflects
            // whichever view model the locator currently holds.
            get { return ViewModelLocator.Instance.CallSessionVM.mContentRecvViewBorder; }
        }


        public CallSessionWindow()
        {
            // Runs before the handover so the named XAML elements (windowTopBar, pop_more,
            // passwordBox) already exist when the window is passed on.
            InitializeComponent();
            // Handed over at once, not on Loaded: AppUIState fills the window (onCalling,
            // onIncomingCallUrlInfo, onValidatPassword) right after Show, before Loaded is raised.
            ViewModelLocator.Instance.CallSessionVM.LoadedCommand.Execute(this);
        }   
        
        /// <summary>
        /// 清空视频布局界面
        /// </summary>
        public void InitClearLayout()
        {
            ViewModelLocator.Instance.CallSessionVM.InitClearLayout();
        }

        public void ShowToolBar()
        {
            ViewModelLocator.Instance.CallSessionVM.ShowToolBar();
        }

        /// <summary>
        /// 通话时长进行计时
        /// </summary>
        public void StartTimer()
        {
            ViewModelLocator.Instance.CallSessionVM.StartTimer();
        }



        /// <summary>
        /// 如果通话窗口最小化，正常显示出来。主要服务于线路断开重连后，正常显示通话窗口
        /// </summary>
        public void NormalWindow()
        {
            // Does nothing unless the window is minimized; a normal or maximized window keeps its
            // state and top bar.
            if (WindowState == WindowState.Minimized)
            {
                // The title-bar row is set back to 30 units before the window state is restored.
                this.windowTopBar.Height = new GridLength(30);
                this.WindowState = WindowState.Normal;
            }
        }



        public void EnableSharingStatus()
        {
            ViewModelLocator.Instance.CallSessionVM.EnableSharingStatus();
        }
        public void SetWindowEnableStatus(bool isEnable)
        {
            ViewModelLocator.Instance.CallSessionVM.SetWindowEnableStatus(isEnable);
        }
     

        /// <summary>
        /// 视频布局模式转换对应工具条。
        /// </summary>
        public void LayoutModeChanged()
        {
            ViewModelLocator.Instance.CallSessionVM.LayoutModeChanged();
        }



        public bool IsCameraOn()
        {
            // The camera counts as on when the close-camera control is visible, that is, when
            // there is a camera to close.
            return (ViewModelLocator.Instance.CallSessionVM.CloseCameraVisible == Visibility.Visible);
        }

        /// <summary>
        /// isStart：true 启动录像，false结束录像。
        /// </summary>
        /// <param name="isStart"></param>
        public void RecordControl(bool isStart)
        {
            ViewModelLocator.Instance.CallSessionVM.RecordControl(isStart);
        }


        /// <summary>
        /// 显示发送视频表示当前是否辅流会议：true 辅流开启
        /// </summary>
        public void SetContentSendLayout(bool isContentSend)
        {
            ViewModelLocator.Instance.CallSessionVM.SetContentSendLayout(isContentSend);
        }

        public void MinimizeWindow()
        {
            ViewModelLocator.Instance.CallSessionVM.MinimizeWindow();
        }
        public void DisableSharingStatus()
        {
            ViewModelLocator.Instance.CallSessionVM.DisableSharingStatus();
        }


        /// <summary>
        /// These callbacks hand SDK and REST results to the view model unchanged; the window adds
        /// no state of its own on this path.
        /// </summary>
        public void onHoldMedia(int callIndex, bool onHold)
        {
            ViewModelLocator.Instance.CallSessionVM.onHoldMedia(callIndex, onHold);
        }

        public void OnRosterChanged(WinXYSDK.RosterInfoManaged rosterInfo)
        {
            ViewModelLocator.Instance.CallSessionVM.OnRosterChanged(rosterInfo);
        }

        public void onIMNotification(WinXYSDK.IMNotificationManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onIMNotification(info);
        }

        public void OnCaptionNotify(CaptionNotify caption)
        {
            ViewModelLocator.Instance.CallSessionVM.OnCaptionNotify(caption);
        }

        public void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result)
        {
            ViewModelLocator.Instance.CallSessionVM.onRestRecordAuthResult(recordAuthor, result);
        }

        public void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result)
        {
            ViewModelLocator.Instance.CallSessionVM.onRestChargeStorageResult(chargeStorage, result);
        }

        public void onRecordingStateChanged(WinXYSDK.RecordStateChangedManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onRecordingStateChanged(info);
        }

        public void onRecordingStateNotification(WinXYSDK.RecordStateNotifyManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onRecordingStateNotification(info);
        }

        public void onIncomingCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            ViewModelLocator.Instance.CallSessionVM.onIncomingCallUrlInfo(urlInfo, result);
        }

        
        public void onCalling(int callIndex, DeviceInfo target)
        {
            ViewModelLocator.Instance.CallSessionVM.onCalling(callIndex, target);
        }

        public void onCallConnected(int callIndex, string vcNumber, DeviceInfo target)
        {
            ViewModelLocator.Instance.CallSessionVM.onCallConnected(callIndex, vcNumber, target);
        }

        public void onCallUrlInfo(CallUrlInfoResponse info, RestAPIResults err)
        {
            ViewModelLocator.Instance.CallSessionVM.onCallUrlInfo(info, err);
        }

        
        public void onCallEventReport(WinXYSDK.CallEventReportInfoManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onCallEventReport(info);
        }

        public void onConfMgmtStateChanged(WinXYSDK.ConfMgmtInfoManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onConfMgmtStateChanged(info);
        }

        public void onVideoLayoutChanged(WinXYSDK.LayoutChangedInfoManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onVideoLayoutChanged(info);
        }


        private void IncallTime_MouseRightDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click opens the statistics window; single clicks are ignored.
            if (e.ClickCount == 2)
            {
                AppUIState.getIntance().ShowStatisticsWindow();
            }
        }
        private void IncallTitle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // Opens a different window from the time field's right double-click: the call
                // statistics window rather than the statistics window.
                AppUIState.getIntance().OpenCallStatisticWindow();
            }
        }
        private void openBoard(object sender, RoutedEventArgs e)
        {
            // The "more" popup is closed first so it does not stay open over the window that opens
            // next.
            pop_more.IsOpen = false;
            AppUIState.getIntance().OpenDTMFBoardWindow();
        }

        private void IncallTime_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // Sets the flag in DataManager, asks the service to mark an AE dump, then shows
                // the "AEDumperMark" resource text as a notification for 6 * 1000 = 6000 ms.
                DataManager.GetInstance().IsAEDump = true;
                NemoServiceFactory.getNemoService().markAEDumper();
                string msg = (string)(App.Current.FindResource("AEDumperMark"));
                AppUIState.getIntance().popupNotify(msg, this, 250, 6 * 1000);
            }
        }

        private void openFeccOp(object sender, RoutedEventArgs e)
        {
            pop_more.IsOpen = false;
            AppUIState.getIntance().OpenFECCWindow();
        }

        private void OnContentRecvViewChanged()
        {
            // The rectangle is recomputed only while the annotation window is visible; a hidden
            // annotation window is left as it is.
            if(AppUIState.getIntance().AnnotationWindow.Visibility == Visibility.Visible)
            {
                Rect contentWndRect = GetContentWindowRect();
                AppUIState.getIntance().AnnotationWindow.SetWindowSize(contentWndRect);
            }
        }


        public Rect GetContentWindowRect()
        {
            // Returned unchanged, with zero size at the origin, when there is no content cell or
            // when any step below throws.
            Rect contentRect = new Rect(0, 0, 0, 0);

            try
            {
                if (mContentRecvViewBorder != null)
                {
                    //转换相对坐标
                    Point point = mContentRecvViewBorder.PointToScreen(new Point(0, 0));
                    PresentationSource source = PresentationSource.FromVisual(this);
                    // Converts device pixels to device-independent units, e.g. at 150% scaling a
                    // screen point (300, 150) becomes (200, 100); ActualWidth and ActualHeight are
                    // already in those units, so they are copied as they are.
                    Point p = source.CompositionTarget.TransformFromDevice.Transform(point);

                    contentRect.X = p.X;
                    contentRect.Y = p.Y;
                    contentRect.Width = mContentRecvViewBorder.ActualWidth;
                    contentRect.Height = mContentRecvViewBorder.ActualHeight;
                }
            }
            catch (Exception e)
            {
                // Only the message and stack trace are logged; the caller still gets a rectangle,
                // possibly empty or only partly filled.
                log.Error(e.Message);
                log.Error(e.StackTrace);
            }

            return contentRect;
        }


        /// <summary>
        /// The window draws its own title bar, so dragging it moves the window.
        /// </summary>
        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be held down, and requiring a single click keeps a
            // double-click on the title bar from starting a drag.
            if (e.ClickCount == 1 && e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// The edge rectangles resize the window through the view model's resize commands.
        /// </summary>
        private void ResizeRect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the event args are passed, not the sender, so the view model works out which
            // edge is being dragged from e.
            ViewModelLocator.Instance.CallSessionVM.Resize.Execute(e);
        }

        private void ResizeRect_MouseMove(object sender, MouseEventArgs e)
        {
            ViewModelLocator.Instance.CallSessionVM.DisplayResizeCursor.Execute(e);
        }

        private void ResizeRect_MouseLeave(object sender, MouseEventArgs e)
        {
            ViewModelLocator.Instance.CallSessionVM.ResetCursor.Execute(e);
        }

        /// <summary>
        /// Enter sends the meeting password the call asks for.
        /// </summary>
        private void passwordBox_KeyDown(object sender, KeyEventArgs e)
        {
            // PasswordBox.Password cannot be bound, so on Enter the text is copied into the view
            // model by hand, validation runs, and the box is cleared so a retry starts empty.
            if (e.Key == Key.Enter)
            {
                ViewModelLocator.Instance.CallSessionVM.Password = passwordBox.Password;
                ViewModelLocator.Instance.CallSessionVM.ValidatePassword.Execute(null);
                passwordBox.Clear();
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clears the shared view model when the window unloads; a window opened later depends
            // on the locator supplying a view model again.
            ViewModelLocator.Instance.CallSessionVM = null;
        }

        private void CallSessionWindow_LocationChanged(object sender, EventArgs e)
        {
            // Moving the window moves the content cell on screen, so the annotation window's
            // rectangle is refreshed.
            OnContentRecvViewChanged();
        }

        private void ContentBdVideoCell_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A change in the content cell's size (for example after a layout switch or a window
            // resize) also refreshes the annotation window's rectangle.
            OnContentRecvViewChanged();
        }
    }
}
