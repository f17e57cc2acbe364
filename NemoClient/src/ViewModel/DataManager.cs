using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using NemoClient.Common;
using NemoClient.View.Utils;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using WinXYSDK;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// The client's data hub: the calls in progress, the switches the server sends for the user
    /// interface, the user's choices for the next call, and the state of the registration form.
    /// One instance, shared by every window; its properties raise PropertyChanged so windows can
    /// bind to them.
    /// </summary>
    public class DataManager : ViewModelBase
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(DataManager).Name);
        private static DataManager gInstance;
        private static readonly object lockObj = new object();

        private DataManager()
        {
        }

        public static DataManager GetInstance()
        {
            if (gInstance == null)
            {
                lock (lockObj)
                {
                    if (gInstance == null)
                        gInstance = new DataManager();
                }
            }
            return gInstance;
        }

        /// <summary>
        /// A file of the local media-sharing play list.
        /// </summary>
        public class MediaFileInfo : ViewModelBase
        {
            private string mCurPlaying = string.Empty;

            public string mSafeFileName { get; set; }

            public string mFilePath { get; set; }

            /// <summary>
            /// "playing" for the file being played, otherwise empty.
            /// </summary>
            public string CurPlaying
            {
                get { return mCurPlaying; }
                set { Set(ref mCurPlaying, value); }
            }
        }

        /// <summary>
        /// Call settings of this device; the server's device configuration and the settings page
        /// change them.
        /// </summary>
        public class ClientConfig
        {
            public bool enableAutoAnswer = false;
            public bool enableNotDisturbIncall = false;
            public bool enableWhiteboard = true;
        }

        #region calls

        private CallSession mActiveCallSession = null;
        private CallSession mIncomingCallSession = null;
        private SDKLayoutInfoManaged mActiveLayoutInfo = null;
        private CallUrlInfoResponse mCallUrlInfo = null;
        private string mChairmanUri = string.Empty;
        private string mCallNumber = string.Empty;
        private bool mInCallMicMute = false;
        private bool mInCallVideoMute = false;
        private bool mIsLayoutIsGalleryMode = false;
        private bool mIsLocalParallelSession = false;
        private bool mSharingLocalContent = false;
        private bool mIsAEDump = false;
        private UILayoutContentRecvMode mContentRecvLayoutMode = UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY;
        private BitmapImage mIncomingDeviceImage = null;
        private System.Drawing.Rectangle mRect = System.Drawing.Rectangle.Empty;
        private ObservableCollection<MediaFileInfo> mMediaFilePlayList = new ObservableCollection<MediaFileInfo>();
        private Visibility mShowRecordTip = Visibility.Visible;
        private string mAEDumperUploadPath = null;

        /// <summary>
        /// The connected call; null when there is none.
        /// </summary>
        public CallSession ActiveCallSession
        {
            get { return mActiveCallSession; }
            set { Set(ref mActiveCallSession, value); }
        }

        /// <summary>
        /// The last call invitation received.
        /// </summary>
        public CallSession IncomingCallSession
        {
            get { return mIncomingCallSession; }
            set { Set(ref mIncomingCallSession, value); }
        }

        /// <summary>
        /// The layout cell of the participant the far-end camera and DTMF keys go to.
        /// </summary>
        public SDKLayoutInfoManaged ActiveLayoutInfo
        {
            get { return mActiveLayoutInfo; }
            set { Set(ref mActiveLayoutInfo, value); }
        }

        /// <summary>
        /// What the number being called resolved to; its aliases go with the call.
        /// </summary>
        public CallUrlInfoResponse CallUrlInfo
        {
            get { return mCallUrlInfo; }
            set { Set(ref mCallUrlInfo, value); }
        }

        public string ChairmanUri
        {
            get { return mChairmanUri; }
            set { Set(ref mChairmanUri, value); }
        }

        /// <summary>
        /// The number to call, as given by a link or the join page.
        /// </summary>
        public string callNumber
        {
            get { return mCallNumber; }
            set { Set(ref mCallNumber, value); }
        }

        /// <summary>
        /// Join the next call with the microphone muted.
        /// </summary>
        public bool InCallMicMute
        {
            get { return mInCallMicMute; }
            set { Set(ref mInCallMicMute, value); }
        }

        /// <summary>
        /// Join the next call with the camera off.
        /// </summary>
        public bool InCallVideoMute
        {
            get { return mInCallVideoMute; }
            set { Set(ref mInCallVideoMute, value); }
        }

        /// <summary>
        /// True when this computer has no camera.
        /// </summary>
        public bool NoCameraAvailable
        {
            get
            {
                MediaDevInfoManaged[] cameras = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_TYPE_CAMERA);
                return cameras == null || cameras.Length == 0;
            }
        }

        public bool IsLayoutIsGalleryMode
        {
            get { return mIsLayoutIsGalleryMode; }
            set { Set(ref mIsLayoutIsGalleryMode, value); }
        }

        public bool IsLocalParallelSession
        {
            get { return mIsLocalParallelSession; }
            set { Set(ref mIsLocalParallelSession, value); }
        }

        /// <summary>
        /// True while this client sends content.
        /// </summary>
        public bool SharingLocalContent
        {
            get { return mSharingLocalContent; }
            set { Set(ref mSharingLocalContent, value); }
        }

        /// <summary>
        /// True once an echo-canceller dump was marked in this call.
        /// </summary>
        public bool IsAEDump
        {
            get { return mIsAEDump; }
            set { Set(ref mIsAEDump, value); }
        }

        public UILayoutContentRecvMode ContentRecvLayoutMode
        {
            get { return mContentRecvLayoutMode; }
            set { Set(ref mContentRecvLayoutMode, value); }
        }

        /// <summary>
        /// The caller's picture for the incoming-call prompt.
        /// </summary>
        public BitmapImage IncomingDeviceImage
        {
            get
            {
                if (mIncomingDeviceImage == null)
                    mIncomingDeviceImage = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
                return mIncomingDeviceImage;
            }
            set { Set(ref mIncomingDeviceImage, value); }
        }

        /// <summary>
        /// The screen rectangle being shared.
        /// </summary>
        public System.Drawing.Rectangle Rect
        {
            get { return mRect; }
            set { Set(ref mRect, value); }
        }

        public ObservableCollection<MediaFileInfo> MediaFilePlayList
        {
            get { return mMediaFilePlayList; }
            set { Set(ref mMediaFilePlayList, value ?? new ObservableCollection<MediaFileInfo>()); }
        }

        /// <summary>
        /// Whether the recording time is shown while a call is recorded.
        /// </summary>
        public Visibility ShowRecordTip
        {
            get { return mShowRecordTip; }
            set { Set(ref mShowRecordTip, value); }
        }

        /// <summary>
        /// Folder of the echo-canceller dumps to upload.
        /// </summary>
        public string AEDumperUploadPath
        {
            get
            {
                if (mAEDumperUploadPath == null)
                    mAEDumperUploadPath = AppPathUtils.GetAppDataPath() + "\\AEDumperUpload";
                return mAEDumperUploadPath;
            }
            set { Set(ref mAEDumperUploadPath, value); }
        }

        /// <summary>
        /// Handles what a number resolved to, for a call placed from the sign-in window, the main
        /// window or the contacts page: the resolved party becomes the selected device, and the
        /// call is placed, to a meeting room after its password check; for meeting control the
        /// meeting's control page opens instead. A failed lookup is reported to the user.
        /// </summary>
        public void onCallUrlInfo(CallUrlInfoResponse urlInfo, UIDialType dialType, RestAPIResults result)
        {
            AppUIState uiState = AppUIState.getIntance();
            if (result != RestAPIResults.NoError || urlInfo == null || string.IsNullOrEmpty(urlInfo.callUrl))
            {
                log.Warn("onCallUrlInfo failed, result: " + result + ", urlInfo: " + (urlInfo == null ? "null" : urlInfo.ToString()));
                if (uiState.mAnonymousLogin)
                    uiState.SetAnonymousCallErrorHint(false);
                else
                    uiState.popupNotify((string)Application.Current.FindResource("DefaultErrorTip"), uiState.MainControlWindow);
                return;
            }

            CallUrlInfo = urlInfo;

            // Hosting a meeting from a web page: the meeting's control page opens, no call is made.
            if (dialType == UIDialType.MeetingMgr)
            {
                uiState.SetMeetingMgrDisplayName(urlInfo.displayName);
                uiState.SetMeetingRoomNumber(!string.IsNullOrEmpty(urlInfo.callNumber) ? urlInfo.callNumber : urlInfo.number);
                uiState.OpenMeetingMgrWindow(false, true);
                return;
            }

            DeviceInfo target = new DeviceInfo(string.Format("{0}", urlInfo.deviceId), urlInfo.displayName, urlInfo.number,
                urlInfo.avatar, urlInfo.numberType, urlInfo.callUrl, false);
            uiState.SelectedDevice = target;
            uiState.CallType = dialType;

            // A meeting room protected by a password is checked by the server before the call is
            // placed: the call window asks for it (or sends the one a link carried).
            if (target.Type == EDeviceType.EDTCloudMeetingRoom && urlInfo.passwordRequired)
            {
                uiState.onValidatePassword(target, urlInfo.callUrl);
                return;
            }

            string liveId = uiState.CallSessionMode == UICallSessionMode.NemoLive ? uiState.NemoLiveId : "";
            uiState.MakeCall(urlInfo.callUrl, CallModeManaged.CALL_MODE_NEMO, "", liveId);
        }

        /// <summary>
        /// Shows the incoming-call prompt for the invitation in IncomingCallSession, when the call
        /// window cannot show it (a call is in progress, or the client is in the tray): at the
        /// corner of the screen during a call, otherwise in its centre.
        /// </summary>
        public void onIncomingCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            AppUIState uiState = AppUIState.getIntance();
            mIncomingDeviceImage = null;
            RaisePropertyChanged("IncomingDeviceImage");

            uiState.OpenIncomingCallWindow(ActiveCallSession == null);
            if (urlInfo != null)
                uiState.SetRemoteHeaderImage(urlInfo.avatar);
        }

        /// <summary>
        /// Declines the invitation in IncomingCallSession and closes its prompt.
        /// </summary>
        public void DropIncomingCallExecute()
        {
            AppUIState uiState = AppUIState.getIntance();
            uiState.CloseIncomingCallWindow();
            CallSession session = IncomingCallSession;
            if (session == null)
            {
                log.Warn("DropIncomingCallExecute: no incoming call");
                return;
            }
            string callUrl = session.mCallInfoManaged != null && session.mCallInfoManaged.remoteURI != null ? session.mCallInfoManaged.remoteURI : string.Empty;
            uiState.RejectCall(session.mCallIndex, callUrl);
        }

        #endregion

        #region user and server switches

        private CustomConfigs mCustomConfigs = new CustomConfigs();
        private readonly ClientConfig mClientConfigs = new ClientConfig();
        private string mBusinessName = string.Empty;
        private long mPasswordExpiredDays = 0;
        private bool mHaveNewConf = false;
        private bool mRecordSettingVisible = false;

        /// <summary>
        /// The brand's customer-service numbers and switches, from the server.
        /// </summary>
        public CustomConfigs CustomConfigs
        {
            get { return mCustomConfigs; }
            set { Set(ref mCustomConfigs, value); }
        }

        public ClientConfig ClientConfigs
        {
            get { return mClientConfigs; }
        }

        /// <summary>
        /// The product name of this build's brand.
        /// </summary>
        public string BusinessName
        {
            get { return mBusinessName; }
            set { Set(ref mBusinessName, value); }
        }

        /// <summary>
        /// The number of the signed-in user's own cloud meeting room.
        /// </summary>
        public string MyCloudMeetingNumber
        {
            get
            {
                CloudMeetingRoom room = AppUIState.getIntance().CloudMeetingRoom;
                return room != null && room.meetingNumber != null ? room.meetingNumber : string.Empty;
            }
        }

        /// <summary>
        /// The signed-in user's round picture (the default contact picture until it is
        /// downloaded).
        /// </summary>
        public ImageSource RoundImage
        {
            get
            {
                UserProfile profile = AppUIState.getIntance().UserProfile;
                return PortraitMgr.getInstance().getPortait(profile != null ? profile.roundPicture : null, null);
            }
        }

        /// <summary>
        /// Days until the user's password expires.
        /// </summary>
        public long PasswordExpiredDays
        {
            get { return mPasswordExpiredDays; }
            set { Set(ref mPasswordExpiredDays, value); }
        }

        /// <summary>
        /// A scheduled meeting was added, changed or cancelled since the meeting list was last
        /// shown.
        /// </summary>
        public bool HaveNewConf
        {
            get { return mHaveNewConf; }
            set { Set(ref mHaveNewConf, value); }
        }

        /// <summary>
        /// Whether the recording settings are offered (users of an enterprise only).
        /// </summary>
        public bool RecordSettingVisible
        {
            get { return mRecordSettingVisible; }
            set { Set(ref mRecordSettingVisible, value); }
        }

        private bool mShowLive, mShowShareCenter, mShowJoinMeeting, mShowInviteMeeting, mShowHostMeeting,
            mShowScheduleMeeting, mShowCalendar, mShowRecordInCall, mShowInviteCall, mShowWhiteboard,
            mShowImageShare, mShowUserName, mShowPassword, mShowMailbox, mEnableChangeName,
            mEnableChangePassword, mEnableChangeMail, mEnableCreateLive, mEnableCreateMeeting, mEnableHrRecord;

        public bool ShowLive { get { return mShowLive; } set { Set(ref mShowLive, value); } }
        public bool ShowShareCenter { get { return mShowShareCenter; } set { Set(ref mShowShareCenter, value); } }
        public bool ShowJoinMeeting { get { return mShowJoinMeeting; } set { Set(ref mShowJoinMeeting, value); } }
        public bool ShowInviteMeeting { get { return mShowInviteMeeting; } set { Set(ref mShowInviteMeeting, value); } }
        public bool ShowHostMeeting { get { return mShowHostMeeting; } set { Set(ref mShowHostMeeting, value); } }
        public bool ShowScheduleMeeting { get { return mShowScheduleMeeting; } set { Set(ref mShowScheduleMeeting, value); } }
        public bool ShowCalendar { get { return mShowCalendar; } set { Set(ref mShowCalendar, value); } }
        public bool ShowRecordInCall { get { return mShowRecordInCall; } set { Set(ref mShowRecordInCall, value); } }
        public bool ShowInviteCall { get { return mShowInviteCall; } set { Set(ref mShowInviteCall, value); } }
        public bool ShowWhiteboard { get { return mShowWhiteboard; } set { Set(ref mShowWhiteboard, value); } }
        public bool ShowImageShare { get { return mShowImageShare; } set { Set(ref mShowImageShare, value); } }
        public bool ShowUserName { get { return mShowUserName; } set { Set(ref mShowUserName, value); } }
        public bool ShowPassword { get { return mShowPassword; } set { Set(ref mShowPassword, value); } }
        public bool ShowMailbox { get { return mShowMailbox; } set { Set(ref mShowMailbox, value); } }
        public bool EnableChangeName { get { return mEnableChangeName; } set { Set(ref mEnableChangeName, value); } }
        public bool EnableChangePassword { get { return mEnableChangePassword; } set { Set(ref mEnableChangePassword, value); } }
        public bool EnableChangeMail { get { return mEnableChangeMail; } set { Set(ref mEnableChangeMail, value); } }
        public bool EnableCreateLive { get { return mEnableCreateLive; } set { Set(ref mEnableCreateLive, value); } }
        public bool EnableCreateMeeting { get { return mEnableCreateMeeting; } set { Set(ref mEnableCreateMeeting, value); } }
        public bool EnableHrRecord { get { return mEnableHrRecord; } set { Set(ref mEnableHrRecord, value); } }

        /// <summary>
        /// Forgets what belonged to the user who signs out: calls, meeting notices, the password
        /// expiry and the media play list.
        /// </summary>
        public void logout()
        {
            ActiveCallSession = null;
            IncomingCallSession = null;
            ActiveLayoutInfo = null;
            CallUrlInfo = null;
            ChairmanUri = string.Empty;
            callNumber = string.Empty;
            HaveNewConf = false;
            PasswordExpiredDays = 0;
            RecordSettingVisible = false;
            SharingLocalContent = false;
            IsAEDump = false;
            MediaFilePlayList.Clear();
            RaisePropertyChanged("RoundImage");
            RaisePropertyChanged("MyCloudMeetingNumber");
        }

        #endregion

        #region registration form

        private bool mIsForgotStat = false;
        private string mRegisterAccount = string.Empty;
        private string mRegisterCellphone = string.Empty;
        private string mRegisterName = string.Empty;
        private string mRegisterPassword = string.Empty;
        private string mRegisterVerificationCode = string.Empty;
        private string mRegisterVerificationCodeHint = string.Empty;
        private string mForgotPassword = string.Empty;
        private string mResendVerificationCodeTime = string.Empty;
        private bool mResendVerificationCodeBtnEnable = true;
        private DispatcherTimer mResendTimer = null;
        private int mCountdown = 0;

        /// <summary>
        /// True when the registration window resets a forgotten password.
        /// </summary>
        public bool IsForgotStat
        {
            get { return mIsForgotStat; }
            set { Set(ref mIsForgotStat, value); }
        }

        public string RegisterAccount { get { return mRegisterAccount; } set { Set(ref mRegisterAccount, value); } }
        public string RegisterCellphone { get { return mRegisterCellphone; } set { Set(ref mRegisterCellphone, value); } }
        public string RegisterName { get { return mRegisterName; } set { Set(ref mRegisterName, value); } }
        public string RegisterPassword { get { return mRegisterPassword; } set { Set(ref mRegisterPassword, value); } }
        public string RegisterVerificationCode { get { return mRegisterVerificationCode; } set { Set(ref mRegisterVerificationCode, value); } }
        public string RegisterVerificationCodeHint { get { return mRegisterVerificationCodeHint; } set { Set(ref mRegisterVerificationCodeHint, value); } }
        public string ForgotPassword { get { return mForgotPassword; } set { Set(ref mForgotPassword, value); } }

        /// <summary>
        /// The countdown after a verification code was sent, e.g. "(42s)"; empty when a new code
        /// may be asked for.
        /// </summary>
        public string ResendVerificationCodeTime
        {
            get { return mResendVerificationCodeTime; }
            set { Set(ref mResendVerificationCodeTime, value); }
        }

        public bool ResendVerificationCodeBtnEnable
        {
            get { return mResendVerificationCodeBtnEnable; }
            set { Set(ref mResendVerificationCodeBtnEnable, value); }
        }

        /// <summary>
        /// Starts the 60-second wait before another verification code may be asked for.
        /// </summary>
        public void StartResendTimer()
        {
            if (mResendTimer != null)
                mResendTimer.Stop();
            ResendVerificationCodeBtnEnable = false;
            mCountdown = 60;
            ResendVerificationCodeTime = "(60s)";
            mResendTimer = new DispatcherTimer();
            mResendTimer.Interval = TimeSpan.FromSeconds(1);
            mResendTimer.Tick += (sender, e) =>
            {
                mCountdown--;
                if (mCountdown <= 0)
                {
                    mResendTimer.Stop();
                    mResendTimer = null;
                    ResendVerificationCodeTime = string.Empty;
                    ResendVerificationCodeBtnEnable = true;
                }
                else
                {
                    ResendVerificationCodeTime = "(" + mCountdown + "s)";
                }
            };
            mResendTimer.Start();
        }

        #endregion
    }
}
