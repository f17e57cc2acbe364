/*
 * Builds the signed-in main window from reusable pages and shows one route at a time by switching
 * three panels. Web pages are made when first shown: the join, invite, host and live pages load
 * once, while the meeting list and calendar load again on every show. The local camera preview
 * runs only on the video settings panel, and mCameraStarted keeps it from being started or stopped
 * twice. It is released whenever the window hides or closes. Window_Closed releases the camera and
 * the web pages and signs out unless SetKitoutFlag was called first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;
using NemoClient.Locator;
using NemoClient.ViewModel;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// The main window after sign-in. Three routes (AppUIState.MainWindowLabel): the conferences
    /// page (contacts and the join / invite / host pages under ConfAddPage, the meeting list and
    /// calendar under ConfMeetingPage), the live-and-recordings page (FoldersPage) and the settings
    /// page (general settings, camera). AppUIState passes the service callbacks that concern these
    /// pages through the public on* methods. The title bar's close button hides the window to the
    /// tray; AppUIState closes it on sign-out or kick-out.
    /// </summary>
    public partial class MainWindow : Window
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MainWindow).Name);

        /// <summary>
        /// Public flags read by other code: mIsShow follows IsVisible, and mIsClosed turns true
        /// only in Window_Closed and never back.
        /// </summary>
        public bool mIsClosed = false;
        public bool mIsShow = false;
        private bool mIsKickout = false;

        /// <summary>
        /// ContactsPage and the general settings page live as long as the window, so callbacks can
        /// reach them even while another route is shown.
        /// </summary>
        private ContactsPage mContactsPage = new ContactsPage();
        private SettingsGeneralPage mSettingsGeneralPage = new SettingsGeneralPage();
        /// <summary>
        /// Web pages stay null until first shown. Null also marks a page dropped by
        /// OpenConferenceJoinWebBrowser or CleanFolersWeb, so the next show builds and loads a new
        /// one.
        /// </summary>
        private WebBorwerJoinConfPage mJoinConfPage = null;
        private WebBorwerLaunchConfPage mLaunchConfPage = null;
        private WebBorwerHostConfPage mHostConfPage = null;
        private WebBorwerAppointmentPage mAppointmentPage = null;
        private WebBorwerMySchedulePage mMySchedulePage = null;
        private WebBorwerCreateLivePage mCreateLivePage = null;
        /// <summary>
        /// True between StartLocalCamera and ReleaseLocalCamera; each checks it first, so repeated
        /// panel switches or visibility changes start and stop the camera only once.
        /// </summary>
        private bool mCameraStarted = false;

        public MainWindow()
        {
            InitializeComponent();
            // Bindings in the window's markup read the shared DataManager instance.
            this.DataContext = DataManager.GetInstance();
            this.Title = (string)Application.Current.FindResource("UserWindowTitle");
            tbTitle.Text = this.Title;

            // Sign-out chosen on the general settings page goes through OnLogoutClicked to
            // AppUIState.Logout.
            mSettingsGeneralPage.LogoutClicked += new SettingsGeneralPage.delLogoutClicked(OnLogoutClicked);
            SettingsFrame.Navigate(mSettingsGeneralPage);

            // ContactsPage loads the contact list itself when it is made.
            ShowConfPage(ConfPageRoute.ConfAddPage, mContactsPage);
        }

        #region routes

        /// <summary>
        /// Records the route in AppUIState.MainWindowLabel and shows exactly one of the three
        /// panels. The others are Collapsed, so they take no layout space, though their pages stay
        /// loaded.
        /// </summary>
        private void ShowRoute(MainWindowRoute route)
        {
            AppUIState.getIntance().MainWindowLabel = route;
            gridConferences.Visibility = route == MainWindowRoute.ConferencesPage ? Visibility.Visible : Visibility.Collapsed;
            FoldersFrame.Visibility = route == MainWindowRoute.FoldersPage ? Visibility.Visible : Visibility.Collapsed;
            gridSettings.Visibility = route == MainWindowRoute.SettingsPage ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ShowConferences()
        {
            ShowRoute(MainWindowRoute.ConferencesPage);
        }

        private void ShowConfPage(ConfPageRoute route, Page page)
        {
            ShowConferences();
            AppUIState.getIntance().ConfPageLabel = route;
            // Opening the meeting list or calendar clears DataManager's HaveNewConf flag.
            if (route == ConfPageRoute.ConfMeetingPage)
                DataManager.GetInstance().HaveNewConf = false;
            // Every conference sub-page shares ConfFrame, so showing one replaces the one on
            // screen.
            ConfFrame.Navigate(page);
        }

        private void ShowContacts()
        {
            ShowConfPage(ConfPageRoute.ConfAddPage, mContactsPage);
            // Init runs after navigation, on every contacts click, not only the first.
            mContactsPage.Init();
        }

        /// <summary>
        /// Shows the list of scheduled meetings (opened from the meeting reminder).
        /// </summary>
        public void ShowMeetingList()
        {
            AppUIState.getIntance().OpenMainControlWindow();
            // MeetingsBtn_Click does not use its arguments, so nulls are passed.
            MeetingsBtn_Click(null, null);
        }

        private void ConferencesBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowConferences();
        }

        private void ContactsBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowContacts();
        }

        private void JoinBtn_Click(object sender, RoutedEventArgs e)
        {
            // Made and loaded on first click only; later clicks show the same page as it was left.
            if (mJoinConfPage == null)
            {
                mJoinConfPage = new WebBorwerJoinConfPage();
                mJoinConfPage.OpenWebBrowser();
            }
            ShowConfPage(ConfPageRoute.ConfAddPage, mJoinConfPage);
        }

        private void InviteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (mLaunchConfPage == null)
            {
                mLaunchConfPage = new WebBorwerLaunchConfPage();
                mLaunchConfPage.OpenWebBrowser();
            }
            ShowConfPage(ConfPageRoute.ConfAddPage, mLaunchConfPage);
        }

        private void HostBtn_Click(object sender, RoutedEventArgs e)
        {
            if (mHostConfPage == null)
            {
                mHostConfPage = new WebBorwerHostConfPage();
                mHostConfPage.OpenWebBrowser();
            }
            ShowConfPage(ConfPageRoute.ConfAddPage, mHostConfPage);
        }

        private void MeetingsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reloaded each time, so meetings scheduled meanwhile are listed.
            if (mAppointmentPage == null)
                mAppointmentPage = new WebBorwerAppointmentPage();
            mAppointmentPage.OpenWebBrowser();
            ShowConfPage(ConfPageRoute.ConfMeetingPage, mAppointmentPage);
        }

        private void CalendarBtn_Click(object sender, RoutedEventArgs e)
        {
            if (mMySchedulePage == null)
                mMySchedulePage = new WebBorwerMySchedulePage();
            mMySchedulePage.OpenWebBrowser();
            ShowConfPage(ConfPageRoute.ConfMeetingPage, mMySchedulePage);
        }

        private void ScheduleMeetingBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().OpenScheduleMeetingWindow();
        }

        private void FoldersBtn_Click(object sender, RoutedEventArgs e)
        {
            // The live page goes into FoldersFrame only when it is made. The frame then keeps it
            // until CleanFolersWeb clears both.
            if (mCreateLivePage == null)
            {
                mCreateLivePage = new WebBorwerCreateLivePage();
                mCreateLivePage.OpenWebBrowser();
                FoldersFrame.Navigate(mCreateLivePage);
            }
            ShowRoute(MainWindowRoute.FoldersPage);
        }

        private void SettingsBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowRoute(MainWindowRoute.SettingsPage);
            // Entering settings always opens the general panel first, hiding the camera panel.
            GeneralSettingBtn_Click(null, null);
        }

        private void GeneralSettingBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetGereralPage;
            gridVideoSetting.Visibility = Visibility.Collapsed;
            SettingsFrame.Visibility = Visibility.Visible;
            // Reloads the stored settings into the page every time the panel opens.
            mSettingsGeneralPage.InitAppSettingsInfo();
        }

        private void VideoSettingBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetPageLabel = SetPageRoute.SetVideoPage;
            SettingsFrame.Visibility = Visibility.Collapsed;
            gridVideoSetting.Visibility = Visibility.Visible;
            // The camera list is rebuilt and the preview started on every visit; StartLocalCamera
            // does nothing if the preview already runs.
            UpdateCameraList();
            StartLocalCamera();
        }

        private void AecDebugBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().OpenAecDebugWindow();
        }

        private void GuideBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().OpenEnterpriseGuideWindow();
        }

        #endregion

        #region camera (settings)

        /// <summary>
        /// Fills the combo box with each camera's symbolicLink and selects the one stored in
        /// AppSettingsInfo.videoInID, else the first, else none (-1) when no camera is found. The
        /// handler is detached during the refill, so clearing and reselecting neither choose a
        /// device nor write the settings. Example: cameras A, B, C with B stored selects index 1;
        /// with D stored, index 0.
        /// </summary>
        private void UpdateCameraList()
        {
            MediaDevInfoManaged[] cameras = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_TYPE_CAMERA);
            string current = AppUIState.getIntance().AppSettingsInfo.videoInID;
            cbCameraList.SelectionChanged -= cbCameraList_SelectionChanged;
            cbCameraList.Items.Clear();
            int selected = cameras != null && cameras.Length > 0 ? 0 : -1;
            if (cameras != null)
            {
                for (int i = 0; i < cameras.Length; i++)
                {
                    cbCameraList.Items.Add(cameras[i].symbolicLink);
                    if (cameras[i].symbolicLink == current)
                        selected = i;
                }
            }
            cbCameraList.SelectedIndex = selected;
            cbCameraList.SelectionChanged += cbCameraList_SelectionChanged;
        }

        private void cbCameraList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string link = cbCameraList.SelectedItem as string;
            // A null or empty selection is ignored.
            if (string.IsNullOrEmpty(link))
                return;
            // The chosen camera is applied to the main capture, then stored in AppSettingsInfo and
            // written through dbUpdateAppSettings, so the same camera is selected again later.
            ChooseDevParamManaged param = new ChooseDevParamManaged();
            param.devType = MediaDevTypeManaged.MEDIA_DEV_TYPE_CAMERA;
            param.symbolicLink = link;
            param.vidCapOrdinal = VideoCaptureOrdinalManaged.CAPTURE_MAIN;
            NemoServiceFactory.getNemoService().ChooseMediaDev(param);
            AppUIState.getIntance().AppSettingsInfo.videoInID = link;
            NemoServiceFactory.getNemoService().dbUpdateAppSettings(AppUIState.getIntance().AppSettingsInfo);
        }

        private void StartLocalCamera()
        {
            if (mCameraStarted)
                return;
            // Capture is started on CAPTURE_MAIN, and the service's element for
            // LOCAL_CAMERA_ORDINAL is hosted in the preview.
            NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.CAPTURE_MAIN);
            ccCameraPreview.Content = NemoServiceFactory.getNemoService().getVideoElement4Camera(VideoCaptureOrdinalManaged.LOCAL_CAMERA_ORDINAL);
            mCameraStarted = true;
        }

        /// <summary>
        /// Stops the camera preview of the settings page (AppUIState calls it when that page is
        /// left).
        /// </summary>
        public void ReleaseLocalCamera()
        {
            if (!mCameraStarted)
                return;
            // The preview element is detached before the camera stops.
            ccCameraPreview.Content = null;
            NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.CAPTURE_MAIN);
            mCameraStarted = false;
        }

        public void onMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
        {
            // A camera change rebuilds the list only while the video panel is on screen; otherwise
            // the next VideoSettingBtn_Click rebuilds it.
            if (type == MediaDevTypeManaged.MEDIA_DEV_TYPE_CAMERA && gridVideoSetting.Visibility == Visibility.Visible)
                UpdateCameraList();
        }

        #endregion

        #region web pages

        /// <summary>
        /// The page addresses changed (onRestHtml5UrlChanged): the join page loads the new
        /// address now; the invite and host pages, unless one is on screen, are dropped and load
        /// it when next shown; the meeting list, calendar and live pages load it on every show.
        /// </summary>
        public void OpenConferenceJoinWebBrowser()
        {
            // The join page is reused when it exists and made when it does not; either way it
            // loads the new address now.
            if (mJoinConfPage == null)
                mJoinConfPage = new WebBorwerJoinConfPage();
            mJoinConfPage.OpenWebBrowser();

            // A page on screen is left in place and keeps its old address until something drops it
            // later.
            if (ConfFrame.Content != mLaunchConfPage && mLaunchConfPage != null)
            {
                mLaunchConfPage.CleanWebCache();
                mLaunchConfPage = null;
            }
            if (ConfFrame.Content != mHostConfPage && mHostConfPage != null)
            {
                mHostConfPage.CleanWebCache();
                mHostConfPage = null;
            }
        }

        /// <summary>
        /// Drops the live-and-recordings web page (AppUIState calls it when that page is left);
        /// it is loaded afresh when shown again.
        /// </summary>
        public void CleanFolersWeb()
        {
            if (mCreateLivePage != null)
            {
                mCreateLivePage.CleanWebCache();
                mCreateLivePage = null;
                // Clearing the frame releases the dropped page and leaves the panel empty until
                // FoldersBtn_Click builds a new one.
                FoldersFrame.Content = null;
            }
        }

        /// <summary>
        /// Used on close. Every existing page has its web cache cleaned, but only the live page is
        /// also set to null, through CleanFolersWeb.
        /// </summary>
        private void CleanAllWeb()
        {
            if (mJoinConfPage != null) mJoinConfPage.CleanWebCache();
            if (mLaunchConfPage != null) mLaunchConfPage.CleanWebCache();
            if (mHostConfPage != null) mHostConfPage.CleanWebCache();
            if (mAppointmentPage != null) mAppointmentPage.CleanWebCache();
            if (mMySchedulePage != null) mMySchedulePage.CleanWebCache();
            CleanFolersWeb();
        }

        #endregion

        #region service callbacks (through AppUIState)

        public void onUserProfileChanged(UserProfile userProfile)
        {
            tbUserName.Text = userProfile.displayName;
            // The guide button is shown only to users in an enterprise.
            GuideBtn.Visibility = AppUIState.getIntance().UserInEnterprise ? Visibility.Visible : Visibility.Collapsed;
            mContactsPage.onUserProfileChanged(userProfile);
            mSettingsGeneralPage.onUserProfileChanged(userProfile);
            // The settings page gets the new profile before it reloads its settings.
            mSettingsGeneralPage.InitAppSettingsInfo();
        }

        public void onCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults result)
        {
            // Only the first room of a successful, non-empty result is shown; an error or empty
            // list leaves the text unchanged.
            if (result == RestAPIResults.NoError && rooms != null && rooms.Count > 0)
                tbMeetingRoom.Text = "My meeting room: " + rooms[0].meetingNumber;
        }

        public void onCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            mContactsPage.onCallUrlInfo(urlInfo, result);
        }

        public void onEnterContactsEvent(EntContResponse enterpriseContacts, RestAPIResults result)
        {
            mContactsPage.onEnterContactsEvent(enterpriseContacts, result);
        }

        public void setServerConnected(bool bConnected)
        {
            // tbOffline shows while disconnected, and ContactsPage gets the same state.
            tbOffline.Visibility = bConnected ? Visibility.Collapsed : Visibility.Visible;
            mContactsPage.setServerConnected(bConnected);
        }

        public void onRestBindEmailResult(RestAPIResults result)
        {
            mSettingsGeneralPage.onRestBindEmailResult(result);
        }

        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            mSettingsGeneralPage.onRestCheckRegisterFormatResult(result);
        }

        public void onAccessServerValidateMailSuccessed()
        {
            mSettingsGeneralPage.onAccessServerValidateMailSuccessed();
            // Every email-verification window owned by this one closes once the mail is validated.
            foreach (Window owned in this.OwnedWindows)
            {
                if (owned is EmailVerifyWindow)
                    owned.Close();
            }
        }

        /// <summary>
        /// Result of the change-password window's request.
        /// </summary>
        public void onRestChangedPasswordResult(RestAPIResults result)
        {
            // Any result other than NoError keeps this failure message.
            string msg = "The password could not be changed.";
            if (result == RestAPIResults.NoError)
            {
                msg = "The password has been changed.";
                // AppUIState holds the new password now; the stored sign-in entry (used by
                // automatic sign-in) gets it too.
                UserLoginInfo userInfo = AppUIState.getIntance().LoginUserInfo;
                userInfo.Password = AppUIState.getIntance().LoginPassword;
                ViewModelLocator.Instance.LoginVM.updateUserList(userInfo);
            }
            // Both outcomes end in one notification, passed this window.
            AppUIState.getIntance().popupNotify(msg, this);
        }

        /// <summary>
        /// Set before AppUIState closes this window because the account was signed in elsewhere:
        /// the server session is gone then, so closing does not sign out.
        /// </summary>
        public void SetKitoutFlag(bool isKickout)
        {
            mIsKickout = isKickout;
        }

        #endregion

        private void OnLogoutClicked()
        {
            AppUIState.getIntance().Logout();
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // mIsShow follows IsVisible. When the window shows again, the preview restarts only if
            // the video settings panel was the one left open.
            mIsShow = this.IsVisible;
            // The camera preview runs only while it can be seen; a call started from here needs
            // the camera's video element for its own window.
            if (!this.IsVisible)
                ReleaseLocalCamera();
            else if (gridSettings.Visibility == Visibility.Visible && gridVideoSetting.Visibility == Visibility.Visible)
                StartLocalCamera();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Flags are set first, then the camera and web pages are released, then the sign-out
            // request is sent.
            mIsClosed = true;
            mIsShow = false;
            ReleaseLocalCamera();
            CleanAllWeb();
            // Sign-out uses the stored sign-in name and is skipped once SetKitoutFlag(true) was
            // called.
            if (!mIsKickout)
                NemoServiceFactory.getNemoService().restLogout(AppUIState.getIntance().LoginUserInfo.Name);
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            // Hidden to the tray; the tray icon shows it again.
            AppUIState.getIntance().ClientWindowStat = ClientWindowState.MainwindowHide;
            // Taskbar entry off, plus Hidden, so the window leaves the taskbar too;
            // Window_IsVisibleChanged then releases the camera.
            this.ShowInTaskbar = false;
            this.Visibility = Visibility.Hidden;
        }

        private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
