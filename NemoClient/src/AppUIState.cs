/*
 * Holds the desktop client's shared UI state in one lazily created singleton. It also owns the
 * windows it creates on demand and receives the media, REST, access-server, content, log,
 * database, whiteboard, annotation and net-test callbacks. Callbacks arrive off the UI thread and
 * are queued through mAppDispatcher, then routed to whichever of the call session, content
 * receive, main or login window is open; a null window field means that view is not open. A dial
 * runs PrepareToMakeCall, the REST URL lookup and onRestCallUrlInfo, then onCallStateUpdated
 * opens, fills and tears down the call windows. Local sharing pairs PrePlayDualStream with
 * onDualStreamStateChanged through IsNeedRestartTag, so one stream type can replace another, and
 * InitAppDispather must run before any callback arrives.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using log4net;
using NemoClient.View;
using NemoClient.View.CallWindows;
using NemoClient.View.Common;
using NemoClient.View.Utils;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using NemoClient.ViewModel;

using VellaLix.Service;
using WinXYSDK;
using System.Drawing;
using VellaLix.Module.DataCenter;
using VellaLix.Module.ContentRecv;
using WinForms = System.Windows.Forms;
using VellaLix.Module.WebSocket;


using System.Windows.Media.Imaging;
using System.Timers;
using NemoClient.Common;
using NemoClient.Locator;
using MenuItem = System.Windows.Forms.MenuItem;



namespace NemoClient
{
    /// <summary>
    /// One object implements all the listed callback interfaces, so it can be handed to the
    /// service, SDK and helper modules as their observer. Many handlers only log or do nothing. The
    /// private constructor and getIntance keep a single instance that is shared by callbacks and
    /// views.
    /// </summary>
    class AppUIState : INemoServiceObserver, INativeMediaCallbacks,
        IContentReceiverCallbacks, ILogUploaderCallbacks, IRestAPICallBacks, IDatabaseMgrCallbacks, IAccessMgrCallbacks, 
        IWinXYSDKCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks, IWinNetToolCallbacks
    {
        /// <summary>
        /// The logger is named after the class, so every message written here is grouped under
        /// AppUIState in the log output.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(AppUIState).Name);


        //--sdk
        private WinXYSDK.WinNetTool mNetTool = null;

        //托盘
        private WinForms.NotifyIcon mNotifyIcon = null;

        //--state--
        private static AppUIState gInstance;
        /// <summary>
        /// Taken only on the first creation inside getIntance. Once gInstance is set, later reads
        /// skip the lock entirely.
        /// </summary>
        private static volatile object lockObj = new object();
        /// <summary>
        /// When true, a call that ends does not shut the application down even if the scheme link
        /// asked for quitWhenCallFinish; the disconnect branch of onCallStateUpdated_priv checks
        /// both flags.
        /// </summary>
        public bool IsOnlineStartup { get; set; } = false;

        public bool IsMeetingOwner { get; set; } = false;
        public bool IsMeeting { get; set; } = false;
        public int ForceID { get; set; } = -1;
        public uint ForceOri { get; set; } = 0;
        public bool ForceLayoutIsVideoMute { get; set; } = false;
        public int MaxCell { get; set; } = -1;
        public uint MaxCellOri { get; set; } = 0;
        public bool MaxCellIsVideoMute { get; set; } = false;

        private Boolean mIsChairmanMode;
        private String mChairmanPID;
        private AppInfoManagedWrapped shareAppSelectedItem;


        private LayoutChangedInfoManaged mLayoutInfo = null;

        //--window--
        private WindowStatistics mStatistics = null;
        private LoginWindow mLoginWindow = null;
        private ProxySetWindow mProxySetWindow = null;
        private MainWindow mMainCtlWindow = null;
        private Window mHideWindow = null;

        public bool mNoCallFunction = false;

        public bool EnableContentAudio = false;
        public String CallMeetingId = string.Empty;
        /// <summary>
        /// Tracks which main view is showing. The Open methods set it. OpenProxySetWindow uses it
        /// to choose the dialog owner, onIncomingCallUrlInfo_priv uses it to decide how an incoming
        /// call is shown, and RejectCall uses it to know whether the call view must be told.
        /// </summary>
        public ClientWindowState ClientWindowStat = ClientWindowState.Login;
        /// <summary>
        /// True after an invitation or conference call arrives, and false after MakeCall. It
        /// decides whether an outgoing call's window is filled from SelectedDevice when ringing
        /// starts, and whether a failed incoming lookup falls back to the caller's own details.
        /// </summary>
        public bool IsIncomingCall = false;


        private NemoClient.Controls.PopupUpload mPopUpload;

        private MeetingManagerWindow mMeetingManagerWindow = null;
        /// <summary>
        /// Public so other classes can test it. Throughout this class a non-null value is taken to
        /// mean an audio/video call window is open, and callbacks that target it are dropped when
        /// it is null.
        /// </summary>
        public CallSessionWindow mCallSessionWindow = null;

       
        private CallStatisticWindow mCallStatisticWindow = null;
        private ContentSendWindow mContentSendWindow = null;
        /// <summary>
        /// Non-null while content is received or a content-only session runs. Many callbacks fall
        /// back to this window when there is no call session window.
        /// </summary>
        public ContentRecvWindow mContentRecvWindow = null;       
        private UpgradeWindow mUpgradeWindow = null;
        private HostLiveWindow mHostLiveWindow = null;
        private ShareCenterPlayWindow mShareCenterPlayWindow = null;
        private SettingWindow mSettingWindow = null;
        private DTMFWindow mDTMFWindow = null;
        private FeccOpWindow mFeccWindow = null;
        public double FECC_gobal_Left { get; set; }
        public double FECC_gobal_Top { get; set; }
        private ShareContentWindow mShareContentWindow = null;
        private SharingCameraSettingWindow mSharingCameraSettingWindow = null;
        private MediaFileShareWindow mShareMediaWindow = null;
        private CameraShareWindow mCameraShareWindow = null;
        private ContentSendFailHintWindow mContentSendFailHintWindow = null;
        private ScheduleMeetingWindow mScheduleMeetingWindow = null;
        public WhiteboardWindow mWhiteboardWindow = null;
        private AnnotationWindow mAnnotationWindow = null;
        private ContentRecvAnnotationMenu mAnnotationMenu = null;
        private RegisterWindow mRegisterWindow = null;
        private IncomingCallWindow mIncomingCallWindow = null;

        /// <summary>
        /// The single transient popup. popupNotify closes and replaces it, and onRestCallUrlInfo
        /// closes it; the field itself is not cleared on close, so later Close calls reach an
        /// already closed popup.
        /// </summary>
        PopupNotify mNotify = null;

        /// <summary>
        /// Set by OpenPasswordModifyWindow to record whether the password dialog was opened from
        /// the main window or from elsewhere.
        /// </summary>
        public bool mIsMainwindowOpen = true;      
        
        /// <summary>
        /// Current page of the main window and of its conference and settings sections. The route
        /// setters below run clean-ups when a page is left, so these defaults are the pages shown
        /// first.
        /// </summary>
        private MainWindowRoute mMainWindowRoute = MainWindowRoute.ConferencesPage;
        private ConfPageRoute mConfPageRoute = ConfPageRoute.ConfAddPage;
        private SetPageRoute mSetPageRoute = SetPageRoute.SetGereralPage;

       
        public bool IsConfMgrEnableFecc { get; set; } = true;

        /// <summary>
        /// Assigning the route that is already current does nothing. The camera release and web
        /// clean-up therefore run only on a real page change, and both run before the new route is
        /// stored.
        /// </summary>
        public MainWindowRoute MainWindowLabel
        {
            get { return mMainWindowRoute; }
            set
            {
                if (value != mMainWindowRoute)
                {
                    // Leaving the video settings page releases the camera preview, and leaving the
                    // folders page clears its web view, so neither stays active behind a new page.
                    if (mMainWindowRoute == MainWindowRoute.SettingsPage && mSetPageRoute == SetPageRoute.SetVideoPage)
                        ReleaseLocalCamera();

                    if (mMainWindowRoute == MainWindowRoute.FoldersPage)
                        CleanFolersWeb();

                    mMainWindowRoute = value;
                }
            }
        }

        /// <summary>
        /// A plain store with no side effects. onAccessServerScheduleEventNotify compares it with
        /// ConfMeetingPage to decide whether new meetings must be flagged for the user.
        /// </summary>
        public ConfPageRoute ConfPageLabel
        {
            get { return mConfPageRoute; }
            set { if (value != mConfPageRoute) { mConfPageRoute = value; } }
        }

        /// <summary>
        /// Together with MainWindowLabel, this releases the preview whether the user moves to
        /// another settings subpage or leaves settings altogether. The release itself is queued on
        /// the UI thread by ReleaseLocalCamera.
        /// </summary>
        public SetPageRoute SetPageLabel
        {
            get { return mSetPageRoute; }
            // Leaving the video settings subpage releases the camera preview.
            set { if (value != mSetPageRoute) { if (mSetPageRoute == SetPageRoute.SetVideoPage) ReleaseLocalCamera(); mSetPageRoute = value; } }
        }

        /// <summary>
        /// The remote device of the current or pending call. It is filled from URL-info lookups and
        /// passed to the call window when dialling and again when the call connects.
        /// </summary>
        private DeviceInfo mSelectDevice = null;
        /// <summary>
        /// -1 means no call. PrePlayDualStream reads -1 as nothing shared yet, while
        /// onCallStateUpdated_priv and onCallReplace overwrite it with the index the SDK reports.
        /// </summary>
        private int mCallIndex = -1;
        private UIDialType mCallType = UIDialType.AudioVideo;
        /// <summary>
        /// Written only in onCallStateUpdated_priv, and only for the active call's index.
        /// onCallUrlInfo_priv and onAnonymousCallUrlInfo_priv read CONNECTED to send URL info into
        /// the open call rather than start a new one.
        /// </summary>
        private CallStateManaged mCallState = CallStateManaged.CALL_STATE_NULL;
        private bool mIsScheduledMeeetingControl = false;
        /// <summary>
        /// The kind of local content this client is sharing. onDualStreamStateChanged_priv chooses
        /// which window to open or close from it, and PrePlayDualStream compares it with a newly
        /// requested kind.
        /// </summary>
        private UIDualStreamSharingType mUIDualStreamSharingType = UIDualStreamSharingType.NONE;
        /// <summary>
        /// The last state reported by onDualStreamStateChanged. It is stored on the UI thread
        /// before the handler runs, and read when the server asks for a share to start.
        /// </summary>
        private DualStreamStateManaged mDualStreamState = DualStreamStateManaged.STATE_STOPPED;
        private string mSharingLocalCameraLink = String.Empty;
        private string mContentOnlyConnectNum = String.Empty;
        private string mMediaSharingFile = String.Empty;
        private string mMediaSharingPath = String.Empty;
        private string mLiveInfoQuery = String.Empty;
        private string mHostLiveQuery = String.Empty;
        private string mLiveNumber = String.Empty;
        private string mNemoLiveId = String.Empty;
        private string mShareCenterUrl = String.Empty;
        private string mMeetingRoomDisplayName = String.Empty;
        private string mMeetingRoomNumber = String.Empty;
        private string mScheduledMeeetingId = String.Empty;
        private string mScheduledMeeetingTitle = String.Empty;
        private string mEditScheduledMeeetingUrl = String.Empty;
        private string mLiveAction = String.Empty;
        private string mLoginPassword = String.Empty;
        private string mDisplayName = String.Empty;
        /// <summary>
        /// Resolved when the singleton is built, so the first getIntance call needs the application
        /// and this resource to exist; FindResource throws when a key is missing.
        /// </summary>
        private string mWorkingScreen = (string)Application.Current.FindResource("workingScreen");
        public string mAnonFulllStr = String.Empty;
        public string mAnonCodeStr = String.Empty;
        public string mAnonAddrStr = String.Empty;
        /// <summary>
        /// Set on a successful REST login and cleared by Logout. AnonymousCallNotify uses it to
        /// choose between handing the link to the login window and placing a call at once.
        /// </summary>
        public bool mIsLoginSuccessed = false;
        /// <summary>
        /// Taken from a scheme link's quitWhenCallFinish parameter. When a call ends and
        /// IsOnlineStartup is false, the application shuts down.
        /// </summary>
        public bool mQuitWhenCallFinish = false;


        /// <summary>
        /// The default mode passed to dualStreamStop and dualStreamStart unless it is changed
        /// through DualStreamMode.
        /// </summary>
        private DualStreamModeManaged mDualStreamMode = DualStreamModeManaged.DS_MODE_GLOBAL_H239_ANNOTATION;
        private Html5Urls mHtml5Urls = new Html5Urls();
        private UserProfile mUserProfile = new UserProfile();
        private UserDevice mUserDevice = new UserDevice();       
        /// <summary>
        /// Assumed true until onRestUserProfileChanged reports the real value, which also sets
        /// DataManager.RecordSettingVisible there.
        /// </summary>
        private Boolean mUserInEnterprise = true;
        /// <summary>
        /// The same list object lives for the whole run. onUserDeviceListChanged_priv clears and
        /// refills it rather than replacing it.
        /// </summary>
        private List<UserDevice> mUserDeviceList = new List<UserDevice>();
        private UICallSessionMode mCallSessionMode = UICallSessionMode.CallOnly;
        /// <summary>
        /// Passed to the login view each time the login window opens. Its Name is used as the key
        /// when looking up a site the user chose for forcing.
        /// </summary>
        private UserLoginInfo mLoginUserInfo = new UserLoginInfo();
        private ScheduledEvent mScheduledEvent = new ScheduledEvent();
        private CloudMeetingRoom mCloudMeetingRoom = new CloudMeetingRoom();
        private DBProxyInfo mProxyInfo = new DBProxyInfo();
        private CommonDebugConfig mCommonDebugConfig = new CommonDebugConfig();
        private DBAppSettingsInfo mAppSettngsInfo = new DBAppSettingsInfo();
   
        /// <summary>
        /// Empty until onRestServerConfigChanged supplies a test server. NetTestStart does nothing
        /// while the ip is empty or the port is 0.
        /// </summary>
        private NetTestServer mNetTestServer = new NetTestServer();

        /// <summary>
        /// Set by SchemeCall for anonymous links. It makes Logout and onCallErrorClean use the
        /// anonymous logout, stops the main window from opening, and sends tray show to the login
        /// window.
        /// </summary>
        public bool mAnonymousLogin = false;
        public bool mAnonymousCall = false;

        /// <summary>
        /// SchemeCall sets this true for every anonymous link, whether or not the link carried a
        /// display name.
        /// </summary>
        public bool StraightJoinAnonMeeting = false;

        /// <summary>
        /// A Base64 password from a scheme link is decoded into SchemeCallPwd. Both values are
        /// cleared whenever any call reaches NULL or DISCONNECTED.
        /// </summary>
        public bool SchemeCallHasPwd = false;
        public string SchemeCallPwd = string.Empty;

        /// <summary>
        /// Turned on by reading CustomerizedKey in the RENREDEX build. While it is on, the
        /// password-expiry countdown window may open after profile or time updates.
        /// </summary>
        public bool PasswordEnhancementMode = false;

        /// <summary>
        /// CheckProxyConfig replaces this with the stored proxy record when one exists.
        /// </summary>
        public DBProxyInfo ProxyInfo
        {
            set { mProxyInfo = value; }
            get { return mProxyInfo; }
        }

        /// <summary>
        /// Filled by SchemeCall from the link's topic, and cleared when a call ends.
        /// </summary>
        public string Topic
        {
            set
            {
                mTopic = value;
            }
            get
            {
                return mTopic;
            }
        }

        private string mTopic = String.Empty;

        /// <summary>
        /// Set when an anonymous login succeeds. The next connected access-server event clears it
        /// and dials mAnonCodeStr, so the call waits until the server connection is up.
        /// </summary>
        private bool mAnonNeedCall = false;

        /// <summary>
        /// -1 means no restart is pending. PrePlayDualStream sets 1 or 2 before it stops the
        /// running share, and onDualStreamStateChanged_priv resets it to -1 when it restarts the
        /// stream.
        /// </summary>
        public int IsNeedRestartTag
        {
            set; get;
        } = -1;

        public string CustomerizedKey
        {
            // The customer key depends only on the executable file name. The RENREDEX build also
            // turns on password enhancement mode each time this is read.
            get
            {             
                // ManifestModule.Name is the file name including .exe, and String.Equals compares
                // it case-sensitively, so a renamed or differently cased executable gets the empty
                // key.
                string mAppName = Assembly.GetExecutingAssembly().ManifestModule.Name;
                if (RENREDEX.Equals(mAppName))
                {
                    PasswordEnhancementMode = true;
                    return RENREDEXCustomizedName;               
                }          
                else if(LORLELIA.Equals(mAppName))
                {
                    return LorleliaCustomizedName;
                }
             
                else if (ValsaZa.Equals(mAppName))
                {
                    return ValsaZaCustomizedName;
                }

                else if (MitaRo.Equals(mAppName))
                {
                    return MitaRoCustomizedName;
                }

                else if (PelsaTra.Equals(mAppName))
                {
                    // The PelsaTra build gets the same empty key as an unknown file, so
                    // CheckCustomerKey keeps the default window title for it.
                    return "";
                }

                else if (PriteTo.Equals(mAppName))
                {
                    return PriteToCustomizedName;
                }

                else
                {
                    return "";
                }

            } 
        }

        public string TorreRaCustomizedName = "torrera";
        /// <summary>
        /// These values are returned by CustomerizedKey, sent to the service as the customer key,
        /// and matched in CheckCustomerKey to pick a window title.
        /// </summary>
        public string RENREDEXCustomizedName = "lanvonor";
        public string LorleliaCustomizedName = "lorlelia";
        public string ValsaZaCustomizedName = "valsaza";
        public string MitaRoCustomizedName = "mitaro";
        public string PriteToCustomizedName = "synoto";

        /// <summary>
        /// File names that CustomerizedKey compares with the running executable's module name.
        /// </summary>
        const string RENREDEX = "RENREDEXClient.exe";
        const string LORLELIA = "lorlelia.exe";
        const string ValsaZa = "ValsaZaClient.exe";
        const string MitaRo = "MitaRoClient.exe";
        const string PelsaTra = "PelsaTraClient.exe";
        const string PriteTo = "QuanoLia.exe";


        /// <summary>
        /// Query parameters of the last scheme link. SchemeCall writes it inside its UI-thread
        /// delegate and reads it straight after.
        /// </summary>
        private NameValueCollection nvc;

        /// <summary>
        /// Private so only getIntance can create the instance.
        /// </summary>
        private AppUIState()
        {

        }

        /// <summary>
        /// Double-checked lazy creation; every part of the app shares this one instance.
        /// </summary>
        public static AppUIState getIntance()
        {
            if (gInstance == null)
            {
                lock (lockObj)
                {
                    if (gInstance == null)
                    {
                        gInstance = new AppUIState();
                    }
                }
            }
            return gInstance;
        }

        /// <summary>
        /// Null until InitAppDispather runs. Nearly every callback queues work on it, so a callback
        /// arriving before that call fails with a NullReferenceException.
        /// </summary>
        private System.Windows.Threading.Dispatcher mAppDispatcher = null;

        public System.Windows.Threading.Dispatcher AppDispatcher
        {
            get { return mAppDispatcher; }
        }

        public DeviceInfo SelectedDevice
        {
            get { return mSelectDevice; }
            // Null is ignored, so the last chosen device stays.
            set { if (value != null) { mSelectDevice = value; } }
        }




        int UPATE_SCREEN_LIST_INTERVAL = 1000;  // Update screen list every 1s
        System.Timers.Timer updateScreenTimer = null;

        private Dictionary<String, Rectangle> mAllScreenRect = new Dictionary<string, Rectangle>();

        public bool IsChairmanMode
        {
            set
            {
                mIsChairmanMode = value;
            }
            get
            {
                return mIsChairmanMode;
            }
        }

        public String ChairmanPID
        {
            set
            {
                mChairmanPID = value;
            }
            get
            {
                return mChairmanPID;
            }
        }

        public AppInfoManagedWrapped ShareAppSelectedItem
        {
            get { return shareAppSelectedItem; }
            set { shareAppSelectedItem = value; }
        }

        private String mSharingScreen = String.Empty;

        public LayoutChangedInfoManaged LayoutInfo
        {
            get { return mLayoutInfo; }
            set { mLayoutInfo = value; }
        }

        /// <summary>
        /// Set when a call starts ringing in either direction and when a call is replaced. The SDK
        /// calls in this class pass it to name the call, and nothing here resets it when the call
        /// ends.
        /// </summary>
        public int CallIndex
        {
            get { return mCallIndex; }
            set { mCallIndex = value; }
        }

        public UIDialType CallType
        {
            get { return mCallType; }
            set { mCallType = value; }
        }

        public UserProfile UserProfile
        {
            get { return mUserProfile; }
            set
            {
                // DateTime.Now is local time and the parsed epoch has no time zone, so the elapsed
                // milliseconds count from local midnight of 1970-1-1. The division truncates
                // toward zero: an expiry 1.5 days in the past gives -129600000 / 86400000 = -1, so
                // PasswordExpiredDays becomes 0.
                mUserProfile = value;
                // passwordExpireTime is in Unix milliseconds. The remaining time is turned into
                // whole days by integer division plus one. Example: expiry 2.5 days ahead gives
                // 216000000 / 86400000 = 2, so PasswordExpiredDays is 3.
                DataManager.GetInstance().PasswordExpiredDays =
                    (mUserProfile.passwordExpireTime - (long)DateTime.Now.Subtract(DateTime.Parse("1970-1-1")).TotalMilliseconds) / 86400000 + 1;
            }
        }

        // The URL's of start live、share center、join meeting、invite meeting、calendar
        public Html5Urls Html5Urls
        {
            get { return mHtml5Urls; }
        }


        public UIDualStreamSharingType UIDualStreamSharingType
        {
            get { return mUIDualStreamSharingType; }
            set { mUIDualStreamSharingType = value; }
        }

        public String SharingLocalCameraLink
        {
            get { return mSharingLocalCameraLink; }
            // Null becomes an empty string so callers never see null; the same holds for the
            // string setters below.
            set { if (value == null) { value = String.Empty; } mSharingLocalCameraLink = value; }
        }
        public String ContentOnlyConnectNum
        {
            get { return mContentOnlyConnectNum; }
            set { if (value == null) { value = String.Empty; } mContentOnlyConnectNum = value; }
        }

        public String MediaSharingFileName
        {
            get { return mMediaSharingFile; }
            set { if (value == null) { value = String.Empty; } mMediaSharingFile = value; }
        }

        public String MediaSharingFilePath
        {
            get { return mMediaSharingPath; }
            set { if (value == null) { value = String.Empty; } mMediaSharingPath = value; }
        }

        public DualStreamModeManaged DualStreamMode
        {
            get { return mDualStreamMode; }
            set { mDualStreamMode = value; }
        }

        /// <summary>
        /// Read-only here. Only onDualStreamStateChanged writes the backing field, on the UI
        /// thread.
        /// </summary>
        public DualStreamStateManaged DualStreamState
        {
            get { return mDualStreamState; }
        }




        public String LiveInfoQuery
        {
            get { return mLiveInfoQuery; }
            set { if (value == null) { value = String.Empty; } mLiveInfoQuery = value; }
        }

        public String HostLiveQuery
        {
            get { return mHostLiveQuery; }
            set { if (value == null) { value = String.Empty; } mHostLiveQuery = value; }
        }

        public String NemoLiveId
        {
            get { return mNemoLiveId; }
            set { if (value == null) { value = String.Empty; } mNemoLiveId = value; }
        }

        public String LiveNumber
        {
            get { return mLiveNumber; }
            set { if (value == null) { value = String.Empty; } mLiveNumber = value; }
        }

        public String ShareCenterUrl
        {
            get { return mShareCenterUrl; }
            set { if (value == null) { value = String.Empty; } mShareCenterUrl = value; }
        }

        public String MeetingRoomDisplayName
        {
            get { return mMeetingRoomDisplayName; }
            set { if (value == null) { value = String.Empty; } mMeetingRoomDisplayName = value; }
        }

        public String MeetingRoomNumber
        {
            get { return mMeetingRoomNumber; }
            set { if (value == null) { value = String.Empty; } mMeetingRoomNumber = value; }
        }

        public String ScheduledMeeetingId
        {
            get { return mScheduledMeeetingId; }
            set { if (value == null) { value = String.Empty; } mScheduledMeeetingId = value; }
        }

        public String ScheduledMeeetingTitle
        {
            get { return mScheduledMeeetingTitle; }
            set { if (value == null) { value = String.Empty; } mScheduledMeeetingTitle = value; }
        }

        public String EditScheduledMeeetingUrl
        {
            get { return mEditScheduledMeeetingUrl; }
            set { if (value == null) { value = String.Empty; } mEditScheduledMeeetingUrl = value; }
        }

        public Boolean IsScheduledMeeetingControl
        {
            get { return mIsScheduledMeeetingControl; }
            set { mIsScheduledMeeetingControl = value; }
        }

        public Boolean UserInEnterprise
        {
            get { return mUserInEnterprise; }
        }      

        public List<UserDevice> UserDeviceList
        {
            get { return mUserDeviceList; }
        }

        public UICallSessionMode CallSessionMode
        {
            get { return mCallSessionMode; }
            set { mCallSessionMode = value; }
        }

        public String LiveAction
        {
            get { return mLiveAction; }
            set { mLiveAction = value; }
        }

        public String LoginPassword
        {
            get { return mLoginPassword; }
            set { mLoginPassword = value; }
        }

        public String DisplayName
        {
            get { return mDisplayName; }
            set { mDisplayName = value; }
        }

        public UserLoginInfo LoginUserInfo
        {
            get { return mLoginUserInfo; }
            set { mLoginUserInfo = value; }
        }

        public ScheduledEvent ScheduledEvent
        {
            get { return mScheduledEvent; }
            set { mScheduledEvent = value; }
        }

        public CloudMeetingRoom CloudMeetingRoom
        {
            get { return mCloudMeetingRoom; }
            set { mCloudMeetingRoom = value; }
        }

        public DBAppSettingsInfo AppSettingsInfo
        {
            get { return mAppSettngsInfo; }
            set { mAppSettngsInfo = value; }
        }

        public CommonDebugConfig CommonDebugConfig
        {
           get { return mCommonDebugConfig; }
           set { mCommonDebugConfig = value; }
        }

        /// <summary>
        /// True once updateVersionInfo finds the local version below the server's minimum supported
        /// version.
        /// </summary>
        public bool MandatoryUpgrade
        {
            get { return mandatoryUpgrade; }
        }

        //--窗口管理--
        public LoginWindow LoginWindow
        {
            get
            {
                // Each window property creates its window on first read and returns the same one
                // until the matching Close method clears the field. The properties below follow
                // the same pattern.
                if (mLoginWindow == null)
                    mLoginWindow = new LoginWindow();
                return mLoginWindow;
            }
        }

        public ProxySetWindow ProxySetWindow
        {
            get
            {
                if (mProxySetWindow == null)
                    mProxySetWindow = new ProxySetWindow();
                return mProxySetWindow;
            }
        }

        public MainWindow MainControlWindow
        {
            get
            {
                // A closed main window cannot be shown again, so a fresh one is made.
                if (mMainCtlWindow == null || mMainCtlWindow.mIsClosed)
                    mMainCtlWindow = new MainWindow();
                return mMainCtlWindow;
            }
        }

        public NemoClient.Controls.PopupUpload PopUploadUC
        {
            get
            {
                // A closed popup is replaced in the same way as the main window, by checking its
                // own IsClosed flag.
                if (mPopUpload == null || mPopUpload.IsClosed)
                    mPopUpload = new NemoClient.Controls.PopupUpload();
                return mPopUpload;
            }
        }

        public MeetingManagerWindow MeetingManagerWindow
        {
            get
            {
                if (mMeetingManagerWindow == null)
                    mMeetingManagerWindow = new MeetingManagerWindow();
                return mMeetingManagerWindow;
            }
        }

        public CallSessionWindow CallSessionWindow
        {
            get
            {
                if (mCallSessionWindow == null)
                    mCallSessionWindow = new CallSessionWindow();
                return mCallSessionWindow;
            }
        }

        /// <summary>
        /// Private. Other classes open it only through OpenCallStatisticWindow, which sets the call
        /// window as its owner.
        /// </summary>
        private CallStatisticWindow CallStatisticWindow
        {
            get
            {
                if (mCallStatisticWindow == null)
                    mCallStatisticWindow = new CallStatisticWindow();
                return mCallStatisticWindow;
            }
        }

        public ContentSendWindow CaptureContentWindow
        {
            get
            {
                if (mContentSendWindow == null)
                {
                    // The sending window needs a parent session. It stays null when neither a call
                    // nor a content window exists.
                    if (mCallSessionWindow != null)
                        mContentSendWindow = new ContentSendWindow(false);
                    else if (mContentRecvWindow != null)
                        mContentSendWindow = new ContentSendWindow(true);
                }
                // Callers must allow for null. OpenContentSendWindow catches the failure that
                // follows and logs which parent windows existed.
                return mContentSendWindow;
            }
        }

        /// <summary>
        /// Private. Other classes reach the receive window only through OpenContentRecvWindow and
        /// the callbacks in this class.
        /// </summary>
        private ContentRecvWindow ContentRecvWindow
        {
            get
            {
                if (mContentRecvWindow == null)
                    mContentRecvWindow = new ContentRecvWindow();
                return mContentRecvWindow;
            }
        }

        public UpgradeWindow UpgradeWindow
        {
            get
            {
                if (mUpgradeWindow == null)
                    mUpgradeWindow = new UpgradeWindow();
                return mUpgradeWindow;
            }
        }

        public HostLiveWindow HostLiveWindow
        {
            get
            {
                if (mHostLiveWindow == null)
                    mHostLiveWindow = new HostLiveWindow();
                return mHostLiveWindow;
            }
        }

        public ShareCenterPlayWindow ShareCenterPlayWindow
        {
            get
            {
                if (mShareCenterPlayWindow == null)
                    mShareCenterPlayWindow = new ShareCenterPlayWindow();
                return mShareCenterPlayWindow;
            }
        }

        public SettingWindow SettingWindow
        {
            get
            {
                if (mSettingWindow == null)
                    mSettingWindow = new SettingWindow();
                return mSettingWindow;
            }
        }

        public DTMFWindow DTMFWindow
        {
            get
            {
                if (mDTMFWindow == null)
                    mDTMFWindow = new DTMFWindow();
                return mDTMFWindow;
            }
        }

        public FeccOpWindow FECCWindow
        {
            get
            {
                if (mFeccWindow == null)
                    mFeccWindow = new FeccOpWindow();
                return mFeccWindow;
            }
        }

        public ShareContentWindow ShareContenWindow
        {
            get
            {
                if (mShareContentWindow == null)
                    mShareContentWindow = new ShareContentWindow();
                return mShareContentWindow;
            }
        }

        public SharingCameraSettingWindow SharingCameraSettingWindow
        {
            get
            {
                if (mSharingCameraSettingWindow == null)
                {
                    mSharingCameraSettingWindow = new SharingCameraSettingWindow();
                    // Owned by the share window when there is one, so it stays above it.
                    if (mShareContentWindow != null)
                        mSharingCameraSettingWindow.Owner = mShareContentWindow;
                }
                return mSharingCameraSettingWindow;
            }
        }

        public MediaFileShareWindow ShareMediaWindow
        {
            get
            {
                if (mShareMediaWindow == null)
                    mShareMediaWindow = new MediaFileShareWindow();
                return mShareMediaWindow;
            }
        }

        public CameraShareWindow ShareCameraWindow
        {
            get
            {
                if (mCameraShareWindow == null)
                    mCameraShareWindow = new CameraShareWindow();
                return mCameraShareWindow;
            }
        }

        public ContentSendFailHintWindow ContentSendFailHintWindow
        {
            get
            {
                if (mContentSendFailHintWindow == null)
                    mContentSendFailHintWindow = new ContentSendFailHintWindow();
                return mContentSendFailHintWindow;
            }
        }

        public ScheduleMeetingWindow ScheduleMeetingWindow
        {
            get
            {
                if (mScheduleMeetingWindow == null)
                    mScheduleMeetingWindow = new ScheduleMeetingWindow();
                return mScheduleMeetingWindow;
            }
        }

        public WhiteboardWindow WhiteboardWindow
        {
            get
            {
                if (mWhiteboardWindow == null)
                    mWhiteboardWindow = new WhiteboardWindow();
                return mWhiteboardWindow;
            }
        }

        public AnnotationWindow AnnotationWindow
        {
            get
            {
                if (mAnnotationWindow == null)
                    mAnnotationWindow = new AnnotationWindow();
                return mAnnotationWindow;
            }
        }

        public ContentRecvAnnotationMenu ContentRecvAnnotationMenu
        {
            get
            {
                if (mAnnotationMenu == null)
                    mAnnotationMenu = new ContentRecvAnnotationMenu();
                return mAnnotationMenu;
            }
        }

        public RegisterWindow RegisterWindow
        {
            get
            {
                // The false argument goes to the constructor; OpenRegisterWindow sets
                // forgot-password mode separately through SetForgotStatus.
                if (mRegisterWindow == null)
                    mRegisterWindow = new RegisterWindow(false);
                return mRegisterWindow;
            }
        }

        private IncomingCallWindow IncomingCallWindow
        {
            get
            {
                if (mIncomingCallWindow == null)
                    mIncomingCallWindow = new IncomingCallWindow();
                return mIncomingCallWindow;
            }
        }

        public void OpenLoginWindow()
        {
            // The login view is refilled from LoginUserInfo every time the window opens, so it
            // reflects the last stored user.
            ClientWindowStat = ClientWindowState.Login;
            ((LoginViewModel)LoginWindow.DataContext).InitLogin(LoginUserInfo);
            LoginWindow.Show();
        }

        public void OpenProxySetWindow()
        {
            try
            {
                // Owned by whichever window is showing, so the dialog stays modal to it.
                if (mLoginWindow != null && ClientWindowStat == ClientWindowState.Login)
                    ProxySetWindow.Owner = mLoginWindow;

                if (mMainCtlWindow != null && ClientWindowStat == ClientWindowState.MainwindowShow)
                    ProxySetWindow.Owner = mMainCtlWindow;

                // ShowDialog blocks until the dialog closes. Any exception from setting the owner
                // or from showing is logged and not rethrown.
                ProxySetWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        public void CloseProxySetWindow()
        {
            if (mProxySetWindow != null)
            {
                // Closing and clearing the field makes the property build a fresh window next
                // time. The other Close methods below do the same.
                mProxySetWindow.Close();
                mProxySetWindow = null;
            }
        }

        public void OpenMainControlWindow()
        {
            // Anonymous sessions never get the main window. The request is only logged, and
            // ClientWindowStat is left unchanged.
            if (mAnonymousLogin)
            {
                log.Info("anonymous login can not show main window");
            }
            else
            {
                ClientWindowStat = ClientWindowState.MainwindowShow;
                MainControlWindow.Show();
            }
        }

        public void OpenMeetingManagerWindow()
        {
            MeetingManagerWindow.Show();
        }

        public void OpenCallSessionWindow()
        {
            // InVideoCall is the state that RejectCall checks before telling the call view about a
            // rejected invitation.
            ClientWindowStat = ClientWindowState.InVideoCall;
            CallSessionWindow.Show();
        }

        public void OpenCallStatisticWindow()
        {
            // When no call window exists, the owner is set to null and the statistics window opens
            // without an owner.
            CallStatisticWindow.Owner = mCallSessionWindow;
            CallStatisticWindow.Show();
        }

        public void OpenContentSendWindow()
        {
            try
            {
                CaptureContentWindow.Show();
            }
            catch (Exception ex)
            {
                string callState = mCallSessionWindow == null ? "null" : "not null";
                string recvState = mContentRecvWindow == null ? " null" : "not null";
                log.Error(String.Format("dev--> open CaptureContentWindow failed ! mCallSessionWindow : {0}  mContenRecvWindow : {1}", callState, recvState), ex);
            }
        }

        public void SetContentWindowsLocation(Rectangle rect)
        {
            // Goes through CaptureContentWindow, so the send window is created first when a call
            // or receive window exists.
            CaptureContentWindow.SetLocation(rect);
        }

        public void OpenContentRecvWindow(bool isHideToolBar = false)
        {
            // Only a hidden toolbar marks the content-only state; otherwise ClientWindowStat keeps
            // whatever value it had.
            if (isHideToolBar)
                ClientWindowStat = ClientWindowState.InContentOnly;
            ContentRecvWindow.Show(isHideToolBar);
        }

        public void OpenUpgradeWindow()
        {
            // Init runs on every open. The owner is the main window if it is showing, else the
            // login window if it exists, else none.
            UpgradeWindow.Init();
            if (mMainCtlWindow != null && mMainCtlWindow.mIsShow)
                mUpgradeWindow.Owner = mMainCtlWindow;
            else if (mLoginWindow != null)
                mUpgradeWindow.Owner = mLoginWindow;
            mUpgradeWindow.Show();
        }

        public void OpenHostLiveWindow()
        {
            // The web page is loaded after the window is shown. Reading MainControlWindow creates
            // a main window if none exists, and it is then hidden.
            HostLiveWindow.Show();
            HostLiveWindow.OpenWebBrowser();
            MainControlWindow.Hide();
        }

        public void OpenShareCenterPlayWindow()
        {
            // The share-center page is loaded after the window is shown;
            // CloseShareCenterPlayWindow later closes and clears it.
            ShareCenterPlayWindow.Show();
            ShareCenterPlayWindow.OpenWebBrowser();
        }

        public void OpenEnterpriseGuideWindow()
        {
            EnterpriseGuideWindow guideWindow = new EnterpriseGuideWindow();
            // The guide is modal and owned by the main window, which is dimmed to 0.9 and disabled
            // just before it opens.
            SetMainWindowShadow(0.9);
            guideWindow.Owner = mMainCtlWindow;
            guideWindow.ShowDialog();
        }

        public void OpenPasswordExpiredCountDownWindow()
        {
            // A new countdown window is made on each call, and it is not kept in a field by this
            // class.
            PasswordExpiredCountDownWindow countDownWindow = new PasswordExpiredCountDownWindow();
            countDownWindow.Show();
        }

        public void OpenSettingWindow()
        {
            // Owned by the call window so it stays above it. With no call window the owner is
            // null.
            SettingWindow.Owner = mCallSessionWindow;
            SettingWindow.Show();
        }

        public void OpenDTMFBoardWindow()
        {
            DTMFWindow.Owner = mCallSessionWindow;
            DTMFWindow.Show();
        }

        public void OpenFECCWindow()
        {
            FECCWindow.Owner = mCallSessionWindow;
            if (mCallSessionWindow != null)
            {
                CallSessionWindow callWin = mCallSessionWindow;
                // Placed 20 px left of the call window's right edge, clear of the live column, and
                // centred vertically.
                mFeccWindow.Left = callWin.Left + callWin.Width - 20 - getIntance().FECCWindow.Width - callWin.ColumnNemoLive.Width.Value;
                // Example: a call window at Left 100, Width 1280, with a 300 wide live column and
                // a 200 wide FECC window, gives Left 100 + 1280 - 20 - 200 - 300 = 860. Top 50
                // with heights 720 and 220 gives 50 + 250 = 300.
                mFeccWindow.Top = callWin.Top + (callWin.Height - getIntance().FECCWindow.Height) / 2;
            }
            // The device capability is refreshed on every open, before the window is shown.
            FECCWindow.updatePidDevCapability();
            FECCWindow.Show();
        }

        public void OpenShareContentWindow()
        {
            try
            {
                // The call window wins when both exist. ParentWin records which parent was chosen,
                // as the text call or content, and the data context is that parent's view model.
                // With neither window, the share window opens with no owner and its previous data
                // context.
                if (mCallSessionWindow != null)
                {
                    ShareContenWindow.Owner = mCallSessionWindow;
                    ShareContenWindow.DataContext = ViewModelLocator.Instance.CallSessionVM;
                    ShareContenWindow.ParentWin = "call";
                }
                else if (mContentRecvWindow != null)
                {
                    ShareContenWindow.Owner = mContentRecvWindow;
                    ShareContenWindow.DataContext = ViewModelLocator.Instance.ContentRecvVM;
                    ShareContenWindow.ParentWin = "content";
                }
                ShareContenWindow.Show();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns the dialog result, null if the dialog was closed without one.
        /// </summary>
        public bool? OpenSharingCameraSettingWindow()
        {
            return SharingCameraSettingWindow.ShowDialog();
        }

        public void OpenShareMediaWindow()
        {
            ShareMediaWindow.Show();
        }

        public void OpenShareCameraWindow()
        {
            ShareCameraWindow.Show();
        }

        public void OpenContentSendFailHintWindow()
        {
            ContentSendFailHintWindow.Show();
        }

        public void OpenScheduleMeetingWindow()
        {
            // The main window stays dimmed and disabled until CloseScheduleMeetingWindow sets its
            // opacity back to 1.
            SetMainWindowShadow(0.9);
            ScheduleMeetingWindow.Owner = mMainCtlWindow;
            ScheduleMeetingWindow.Init();
            ScheduleMeetingWindow.Show();
        }

        public void OpenTimeErrorWindow()
        {
            // Modal, with no owner. The main window is dimmed and disabled first.
            LocalTimeErrorWindow timeErrorWindow = new LocalTimeErrorWindow();
            SetMainWindowShadow(0.9);
            timeErrorWindow.ShowDialog();
        }

        public void OpenPasswordModifyWindow(bool isMainwindow)
        {
            // When opened from the main window, the dialog is owned by it and dims it to 0.7.
            // Otherwise it opens without an owner and nothing is dimmed.
            mIsMainwindowOpen = isMainwindow;
            ChangePasswordWindow changePasswordWindow = new ChangePasswordWindow();
            if (isMainwindow)
            {
                changePasswordWindow.Owner = mMainCtlWindow;
                SetMainWindowShadow(0.7);
            }
            changePasswordWindow.Show();
        }

        public void OpenScheduledMeetingReminderWindow()
        {
            // Shown modally over the dimmed main window. ScheduledEvent must already hold the
            // event it describes, as onAccessServerScheduleEventNotify arranges.
            ScheduledMeetingReminderWindow reminderWindow = new ScheduledMeetingReminderWindow();
            SetMainWindowShadow(0.9);
            reminderWindow.Owner = mMainCtlWindow;
            reminderWindow.ShowDialog();
        }

        public void OpenAecDebugWindow()
        {
            // Modal and unowned; a new window is made each time.
            AecDebugWindow aecDebugWindow = new AecDebugWindow();
            aecDebugWindow.ShowDialog();
        }

        public void OpenWhiteboardWindow(int width, int height)
        {
            try
            {
                // Reset sizes the board before it is shown. InvalidOperationException, which WPF
                // raises when a closed window is shown, is logged; other exceptions propagate.
                WhiteboardWindow.Reset(width, height);
                WhiteboardWindow.Show();
            }
            catch (InvalidOperationException ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        public void OpenAnnotationWindow(int width, int height, bool isContentSending)
        {
            try
            {
                // Same pattern as the whiteboard. isContentSending is passed through to Reset.
                AnnotationWindow.Reset(width, height, isContentSending);
                AnnotationWindow.Show();
            }
            catch (InvalidOperationException ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        public void OpenContentRecvAnnotationMenu()
        {
            try
            {
                // Kept out of the taskbar and switched to manual placement, so the Top and Left
                // set next take effect.
                ContentRecvAnnotationMenu.ShowInTaskbar = false;
                ContentRecvAnnotationMenu.WindowStartupLocation = WindowStartupLocation.Manual;
                ContentRecvAnnotationMenu.Top = 0;
                // Centres the menu horizontally at the top of the primary screen. Example: a
                // screen width of 1920 and a 400 wide menu give Left 960 - 200 = 760.
                ContentRecvAnnotationMenu.Left = SystemParameters.PrimaryScreenWidth / 2 - ContentRecvAnnotationMenu.Width / 2;
                ContentRecvAnnotationMenu.Show();
            }
            catch (InvalidOperationException ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        public void OpenRegisterWindow(bool isForgot)
        {
            // The property creates the window if needed, so the field used on the next lines is
            // set. The dialog is modal over the login window.
            RegisterWindow.SetForgotStatus(isForgot);
            mRegisterWindow.Owner = mLoginWindow;
            mRegisterWindow.ShowDialog();
        }

        public void OpenIncomingCallWindow(bool isCenter)
        {
            if (isCenter)
            {
                IncomingCallWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                IncomingCallWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                // Placed near the bottom right of the work area.
                IncomingCallWindow.Top = SystemParameters.WorkArea.Height - 200;
                // Example: a work area 1040 high and 1920 wide gives Top 840 and Left 1540.
                IncomingCallWindow.Left = SystemParameters.WorkArea.Size.Width - 380;
            }
            IncomingCallWindow.Show();
        }

        public void CloseMainControlWindow()
        {
            if (mMainCtlWindow != null)
            {
                mMainCtlWindow.Close();
                mMainCtlWindow = null;
            }
        }

        public void CloseMeetingManagerWindow()
        {
            if (mMeetingManagerWindow != null)
            {
                // The meeting web page is shut down before the window closes.
                mMeetingManagerWindow.CloseMeettingMgrWeb();
                mMeetingManagerWindow.Close();
                mMeetingManagerWindow = null;
            }
        }

        public void CloseShareCenterPlayWindow()
        {
            if (mShareCenterPlayWindow != null)
            {
                mShareCenterPlayWindow.Close();
                mShareCenterPlayWindow = null;
            }
        }

        public void CloseHostLiveWindow()
        {
            if (mHostLiveWindow != null)
            {
                // As with the meeting window, the web content is closed before the window itself.
                mHostLiveWindow.CloseHostLiveWeb();
                mHostLiveWindow.Close();
                mHostLiveWindow = null;
            }
        }

        public void CloseCallSessionWindow()
        {
            if (mCallSessionWindow != null)
            {
                // The video layout is cleared before the window closes.
                mCallSessionWindow.InitClearLayout();
                mCallSessionWindow.Close();
                mCallSessionWindow = null;
            }
        }

        public void CloseCallStatisticWindow()
        {
            if (mCallStatisticWindow != null)
            {
                mCallStatisticWindow.Close();
                mCallStatisticWindow = null;
            }
        }

        public void CloseContentSendWindow()
        {
            if (mContentSendWindow != null)
            {
                mContentSendWindow.Close();
                mContentSendWindow = null;

                // The call and receive windows were minimised while sending, so they are restored
                // here.
                if (mCallSessionWindow != null)
                    mCallSessionWindow.WindowState = WindowState.Normal;

                if (mContentRecvWindow != null)
                    mContentRecvWindow.WindowState = WindowState.Normal;
            }
        }

        public void CloseContentRecvWindow()
        {
            if (mContentRecvWindow != null)
            {
                mContentRecvWindow.Close();
                mContentRecvWindow = null;
            }
        }

        public void CloseUpgradeWindow()
        {
            if (mUpgradeWindow != null)
            {
                mUpgradeWindow.Close();
                mUpgradeWindow = null;
            }
        }

        public void CloseSettingWindow()
        {
            if (mSettingWindow != null)
            {
                mSettingWindow.Close();
                mSettingWindow = null;
            }
        }

        public void CloseDTMFWindow()
        {
            // Closed only when the window is activated on show.
            if (mDTMFWindow != null && mDTMFWindow.ShowActivated)
            {
                mDTMFWindow.Close();
                mDTMFWindow = null;
            }
        }

        public void CloseShareContentWindow()
        {
            if (mShareContentWindow != null)
            {
                // Both app lists are cleared so the next share window lists apps afresh.
                ViewModelLocator.Instance.CallSessionVM.AppList.Clear();
                ViewModelLocator.Instance.ContentRecvVM.AppList.Clear();
                mShareContentWindow.Close();
                mShareContentWindow = null;
            }
        }

        public void CloseFECCWindow()
        {
            if (mFeccWindow != null)
            {
                mFeccWindow.Close();
                mFeccWindow = null;
            }
        }

        public void CloseSharingCameraSettingWindow()
        {
            if (mSharingCameraSettingWindow != null)
            {
                mSharingCameraSettingWindow.Close();
                mSharingCameraSettingWindow = null;
            }
        }

        public void CloseShareMediaWindow()
        {
            if (mShareMediaWindow != null)
            {
                mShareMediaWindow.Close();
                mShareMediaWindow = null;
            }
        }

        public void CloseShareCameraWindow()
        {
            if (mCameraShareWindow != null)
            {
                mCameraShareWindow.Close();
                mCameraShareWindow = null;
            }
        }

        public void CloseContentSendFailHintWindow()
        {
            if (mContentSendFailHintWindow != null)
            {
                mContentSendFailHintWindow.Close();
                mContentSendFailHintWindow = null;
            }
        }

        public void CloseScheduleMeetingWindow()
        {
            if (mScheduleMeetingWindow != null)
            {
                // The main window is restored to full opacity and re-enabled before the dialog
                // closes.
                SetMainWindowShadow(1);
                mScheduleMeetingWindow.Close();
                mScheduleMeetingWindow = null;
            }
        }

        public void CloseWhiteboardWindow()
        {
            if (mWhiteboardWindow != null)
            {
                mWhiteboardWindow.Close();
                mWhiteboardWindow = null;
            }
        }

        public void CloseAnnotationWindow()
        {
            if (mAnnotationWindow != null)
            {
                mAnnotationWindow.Close();
                mAnnotationWindow = null;
            }
        }

        public void CloseContentRecvAnnotationMenu()
        {
            if (mAnnotationMenu != null)
            {
                mAnnotationMenu.Close();
                mAnnotationMenu = null;
            }
        }

        public void CloseRegisterWindow()
        {
            if (mRegisterWindow != null)
            {
                mRegisterWindow.Close();
                mRegisterWindow = null;
            }
        }

        public void CloseIncomingCallWindow()
        {
            if (mIncomingCallWindow != null)
            {
                mIncomingCallWindow.Close();
                mIncomingCallWindow = null;
            }
        }

        public void ParentWindowBingaToTop()
        {
            // In a content-only session there is no call window, so every ParentWindow* helper
            // targets the content receive window instead.
            if (CallType == UIDialType.ContentOnly)
            {
                if (mContentRecvWindow != null)
                {
                    // Setting Topmost to true and then back to false raises the window above
                    // others once, without pinning it on top.
                    mContentRecvWindow.Topmost = true;
                    mContentRecvWindow.Topmost = false;
                }
            }
            else
            {
                if (mCallSessionWindow != null)
                {
                    mCallSessionWindow.Topmost = true;
                    mCallSessionWindow.Topmost = false;
                }
            }
        }

        public void ParentWindowBtnDisable()
        {
            if (CallType == UIDialType.ContentOnly)
            {
                if (mContentRecvWindow != null)
                    mContentRecvWindow.DisableSharingStatus();
            }
            else
            {
                if (mCallSessionWindow != null)
                    mCallSessionWindow.DisableSharingStatus();
            }
        }

        public void ParentWindowResume()
        {
            if (CallType == UIDialType.ContentOnly)
            {
                if (mContentRecvWindow != null)
                {
                    mContentRecvWindow.NormalWindow();
                    mContentRecvWindow.EnableSharingStatus();
                }
            }
            else
            {
                if (mCallSessionWindow != null)
                {
                    mCallSessionWindow.NormalWindow();
                    mCallSessionWindow.EnableSharingStatus();
                }
            }
        }

        public void SetCallWindowEnableStatus(bool isEnable)
        {
            // Does nothing without a call window; SetCallWindowLayoutMode below behaves the same
            // way.
            if (mCallSessionWindow != null)
                mCallSessionWindow.SetWindowEnableStatus(isEnable);
        }

        public void SetCallWindowLayoutMode()
        {
            if (mCallSessionWindow != null)
                mCallSessionWindow.LayoutModeChanged();
        }

        public void ReleaseLocalCamera()
        {
            // The work is queued on the UI thread, so it may run after the caller returns.
            // InitAppDispather must have run first.
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (mMainCtlWindow != null)
                    mMainCtlWindow.ReleaseLocalCamera();
            }));
        }

        public void CleanFolersWeb()
        {
            // Queued like ReleaseLocalCamera, and skipped if the main window is gone by the time
            // it runs.
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (mMainCtlWindow != null)
                    mMainCtlWindow.CleanFolersWeb();
            }));
        }

        public void SetMainWindowShadow(double value)
        {
            // Nothing changes while the login window is active.
            if (mLoginWindow != null && mLoginWindow.IsActive)
            {
                return;
            }

            // A closed main window is left alone even if the field still points to it.
            if (mMainCtlWindow != null && !mMainCtlWindow.mIsClosed)
            {
                mMainCtlWindow.Opacity = value;
                // Any value other than 1 dims and disables the main window. 1 restores and shows
                // it.
                if (value != 1)
                {
                    mMainCtlWindow.IsEnabled = false;
                }
                else
                {
                    mMainCtlWindow.IsEnabled = true;
                    mMainCtlWindow.WindowState = WindowState.Normal;
                    mMainCtlWindow.Show();
                }
            }
        }

        public bool IsCameraOn()
        {
            // Without a call window the camera counts as off, which keeps
            // onMicArrayBestMicChanged_priv from restarting capture.
            if (mCallSessionWindow != null)
                return mCallSessionWindow.IsCameraOn();
            return false;
        }

        public void SetLoginWindowShadow(double value)
        {
            if (mLoginWindow != null)
            {
                mLoginWindow.Opacity = value;
                // Only exactly 1 re-enables the login window; any other value disables it.
                mLoginWindow.IsEnabled = value == 1;
            }
        }

        /// <summary>
        /// The login window must exist; anonymous failures always return to it.
        /// </summary>
        public void SetAnonymousCallErrorHint(bool isLoginFailed)
        {
            ((LoginViewModel)mLoginWindow.DataContext).AnonCallFailed(isLoginFailed);
            mLoginWindow.Show();
        }

        public void CheckProxyConfig()
        {
            string proxyJson = NemoServiceFactory.getNemoService().dbGetProxyInfo();
            // An empty string means no proxy is saved. Each proxy kind is applied only when its
            // type is 1 and its host and port are set.
            if (proxyJson != string.Empty)
            {
                // A null result from the conversion skips every proxy setting below.
                ProxyInfo = (DBProxyInfo)JsonUtil.toObject(proxyJson, typeof(DBProxyInfo));
                if (ProxyInfo != null)
                {
                    if (ProxyInfo.type == 1 && ProxyInfo.host != null && ProxyInfo.host.Length > 0 && ProxyInfo.port > 0)
                    {
                        // 1024 is passed as the third argument of setWebProxy.
                        NemoServiceFactory.getNemoService().setWebProxy(ProxyInfo.host, ProxyInfo.port, 1024);
                        AppUtils.SetWebbrowserProxy(ProxyInfo.host + ":" + ProxyInfo.port.ToString());
                    }

                    if (ProxyInfo.udpType == 1 && ProxyInfo.udpHost != null && ProxyInfo.udpHost.Length > 0 && ProxyInfo.udpPort > 0)
                        NemoServiceFactory.getNemoService().setMediaProxy(ProxyInfo.udpHost, ProxyInfo.udpPort);

                    if (ProxyInfo.socks5Type == 1 && !string.IsNullOrEmpty(ProxyInfo.socks5Host) && !string.IsNullOrEmpty(ProxyInfo.socks5Port + ""))
                    {
                        // The username and password are passed as stored, possibly empty.
                        NemoServiceFactory.getNemoService().setSOCKS5ProxyParm(ProxyInfo.socks5Host, ProxyInfo.socks5Port, ProxyInfo.username, ProxyInfo.password);
                    }
                }
            }
        }

        public void CheckServerAddress()
        {
            string serverAddress = NemoServiceFactory.getNemoService().dbGetServerAddress();
            string defaultHost = GlobalDefs.ServerHost;
            if (AppUtils.getVersionSpec().Equals("public"))
            {
                // In the public build, an empty address or one equal to the default is stored as
                // the default.
                if (defaultHost.Equals(serverAddress) || serverAddress == null || serverAddress == string.Empty)
                {
                    serverAddress = defaultHost;
                    NemoServiceFactory.getNemoService().dbUpdateServerAddress(serverAddress);
                }
            }
            // Non-public builds use the stored address unchanged. Example: a public build with an
            // empty stored address stores and then uses GlobalDefs.ServerHost.
            NemoServiceFactory.getNemoService().setServerAddress(serverAddress);
        }

        private string CheckCustomerKey()
        {
            // The key goes to the service before the title is chosen. The tray text uses the
            // title.
            string customerKey = CustomerizedKey;
            NemoServiceFactory.getNemoService().setCustomerKey(customerKey);

            string title = (string)Application.Current.FindResource("UserWindowTitle");
            if (RENREDEXCustomizedName.Equals(customerKey))
                title = (string)Application.Current.FindResource("CUSTOM_RENREDEX_TITLE");
            else if (LorleliaCustomizedName.Equals(customerKey))
                title = (string)Application.Current.FindResource("CUSTOM_LORLELIA_TITLE");
            else if (ValsaZaCustomizedName.Equals(customerKey))
                title = (string)Application.Current.FindResource("CUSTOM_VALSAZA_TITLE");
            else if (MitaRoCustomizedName.Equals(customerKey))
                title = (string)Application.Current.FindResource("CUSTOM_MITARO_TITLE");
            else if (PriteToCustomizedName.Equals(customerKey))
                title = (string)Application.Current.FindResource("CUSTOM_FENROBEX_TITILE");

            return title;
        }

        public void InitAppDispather()
        {
            // Must run on the UI thread before any service callback arrives, since the callbacks
            // queue their work on this dispatcher.
            mAppDispatcher = Application.Current.Dispatcher;
        }

        public void init()
        {
            // The login window is prepared first, so later callbacks that use mLoginWindow find
            // it.
            LoginWindow.InitLoginWindow();

            // The net tool calls back into this object.
            mNetTool = new WinXYSDK.WinNetTool(this);

            // The AEC debug config file is deleted and the common debug config checked on every
            // start.
            ConfigHandle.DeleteAecDebugConfigFile();
            ConfigHandle.CheckCommonDebugConfigFile();

            // Reading the key inside CheckCustomerKey also sets PasswordEnhancementMode for the
            // RENREDEX build, so that mode is known from startup.
            String title = CheckCustomerKey();
            DataManager.GetInstance().BusinessName = title;
            // The proxy and the server address are applied before the REST requests below are
            // issued.
            CheckProxyConfig();
            CheckServerAddress();

            // Startup chain: the custom-config reply, onRestCustomConfigResponse, opens the login
            // window and asks for the latest version. That reply reaches updateVersionInfo, which
            // triggers auto login once.
            NemoServiceFactory.getNemoService().restGetCustomConfig();
            NemoServiceFactory.getNemoService().restCheckWssTime();
            // The saved users come back through onDBGetLoginUserListResult.
            NemoServiceFactory.getNemoService().dbGetLoginUserList();

            //--托盘
            mNotifyIcon = new WinForms.NotifyIcon();
            mNotifyIcon.BalloonTipText = title;
            // The balloon shows for 2 s.
            mNotifyIcon.ShowBalloonTip(2000);
            mNotifyIcon.Text = title;
            // The tray uses the icon of the running executable.
            mNotifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
            mNotifyIcon.Visible = true;

            //--托盘右键菜单
            MenuItem openshow = new MenuItem((String)Application.Current.FindResource("NotifyIconOpenTxt"));
            openshow.Click += new EventHandler(NotifyIconShow);

            MenuItem exit = new MenuItem((String)Application.Current.FindResource("NotifyIconExitTxt"));
            exit.Click += new EventHandler(NotifyIconClose);

            // Right-click menu with Open and Exit, whose texts come from application resources.
            mNotifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(new MenuItem[] { openshow, exit });

            // Left double-click on the tray icon works like the Open menu item.
            mNotifyIcon.MouseDoubleClick += (object o, System.Windows.Forms.MouseEventArgs e) =>
            {
                if (e.Button == WinForms.MouseButtons.Left)//托盘鼠标双击左键触发事件  
                {
                    NotifyIconShow(o, e);
                }

            };
        }

        private void NotifyIconShow(object sender, EventArgs e)
        {
            Window win = null;
            // Tray show does nothing during a call. Anonymous users are taken back to the login
            // window.
            if ((mCallSessionWindow != null) || (mContentRecvWindow != null))
            {
                return;
            }
            else if (mMainCtlWindow != null && !mAnonymousLogin)
            {
                this.ClientWindowStat = ClientWindowState.MainwindowShow;
                win = mMainCtlWindow;
            }
            else
            {
                win = mLoginWindow;
            }

            if (win != null)
            {
                try
                {
                    // The window is made visible and put back in the taskbar before it is
                    // activated. Any failure is logged with its message.
                    win.Visibility = System.Windows.Visibility.Visible;                   
                    win.ShowInTaskbar = true;
                    win.Activate();
                }
                catch (Exception ex)
                {
                    log.Error(String.Format("NotifyIconShow, window state is error!     {0}", ex.Message));
                }
            }
        }

        public void NotifyIconDelete()
        {
            if (mNotifyIcon != null)
            {
                // Hidden before disposal and the field cleared, so a second call does nothing.
                mNotifyIcon.Visible = false;
                mNotifyIcon.Dispose();
                mNotifyIcon = null;
            }

        }
        private void NotifyIconClose(object sender, EventArgs e)
        {
            // Exit from the tray menu shuts the whole application down.
            App.Current.Shutdown();
        }

        public void onValidatePassword(DeviceInfo target, String callUrl)
        {

            // mMainCtlWindow must exist here, since it is hidden without a null check. The meeting
            // manager closes first, then the call or receive window opens and its view model gets
            // the device and URL to validate. Other call types only hide the main window.
            CloseMeetingManagerWindow();
            mMainCtlWindow.Hide();
            if (CallType == UIDialType.AudioVideo)
            {
                OpenCallSessionWindow();
                ViewModelLocator.Instance.CallSessionVM.onValidatPassword(target, callUrl);

            }
            else if (CallType == UIDialType.ContentOnly)
            {
                OpenContentRecvWindow();
                ((ContentRecvViewModel)mContentRecvWindow.DataContext).onValidatPassword(target, callUrl);
            }
        }

        public void ResponseDoubleClickIcon()
        {
            log.Info("ResponseDoubleClickIcon ");
            // Queued with a null sender and null args; NotifyIconShow does not use either.
            mAppDispatcher.BeginInvoke(new Action(() => {

                NotifyIconShow(null, null);
            }));
        }

        private void RunOnUIThread(Action action)
        {
            // Queued at Render priority rather than run inline, so callers return before the
            // action runs.
            mAppDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render,
                action);
        }

        /// <summary>
        /// Parsing and the whole handling run on the UI thread at Render priority. A failed parse
        /// is logged and ends the handling.
        /// </summary>
        public void SchemeCall(String url, bool isPub = true, bool isAnonymous = false)
        {
            String baseUrl;
            // Everything below runs later on the UI thread, and the method returns at once.
            RunOnUIThread(delegate ()
            {
                try
                {
                    // A failed parse is logged and ends the handling, with no other state changed.
                    nvc = AppUtils.ParseUrl(url, out baseUrl);
                }
                catch (Exception)
                {
                    log.Error(String.Format("Scheme---------- parseUrl error - url : {0}", url));
                    return;
                }

                // The raw query of this Uri is searched again below for autoMute and closeCamera.
                Uri uri = new Uri(url);
                String rawNumber = "";
                String pwd = "";
                String displayName = "";
                String accessServer = "";
                bool bMuteMic = false;
                bool bMuteCamera = false;
               

                // NameValueCollection.Get returns null for a missing key, so each parameter keeps
                // its empty default unless it is present and not empty.
                if (!String.IsNullOrEmpty(nvc.Get("number")))
                {
                    rawNumber = nvc.Get("number");
                }
                if (!String.IsNullOrEmpty(nvc.Get("topic")))
                {
                    String str = nvc.Get("topic");
                    // A topic that still looks URL-encoded is decoded once more before it is
                    // stored.
                    if (AppUtils.IsUrlEncode(nvc.Get("topic")))
                        str = AppUtils.UrlDecode2String(nvc.Get("topic"));
                    AppUIState.getIntance().Topic = str;
                }
                if (!String.IsNullOrEmpty(nvc.Get("pwd")))
                {
                    pwd = nvc.Get("pwd");
                }
                if (!String.IsNullOrEmpty(nvc.Get("displayName")))
                {
                    displayName = nvc.Get("displayName");
                }
                if (!String.IsNullOrEmpty(nvc.Get("accessServer")))
                {
                    accessServer = nvc.Get("accessServer");
                }

                if (!string.IsNullOrEmpty("autoAudioMute"))
                {
                    try
                    {
                        // Convert.ToBoolean turns a missing, null value into false and accepts
                        // true or false in any letter case. Other text throws, which is logged and
                        // leaves false.
                        bMuteMic = Convert.ToBoolean(nvc.Get("autoAudioMute"));
                    }
                    catch (Exception ex)
                    {
                        log.Error("EXCEPTION schemeCall ---> autoAudioMute " + ex.Message);
                        bMuteMic = false;
                    }
                }

                if (!string.IsNullOrEmpty("auoVideoMute"))
                {
                    try
                    {
                        bMuteCamera = Convert.ToBoolean(nvc.Get("autoVideoMute"));
                    }
                    catch (Exception ex)
                    {
                        log.Error("EXCEPTION schemeCall ---> autoVideoMute " + ex.Message);
                        bMuteCamera = false;
                    }
                }

                if (!String.IsNullOrEmpty(nvc.Get("quitWhenCallFinish")))
                {
                    // Only a case-insensitive true turns it on. Any other present value turns it
                    // off, and a missing value leaves the earlier setting.
                    mQuitWhenCallFinish = nvc.Get("quitWhenCallFinish").Equals("true", StringComparison.OrdinalIgnoreCase) ? true : false;
                }
                           
                // These two read the raw query text through StringHandle.AnalysisCommon and are
                // compared with the exact text true below.
                String autoAudioMute = StringHandle.AnalysisCommon(uri.Query, "autoMute=");
                String closeCamera = StringHandle.AnalysisCommon(uri.Query, "closeCamera=");              
                
                if (!String.IsNullOrEmpty(rawNumber))
                {
                    // The number is URL-encoded as GB2312 before the lookup.
                    String number = HttpUtility.UrlEncode(rawNumber, System.Text.Encoding.GetEncoding("GB2312"));

                    // Example: 123456 holds only ASCII digits and stays 123456, while a non-ASCII
                    // character becomes %XX pairs of its GB2312 bytes.
                    DataManager.GetInstance().callNumber = number;
                    // autoMute and closeCamera must be exactly the lower-case text true to count.
                    DataManager.GetInstance().InCallVideoMute = closeCamera.Equals("true") ? true : false;
                    DataManager.GetInstance().InCallMicMute = autoAudioMute.Equals("true") ? true : false;

                    if (!String.IsNullOrEmpty(pwd))
                    {
                        // A password that is not Base64 stops the whole scheme call. Otherwise it
                        // is decoded as UTF-8 without a BOM.
                        if (!AppUtils.IsBase64Formatted(pwd))
                        {                         
                            log.Error("Scheme call------------ password is not Base64 format");
                            return;
                        }
                        
                        // SchemeCallHasPwd is set only after the Base64 check passes.
                        SchemeCallHasPwd = true;                        
                        UTF8Encoding encoding = new UTF8Encoding(false);
                        SchemeCallPwd = encoding.GetString(Convert.FromBase64String(pwd));

                    }
                                       
                    // An anonymous link does not dial here. It stores the code and display name
                    // for the login view, and the call is placed after the anonymous login
                    // connects.
                    if (isAnonymous)
                    {
                        getIntance().mQuitWhenCallFinish = mQuitWhenCallFinish;
                        DataManager.GetInstance().InCallMicMute = bMuteMic;
                        DataManager.GetInstance().InCallVideoMute = bMuteCamera;

                        // The whole link and the encoded number are kept for the anonymous login
                        // flow.
                        mAnonFulllStr = url;
                        mAnonCodeStr = number;
                        mAnonymousLogin = true;
                        mAnonymousCall = true;

                        // The login view is given the encoded number and, next, a display name to
                        // join with.
                        ViewModelLocator.Instance.LoginVM.AnonymousNumber = number;
                        if (!String.IsNullOrEmpty(displayName))
                        {
                            StraightJoinAnonMeeting = true;
                            ViewModelLocator.Instance.LoginVM.AnonymousName = displayName;                           
                            log.Info("Scheme call------------ anonymous ---have displayname");
                        }
                        else
                        {
                            StraightJoinAnonMeeting = true;
                            // With no display name in the link, the Windows user name is used.
                            ViewModelLocator.Instance.LoginVM.AnonymousName = Environment.UserName;
                            log.Info("Scheme call------------ anonymous ---have no displayname");
                        }
                        
                    }
                    else
                    {                               
                       // A signed-in user's link dials at once as a plain audio/video call with
                       // the link's mute choices.
                       CallType = UIDialType.AudioVideo;                        
                       IsScheduledMeeetingControl = false;                        
                       CallSessionMode = UICallSessionMode.CallOnly;
                       mAnonymousCall = false;
                       DataManager.GetInstance().InCallMicMute = bMuteMic;
                       DataManager.GetInstance().InCallVideoMute = bMuteCamera;
                       PrepareToMakeCall(number, false);                       
                       log.Info("Scheme call----------- normal");
                    }
                    log.Info("Schemecall-------------callNumber: " + number
                        + "  micMute: " + autoAudioMute
                        + "  videoMute: " + closeCamera);
                }
                else
                {
                    log.Warn("Schemecall------------- number is null or empty");
                }

            });
        }

        /// <summary>
        /// True between StartAnnotation and StopAnnotation. onAnnotationStateChanged acts on events
        /// only while this is true or the send window is visible.
        /// </summary>
        private bool mIsAnnotationOpenBySelf = false;

        public void StartAnnotation()
        {
            // Starts annotation on the current call index and marks it as opened by this client.
            NemoServiceFactory.getNemoService().startAnnotation(getIntance().CallIndex);
            mIsAnnotationOpenBySelf = true;
        }

        public void StopAnnotation()
        {
            NemoServiceFactory.getNemoService().stopAnnotation(getIntance().CallIndex);
            mIsAnnotationOpenBySelf = false;

        }

        public void AnonymousCallNotify(String anonStr)
        {
            log.Info("AnonymousCallNotify anonStr: " + anonStr);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {               
                mAnonFulllStr = anonStr;

                // Before login the login window handles the link. After login a call starts only
                // when no call or content window is open and the link carries a code.
                if (!mIsLoginSuccessed)
                {
                    AppUIState.getIntance().mLoginWindow.AnonymousCallNotify();

                }
                else
                {
                    if (mCallSessionWindow == null && mContentRecvWindow == null)
                    {
                        // The code is taken from the link text after code=. An empty code means
                        // nothing is dialled.
                        String code = StringHandle.AnalysisCommon(anonStr, "code=");
                        if (code != String.Empty)
                        {
                            mAnonCodeStr = code;
                            mAnonymousCall = true;
                            CallType = UIDialType.AudioVideo;
                            IsScheduledMeeetingControl = false;
                            CallSessionMode = UICallSessionMode.CallOnly;
                            PrepareToMakeCall(code, false);
                        }

                    }
                }

            }));
        }
        // Set meeting mgmt display name
        public void SetMeetingMgrDisplayName(String displayName)
        {
            // Goes through the property, so null is stored as an empty string;
            // SetMeetingRoomNumber below behaves the same way.
            AppUIState.getIntance().MeetingRoomDisplayName = displayName;
        }

        // Set meeting room number
        public void SetMeetingRoomNumber(String vcNumber)
        {
            AppUIState.getIntance().MeetingRoomNumber = vcNumber;
        }

        // Show browser for start live

        public void OpenMeetingMgrWindow(bool isLiveControl,bool isHostMyMeeting = false)
        {
            // The window is created and shown before its browser is loaded in live or host mode.
            OpenMeetingManagerWindow();
            mMeetingManagerWindow.OpenMeetingMgrWebBrowser(isLiveControl, isHostMyMeeting);
        }

        /// <summary>
        /// Called from onCallStateUpdated_priv when the call view model asks for a reset. The work
        /// is queued, so the disconnect handler that called it finishes first.
        /// </summary>
        public void onCallErrorClean()
        {
            log.Info("---===---: call error clean, mAnonymousLogin: " + mAnonymousLogin.ToString());
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The windows are closed before returning to login or main.
                CloseCallSessionWindow();
                CloseMeetingManagerWindow();
                CloseContentRecvWindow();
                CloseContentSendWindow();

                if (mAnonymousLogin)
                {
                    // An anonymous session is logged out on the server and sent back to login. A
                    // normal user returns to the main window.
                    NemoServiceFactory.getNemoService().restAnonymousLogout();
                    OpenLoginWindow();
                }
                else
                    OpenMainControlWindow();
            }));

        }

        //--UI相关--
        public void Logout()
        {
            log.Info("---===---: logout, mAnonymousLogin: " + mAnonymousLogin.ToString());
            // Anonymous users only log out on the server; their windows stay.
            mIsLoginSuccessed = false;

            if (mAnonymousLogin)
                NemoServiceFactory.getNemoService().restAnonymousLogout();
            else
            {
               
                CloseMainControlWindow();
                CloseMeetingManagerWindow();
                // Local user data is cleared only after the main and meeting windows are closed.
                DataManager.GetInstance().logout();
               
            }

            // Both paths end on the login window.
            OpenLoginWindow();



        }

        private bool checkNewVersionExists(String newVersionName)
        {
            String localVerisonName = VersionUtil.getSoftwareVersion();
            log.Info("checkNewVersionExists local version:" + localVerisonName + ",new version: " + newVersionName);
            System.Text.RegularExpressions.Match mLocal = verionReg.Match(localVerisonName);
            if (!mLocal.Success)
            {
                log.Warn("can not determine local version with " + localVerisonName);
                return false;
            }

            System.Text.RegularExpressions.Match mNew = verionReg.Match(newVersionName);
            if (!mNew.Success)
            {
                log.Warn("can not determine latest version with " + newVersionName);
                return false;
            }

            try
            {
                // Group 0 is the whole match, so the loop walks the four captured parts.
                for (int i = 1; i < mLocal.Groups.Count; ++i)
                {
                    long localVersion = long.Parse(mLocal.Groups[i].Value);
                    long newVersion = long.Parse(mNew.Groups[i].Value);
                    if (localVersion < newVersion)
                    {
                        return true;
                    }
                    else if (localVersion > newVersion)
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                log.Warn("fail to parse version " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Unlike PrepareToMakeCall, no waiting prompt is shown here.
        /// </summary>
        public void prepareMeetingMgrCall(String number)
        {
            // The result arrives through onRestCallUrlInfo.
            NemoServiceFactory.getNemoService().restGetCallUrlInfo(number);
        }

        public void PrepareToMakeCall(String numberEncode, bool isUserIdCall = false)
        {
            // The prompt runs for 30 s, showing a timeout message if no URL info arrives.
            // onRestCallUrlInfo closes it when the answer comes.
            popupNotify((String)Application.Current.FindResource("PrepareMakecall"), MainControlWindow, 250, 30000, OnPrepareMakeCallTimeOut, 14, 0.8, true);

            // A user-id call uses its own REST lookup. Both answers arrive in onRestCallUrlInfo.
            if (isUserIdCall)
            {
                NemoServiceFactory.getNemoService().restGetUserIdCallUrlInfo(numberEncode);
            }
            else
            {
                NemoServiceFactory.getNemoService().restGetCallUrlInfo(numberEncode);
            }
        }


        private void OnPrepareMakeCallTimeOut()
        {
            // The timeout notice stays for 3 s, has no callback, and leaves the parent window
            // enabled.
            popupNotify((String)Application.Current.FindResource("PrepareMakecallTimeOut"), MainControlWindow, 250, 3000, null, 14, 0.8, false);
        }

        public void popupNotify(String content, Window parentWin, int winWidth = 250, int timeout = 6000,
            PopupNotify.OnTimeOutCallBack cb = null, int fontSize = 14, double opacity = 0.8, bool disableParentWin = false)
        {
            // Only one popup exists at a time; a new one closes the previous one.
            if (mNotify != null)
            {
                mNotify.Close();
            }


            // A fresh popup is built each time. SetParameter receives the timeout in milliseconds
            // and the callback to run when it expires.
            mNotify = new PopupNotify();
            mNotify.SetParameter(content, parentWin, winWidth, timeout, cb, fontSize, opacity, disableParentWin);

        }

        /// <summary>
        /// Stores the screen chosen for sharing.
        /// </summary>
        public void setContentSharingScreen(String screen)
        {
            mSharingScreen = screen;
        }

        /// <summary>
        /// LatestVersionUrl is cleared at the start of each enabled check, while LatestVersionName
        /// is only written when a newer version is found.
        /// </summary>
        private String latestVersionUrl = String.Empty;
        private String latestVersionName = String.Empty;

        public String LatestVersionUrl
        {
            get { return latestVersionUrl; }
        }
        public String LatestVersionName
        {
            get { return latestVersionName; }
        }

        private bool mandatoryUpgrade = false;
        /// <summary>
        /// Only plain four-part dotted versions match. Any suffix or missing part makes both
        /// version checks return false.
        /// </summary>
        Regex verionReg = new Regex(@"^(\d+)\.(\d+)\.(\d+)\.(\d+)$");
        /// <summary>
        /// True until the first updateVersionInfo call, which is the check started by the startup
        /// chain.
        /// </summary>
        private bool mUpgradeCkeckAuto = true;
                
        public void updateVersionInfo(VersionResponse version, RestAPIResults err)
        {
            // With upgrade checks disabled in the debug config, the version handling is skipped,
            // but the first call still triggers auto login below.
            if (CommonDebugConfig.upgradeEnable)
            {
                    // The URL is cleared first, so a check that finds no newer version leaves no
                    // old download link behind.
                    latestVersionUrl = string.Empty;
                    if (version == null || version.versionName == null)
                    {
                        log.Error("updateVersionInfo version is null, error: " + err);
                        // A failed check opens the upgrade window only when the user started it.
                        // The automatic startup check stays silent.
                        if (!mUpgradeCkeckAuto)
                            OpenUpgradeWindow();
                    }
                    else if (checkNewVersionExists(version.versionName))
                    {
                        latestVersionUrl = version.appUrl;
                        latestVersionName = version.versionName;
                        log.Info("updateVersionInfo latest version url is " + latestVersionUrl + " version name is " + latestVersionName);
                        if (checkMiniSupportVersion(version.minSupportVersion))
                        {
                            // Once set, mandatoryUpgrade is never cleared in this class, and the
                            // upgrade view model is put into its mandatory state before the window
                            // opens.
                            mandatoryUpgrade = true;
                            log.Info("mandatory upgrade found. logout");
                            ((UpgradeViewModel)UpgradeWindow.DataContext).State = UpgradeState.E_MANDATORY_UPGRADE;
                        }
                        OpenUpgradeWindow();
                    }
                    else
                    {
                        log.Error("updateVersionInfo checkNewVersionExists failure, Rest result: " + err);
                        if (!mUpgradeCkeckAuto)
                            OpenUpgradeWindow();
                    }
            }

            // Only the first version check, made automatically at startup, continues into auto
            // login. Later manual checks just show the upgrade window.
            if(mUpgradeCkeckAuto)
                ((LoginViewModel)LoginWindow.DataContext).triggerAutoLogin();

            mUpgradeCkeckAuto = false;

        }

        private bool checkMiniSupportVersion(int minSupportVersion)
        {
            String localVerisonName = VersionUtil.getSoftwareVersion();
            log.Info("checkNewVersionExists local " + localVerisonName + " minSupportVersion " + minSupportVersion);
            System.Text.RegularExpressions.Match mLocal = verionReg.Match(localVerisonName);
            if (!mLocal.Success)
            {
                log.Warn("can not determine local version with " + localVerisonName);
                return false;
            }

            // The first three version parts are packed two decimal digits each. Example: local
            // 3.2.15.x gives 3*10000 + 2*100 + 15 = 30215, which is compared with
            // minSupportVersion. The fourth part is ignored.
            int verNum = 0;
            try
            {
                for (int i = 1; i < 4; ++i)
                {
                    int localVersion = int.Parse(mLocal.Groups[i].Value);
                    verNum = verNum * 100 + localVersion;
                }
            }
            catch (Exception e)
            {
                log.Warn("fail to parse version " + e.Message);
            }

            // A local version below the server's minimum makes the upgrade mandatory. If parsing
            // fails part way, verNum keeps the partial value.
            if (verNum < minSupportVersion)
            {
                return true;
            }
            return false;
        }

        public void StartPlayRing()
        {
            // 0 is passed with the ring file.
            NemoServiceFactory.getNemoService().StartPlayRing("ring.wav", 0);
        }
        public void StopPlayRing()
        {
            NemoServiceFactory.getNemoService().StopPlayRing();
        }

        // Pre-play content sharing
        public Boolean PrePlayDualStream(UIDualStreamSharingType type)
        {
            // With no call (CallIndex -1) nothing is being shared, so the new share can go ahead.
            // The branches below return false when an existing share of another kind must stop
            // first. IsNeedRestartTag then tells onDualStreamStateChanged_priv whether to restart
            // once the stop is reported.
            if (-1 == getIntance().CallIndex)
                return true;

            // Screen and app sharing use the same dual stream type. Moving between those two needs
            // no stop, so only camera and media shares are interrupted here.
            if (type == UIDualStreamSharingType.App || type == UIDualStreamSharingType.Screen)
            {
                if (getIntance().UIDualStreamSharingType == UIDualStreamSharingType.Camera)
                {
                    IsNeedRestartTag = 1;
                    CloseShareCameraWindow();
                    return false;
                }
                else if (getIntance().UIDualStreamSharingType == UIDualStreamSharingType.MediaLocal
                    || getIntance().UIDualStreamSharingType == UIDualStreamSharingType.MediaUrl)
                {
                    IsNeedRestartTag = 1;
                    CloseShareMediaWindow();
                    return false;
                }

            }
            else if (type == UIDualStreamSharingType.Camera)
            {
                if (getIntance().UIDualStreamSharingType == UIDualStreamSharingType.App
                    || getIntance().UIDualStreamSharingType == UIDualStreamSharingType.Screen)
                {
                    IsNeedRestartTag = 2;
                    NemoServiceFactory.getNemoService().stopScreenCapture();                    
                    NemoServiceFactory.getNemoService().dualStreamStop(getIntance().CallIndex, getIntance().DualStreamMode,
                        DualStreamTypeManaged.DS_TYPE_DUAL);
                    return false;
                }
                else if (getIntance().UIDualStreamSharingType == UIDualStreamSharingType.MediaLocal
                    || getIntance().UIDualStreamSharingType == UIDualStreamSharingType.MediaUrl)
                {
                    IsNeedRestartTag = 2;
                    CloseShareMediaWindow();
                    NemoServiceFactory.getNemoService().dualStreamStop(getIntance().CallIndex, getIntance().DualStreamMode,
                        DualStreamTypeManaged.DS_TYPE_MEDIA);
                    return false;
                }
            }
            else if (type == UIDualStreamSharingType.MediaLocal || type == UIDualStreamSharingType.MediaUrl)
            {
                if (getIntance().UIDualStreamSharingType == UIDualStreamSharingType.App
                     || getIntance().UIDualStreamSharingType == UIDualStreamSharingType.Screen)
                {
                    // Moving from screen or app to media sets the tag to -1. The stop handler then
                    // only closes the screen capture and does not restart the stream; the media
                    // window drives its own start.
                    NemoServiceFactory.getNemoService().stopScreenCapture();
                    IsNeedRestartTag = -1;
                    NemoServiceFactory.getNemoService().dualStreamStop(getIntance().CallIndex, getIntance().DualStreamMode,
                        DualStreamTypeManaged.DS_TYPE_DUAL);
                    return false;
                }
                else if (getIntance().UIDualStreamSharingType == UIDualStreamSharingType.Camera)
                {
                    CloseShareCameraWindow();
                    NemoServiceFactory.getNemoService().dualStreamStop(getIntance().CallIndex, getIntance().DualStreamMode,
                        DualStreamTypeManaged.DS_TYPE_DUAL);
                    return false;
                }

            }

            // Reached when the requested kind needs no stop. Examples are Screen while App is
            // shared, or any kind while nothing is shared.
            return true;
        }

        public void ShowStatisticsWindow()
        {
            // One statistics window is kept for the whole run; this class never closes or replaces
            // it.
            if (mStatistics == null)
            {
                mStatistics = new WindowStatistics();
            }
            mStatistics.Show();
        }

        public void MakeCall(String url, CallModeManaged callMode, String append, String liveId, String hideId = "", String associatedEntity="")
        {

            IsIncomingCall = false;
            // The append sent always carries the user's own phone number.
            String strAppend = "{\"caller_number\":\"" + mUserProfile.cellPhone + "\"}";
            // Aliases from the last URL lookup are joined with commas for the log. Example: cell
            // phone 12345 makes the sent append {"caller_number":"12345"}, the key GetCallerNumber
            // searches for on incoming calls.
            string aliasStr = DataManager.GetInstance().CallUrlInfo == null ? "" :
                string.Join(",", DataManager.GetInstance().CallUrlInfo.alias);
            log.Info("startCall, url: " + url + ", callMode:" + callMode + ", append:" + append + ", liveId:" + liveId + ", remoteAliasUri: " + aliasStr);
            MakeCallInfo info = new MakeCallInfo();          
            info.callee_uri = url;
            info.call_mode = (int)callMode;
            info.append = strAppend;
            info.live_id = liveId;           
            info.hide_id = hideId;
            info.associated_entity = associatedEntity;
            // Without URL info, an empty alias array is sent.
            info.callee_uri_alias = DataManager.GetInstance().CallUrlInfo == null ? new string[] { } :
                DataManager.GetInstance().CallUrlInfo.alias;
            NemoServiceFactory.getNemoService().startCall(info);

            // The ring starts with the call and stops on connect, disconnect or replace.
            StartPlayRing();

            // An outgoing call is recorded on the server as a Call history entry.
            CallHistory chistory = new CallHistory();
            chistory.callType = (int)HistoryType.Call;
            chistory.callUrl = url;
            NemoServiceFactory.getNemoService().RestSetCallHistory2Server(chistory);

        }

        public void AnswerCall(CallSession callSession)
        {
            // A content-only session is ended before a full audio/video call is answered, because
            // both share one call slot in this UI.
            if (mCallSessionWindow == null && mContentRecvWindow != null)
            {
                ((ContentRecvViewModel)mContentRecvWindow.DataContext).endCall();
            }

            Boolean replace = false;
            CallSession activeSession = DataManager.GetInstance().ActiveCallSession;
            // Accepting while another call is active asks the SDK to replace that call rather than
            // run two calls at once.
            if (activeSession != null)
            {
               replace = true;
            }

            //--Clean the incomming info of CallSessionWindow
            ViewModelLocator.Instance.CallSessionVM.onIncommingCall();

            AcceptCallInfo acceptInfo = new AcceptCallInfo();
            acceptInfo.call_index = callSession.mCallIndex;
            acceptInfo.call_mode = 0;
            acceptInfo.callee_uri = callSession.mCallInfoManaged.remoteURI;
            acceptInfo.replace = replace;
            NemoServiceFactory.getNemoService().acceptCall(acceptInfo);

            // An answered call is recorded as an Entered history entry.
            CallHistory chistory = new CallHistory();
            chistory.callType = (int)HistoryType.Entered;
            chistory.callUrl = callSession.mCallInfoManaged.remoteURI;
            NemoServiceFactory.getNemoService().RestSetCallHistory2Server(chistory);

        }

        public void RejectCall(int callIndex, String callUrl)
        {
            // Hanging up comes first. The call window is cleared only while in a video call, where
            // the associated-meeting case could otherwise keep ringing. A missed-call record is
            // written only when the URL is not empty.
            NemoServiceFactory.getNemoService().hangup(callIndex, "reject call");

            // 呼叫端已开通呼叫关联会议，被呼叫侧在会议界面依旧被响铃
            if (getIntance().ClientWindowStat == ClientWindowState.InVideoCall && mCallSessionWindow != null)
            {
                ViewModelLocator.Instance.CallSessionVM.onIncommingCallReject();
            }

            if (callUrl != string.Empty && callUrl.Length > 0)
            {
                CallHistory chistory = new CallHistory();
                chistory.callType = (int)HistoryType.Missed;
                chistory.callUrl = callUrl;
                NemoServiceFactory.getNemoService().RestSetCallHistory2Server(chistory);
            }
        }

        public void onCallException(CallExceptionInfoManaged info)
        {
            log.Info("onCallException, callIndex: " + info.callIndex + ", exception:" + info.exception);

            // A failure during call setup becomes a synthetic DISCONNECTED state fed through
            // onCallStateUpdated, which queues it again, so the normal tear-down runs. With no
            // call window, only an anonymous session reacts, by showing the failure on the login
            // window.
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // 呼叫建立过程中被拒绝
                if (mCallSessionWindow != null)
                {
                    CallStateChangedInfoManaged callState = new CallStateChangedInfoManaged();
                    callState.callIndex = info.callIndex;
                    callState.state = CallStateManaged.CALL_STATE_DISCONNECTED;
                    callState.reason = info.exception;
                    onCallStateUpdated(callState);
                }
                else if (mAnonymousLogin)
                {
                    SetAnonymousCallErrorHint(false);
                }
            }));
        }
        public void onCallInvitation(IncomingCallInfoManaged info)
        {
            log.Info("onCallInvitation callIndex: " + info.callIndex + ",remote name: " + info.callInfo.remoteName + ",remote url: " + info.callInfo.remoteURI + ", peer type: " + info.callInfo.peerType);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The session is built from the SDK's call info. onConfCall differs only in
                // marking it as a conference call.
                CallSession session = new CallSession(info.callInfo, info.callIndex);
                session.mIsConfCall = false;
                IsIncomingCall = true;
                onCallInvitation_priv(session);
            }));
        }
        public void onConfCall(IncomingCallInfoManaged info)
        {
            log.Info("onConfCall callIndex: " + info.callIndex + ",remote name: " + info.callInfo.remoteName + ",remote url: " + info.callInfo.remoteURI + ", peer type: " + info.callInfo.peerType);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                CallSession session = new CallSession(info.callInfo, info.callIndex);
                session.mIsConfCall = true;
                IsIncomingCall = true;
                onCallInvitation_priv(session);
            }));
        }
        private void onCallInvitation_priv(CallSession callSession)
        {
            // While a call is active, a new invitation is rejected in do-not-disturb or
            // content-only mode. Otherwise it is accepted if auto answer is on, and the accept
            // replaces the current call.
            if (DataManager.GetInstance().ActiveCallSession != null)
            {
                if (DataManager.GetInstance().ClientConfigs.enableNotDisturbIncall || this.CallType == UIDialType.ContentOnly)
                {
                    log.Warn("onCallInvitation, Do not Disturb Incall, pc client reject call.");
                    RejectCall(callSession.mCallIndex, callSession.mCallInfoManaged.remoteURI);
                    return;
                }

                else if (DataManager.GetInstance().ClientConfigs.enableAutoAnswer)
                {
                    AnswerCall(callSession);
                    return;
                }
            }

            // With no active call, auto answer accepts directly, and AnswerCall then sends replace
            // as false.
            if (DataManager.GetInstance().ClientConfigs.enableAutoAnswer)
            {
                AnswerCall(callSession);
                return;
            }

            // Only one incoming-call prompt exists at a time. A second invitation while one is
            // still unanswered is rejected.
            if (mIncomingCallWindow != null)
            {
                log.Warn("onCallInvitation, have an unhandled call, pc client reject call.");
                RejectCall(callSession.mCallIndex, callSession.mCallInfoManaged.remoteURI);
                return;
            }

            // The call type is set before the lookup, so the INCOMING state opens the audio/video
            // window.
            CallType = UIDialType.AudioVideo;
            IsScheduledMeeetingControl = false;
            CallSessionMode = UICallSessionMode.CallOnly;
            // Kept so that onRestCallUrlInfo can fill in missing details and the disconnect
            // handler can tell whether the prompt belongs to this call.
            DataManager.GetInstance().IncomingCallSession = callSession;

            // H323 peers are not looked up over REST. The URL-info step is called directly with a
            // null response, and the fallback above fills it from the call itself.
            if (callSession.mCallInfoManaged.remoteDeviceType == "H323")
            {
                onRestCallUrlInfo(CallInfoType.INCOMING, null, RestAPIResults.NoError);
            }
            else
            {
                string incomingsip = callSession.mCallInfoManaged.remoteURI;
                // Parameters after ';' in the SIP URI are cut off before the lookup. Example:
                // "sip:1001@host;transport=tcp" becomes "sip:1001@host".
                if (callSession.mCallInfoManaged.remoteURI.IndexOf(";") != -1)
                {
                    incomingsip = callSession.mCallInfoManaged.remoteURI.Substring(0, callSession.mCallInfoManaged.remoteURI.IndexOf(";"));
                }
                // onCallReplace calls the same lookup with true as the second argument.
                NemoServiceFactory.getNemoService().restGetIncomingCallUrlInfo(incomingsip,false);
            }
        }
        //
        public void onConfereeStateChanged(ConfereeStateInfoManaged info)
        {
            log.Info("onConfereeStateChanged callIndex:" + info.callIndex);
        }
        public void onVideoInputException(VideoExceptionInfoManaged info)
        {
            log.Info("onVideoInputException ");
            mAppDispatcher.BeginInvoke(new Action(() =>{onVideoInputException_priv(info);}));         
        }
        private void onVideoInputException_priv(VideoExceptionInfoManaged info)
        {
            // A capture exception is handled by stopping and restarting the affected camera. The
            // content camera is restarted only while camera sharing is active, and an exception
            // that has ended (inException false) does nothing.
            if (info.inException)
            {
                if (info.dataSource== MediaSourceManaged.MEDIA_SOURCE_VIDEO_MAIN)
                {
                    NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.CAPTURE_MAIN);
                    NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.CAPTURE_MAIN);
                }
                else if (info.dataSource== MediaSourceManaged.MEDIA_SOURCE_VIDEO_CONTENT && UIDualStreamSharingType == UIDualStreamSharingType.Camera)
                {
                    NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.CAPTURE_CONTENT);
                    NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.CAPTURE_CONTENT);
                }
                else
                {
                    log.Warn("dataSource is invaild, dataSource:" + info.dataSource);
                }
            }
        }
        public void onRecordingStateChanged(RecordStateChangedManaged info)
        {
            log.Info("onRecordingStateChanged ");
            // These in-call notifications are passed to the call window and dropped when it is
            // absent.
            mAppDispatcher.BeginInvoke(new Action(() => { if (mCallSessionWindow != null) mCallSessionWindow.onRecordingStateChanged(info); }));           
        }
        public void onIMNotification(IMNotificationManaged info)
        {
            log.Info("onIMNotification ");
            mAppDispatcher.BeginInvoke(new Action(() => { if (mCallSessionWindow != null) mCallSessionWindow.onIMNotification(info); }));
        }       
        public void onRecordingStateNotification(RecordStateNotifyManaged info)
        {
            log.Info("onRecordingStateNotification ");
            mAppDispatcher.BeginInvoke(new Action(() => { if (mCallSessionWindow != null) mCallSessionWindow.onRecordingStateNotification(info); }));
        }
        public void onCallEventReport(CallEventReportInfoManaged info)
        {
            log.Info(String.Format("onCallEventReport callEventType:{0},callIndex: {1} ,eventContent: {2}",
                info.callEventType, info.callIndex, info.eventContent));
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (mCallSessionWindow != null)
                    mCallSessionWindow.onCallEventReport(info);

            }));
        }
        public void onCallReplace(CallReplaceInfoManaged info)
        {
            log.Info(String.Format("onCallReplace newRemoteUri: {0},callIndex: {1}, callMode: {2}", info.newRemoteUri, info.callIndex, info.callMode));
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                StopPlayRing();

                CallSession session = DataManager.GetInstance().ActiveCallSession;
                if (session != null)
                {
                    // The replacing call keeps the old call index, so CallIndex and the active
                    // session stay tied to the index the SDK is still using.
                    session.mCallIndex = info.oldCallIndex;
                    if (session.mCallInfoManaged != null)
                    {
                        session.mCallInfoManaged.callMode = info.callMode;
                        session.mCallInfoManaged.remoteURI = info.newRemoteUri;
                        session.mCallInfoManaged.vcNumber = info.vcNmuber;
                        session.mCallInfoManaged.meetingId = info.newMeetingId;
                    }
                    else
                    {
                        log.Error("onCallReplace, mCallInfoManaged of active call is null.");
                    }
                    CallIndex = info.oldCallIndex;
                    DataManager.GetInstance().ActiveCallSession = session;
                    getIntance().CallSessionMode = UICallSessionMode.CallOnly;

                    // A meeting number allows a normal URL lookup. Without one, the new remote URI
                    // is looked up at the incoming-call address and answered as a normal lookup.
                    if (info.vcNmuber != null && info.vcNmuber != string.Empty && info.vcNmuber.Length > 0)
                        NemoServiceFactory.getNemoService().restGetCallUrlInfo(info.vcNmuber);
                    else
                        NemoServiceFactory.getNemoService().restGetIncomingCallUrlInfo(info.newRemoteUri,true);

                }
                else
                {
                    log.Error("onCallReplace, can not find active call.");
                }
            }));
        }

        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            log.Info("onConfMgmtStateChanged ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Both windows may receive the same conference-management update.
                if (mCallSessionWindow != null) mCallSessionWindow.onConfMgmtStateChanged(info);
                if (mContentRecvWindow != null) mContentRecvWindow.onConfMgmtStateChanged(info);
            }));
        }

        public void onAudioVolumeChanged(MediaDevTypeManaged type, int volume, Boolean bMute)
        {
            log.Info(String.Format("onAudioVolumeChanged type: {0}, volume: {1}, mute: {2}", type, volume, bMute));
        }

        public void onMediaDeviceChanged(MediaDevEventParamManaged evtParam)
        {
            MediaDevTypeManaged  type = evtParam.devType;
            MediaDevEventManaged evt = evtParam.devEvent;
            log.Info(String.Format("onMediaDeviceChanged type: {0}, evt: {1}", type.ToString(), evt.ToString()));
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Audio input exceptions are not passed on to any window.
                if(evtParam.devEvent == MediaDevEventManaged.DEV_EVENT_STATE_AUDIO_IN_EXCEPTION)
                {
                    return;
                }

                if (mCallSessionWindow != null && (evtParam.devEvent== MediaDevEventManaged.DEV_EVENT_PROPERTY_DEFAULT_DEVICE))
                {
                    DefaultDeviceChangedIncall(evtParam);
                }
                // Every device event except audio input exceptions reaches the main and settings
                // windows, after the in-call default switch.
                if (mMainCtlWindow != null)
                {
                    mMainCtlWindow.onMediaDeviceChanged(type, evt);
                }
                if (mSettingWindow != null)
                {
                    mSettingWindow.onMediaDeviceChanged(type,evt);
                }
            }));
        }
        private void DefaultDeviceChangedIncall(MediaDevEventParamManaged evtParam)
        {
            // Only audio input and output are handled; other device types change nothing. When no
            // device has the communications role, the current choice is left as it is.
            ChooseDevParamManaged param = new ChooseDevParamManaged();
            if (evtParam.devType== MediaDevTypeManaged.MEDIA_DEV_TYPE_AUDIO_IN)
            {
                MediaDevInfoManaged[] audioInDeviceList = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_TYPE_AUDIO_IN);
                // Following a new system default device, the first device with the communications
                // role is chosen and saved in the app settings. An empty list changes nothing.
                if (audioInDeviceList.Length == 0)
                {
                    log.Info("DefaultDeviceChangedIncall audioInDeviceList is null");
                    return;
                }
             
                for (int i = 0; i < audioInDeviceList.Length; i++)
                {
                    if (audioInDeviceList[i].audioDevInfo.bCommunicationsRole)
                    {
                        AppSettingsInfo.audioInID = audioInDeviceList[i].symbolicLink;
                        param.devType = MediaDevTypeManaged.MEDIA_DEV_TYPE_AUDIO_IN;
                        param.symbolicLink = AppSettingsInfo.audioInID;
                        NemoServiceFactory.getNemoService().ChooseMediaDev(param);
                        break;
                    }
                }


            }
            else if (evtParam.devType == MediaDevTypeManaged.MEDIA_DEV_TYPE_AUDIO_OUT)
            {
                MediaDevInfoManaged[] audioOutDeviceList = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_TYPE_AUDIO_OUT);
                if (audioOutDeviceList.Length == 0)
                {
                    log.Info("DefaultDeviceChangedIncall audioOutDeviceList is null");
                    return;
                }

                for (int i = 0; i < audioOutDeviceList.Length; i++)
                {
                    if (audioOutDeviceList[i].audioDevInfo.bCommunicationsRole)
                    {
                        AppSettingsInfo.audioOutID = audioOutDeviceList[i].symbolicLink;
                        param.devType = MediaDevTypeManaged.MEDIA_DEV_TYPE_AUDIO_OUT;
                        param.symbolicLink = AppSettingsInfo.audioOutID;
                        NemoServiceFactory.getNemoService().ChooseMediaDev(param);
                        break;
                    }
                }
            }
        }
        //
        public void onCameraCardHasContent(Boolean hasContent)
        {
        }

        public void onRestSDKUserResponse(SDKUserResponse resp, RestAPIResults err)
        {
        }

        public void onRestSDKConferenceResponse(SDKConferenceResponse resp, RestAPIResults err)
        {
        }
        //
        public void onHoldMedia(int callIndex, Boolean onHold)
        {
            log.Info("onVideoStreamChanged ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Only a hold change for the active call's index reaches the call window.
                if (mCallSessionWindow != null && DataManager.GetInstance().ActiveCallSession!=null && DataManager.GetInstance().ActiveCallSession.mCallIndex==callIndex)
                {
                    mCallSessionWindow.onHoldMedia(callIndex, onHold);
                }

            }));
        }
        public void onNetworkIndicatorLevel(int level)
        {
            log.Info("onNetworkIndicatorLevel, level: " + level);
            // Only levels 1 to 4 have an icon resource, imageNetworkst01 to imageNetworkst04.
            if (level < 1 || level > 4)  // level range [1, 4]
            {
                return;
            }

            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Example: level 3 loads the resource imageNetworkst03. A resource that cannot be
                // found or cast is logged as a warning.
                String resImageSource = "imageNetworkst0" + level;
                try
                {
                    if(mCallSessionWindow != null)
                        ((CallSessionViewModel)mCallSessionWindow.DataContext).NetworkStImg = (BitmapImage)Application.Current.FindResource(resImageSource);
                }
                catch (Exception e)
                {
                    log.Warn("onNetworkIndicatorLevel, e: " + e);
                }

            }));
        }

        public void onVideoStreamChanged(LayoutChangedInfoManaged info)
        {
            log.Info("onVideoStreamChanged ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                onVideoStreamChanged_priv(info);
            }));
        }

        /// <summary>
        /// The latest layout from the SDK, kept so that content start and stop can redraw it with
        /// or without the content cell.
        /// </summary>
        LayoutChangedInfoManaged mStreamInfo = null;
  
        /// <summary>
        /// True while received image content is shown in an audio/video call. It is set on RECVING
        /// and cleared on any other content state.
        /// </summary>
        bool IsRecvImageContent = false;
       
        public LayoutChangedInfoManaged StreamInfo
        {
            get { return mStreamInfo; }          
        }

        private void onVideoStreamChanged_priv(LayoutChangedInfoManaged info)
        {
            if (mCallSessionWindow != null)
            {
                mStreamInfo = info;
                // While image content is received in a call, every layout gets a content cell
                // inserted at the front.
                if(IsRecvImageContent)
                    InsertContentElemt(info);
                else
                     mCallSessionWindow.onVideoLayoutChanged(info);

            }
            else if (mContentRecvWindow != null)
            {
                // Example: layoutInfos of [video, content, video] sends entry 1. With no content
                // entry, a new empty entry is sent.
                SDKLayoutInfoManaged contentInfo = new SDKLayoutInfoManaged();
                // Without a content entry, the receive window gets an empty layout entry.
                for (int i = 0; i < info.layoutInfos.Length; i++)
                {
                    if (info.layoutInfos[i].isContent)
                    {
                        contentInfo = info.layoutInfos[i];
                        break;
                    }
                }

                mContentRecvWindow.SetContentVideoResource(contentInfo);
            }




        }
  
        //if share content when recv window open , add current stream as content
        private void InsertContentElemt(LayoutChangedInfoManaged info)
        { 
            // Nothing is drawn while no layout has been reported yet. Example: three video cells
            // become four, with the content cell first.
            if (info!=null)
            {
                // Only layoutInfos is copied into the new object; any other field keeps its
                // default in the copy.
                LayoutChangedInfoManaged newLayoutInfo = new LayoutChangedInfoManaged();
                List<SDKLayoutInfoManaged> newInfoList = info.layoutInfos.ToList();
                SDKLayoutInfoManaged contentElemt = new SDKLayoutInfoManaged();
                contentElemt.isContent = true;
                contentElemt.dataSourceID = string.Empty;
                contentElemt.layoutVideoState = LayoutVideoStateManaged.VIDEO_STATE_NORMAL;
                newInfoList.Insert(0, contentElemt);
                newLayoutInfo.layoutInfos = newInfoList.ToArray();              

                mCallSessionWindow.onVideoLayoutChanged(newLayoutInfo);
            }
        }

        public void onRosterChanged(RosterInfoManaged rosterInfo)
        {
            log.Info("onRosterChanged ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The call window takes the roster when both windows exist.
                if (mCallSessionWindow != null)
                {
                    mCallSessionWindow.OnRosterChanged(rosterInfo);
                }
                else if (mContentRecvWindow != null)
                {
                    mContentRecvWindow.OnRosterChanged(rosterInfo);
                }
            }));

        }
        public void onAccessServerValidateMailSuccessed()
        {
            log.Info("onAccessServerValidateMailSuccessed ");          
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (mMainCtlWindow != null)
                    mMainCtlWindow.onAccessServerValidateMailSuccessed();
            }));
        }

        //----SERVICE EVENT CALLBACKS----
        //--AccessMgr callbacks
        public void onAccessServerDeviceConfigChangedNotify(DeviceConfigs devConfig)
        {
            log.Info("onAccessServerDeviceConfigChangedNotify ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                onDeviceConfig_priv(devConfig);
            }));
        }

        public void onRestDeviceConfigResponse(DeviceConfigs devConfig)
        {
            log.Info("onRestDeviceConfigResponse ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                onDeviceConfig_priv(devConfig);
            }));
        }
        
        private void onDeviceConfig_priv(DeviceConfigs devConfig)
        {

            // A null devConfig is ignored, but a devConfig whose config is null still goes to
            // setDeviceConfig.
            if (devConfig != null)
            {
                if (devConfig.config != null)
                {
                    // Do-not-disturb is copied as is. onCallInvitation_priv uses it to reject
                    // invitations during a call.
                    DataManager.GetInstance().ClientConfigs.enableNotDisturbIncall = devConfig.config.noDisturbIncall;

                    if (devConfig.config.autoAnswer != null)
                    {
                        // "2" leaves auto answer unchanged.
                        if (devConfig.config.autoAnswer == "0")
                        {
                            DataManager.GetInstance().ClientConfigs.enableAutoAnswer = false;
                        }
                        else if (devConfig.config.autoAnswer == "1")
                        {
                            DataManager.GetInstance().ClientConfigs.enableAutoAnswer = true;
                        }
                        else if (devConfig.config.autoAnswer == "2")
                        {
                            // follow board switch
                        }
                    }

                    DataManager.GetInstance().ClientConfigs.enableWhiteboard = devConfig.config.enableWhiteboard;
                }

                NemoServiceFactory.getNemoService().setDeviceConfig(devConfig);
            }
        }

        public void onRestUICustomConfigResponsse(UICustomizationConfigs uiCfg)
        {
            // Unlike onAccessServerUIStateNotify, every flag is replaced from the response. A null
            // response changes nothing.
            if (uiCfg != null)
            {
                mAppDispatcher.BeginInvoke(new Action(() =>
                {                    
                    DataManager.GetInstance().ShowLive = uiCfg.showLive ;
                    DataManager.GetInstance().ShowShareCenter = uiCfg.showShareCenter  ;
                    DataManager.GetInstance().ShowJoinMeeting = uiCfg.showJoinMeeting  ;
                    DataManager.GetInstance().ShowInviteMeeting = uiCfg.showInviteMeeting  ;
                    DataManager.GetInstance().ShowHostMeeting = uiCfg.showHostMeeting ;
                    DataManager.GetInstance().ShowScheduleMeeting = uiCfg.showScheduleMeeting ;
                    DataManager.GetInstance().ShowCalendar = uiCfg.showCalendar ;

                    DataManager.GetInstance().ShowRecordInCall = uiCfg.showRecordInCall ;
                    DataManager.GetInstance().ShowInviteCall = uiCfg.showInviteCall ;
                    DataManager.GetInstance().ShowWhiteboard = uiCfg.showWhiteboard ;
                    DataManager.GetInstance().ShowImageShare = uiCfg.showImageShare ;

                    DataManager.GetInstance().ShowUserName = uiCfg.showUserName ;
                    DataManager.GetInstance().ShowPassword = uiCfg.showPassword ;
                    DataManager.GetInstance().ShowMailbox = uiCfg.showMailbox ;
                    DataManager.GetInstance().EnableChangeName = uiCfg.enableChangeName ;
                    DataManager.GetInstance().EnableChangePassword = uiCfg.enableChangePassword ;
                    DataManager.GetInstance().EnableChangeMail = uiCfg.enableChangeMail ;
                    DataManager.GetInstance().EnableCreateLive = uiCfg.enableCreateLive ;
                    DataManager.GetInstance().EnableCreateMeeting = uiCfg.enableCreateMeeting ;
                    DataManager.GetInstance().EnableHrRecord = uiCfg.enableHrRecord ;
                }));
                
            }
        }

        public void onRestCustomConfigResponse(CustomConfigs customCfg)
        {
            log.Info("onRestCustomConfigResponse ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {                
                // The config is stored first, then the login window opens and the desktop version
                // check is requested, as set up by init.
                DataManager.GetInstance().CustomConfigs = customCfg;
                OpenLoginWindow();
                NemoServiceFactory.getNemoService().restGetLatestVersion("desktop_pc");
            }));
        }

        public void onAccessServerExpDateInfoUpdate(String expDate, int effectiveDays)
        {
        }
      
        public void onAudioDeviceReset(AudioDeviceTypeManaged devType, AudioDeviceParamManaged devParam)
        {
        }

        public void onAudioVolumeChanged(MediaDevTypeManaged devType, Boolean bySelf)
        {
        }

        public void onLiveStatusNotification(int callIndex, Boolean isStart, String uri)
        {
        }

        public void onAccessServerCallMsgReceived(String callMsg)
        {
            // Call messages from the access server are handed back to the service.
            NemoServiceFactory.getNemoService().notifyCallMsgReceived(callMsg);
        }

        public void onMicConnectionStatusChanged(MicConnectionStatusManaged statusParam)
        {
            log.Info(String.Format("onMicConnectionStatusChanged channel: {0}, status: {1}", statusParam.channel.ToString(), statusParam.status.ToString()));
        }
        public void onVideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param)
        {

        }

        public void OnAppWindowCaptureState(Boolean isClosed, Boolean isOccluded)
        {
            // Both flags can be set at once, in which case the tip text changes and capture then
            // stops.
            log.Warn("OnAppWindowCaptureState: isClosed=" + isClosed + "isOccluded=" + isOccluded);

            // Occlusion only changes the toolbar text and colour; a closed shared window stops
            // capture and the stream.
            if (isOccluded)
            {
                AppUtils.RunOnUIThread(() =>
                {
                    ViewModelLocator.Instance.CallSessionVM.ToolBarTitle = "共享窗口已被遮挡";
                    ViewModelLocator.Instance.CallSessionVM.ShareWindowTipBg = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#e6a845"));
                });
            }
            else
            {
                AppUtils.RunOnUIThread(() =>
                {
                    ViewModelLocator.Instance.CallSessionVM.ToolBarTitle = ViewModelLocator.Instance.CallSessionVM.UserNumber;
                    ViewModelLocator.Instance.CallSessionVM.ShareWindowTipBg = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#2394dc"));
                });
            }

            if (isClosed)
            {
                NemoServiceFactory.getNemoService().stopScreenCapture();
                NemoServiceFactory.getNemoService().dualStreamStop(
                    getIntance().CallIndex, getIntance().DualStreamMode, DualStreamTypeManaged.DS_TYPE_DUAL);
            }
        }

        public void onAccessServerScheduleEventNotify(ScheduledEvent scheduleEvent, ScheduledEventType type)
        {
            log.Info("onAccessServerScheduleMeetingNotify type: " + type.ToString());
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Create, update and cancel flag new meetings unless the user is already on the
                // meeting page. Reminders open only when no call or receive window exists.
                if (type == ScheduledEventType.Create ||
                type == ScheduledEventType.Update ||
                type == ScheduledEventType.Cancel)
                {
                    if (this.MainWindowLabel != MainWindowRoute.ConferencesPage || ConfPageLabel != ConfPageRoute.ConfMeetingPage)
                        DataManager.GetInstance().HaveNewConf = true;
                }
                else if (type == ScheduledEventType.Reminder)
                {
                    // Notify: Meeting for something is coming
                    if (mCallSessionWindow == null && mContentRecvWindow == null)
                    {
                        ScheduledEvent = scheduleEvent;
                        OpenScheduledMeetingReminderWindow();
                    }
                }

            }));
        }
        public void onAccessServerScheduleMeetingNotify(ScheduleMeetingContent smContent, ScheduledMeetingMsgType type)
        {

        }
        public void onAccessServerInviteCallNotify(CallUrlInfoResponse callInfo)
        {

            log.Info("onAccessServerInviteCallNotify ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // An invitation from the server is treated as a scheduled-meeting call with no
                // meeting id, and goes through the same path as a normal URL lookup.
                getIntance().CallType = UIDialType.AudioVideo;
                getIntance().CallSessionMode = UICallSessionMode.CallOnly;
                getIntance().IsScheduledMeeetingControl = true;
                getIntance().ScheduledMeeetingId = String.Empty;
                onCallUrlInfo_priv(callInfo, RestAPIResults.NoError);

            }));


        }
        public void onAccessServerRebootNotify()
        {

        }
        public void onAccessServerRecoveryNotify()
        {

        }
        public void onAccessServerUpgradeNotify()
        {
            log.Info("onAccessServerUpgradeNotify ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Checks run only outside calls. The reply comes back through onRestUpgradeEvent,
                // and because the startup check is done, a failed check opens the upgrade window.
                if (mCallSessionWindow == null && mContentRecvWindow == null)
                    NemoServiceFactory.getNemoService().restGetLatestVersion("desktop_pc");
            }));
        }
        public void onAccessServerRecordControlNotify(Boolean isStart)
        {
            log.Info(String.Format("onAccessServerRecordControlNotify start:{0}", isStart));
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (mCallSessionWindow != null)
                    mCallSessionWindow.RecordControl(isStart);
            }));
        }
        public void onAccessServerContentControlNotify(Boolean isStart)
        {
            log.Info("onAccessServerContentControlNotify ");

            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (isStart)
                {
                    // A start request is ignored while a share is already running. A stop always
                    // stops the dual stream in global annotation mode.
                    if (mDualStreamState != DualStreamStateManaged.STATE_STARTED)
                    {
                        // The call window's view model starts the share when both windows exist.
                        if (mCallSessionWindow != null)
                        {
                            ((CallSessionViewModel)mCallSessionWindow.DataContext).shareContentExecute(0);
                        }
                        else if (mContentRecvWindow != null)
                        {
                            ((ContentRecvViewModel)mContentRecvWindow.DataContext).shareContentExecute(0);
                        }
                    }
                }
                else
                {
                    NemoServiceFactory.getNemoService().dualStreamStop(CallIndex, DualStreamModeManaged.DS_MODE_GLOBAL_H239_ANNOTATION, DualStreamTypeManaged.DS_TYPE_DUAL);
                }
            }));

        }
        public void onAccessServerCaptionNotify(CaptionNotify caption)
        {

            log.Info(String.Format("onAccessServerCaptionNotify  content:{0}", caption.content));
            if (mCallSessionWindow != null)
            {

                AppUtils.RunOnUIThread(() =>
                {
                    // The null check is repeated inside the queued action because the window can
                    // close before it runs.
                    if (mCallSessionWindow != null)
                        mCallSessionWindow.OnCaptionNotify(caption);
                });
            }
            if (mContentRecvWindow != null)
            {
                // The receive side is reached through the locator's view model rather than through
                // the window.
                AppUtils.RunOnUIThread(() =>
                {
                    ViewModelLocator.Instance.ContentRecvVM.OnCaptionNotify(caption);
                });
            }
        }
        public void onAccessServerInDRCNotify(InDRCNotify inDRC)
        {
            log.Info("onAccessServerInDRCNotify ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                NemoServiceFactory.getNemoService().setAudioInDRCParam(inDRC.gain);
            }));
        }

        public void onAccessServerDeltaTimeNotify(long deltaTime)
        {
            log.Info("onAccessServerDeltaTimeNotify deltaTime:" + deltaTime);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The delta from the server shifts the stored expiry by the gap between server and
                // local clock. The profile is reassigned through the property so that
                // PasswordExpiredDays is recomputed.
                UserProfile userProfile = AppUIState.getIntance().mUserProfile;
                // Example: a delta of 3600000 ms moves the stored expiry one hour later.
                userProfile.passwordExpireTime += deltaTime;
                UserProfile = userProfile;


                log.Info($"onAccessServerDeltaTimeNotify PasswordEnhancementMode:{PasswordEnhancementMode}, PasswordExpiredDays: {DataManager.GetInstance().PasswordExpiredDays}");                
                // The countdown window appears only in password enhancement mode and only when 1
                // to 15 days remain. Expired (0 or less) and distant expiry show nothing.
                if (PasswordEnhancementMode && DataManager.GetInstance().PasswordExpiredDays <= 15  && DataManager.GetInstance().PasswordExpiredDays >0 )
                {
                    OpenPasswordExpiredCountDownWindow();
                }         
            }));
        }

        public void onAccessServerHandDownNotify()
        {
            log.Info("onAccessServerHandDownNotify ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Hands-down requests are ignored outside a call.
                if (mCallSessionWindow != null)
                    ViewModelLocator.Instance.CallSessionVM.Action_HandsDownCmd();
            }));
        }

        public void onAccessServerUIStateNotify(String uiStateInfo)
        {
            log.Info("onAccessServerUIStateNotify  :" + uiStateInfo);

            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                
                // Only keys present in the message are changed; every other setting keeps its
                // value.
                Dictionary<String, Boolean> uiStates = (Dictionary<String, Boolean>)JsonUtil.toObject(uiStateInfo, typeof(Dictionary<String, Boolean>));
                // A message that converts to null changes nothing.
                if (uiStates != null)
                {
                    if (uiStates.ContainsKey("showLive"))
                    {
                        DataManager.GetInstance().ShowLive = uiStates["showLive"];
                    }
                    if (uiStates.ContainsKey("showShareCenter"))
                    {
                        DataManager.GetInstance().ShowShareCenter = uiStates["showShareCenter"];
                    }
                    if (uiStates.ContainsKey("showJoinMeeting"))
                    {
                        DataManager.GetInstance().ShowJoinMeeting = uiStates["showJoinMeeting"];
                    }
                    if (uiStates.ContainsKey("showInviteMeeting"))
                    {
                        DataManager.GetInstance().ShowInviteMeeting = uiStates["showInviteMeeting"];
                    }
                    if (uiStates.ContainsKey("showHostMeeting"))
                    {
                        DataManager.GetInstance().ShowHostMeeting = uiStates["showHostMeeting"];
                    }
                    if (uiStates.ContainsKey("showScheduleMeeting"))
                    {
                        DataManager.GetInstance().ShowScheduleMeeting = uiStates["showScheduleMeeting"];
                    }
                    if (uiStates.ContainsKey("showRecordInCall"))
                    {
                        DataManager.GetInstance().ShowRecordInCall = uiStates["showRecordInCall"];
                    }
                    if (uiStates.ContainsKey("showInviteCall"))
                    {
                        DataManager.GetInstance().ShowInviteCall = uiStates["showInviteCall"];
                    }
                    if (uiStates.ContainsKey("showWhiteboard"))
                    {
                        DataManager.GetInstance().ShowWhiteboard = uiStates["showWhiteboard"];
                    }
                    if (uiStates.ContainsKey("showImageShare"))
                    {
                        DataManager.GetInstance().ShowImageShare = uiStates["showImageShare"];
                    }
                    if (uiStates.ContainsKey("showUserName"))
                    {
                        DataManager.GetInstance().ShowUserName = uiStates["showUserName"];
                    }

                    if (uiStates.ContainsKey("showPassword"))
                    {
                        DataManager.GetInstance().ShowPassword = uiStates["showPassword"];
                    }
                    if (uiStates.ContainsKey("showMailbox"))
                    {
                        DataManager.GetInstance().ShowMailbox = uiStates["showMailbox"];
                    }
                    if (uiStates.ContainsKey("enableChangeName"))
                    {
                        DataManager.GetInstance().EnableChangeName = uiStates["enableChangeName"];
                    }

                    if (uiStates.ContainsKey("enableChangePassword"))
                    {
                        DataManager.GetInstance().EnableChangePassword = uiStates["enableChangePassword"];
                    }
                    if (uiStates.ContainsKey("enableChangeMail"))
                    {
                        DataManager.GetInstance().EnableChangeMail = uiStates["enableChangeMail"];
                    }
                    if (uiStates.ContainsKey("enableCreateLive"))
                    {
                        DataManager.GetInstance().EnableCreateLive = uiStates["enableCreateLive"];
                    }
                    if (uiStates.ContainsKey("enableCreateMeeting"))
                    {
                        DataManager.GetInstance().EnableCreateMeeting = uiStates["enableCreateMeeting"];
                    }
                    if (uiStates.ContainsKey("enableHrRecord"))
                    {
                        DataManager.GetInstance().EnableHrRecord = uiStates["enableHrRecord"];
                    }
                }
            }));
        }

        public void onAccessServerConnChanged(WSConnectionStatus status)
        {
            log.Info(String.Format("onAccessServerConnChanged isConnected: {0}, ErrorCode:{1},  LocalIP: {2}", status.IsConnected, status.ErrorCode, status.LocalIP));

            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                onAccessServerConnChanged_priv(status);
            }));
        }

        private void onAccessServerConnChanged_priv(WSConnectionStatus status)
        {
            if (!status.IsConnected)
            {
                // The service is told the network is unavailable before the error code is handled.
                NemoServiceFactory.getNemoService().notifyNetworkChanged("", NetworkTypeManaged.NET_WORK_TYPE_UNAVAILABLE,"WSCONN");
                switch (status.ErrorCode)
                {
                    case WSError.E_NOERROR:
                        break;
                    // Being kicked out closes every call and the main window and returns to login.
                    // The host variant also closes live hosting and tells the login view.
                    case WSError.E_INVALIDATE_SECURITY_KEY:
                        {
                            this.CloseCallSessionWindow();
                            this.CloseContentRecvWindow();
                            // The flag is set before closing the main window, so its close
                            // handling can tell a kick-out apart from a normal close.
                            this.MainControlWindow.SetKitoutFlag(true);
                            this.CloseMainControlWindow();
                            this.OpenLoginWindow();
                        }
                        break;
                    case WSError.E_LOGIN_FROM_OTHER_DEVICE:
                        this.CloseHostLiveWindow();
                        this.CloseCallSessionWindow();
                        this.CloseContentRecvWindow();
                        this.MainControlWindow.SetKitoutFlag(true);
                        this.CloseMainControlWindow();
                        this.OpenLoginWindow();
                        ((LoginViewModel)this.mLoginWindow.DataContext).onTickout();
                        break;
                    // Any other error only marks the main window as disconnected.
                    default:
                        if (mMainCtlWindow != null)
                        {
                            mMainCtlWindow.setServerConnected(false);
                        }
                        break;
                }
            }
            else
            {
                // On connect, the service is given the local IP as a wired network.
                NemoServiceFactory.getNemoService().notifyNetworkChanged(status.LocalIP, NetworkTypeManaged.NET_WORK_TYPE_WIRED, "WSCONN");
                if (mMainCtlWindow != null)
                {
                    mMainCtlWindow.setServerConnected(true);
                }

                // Call special route by caller name
                DBServerRouteConfig dbServerConfg = NemoServiceFactory.getNemoService().dbGetServerRouteInfo();
                // A site chosen by this user is forced when connecting.
                if (dbServerConfg.mUserSelectedSiteCode != null && AppUIState.getIntance().LoginUserInfo != null
                    && dbServerConfg.mUserSelectedSiteCode.ContainsKey(AppUIState.getIntance().LoginUserInfo.Name))
                {
                    // Example: a stored site code abc gives the config {"forceSite":"abc"}.
                    NemoServiceFactory.getNemoService().SetJsonConfig(
                        "{\"forceSite\":\"" + dbServerConfg.mUserSelectedSiteCode[AppUIState.getIntance().LoginUserInfo.Name] + "\"}");
                }
                else if (!mAnonNeedCall)
                {
                    // Otherwise any forced site is cleared with an empty value, except while an
                    // anonymous call is still waiting to be placed.
                    NemoServiceFactory.getNemoService().SetJsonConfig("{\"forceSite\":\"" + String.Empty + "\"}");
                }

                //--服务器连接后若有匿名呼叫则发起呼叫
                if (mAnonNeedCall)
                {
                    // The pending flag is cleared before dialling, so later reconnects do not dial
                    // again.
                    mAnonymousCall = true;
                    mAnonNeedCall = false;
                    CallType = UIDialType.AudioVideo;
                    IsScheduledMeeetingControl = false;
                    CallSessionMode = UICallSessionMode.CallOnly;                   
                    AppUIState.getIntance().PrepareToMakeCall(mAnonCodeStr, false);                                
                }

            }

        }

        //--User
        //-----+--REST---+
        public void onRestLoginResult(Object resp, RestAPIResults result)
        {
            log.Info(String.Format("---onLoginResult--- RestAPIResults: {0}, mAnonymousLogin:{1}", result, mAnonymousLogin.ToString()));
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The login flag is set before the anonymous and normal paths split.
                if (result == RestAPIResults.NoError)
                mIsLoginSuccessed = true;
                // Anonymous sessions take their own result path.
                if (mAnonymousLogin)
                    onRestAnonLoginResult_priv(result);
                else
                    onRestLoginResult_priv(result);
            }));
        }

        private void onRestLoginResult_priv(RestAPIResults result)
        {

            if (result == RestAPIResults.NoError)
            {
                // On success the login window hides. The login view and window are told the result
                // either way.
                mLoginWindow.Hide();
                Boolean isUpgradeActived = false;
                if(mUpgradeWindow!=null)
                    isUpgradeActived = mUpgradeWindow.IsActive;

               // The main window stays hidden while the upgrade window is active.
               if(!isUpgradeActived)
               {
                    OpenMainControlWindow();
               }
                  
            }
            ((LoginViewModel)mLoginWindow.DataContext).onLoginResult(result);
            mLoginWindow.onLoginResult();
        }

        private void onRestAnonLoginResult_priv(RestAPIResults result)
        {
            if (result == RestAPIResults.NoError)
            {
                mLoginWindow.Hide();
                // The call is not placed here; it waits for the access-server connection.
                mAnonNeedCall = true;
 
            }
            else
            {
                // A failed anonymous login shows the error on the login window.
                SetAnonymousCallErrorHint(true);             
            }

        }
  
        public void onRestLogoutResult(RestAPIResults result)
        {

        }

        public void onRestLicenseActiveResult(Object resp, RestAPIResults result)
        {

        }

        public void onRestUserProfileChanged(UserProfile userProfile, Boolean isEnterprise, UserDevice userDevice)
        {
            log.Info("onRestUserProfileChanged id: " + userProfile.@id + ", profilePicture: " + userProfile.profilePicture + ", TotalMilliseconds: "
                + DateTime.Now.Subtract(DateTime.Parse("1970-1-1")).TotalMilliseconds + ", passwordExpireTime: "+ userProfile.passwordExpireTime+ ", roundPicture: " + userProfile.roundPicture);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Assigning through the property recomputes PasswordExpiredDays before it is read
                // below.
                UserProfile = userProfile;
                mUserDevice = userDevice;
                mUserInEnterprise = isEnterprise;
                DataManager.GetInstance().RecordSettingVisible = mUserInEnterprise;
                mDisplayName = userDevice.displayName;

                // Stored app settings are loaded per user id and tagged with that id.
                mAppSettngsInfo = NemoServiceFactory.getNemoService().dbGetAppSettings(userProfile.id.ToString());
                mAppSettngsInfo.userId = userProfile.id.ToString();
                MainControlWindow.onUserProfileChanged(userProfile);   //updates both on setting & settingsView                  
                log.Info($"onRestUserProfileChanged PasswordEnhancementMode:{PasswordEnhancementMode}, PasswordExpiredDays: {DataManager.GetInstance().PasswordExpiredDays}");
                if (PasswordEnhancementMode && DataManager.GetInstance().PasswordExpiredDays <= 15 && DataManager.GetInstance().PasswordExpiredDays > 0)
                {
                    OpenPasswordExpiredCountDownWindow();
                }
            }));
        }
        public void onAccessServerUserDeviceChanged(DeviceUpdateOp type, UserDevice device)
        {
            log.Info(String.Format("onUserDeviceChanged type: {0}", type.ToString()));
        }
        public void onRestNemoNumberChanged(String number, RestAPIResults result)
        {

        }
        public void onRestUserDeviceListChanged(List<UserDevice> devices, RestAPIResults result)
        {
            log.Info(String.Format("onRestUserDeviceListChanged RestAPIResults: {0}", result));
            // Failed results are dropped before anything is queued.
            if (result != RestAPIResults.NoError)
                return;

            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                onUserDeviceListChanged_priv(devices);
            }));
        }

        private void onUserDeviceListChanged_priv(List<UserDevice> deviceList)
        {
            // The list is refilled in place, so holders of UserDeviceList see the change.
            if (mUserDeviceList != null)
                mUserDeviceList.Clear();

            if (deviceList != null && deviceList.Count > 0)
            {
                foreach (UserDevice ud in deviceList)
                {
                    mUserDeviceList.Add(ud);
                }
            }
        }
        //---CloudMeetingRoom---
        public void onRestCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults result)
        {
            log.Info(String.Format("onCloudMeetingListChanged RestAPIResults: {0}", result));
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (rooms != null && rooms.Count > 0)
                {                    
                    // The first room is kept as the user's own.
                    CloudMeetingRoom = rooms[0];
                }

                // The main window gets the list and the result even when the list is empty or the
                // lookup failed.
                MainControlWindow.onCloudMeetingListChanged(rooms, result);
            }));

        }





        // This API is called when the incoming call is TC call.
        // If caller_number exist in the start_call param "append", this API will return it.
        private String GetCallerNumber(String append)
        {
            // IndexOf > 0 requires the key to appear after the first character, which holds for a
            // JSON object such as {"caller_number":...}. A run of digits, dots or # preceded by
            // '-' is preferred, and its dash is removed. Otherwise the first such run in the text
            // is returned.
            if (append.IndexOf("caller_number") > 0)
            {
                MatchCollection mca = Regex.Matches(append, @"-[0-9.#]+");
                if (mca != null && mca.Count > 0)
                {
                    // Example: {"caller_number":"010-8888#12"} matches -8888#12 and returns
                    // 8888#12, while {"caller_number":"12345"} has no dash and returns 12345.
                    return mca[0].Value.Substring(1);
                }

                mca = Regex.Matches(append, @"[0-9.#]+");
                if (mca != null && mca.Count > 0)
                {
                    return mca[0].Value;
                }
            }

            return String.Empty;
        }

        public void onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            if (urlInfo == null)
                log.Info(String.Format("onRestCallUrlInfo type:{0},result:{1},urlInfo: NULL", type.ToString(), result.ToString()));
            else
                log.Info(String.Format("onRestCallUrlInfo type:{0},result:{1},urlInfo:{2}", type.ToString(), result.ToString(), urlInfo == null ? "NULL" : urlInfo.ToString()));
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The waiting prompt from PrepareToMakeCall is closed whatever the answer.
                if (mNotify != null)
                {
                    mNotify.Close();
                }

                switch (type)
                {
                    case CallInfoType.NORMAL:
                        onCallUrlInfo_priv(urlInfo, result);
                        break;
                    case CallInfoType.INCOMING:
                         CallSession session = DataManager.GetInstance().IncomingCallSession;
                        //
                        // Incoming TC conference call, not in local address book, H323...
                        // 优先使用呼叫方提供的信息填充呼叫界面
                        if ((result != RestAPIResults.NoError || urlInfo == null) && IsIncomingCall && session != null)
                        {
                            // Only a missing response is rebuilt from the call. A response that
                            // came with an error is kept but treated as a success.
                            if (urlInfo == null)
                            {
                                urlInfo = new CallUrlInfoResponse();
                                urlInfo.number = GetCallerNumber(session.mCallInfoManaged.append);
                                urlInfo.callUrl = session.mCallInfoManaged.remoteURI;
                                urlInfo.displayName = session.mCallInfoManaged.remoteName;
                                urlInfo.numberType = session.mCallInfoManaged.remoteDeviceType;
                            }
                            result = RestAPIResults.NoError;
                        }

                        onIncomingCallUrlInfo_priv(urlInfo, result);
                        break;
                    case CallInfoType.ANONYMOUS:
                        onAnonymousCallUrlInfo_priv(urlInfo, result);
                        break;
                    default:
                        // Other lookup types are only logged.
                        log.Info(String.Format("onRestCallUrlInfo type: {0}", type.ToString()));
                        break;
                }
            }));
        }

        private void onCallUrlInfo_priv(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            // URL info goes to the in-call window only while a call is connected. Otherwise it is
            // a new dial and is handled by the main window.
            if ((mCallSessionWindow != null) && (mCallState == CallStateManaged.CALL_STATE_CONNECTED))
            {
                mCallSessionWindow.onCallUrlInfo(urlInfo, result);
            }
            else if ((mContentRecvWindow != null) && (mCallState == CallStateManaged.CALL_STATE_CONNECTED))
            {
                ((ContentRecvViewModel)mContentRecvWindow.DataContext).onCallUrlInfo(urlInfo, result);
            }
            else
            {
                MainControlWindow.onCallUrlInfo(urlInfo, result);
            }
        }

        private void onIncomingCallUrlInfo_priv(CallUrlInfoResponse info, RestAPIResults result)
        {
            // The device id is formatted as text; the last two arguments are an empty string and
            // false.
            SelectedDevice = new DeviceInfo(
                String.Format("{0}", info.deviceId), info.displayName, info.number, info.avatar, info.numberType, "", false);

            CallSession session = DataManager.GetInstance().ActiveCallSession;

            // The call is shown only if the main window is enabled. A disabled main window means a
            // modal is open, and the incoming call is dropped instead.
            if ((this.ClientWindowStat == ClientWindowState.MainwindowShow) &&
                    (this.mContentRecvWindow == null))
            {
                if (mMainCtlWindow.IsEnabled)
                {
                    if (mMainCtlWindow != null)
                        mMainCtlWindow.Hide();
                    OpenCallSessionWindow();
                    mCallSessionWindow.onIncomingCallUrlInfo(info, result);
                    StartPlayRing();
                }
                else
                {
                    DataManager.GetInstance().DropIncomingCallExecute();
                }
            }
            else if (session != null || this.ClientWindowStat == ClientWindowState.MainwindowHide)
            {
                // Reached while a call is active or the main window is hidden: DataManager handles
                // the call and the ring starts. In any other window state, nothing is shown and no
                // ring starts.
                if (mMainCtlWindow != null)
                    mMainCtlWindow.Hide();

                DataManager.GetInstance().onIncomingCallUrlInfo(info, result);
                StartPlayRing();
            }
        }
 
        private void onAnonymousCallUrlInfo_priv(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            String nemoType = "CONFERENCE";
            String nemoAddressBookType = "NEMO";
            // Anonymous joins accept only conference and address-book numbers; any other type is
            // reported as a failed anonymous call.
            if (urlInfo != null && !nemoType.Equals(urlInfo.numberType) && !nemoAddressBookType.Equals(urlInfo.numberType))
            {
                SetAnonymousCallErrorHint(false);
            }
            else if ((mCallSessionWindow != null) && (mCallState == CallStateManaged.CALL_STATE_CONNECTED))
            {
                mCallSessionWindow.onCallUrlInfo(urlInfo, result);
            }
            else if (result == RestAPIResults.NoError && mCallSessionWindow == null
                && mCallState != CallStateManaged.CALL_STATE_CONNECTED
                && urlInfo != null)
                DataManager.GetInstance().onCallUrlInfo(urlInfo, CallType, result);
            else
            {
                // A NoError result with null urlInfo passes the first test and ends here as a
                // failure.
                SetAnonymousCallErrorHint(false);            
            }
        }
        public void onRestValidatePasswordResult(RestAPIResults result)
        {
            log.Info("onValidatePasswordResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                onValidatePasswordResult_priv(result);


            }));
        }

        private void onValidatePasswordResult_priv(RestAPIResults result)
        {
            if (result == RestAPIResults.NoError)
            {
                if (CallType == UIDialType.AudioVideo && mCallSessionWindow != null)
                {
                    ViewModelLocator.Instance.CallSessionVM.onPasswordResult(true);
                }
                else if (CallType == UIDialType.ContentOnly && mContentRecvWindow != null)
                {
                    ((ContentRecvViewModel)mContentRecvWindow.DataContext).onPasswordResult(true);
                }
            }
            else
            {
                // The view models return true while they can still ask for the password again.
                // Only a failure they cannot handle closes the call and returns to the main
                // window.
                Boolean needReset = true;
                if (CallType == UIDialType.AudioVideo && mCallSessionWindow != null)
                {
                    needReset = !ViewModelLocator.Instance.CallSessionVM.onPasswordResult(false);
                }
                else if (CallType == UIDialType.ContentOnly && mContentRecvWindow != null)
                {
                    needReset = !((ContentRecvViewModel)mContentRecvWindow.DataContext).onPasswordResult(false);
                }

                if (needReset)
                {
                    CloseCallSessionWindow();
                    CloseContentRecvWindow();
                    OpenMainControlWindow();
                }
            }
        }

        //-----+--CALL---+

        public void onCallStateUpdated(CallStateChangedInfoManaged info)
        {
            if (info == null)
            {
                log.Info("onCallStateUpdated info is null");
                return;
            }
            log.Info("onCallStateChange state: " + info.state + ", callIndex: " + info.callIndex);

            // Only the state, reason, meeting number and meeting id are copied; remote details
            // stay at their defaults in this object.
            CallInfoManaged callInfo = new CallInfoManaged();
            callInfo.callState = info.state;
            callInfo.disconnectReason = info.reason;
            callInfo.vcNumber = info.vcnumber;
            callInfo.meetingId = info.meetingId;
     
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                onCallStateUpdated_priv(info.callIndex, callInfo);
            }));
        }
        



        /**
         * This private method handles call state updates.
         * callInfo.callState state is new state
         * callInfo.disconnectReason State change reason
         */
        private void onCallStateUpdated_priv(int callIndex, CallInfoManaged callInfo)
        {
            // Only the active call's index (or any index while there is no active call) may change
            // mCallState; events for a second, parallel call index are logged and do not overwrite
            // the state of the call on screen.
            CallSession activeSession = DataManager.GetInstance().ActiveCallSession;
            if ((activeSession != null) && (activeSession.mCallIndex != callIndex))
                log.Info("active call session is not null or callIndex is not active call index ");
            else
                mCallState = callInfo.callState;

            switch (callInfo.callState)
            {
                case CallStateManaged.CALL_STATE_NULL:
                case CallStateManaged.CALL_STATE_DISCONNECTED:
                    {
                        // Per-call link data is cleared on any end of a call, even one for a
                        // non-active index.
                        this.SchemeCallHasPwd = false;
                        this.SchemeCallPwd = string.Empty;
                        this.ScheduledEvent.password = string.Empty;
                        Topic = string.Empty;
                        // A client started by a link with quitWhenCallFinish exits the whole
                        // application when the call ends, unless it was started online.
                        if(!IsOnlineStartup && mQuitWhenCallFinish)
                        {
                            // Shutdown happens before the ring stops or any window closes.
                            Application.Current.Shutdown();
                        }
                        else
                        {
                            StopPlayRing();

                            String disconnectReason = callInfo.disconnectReason;
                            
                            

                            // The incoming prompt is closed only when this disconnect belongs to
                            // the call it shows, not to some other call.
                            if (mIncomingCallWindow != null && callIndex == DataManager.GetInstance().IncomingCallSession.mCallIndex)
                                    CloseIncomingCallWindow();

                            // A content-only call closes any call session window still open.
                            if (this.mCallType == UIDialType.ContentOnly && mCallSessionWindow != null)
                                    CloseCallSessionWindow();

                            if (activeSession != null)
                            {
                                // A disconnect for a call that is not the active one ends here.
                                // The active call's windows are left open.
                                if (callIndex != activeSession.mCallIndex)
                                {
                                    log.Info("onCallStateChange disconnect callIndex: " + callIndex);
                                    break;
                                }
                                // Only the active call's disconnect clears ActiveCallSession.
                                DataManager.GetInstance().ActiveCallSession = null;
                            }
                  
                            // Closing the send window also restores the call and receive windows
                            // from minimised.
                            CloseContentSendWindow();

                            // The view models decide whether the disconnect needs the window
                            // closed; reset returns true when it does. The call window hid the
                            // main window, so the clean-up brings it (or login) back.
                            if (mCallSessionWindow != null && ViewModelLocator.Instance.CallSessionVM.reset(disconnectReason))
                                    onCallErrorClean();
                            
                            if (mContentRecvWindow != null && ((ContentRecvViewModel)mContentRecvWindow.DataContext).reset(disconnectReason))
                                    CloseContentRecvWindow();
                            
                            // The meeting manager closes on every disconnect of the active call.
                            CloseMeetingManagerWindow();
                        }
                        break;
                    }
                case CallStateManaged.CALL_STATE_INCOMING:
                case CallStateManaged.CALL_STATE_OUTGOING:
                    {
                        // A new or incoming call closes the meeting manager and hides the main and
                        // login windows before the call window opens.
                        CloseMeetingManagerWindow();

                        if (mMainCtlWindow != null)
                            mMainCtlWindow.Hide();
                        
                        if (mLoginWindow != null)
                        {
                            mLoginWindow.Hide();
                        }
                        
                        // From here on, SDK calls in this class use this index.
                        CallIndex = callIndex;
                        //
                        if (mCallType == UIDialType.AudioVideo)
                        {
                            OpenCallSessionWindow();
                            // For outgoing calls the window is filled with the dialled device.
                            // Incoming calls were already filled from the URL-info lookup.
                            if (!IsIncomingCall)
                                mCallSessionWindow.onCalling(callIndex, SelectedDevice);
                        }
                        else if (mCallType == UIDialType.ContentOnly)
                        {
                            OpenContentRecvWindow();
                            if (!IsIncomingCall)
                                ((ContentRecvViewModel)mContentRecvWindow.DataContext).onCalling(callIndex, SelectedDevice);
                        }

                        break;
                    }


                case CallStateManaged.CALL_STATE_CONNECTED:
                    {

                        

                        // Each connected call starts with no local content shared.
                        DataManager.GetInstance().SharingLocalContent = false;
                        StopPlayRing();

                        // The active session holds the state-only call info built in
                        // onCallStateUpdated; onCallReplace later edits its fields.
                        DataManager.GetInstance().ActiveCallSession = new CallSession(callInfo, callIndex);
              
                        if (mCallType == UIDialType.AudioVideo)
                        {
                            log.Info("---UI--- InCallVideoMute:" + DataManager.GetInstance().InCallVideoMute.ToString()+ ", NoCameraAvailable: " + DataManager.GetInstance().NoCameraAvailable.ToString());

                            CallMeetingId = callInfo.meetingId;
                            // The camera stays off when the user asked to join muted or when no
                            // camera is available. Otherwise video is unmuted and the main camera
                            // started.
                            if (DataManager.GetInstance().InCallVideoMute || DataManager.GetInstance().NoCameraAvailable)
                            {
                                NemoServiceFactory.getNemoService().SetVideoMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, true);
                            }
                            else
                            {
                                NemoServiceFactory.getNemoService().SetVideoMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, false);
                                NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.CAPTURE_MAIN);
                            }

                            if (mCallSessionWindow != null)
                            {
                                mCallSessionWindow.ShowToolBar();
                                mCallSessionWindow.StartTimer();
                                mCallSessionWindow.onCallConnected(callIndex,callInfo.vcNumber, SelectedDevice);
                            }
                        }
                        else if (mCallType == UIDialType.ContentOnly)
                        {
                            if (mContentRecvWindow != null)
                            {
                                mContentRecvWindow.ShowToolBar();
                                mContentRecvWindow.StartTimer();
                                ((ContentRecvViewModel)mContentRecvWindow.DataContext).onCallConnected(callIndex,callInfo.vcNumber);
                            }
                        }

                        // The login window is hidden again on connect, which covers anonymous
                        // calls placed from it.
                        if (mLoginWindow != null)
                        {
                            mLoginWindow.Hide();
                        }

                        break;
                    }

                default:
                    {
                        log.Warn("receive invalid call state " + mCallState);
                        break;
                    }
            }
        }

        public void onPictureSharingStateChanged(ContentStateInfoManaged contentStateInfo)
        {
            if (contentStateInfo == null)
            {
                log.Warn("onContentStateChange: contentStateInfo is null.");
                return;
            }
            log.Info("onContentStateChange contentState:" + contentStateInfo.contentState);

            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                onContentStateChange_priv(contentStateInfo);
            }));
        }

        private void onContentStateChange_priv(ContentStateInfoManaged contentStateInfo)
        {
            // When sending starts, the other windows are minimised or hidden and the send window
            // is recreated.
            if (contentStateInfo.contentState == ContentStateManaged.SEND)
            {
                if (CallType != UIDialType.ContentOnly)
                {
                    if (mContentRecvWindow != null)
                        mContentRecvWindow.Hide();
                    if (mCallSessionWindow != null)
                        mCallSessionWindow.MinimizeWindow();
                }
                else
                {
                    mContentRecvWindow.MinimizeWindow();
                }

                CloseContentSendWindow();
                OpenContentSendWindow();
            }
            else if (contentStateInfo.contentState == ContentStateManaged.RECVING)
            {
                CloseContentSendWindow();
                if (CallType != UIDialType.ContentOnly)
                {
                    IsRecvImageContent = true;
                    // Received image content inserts a content cell into the current layout.
                    InsertContentElemt(mStreamInfo);
                  
                }
                else
                {
                    OpenContentRecvWindow();
                    ((ContentRecvViewModel)mContentRecvWindow.DataContext).onContentRecving(contentStateInfo.contentState == ContentStateManaged.RECVING);
                }
            }
            else
            {
                if (CallType != UIDialType.ContentOnly)
                {
                    // Any other state ends received content: the content frame is cleared and the
                    // stored layout is drawn again without the extra cell.
                    IsRecvImageContent = false;
                    if (mCallSessionWindow != null)
                    {
                        ((CallSessionViewModel)this.CallSessionWindow.DataContext).ClearContentFrame();
                        mCallSessionWindow.onVideoLayoutChanged(mStreamInfo);
                    }
                    if (mContentRecvWindow != null)
                        mContentRecvWindow.Hide();
                }
                else
                {
                    // A content-only session keeps its window and only clears the image.
                    if (mContentRecvWindow != null)
                        ((ContentRecvViewModel)mContentRecvWindow.DataContext).clearContentImage();
                }
            }
        }
        public void onCallMsgSendRequest(SigMsgInfoManaged info)
        {

        }
        public void onWhiteboardStateChanged() { }


        public void onVideoSourceRequested(VideoStreamRequestInfoManaged info)
        {

        }
        public void onVideoSourceReleased(SourceIDInfoManaged info)
        {

        }
        public void onAudioSourceRequested(SourceIDInfoManaged info)
        {

        }
        public void onAudioSourceReleased(SourceIDInfoManaged info)
        {

        }
        public void onAudioSinkRequested(SourceIDInfoManaged info)
        {

        }
        public void onAudioSinkReleased(SourceIDInfoManaged info)
        {

        }
        public void onCDRReport(CDREventInfoManaged info)
        {

        }
        public void onEventReport(EventReportInfoManaged info)
        {

        }
        public void onFileReady()
        {

        }
        public void onRecordExpired()
        {

        }
        public void onFaceDetected()
        {

        }
        public void onMotionDetected()
        {

        }
        public void onHowlingDetected()
        {
              
        }
        public void onMicClippingDetected()
        {

        }
        public void onSetMicVolumeRequest(MicVolumeInfoManaged info)
        {

        }
        public void onUploadFile()
        {

        }
        public void onEVBiasChange()
        {

        }
        public void onEVBiasReset()
        {

        }

        public void onVideoStatusChange()
        {

        }
        public void onRelayInfoChanged()
        {

        }
        public void onMediaException()
        {

        }
        public void onDummyKeyFrameRequest()
        {

        }
        //--CloudMeetingRoom callbacks
        public void onRestCloudMeetingConfigResult(CloudMeetingRoom config, RestAPIResults result)
        {

        }
        //--Conference calbacks
        public void onExStreamStateChanged(ExStreamStateManaged info)
        {

        }
        public void onExStreamVideoReceived(ExStreamVideoInfoManaged info)
        {

        }
        public void onExStreamVideoRemoved(ExStreamVideoInfoManaged info)
        {

        }
        //--IContentReceiverCallbacks calbacks
        public void onContentFrameReady(System.Windows.Media.Imaging.BitmapSource bs)
        {
            // Frames are queued at Render priority on the UI thread.
            mAppDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render,

                new Action(() =>
                {
                    if (CallType != UIDialType.ContentOnly)
                    {
                        ((CallSessionViewModel)this.CallSessionWindow.DataContext).onContentFrameReady(bs);
                    }
                    else
                    {
                        // Content-only sessions draw frames in the receive window. Other calls
                        // draw into the call view, whose window is created on demand.
                        mContentRecvWindow.SetContentImageResource();

                        ((ContentRecvViewModel)this.ContentRecvWindow.DataContext).onContentFrameReady(bs);
                    }

                }));
        }
        //
        public void onRestEnterpriseContactsResult(EntContResponse enterpriseContacts, RestAPIResults result)
        {
            log.Info("onEnterpriseContactsResult RestAPIResults: " + result);
            // Enterprise contacts go only to the main window.
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (mMainCtlWindow != null)
                    mMainCtlWindow.onEnterContactsEvent(enterpriseContacts, result);
            }));
        }

        public void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result)
        {
            log.Info("onRecordAuthorResult RestAPIResults: " + result);

            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Record authorisation results are dropped outside a call; the charge-storage
                // result below is handled the same way.
                if (mCallSessionWindow != null)
                    mCallSessionWindow.onRestRecordAuthResult(recordAuthor, result);
            }));
        }

        public void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result)
        {
            log.Info("onChargeStorageResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (mCallSessionWindow != null)
                    mCallSessionWindow.onRestChargeStorageResult(chargeStorage, result);
            }));
        }

        public void onRestLocalTimeError(RestAPIResults result)
        {
            log.Info("onRestLocaeTimeResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // A local time error reported by the REST layer opens the modal time-error window.
                OpenTimeErrorWindow();
            }));
        }


        public void onRestChangedPasswordResult(String newPass, RestAPIResults result)
        {
            log.Info("onRestChangedPasswordResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The new password is stored only on success. The result goes to whichever of the
                // login or main window is active, and is dropped if neither is.
                if (result == RestAPIResults.NoError)
                    LoginPassword = newPass;

                if (mLoginWindow != null && mLoginWindow.IsActive)
                {
                    mLoginWindow.onRestChangedPasswordResult(result);
                }
                else if (this.mMainCtlWindow != null && this.mMainCtlWindow.IsActive)
                {
                    mMainCtlWindow.onRestChangedPasswordResult(result);
                }
            }));
        }

        public void onRestVerifyVerficationCodeResult(RestAPIResults result)
        {
            log.Info("onRestVerifyVerficationCodeResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (mLoginWindow != null)
                    mLoginWindow.onRestVerifyVerificationCodeResult(result);
            }));
        }

        public void onRestGetVerficationCodeResult(RestAPIResults result)
        {
            log.Info("onVerificationCodeResponse RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (mLoginWindow != null)
                    mLoginWindow.onRestGetVerificationCodeResult(result);

            }));
        }

        public void onRestRegisterResult(RestAPIResults result)
        {
            log.Info("onRestRegisterResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (mLoginWindow != null)
                    mLoginWindow.onRestRegisterResult(result);
            }));
        }

        public void onRestBindEmailResult(RestAPIResults result)
        {
            log.Info("onRestBindEmailResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (mMainCtlWindow != null)
                    mMainCtlWindow.onRestBindEmailResult(result);
            }));
        }

        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            log.Info("onRestCheckRegisterFormatResult RestAPIResults: " + result);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The main window takes the result when it exists, else the login window.
                if (mMainCtlWindow != null)
                    mMainCtlWindow.onRestCheckRegisterFormatResult(result);
                else if (mLoginWindow != null)
                    mLoginWindow.onRestCheckRegisterFormatResult(result);
            }));
        }

        public void onRestReportConnectionTestResponse(RestAPIResults result)
        {
            log.Info("onRestReportConnectionTestResponse RestAPIResults: " + result);
        }
        //
        public void onLogUploadResult(LogType type, Boolean result, int errorCode)
        {
            log.Info("onLogUploadResult RestAPIResults: " + result + ", errorCode: " + errorCode);
  
            // Upload audio AECDumper's log again aftr onLogUploadResult
            if (result == false && type == LogType.LOG_TYPE_AE_DUMPER
                && Directory.Exists(AppPathUtils.GetAppDataPath() + @"//AEDumperUpload"))
            {
                // A failed echo-debug upload is retried at idle priority while the upload folder
                // still exists.
                mAppDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    NemoServiceFactory.getNemoService().restUploadAudioEnhancement(
                       DataManager.GetInstance().AEDumperUploadPath, LogType.LOG_TYPE_AE_DUMPER.ToString());
                }));
            }
            
            // A successful echo-debug upload marks the upload popup finished; reading PopUploadUC
            // creates a popup if none is open.
            if (result == true && type == LogType.LOG_TYPE_AE_DUMPER)
            {
                mAppDispatcher.BeginInvoke(new Action(() =>
                {
                    if (LogType.LOG_TYPE_AE_DUMPER == type)
                    {
                        AppUIState.getIntance().PopUploadUC.setFinished();
                    }
                }));
            }
          
        }

        public void onLogUploadProgress(LogType type, int progress)
        {
            log.Info("onLogUploadProgress: type: " + type + ", progress: " + progress);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (LogType.LOG_TYPE_AE_DUMPER == type)
                {
                    // Progress is shown only for echo-debug uploads.
                    AppUIState.getIntance().PopUploadUC.setProgress(progress);
                }
            }));
        }

        public void onRestUpgradeEvent(VersionResponse version, RestAPIResults result)
        {
            if (version == null)
            {
                log.Error("onRestUpgradeEvent version is null, RestAPIResults: " + result);
            }
            else
            {
                log.Info("onRestUpgradeEvent version " + version.versionName + ".appUrl: " + version.appUrl + ",RestAPIResults: " + result);
            }
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Runs on the UI thread because updateVersionInfo may open windows.
                updateVersionInfo(version, result);
            }));
        }

        public void onDBGetLoginUserListResult(List<DBLoginUserInfo> userList)
        {
            log.Info("onGetLoginUserListResult size: " + (userList == null ? 0 : userList.Count));
            // A null or empty list is not passed to the login view.
            if (userList == null || userList.Count == 0)
                return;
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (mLoginWindow != null)
                    ((LoginViewModel)mLoginWindow.DataContext).onGetLoginUserListResult(userList);
            }));

        }

        public void onDBGetLoginUserResult(DBLoginUserInfo userInfo)
        {

            // Only logged.
            log.Info("onGetLoginUserResult userID: " + userInfo.userID + ",date: " + userInfo.date);
        }

        public void onDBGetCallRecordInfoListResult(List<DBCallRecordInfo> callRecordList)
        {
            log.Info("onGetCallRecordInfoListResult size: " + callRecordList.Count);
        }
        
        /** 获取呼叫列表
         * @param scheduleInfoList 成员为DBScheduleInfo对象的列表
         */
        public void onDBScheduleInfoListResult(List<DBScheduleInfo> scheduleInfoList)
        {
        }

        public void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info)
        {
            log.Info("onMicArrayBestMicChanged index:" + info.bestMic);
            mAppDispatcher.BeginInvoke(new Action(() => {
                onMicArrayBestMicChanged_priv(info.bestMic);
            }));
        }
        private void onMicArrayBestMicChanged_priv(int index)
        {
            MediaDevInfoManaged[] cameraList = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_TYPE_CAMERA);
            // Only the first two cameras can follow the mic array's best microphone. Other
            // indexes, or fewer cameras than the index, are ignored.
            if (index >= 0 && index < 2 && cameraList.Length > index)//最多2个
            {
                // Example: best mic 1 with two cameras chooses the second camera as the main
                // capture device.
                ChooseDevParamManaged mChooseDevParamManaged = new ChooseDevParamManaged();
                mChooseDevParamManaged.devType = MediaDevTypeManaged.MEDIA_DEV_TYPE_CAMERA;
                mChooseDevParamManaged.symbolicLink = cameraList[index].symbolicLink;
                mChooseDevParamManaged.vidCapOrdinal = VideoCaptureOrdinalManaged.CAPTURE_MAIN;
                NemoServiceFactory.getNemoService().ChooseMediaDev(mChooseDevParamManaged);

                // If the camera was on, switching to the chosen camera also unmutes video and
                // starts capture.
                if (AppUIState.getIntance().IsCameraOn())
                {
                    if (DataManager.GetInstance().ActiveCallSession != null)
                    {
                        NemoServiceFactory.getNemoService().SetVideoMute(DataManager.GetInstance().ActiveCallSession.mCallIndex,false);                   
                    }
                    NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.CAPTURE_MAIN);
                }
            }
        }

        public void onUdpBlockReport()
        {
            log.Info("onUdpBlockReport ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The reset reason MediaUdpBlock goes to the call view model when a call window
                // exists, else to the receive view model; their return values are not used here.
                if (mCallSessionWindow != null)
                    ViewModelLocator.Instance.CallSessionVM.reset("MediaUdpBlock");
                else if (mContentRecvWindow != null)
                    ((ContentRecvViewModel)mContentRecvWindow.DataContext).reset("MediaUdpBlock");

            }));
        }

        public void onStartMotor(CameraOperateManaged info)
        {

        }

        public void onStopMotor()
        {
        }

        public void onStopTiltCamera()
        {
        }

        public void onStopZoom()
        {
        }
        

        public void onRestServerConfigChanged(ServerConfigResponse serverConfig)
        {
            log.Info("onRestServerConfigChanged ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The test server is kept unless a new one is sent; the access server then
                // reconnects.
                if (serverConfig.netTestServer != null)
                    mNetTestServer = serverConfig.netTestServer;
                // The download URL is replaced on every config change.
                ViewModelLocator.Instance.AboutVM.ClientDownloadUrl = serverConfig.clientDownloadUrl;

                // Disconnecting and reconnecting makes the access server pick up the new config,
                // and the log server is updated last.
                NemoServiceFactory.getNemoService().accessServerDisconnect();
                NemoServiceFactory.getNemoService().accessServerConnect();               
                NemoServiceFactory.getNemoService().logMgrUpdateLogServer();

            }));
        }

        public void onRestHtml5UrlChanged(Html5Urls h5Urls)
        {
            log.Info("onRestHtml5UrlChanged");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The URLs are stored before the main window reloads its join page.
                mHtml5Urls = h5Urls;
                if (mMainCtlWindow != null)
                    mMainCtlWindow.OpenConferenceJoinWebBrowser();
            }), System.Windows.Threading.DispatcherPriority.Render);
        }

        public void onContentSendLargeDelayDetected(long sendDelay)
        {
            log.Info("onContentSendLargeDelayDetected " + sendDelay);
        }

        // WPF UI 
        // LAYOUT SDK  -----
        public void onMediaDeviceError(MediaDevErrorParamManaged errParam)
        {
        }


        public void onMediaFileEvent(MediaFileEventArgMananged arg)
        {
            log.Info("onMediaFileEvent");
            mAppDispatcher.BeginInvoke(new Action(
                () =>
                {
                    // Media file events go only to an open media share window.
                    if (mShareMediaWindow != null)
                        mShareMediaWindow.onMediaFileEvent(arg);
                }), System.Windows.Threading.DispatcherPriority.Render);
        }

        public void onDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, DualStreamReasonManaged reason)
        {
            log.Info(String.Format("onDualStreamStateChanged callIndex：{0}, state: {1}, mode: {2}, reason: {3}",
                callIndex, state.ToString(), mode.ToString(), reason.ToString()));
            mAppDispatcher.BeginInvoke(new Action(()=>
            {
                // The state is recorded before the handler runs.
                // onAccessServerContentControlNotify reads it to avoid starting a share that is
                // already running.
                mDualStreamState = state;
                onDualStreamStateChanged_priv(callIndex, state, mode, reason);
            }),System.Windows.Threading.DispatcherPriority.Render);         
        }

        private void onDualStreamStateChanged_priv(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, DualStreamReasonManaged reason)
        {
            // STARTING and STOPPING are transitional. The UI reacts only to the settled states, so
            // a share is never half opened or half closed.
            if ((state == DualStreamStateManaged.STATE_STARTING) ||
             (state == DualStreamStateManaged.STATE_STOPPING))
            {
                return;
            }
            else if (state == DualStreamStateManaged.STATE_STARTED)
            {
                if (mCallSessionWindow != null)
                {
                    // SharingLocalContent is set only while a call window exists.
                    DataManager.GetInstance().SharingLocalContent = true;
                    mCallSessionWindow.SetContentSendLayout(true);
                }
                    
                // Open content sending window
                OpenContentSendWindow();
                log.Info(String.Format("onDualStreamStateChanged, UIDualStreamSharingType:{0}",UIDualStreamSharingType.ToString()));
                if (UIDualStreamSharingType == UIDualStreamSharingType.Screen ||
                    UIDualStreamSharingType == UIDualStreamSharingType.App)
                {
                    // Start capture screen
                    NemoServiceFactory.getNemoService().startScreenCapture();


                    // Category 4 apps are restored if minimised and raised before capture starts.
                    // A minimised window would otherwise be captured with no visible content. The
                    // value 9 passed to ShowWindow is the Win32 restore command.
                    if (ShareAppSelectedItem!=null && ShareAppSelectedItem.category==4)//for animation,show window
                    {
                        if (Win32.IsIconic(ShareAppSelectedItem.HAppMainWnd))
                        {
                            Win32.ShowWindow(ShareAppSelectedItem.HAppMainWnd, Win32.SW_RESTORE);
                        }
                        Win32.BringWindowToTop(ShareAppSelectedItem.HAppMainWnd);
                        NemoServiceFactory.getNemoService().SelectAppWindowToShare(ShareAppSelectedItem.HAppMainWnd);
                    }

                    // Minimize the window to icon                 
                    if (this.CallType != UIDialType.ContentOnly)
                    {
                        if (mContentRecvWindow != null)
                            mContentRecvWindow.Hide();
                        if (mCallSessionWindow != null)
                            mCallSessionWindow.MinimizeWindow();
                        
                    }
                      
                    else if (mContentRecvWindow != null)
                        mContentRecvWindow.MinimizeWindow();             
                    

                }
                else if (UIDualStreamSharingType == UIDualStreamSharingType.MediaLocal ||
                   UIDualStreamSharingType == UIDualStreamSharingType.MediaUrl)
                {
                    log.Info(String.Format("onDualStreamStateChanged, MediaSharingFilePath:{0}", MediaSharingFilePath));
                    // The file at MediaSharingFilePath is prepared before the media window opens,
                    // with 0.5 passed as the second argument.
                    NemoServiceFactory.getNemoService().mediaFilePrepare(MediaSharingFilePath, 0.5f);
                    OpenShareMediaWindow();
                }
                else
                {
                    // Any other sharing type, NONE included, opens the camera share window.
                    OpenShareCameraWindow();
                }

            }
            else if (state == DualStreamStateManaged.STATE_FAILED)
            {
                // A failed start only shows the hint; no window is closed here.
                OpenContentSendFailHintWindow();
            }
            else
            {
                // This branch handles STOPPED, BLOCKED and any other settled state.
                if (mCallSessionWindow != null)
                {
                    DataManager.GetInstance().SharingLocalContent = false;
                    mCallSessionWindow.SetContentSendLayout(false);
                }               
                if (UIDualStreamSharingType== UIDualStreamSharingType.Screen ||
                    UIDualStreamSharingType == UIDualStreamSharingType.App)
                {
                    // IsNeedRestartTag 1 is set by PrePlayDualStream when screen or app sharing
                    // was requested while camera or media sharing was running. The old stream has
                    // now stopped, so the dual stream is started again instead of tearing the
                    // content window down.
                    if(IsNeedRestartTag == 1)
                    {
                        IsNeedRestartTag = -1;
                        NemoServiceFactory.getNemoService().dualStreamStart(AppUIState.getIntance().CallIndex, AppUIState.getIntance().DualStreamMode,
                            DualStreamTypeManaged.DS_TYPE_DUAL);
                    }
                    else
                    {
                        // Without a pending restart, capture stops and the send window closes,
                        // which restores the call and receive windows.
                        NemoServiceFactory.getNemoService().stopScreenCapture();
                        CloseContentSendWindow();

                    }   
                }
                else if (UIDualStreamSharingType == UIDualStreamSharingType.MediaLocal ||
                    UIDualStreamSharingType == UIDualStreamSharingType.MediaUrl)
                {
                    // The media window can ask to restart its own stream on a plain STOPPED, for
                    // example when the file changes. In that case it keeps its window open and
                    // skips the cleanup below.
                    if (state == DualStreamStateManaged.STATE_STOPPED && mShareMediaWindow!=null && mShareMediaWindow.CheckRestartDualStream())
                    {
                        return;
                    }
                    // After a restart request, the media window still closes.
                    if (IsNeedRestartTag == 1)
                    {
                        IsNeedRestartTag = -1;
                        NemoServiceFactory.getNemoService().dualStreamStart(AppUIState.getIntance().CallIndex, AppUIState.getIntance().DualStreamMode,
                            DualStreamTypeManaged.DS_TYPE_DUAL);
                    }
                    CloseShareMediaWindow();                   

                }
                else if (UIDualStreamSharingType==UIDualStreamSharingType.Camera)
                {
                    // IsNeedRestartTag 2 marks a switch to camera sharing that stopped a screen,
                    // app or media stream first. When the stop arrives, the stream is restarted
                    // rather than stopping the content camera.
                    if (IsNeedRestartTag == 2)
                    {
                        IsNeedRestartTag = -1;
                        NemoServiceFactory.getNemoService().dualStreamStart(AppUIState.getIntance().CallIndex, AppUIState.getIntance().DualStreamMode,
                            DualStreamTypeManaged.DS_TYPE_DUAL);
                    }
                    else
                    {
                        NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.CAPTURE_CONTENT);
                    }
                       
                    CloseShareCameraWindow();
                }
                else
                {              
                    // With no matching sharing type, the camera window is closed in case it is
                    // open.
                    CloseShareCameraWindow();
                }

                // When the stream is blocked in an annotation mode, a content-only session reopens
                // its receive window. Local sending has been refused, so the remote content is
                // shown again.
                if (state == DualStreamStateManaged.STATE_BLOCKED)
                {
                    CloseContentSendWindow();

                    if (mode == DualStreamModeManaged.DS_MODE_GLOBAL_H239_ANNOTATION || mode == DualStreamModeManaged.DS_MODE_I2P_H239_ANNOTATION)
                    {
                        if (CallType == UIDialType.ContentOnly)
                        {                             
                            OpenContentRecvWindow();
                            ((ContentRecvViewModel)mContentRecvWindow.DataContext).onContentRecving(true);
                        }
                    }
                }
                else
                {
                    // A STOPPED report can also arrive when the platform never agreed to the local
                    // share. The receive side is therefore hidden or cleared even though no
                    // sending window was shown.
                    if (state == DualStreamStateManaged.STATE_STOPPED)  //--平台没有协商通意共享桌面时，通话方也会收到共享停止的消息
                        if (CallType != UIDialType.ContentOnly)
                        {
                            if (mContentRecvWindow != null)
                                mContentRecvWindow.Hide();
                        }
                        else
                        {
                            if (mContentRecvWindow != null)
                                ((ContentRecvViewModel)mContentRecvWindow.DataContext).clearContentImage();
                        }
                }
            }
        }

        public void onSocksProxyValidateCompleted(string errorCode)
        {
            // msg is assigned inside the UI-thread delegates and read there.
            String msg;
            // "Ok" is matched without case, the SDK codes exactly. On success the loading state
            // ends after a single 3 s timer.
            if (errorCode.Equals("Ok", StringComparison.OrdinalIgnoreCase) || errorCode.Equals("SOCKS_ERROR_OK"))
            {
                AppUtils.RunOnUIThread(() =>
                {
                    msg = (String)Application.Current.FindResource("proxySettingSuccces");
                    AppUIState.getIntance().ProxySetWindow.TestSuccess();
                    // A new timer is made for each success. AutoReset false makes it fire once
                    // after 3000 ms, and its Elapsed handler runs on a thread-pool thread, so
                    // EndLoading is queued back to the UI thread.
                    System.Timers.Timer timer = new System.Timers.Timer();
                    timer.Elapsed += new ElapsedEventHandler((s, e) =>
                    {
                        AppUtils.RunOnUIThread(() =>
                        {
                            AppUIState.getIntance().ProxySetWindow.EndLoading();
                        });
                    });
                    timer.AutoReset = false;// Does it ,elapsed event only run once
                    timer.Interval = 3000;
                    timer.Enabled = true;
                    timer.Start();

                });
            }
            else
            {
                // Each known SDK error code maps to its own resource message; anything else gets
                // the unknown-error text.
                if (errorCode.Equals("SOCK_ERROR_NETWORK"))
                {
                    msg = (String)Application.Current.FindResource("proxySetting_ERROR_NETWORK");
                }
                else if (errorCode.Equals("SOCK_ERROR_AUTH_METHOD"))
                {
                    msg = (String)Application.Current.FindResource("proxySetting_ERROR_AUTH_METHOD");
                }
                else if (errorCode.Equals("SOCK_ERROR_USER_PASSWORD"))
                {
                    msg = (String)Application.Current.FindResource("proxySetting_ERROR_USER_PASSWORD");
                }
                else if (errorCode.Equals("SOCK_ERROR_SERVER_REFUSED"))
                {
                    msg = (String)Application.Current.FindResource("proxySetting_ERROR_SERVER_REFUSED");
                }
                else if (errorCode.Equals("SOCK_ERROR_TIMEOUT"))
                {
                    msg = (String)Application.Current.FindResource("proxySetting_ERROR_TIMEOUT");
                }
                else
                {
                    msg = (String)Application.Current.FindResource("proxySetting_ERROR_UNKNOWN");

                }
                AppUtils.RunOnUIThread(() =>
                {
                    // The feedback is shown in the proxy window on the UI thread.
                    AppUIState.getIntance().ProxySetWindow.OpenTestFeedbackWindow(msg);
                });
            }
        }
        //end----Service event callback

        #region State change

        public void onWhiteboardStateChanged(WhiteboardStateInfoManaged info)
        {
            if (info == null)
            {
                log.Warn("onWhiteboardStateChanged: info is null.");
                return;
            }
            log.Info(String.Format("onWhiteboardStateChanged info: reason: {0}; data :{1}", info.reason, info.data));

            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                onWhiteboardStateChanged_priv(info);
            }));
        }

        private void onWhiteboardStateChanged_priv(WhiteboardStateInfoManaged info)
        {
        }

        public void onWhiteboardServerConnChanged(WSConnectionStatus status)
        {

        }

        public void onWhiteboardOpened(int width, int height)
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The send window opens before the whiteboard so that the whiteboard sits over it.
                getIntance().OpenContentSendWindow();
                OpenWhiteboardWindow(width, height);
            }));
        }

        public void onWhiteboardClosed()
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Closing clears the field, so the next open builds a new board.
                CloseWhiteboardWindow();
            }));
        }

        public void onWhiteboardLineDrawed(DrawLineResponseData data)
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Reading WhiteboardWindow creates the window, not yet shown, if none exists.
                WhiteboardWindow.onWhiteboardLineDrawed(data);
            }));
        }

        public void onWhiteboardAllLinesCleared()
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                WhiteboardWindow.onWhiteboardAllLinesCleared();
            }));
        }

        #endregion

        #region Annotation

        public void onAnnotationStateChanged(AnnotationStateInfoManaged info)
        {

            mAppDispatcher.BeginInvoke(new Action(()=> {
                // Annotation events are acted on only when this client started annotation or is
                // sending content.
                if (mIsAnnotationOpenBySelf || CaptureContentWindow.Visibility == Visibility.Visible) 
                {
                    // The SDK is updated with the event and with whether this client started
                    // annotation.
                    NemoServiceFactory.getNemoService().updateAnnotation(info, mIsAnnotationOpenBySelf);
                    if (info.isStart)
                    {
                        if (info.annotationState == AnnotationStateManaged.AS_RECVING)
                        {
                            if (getIntance().CaptureContentWindow != null && getIntance().CaptureContentWindow.Visibility == Visibility.Visible)
                            {
                                if (getIntance().AnnotationWindow == null || getIntance().AnnotationWindow.Visibility!=Visibility.Visible)
                                {
                                    // While sending, the annotation window covers the shared
                                    // screen area stored in DataManager. While receiving, it
                                    // covers the content area of the call window, and nothing
                                    // opens while that area has zero width or height.
                                    Rectangle r = NemoClient.ViewModel.DataManager.GetInstance().Rect;
                                    Rect newRect = new Rect(r.Left, r.Top, r.Width, r.Height);
                                    getIntance().AnnotationWindow.SetWindowSize(newRect);
                                    // 1920 by 1080 is passed as the annotation canvas size
                                    // whatever the screen size.
                                    getIntance().OpenAnnotationWindow(1920, 1080, true);
                                }
                                    
                            }
                            else
                            {
                                if (getIntance().AnnotationWindow == null || getIntance().AnnotationWindow.Visibility != Visibility.Visible)
                                {
                                    Rect newRect = getIntance().CallSessionWindow.GetContentWindowRect();
                                    if (!(newRect.Width == 0 || newRect.Height == 0))
                                    {
                                        getIntance().OpenAnnotationWindow(1920, 1080, false);
                                        getIntance().AnnotationWindow.SetWindowSize(newRect);
                                    }
                                    
                                }
                                    
                               
                            }                           
                        }
                        else
                        {
                            // A start that is not a receive, while this client is sending, makes
                            // this client start annotation itself.
                            if(getIntance().CaptureContentWindow!=null && getIntance().CaptureContentWindow.Visibility == Visibility.Visible)
                            {
                                getIntance().StartAnnotation();
                            }
                        }                      
                    }
                    else
                    {
                        // A stop event closes the annotation window.
                        getIntance().CloseAnnotationWindow();
                    }                    
                }
            }));
        }

        public void onAnnotationServerConnChanged(WSConnectionStatus status)
        {

        }

        public void onAnnotationOpened(int width, int height)
        {

        }

        public void onAnnotationClosed()
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                CloseAnnotationWindow();
            }));
        }

        public void onAnnotationLineDrawed(DrawLineResponseData data)
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                AnnotationWindow.onWhiteboardLineDrawed(data);
            }));
        }

        public void onAnnotationAllLinesCleared()
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                AnnotationWindow.onWhiteboardAllLinesCleared();
            }));
        }
    
        public static Boolean IsPingIP(String strIP)
        {
            try
            {
                // Send blocks the calling thread for up to 1000 ms per address.
                System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
                // Only a successful reply counts as reachable; a timeout or an exception from Send
                // returns false.
                System.Net.NetworkInformation.PingReply pingReply = ping.Send(strIP, 1000);
                return pingReply.Status == System.Net.NetworkInformation.IPStatus.Success;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first gateway that answers across all adapters, or an empty string.
        /// </summary>
        private String GetGateway()
        {
            String gw = "";
            foreach (System.Net.NetworkInformation.NetworkInterface card in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                // Each gateway that does not answer costs up to a 1 s ping, so the search can take
                // several seconds on the caller's thread.
                foreach (System.Net.NetworkInformation.GatewayIPAddressInformation gateWayAddr in card.GetIPProperties().GatewayAddresses)
                {
                    if (IsPingIP(gateWayAddr.Address.ToString()))
                    {
                        gw = gateWayAddr.Address.ToString();
                        break;
                    }
                }

                if (gw.Length > 0)
                {
                    break;
                }
            }
            return gw;
        }

        public void NetTestStart()
        {
            // The result and the completion flag are reset first, so readers see the test as
            // pending; onComplete or onBwTestException sets them later.
            NetTestData.GetInstance().NetTestCompleted = false;
            NetTestData.GetInstance().NetTestResult = null;
            String gwIp = GetGateway();
            String serverIp = mNetTestServer.ip;
            UInt16 serverPort = mNetTestServer.port;
            log.Info("net test NetTestStart serverip:" + serverIp + ", gwIp: " + gwIp + ", serverPort: " + serverPort);
            // No test runs until the server config has supplied a net test ip and a port other
            // than 0.
            if (serverIp != String.Empty && serverPort != 0)
            {
                ClientParamManaged info = new ClientParamManaged();
                info.serverIp = serverIp;
                info.serverPort = serverPort;
                info.gwIp = gwIp;
                // The user id comes from the device reported by onRestUserProfileChanged.
                info.userId = (ulong)mUserDevice.id;
                // 2 << 20 is 2097152 and 500 << 12 is 2048000, the starting and upload/download
                // bitrates handed to the net tool.
                info.startBitrate = (uint)2 << 20;
                info.uploadBitrate = (uint)(500 << 12);
                // Upload and download both use 400 as the package size.
                info.uploadPkgSize = 400;
                info.downloadBitrate = (uint)(500 << 12);
                info.downloadPkgSize = 400;
                info.isAutoDetect = true;
        
                mNetTool.start(info);
            }

        }

        public void NetTestStop()
        {
            log.Info("net test NetTestStop");
            // mNetTool is created in init, so stopping before init fails.
            mNetTool.stop();
               
        }
        public void oBwTestResult(BwTestResultManaged result)
        {
            log.Info("net test oBwTestResult");
            // The details are logged only when both directions are present; the result is stored
            // either way.
            if (result != null && result.recvDetail!=null && result.sendDetail!=null)
            {
                log.Info("---net test result---: recvDetail.length: " + result.recvDetail.Length);
                for (int index = 0; index < result.recvDetail.Length; index ++)
                {
                    log.Info("---net test result--- recvDetail bandWidth: " + result.recvDetail[index].bandwidth
                        + ", setBandwidth: " + result.recvDetail[index].setBandwidth
                        + ", jitter: " + result.recvDetail[index].jitter
                        + ", lostRate: " + result.recvDetail[index].lostRate
                        + ", missorder: " + result.recvDetail[index].missorder
                        + ", pktNum: " + result.recvDetail[index].pktNum
                        + ", rtt: " + result.recvDetail[index].rtt);
                }

                log.Info("---net test result--- sendDetail.length: " + result.sendDetail.Length);
                for (int index = 0; index < result.sendDetail.Length; index++)
                {
                    log.Info("---net test result---: sendDetail bandWidth: " + result.sendDetail[index].bandwidth
                        + ", setBandwidth: " + result.sendDetail[index].setBandwidth
                        + ", jitter: " + result.sendDetail[index].jitter
                        + ", lostRate: " + result.sendDetail[index].lostRate
                        + ", missorder: " + result.sendDetail[index].missorder
                        + ", pktNum: " + result.sendDetail[index].pktNum
                        + ", rtt: " + result.sendDetail[index].rtt);
                }
            }
            // The result is stored on the UI thread.
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                NetTestData.GetInstance().NetTestResult = result;
            }));
        }
        public void onPingResult(PingResultManaged result)
        {
            log.Info("net test onPingResult");
        }
        public void onDisplay(DisplayManaged display)
        {
            log.Info("net test onDisplay");
        }
        public void onTracerouteResult(TracerouteResultManaged result)
        {
            log.Info("net test onTracerouteResult");
        }
        public void onPingException(PingExceptionManaged exception)
        {
            log.Info("net test onPingException");
        }
        public void onBwTestException(BwTestExceptionManaged exception)
        {
            log.Info("net test onBwTestException");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // An exception clears the result and still marks the test complete.
                NetTestData.GetInstance().NetTestException = exception;
                NetTestData.GetInstance().NetTestResult = null;
                NetTestData.GetInstance().NetTestCompleted = true;
            }));
        }
        public void onStatInfo(StateInfoManaged stateInfo)
        {
            log.Info("net test onStatInfo endpointId: " + stateInfo.endpointId + ", isSend: " + stateInfo.isSend);
        }
        public void onComplete()
        {
            log.Info("net test onComplete");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Marks the test complete without touching the stored result.
                NetTestData.GetInstance().NetTestCompleted = true;
            }));

        }

        //-------------

        public void SetRemoteHeaderImage(String avtUrl)
        {
            if (avtUrl != null && avtUrl.Length > 0)
            {
                // The download callback is passed so a portrait that is not cached is set when it
                // arrives.
                BitmapImage image = PortraitMgr.getInstance().getPortait(avtUrl, onUserIamgeDownloadCompleted);
                // A cached non-default image is shown at once. Otherwise the download callback
                // sets it later.
                if (!PortraitMgr.getInstance().isDefaultUserImage(image))
                {
                    setUserPortrait(image);
                }
            }
        }

        private void onUserIamgeDownloadCompleted(String url, String localFileName)
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The callback may come from a download thread, so decoding and display run on the
                // UI thread.
                setUserPortrait(decodeImage(localFileName));
            }));
        }

        private BitmapImage decodeImage(String fileName)
        {
            BitmapImage image = null;
            try
            {
                image = new BitmapImage();
                image.BeginInit();
                // The file name must be an absolute path. A relative one makes the Uri constructor
                // throw, which falls back to the default image.
                image.UriSource = new Uri(fileName, UriKind.Absolute);
                image.EndInit();
            }
            catch (Exception e)
            {
                log.Warn("fail to decode image after download " + fileName, e);
                // An image that cannot be decoded falls back to the default contact image.
                image = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
            }
            return image;
        }

        private void setUserPortrait(BitmapImage image)
        {
            try
            {
                // The portrait goes to the incoming prompt first, then the call window, then the
                // receive window.
                if (this.mIncomingCallWindow != null)
                    DataManager.GetInstance().IncomingDeviceImage = image;
                else if (this.mCallSessionWindow != null)
                    ((CallSessionViewModel)this.mCallSessionWindow.DataContext).RemoteHeaderImage = image;
                else if (this.mContentRecvWindow != null)
                    ((ContentRecvViewModel)this.mContentRecvWindow.DataContext).RemoteHeaderImage = image;
            }
            catch (Exception e)
            {
                log.Warn("bad portrait image " + e.ToString());
            }
        }

        #endregion
    }
}
