/*
 * Drives the window for one call's content: it tracks the call session state, exposes bindable
 * names, images, button visibilities and the received content frame, and offers the commands that
 * end a call or start content sharing. Incoming events such as onCalling, onCallConnected, reset,
 * onContentRecving and onContentFrameReady move State forward. Failure and message states raise
 * timed popups through AppUIState, and their callbacks move the state back again. Screen and
 * application sharing draw on two collections: ScreenList, which feeds ContentRecvWindow, and
 * AppList, which prepareContentExecute rebuilds and UpdateConfMgrState filters. Their chosen
 * entries are handed to the Nemo service to start or switch dual streams. AppUIState.CallIndex is
 * shared across these paths, and -1 means there is no usable call. LoadedCommand must run before
 * any caption method, and Window must be set before screen lists or toolbar animations are used.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Web.Script.Serialization;
using VellaLix.Service;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using NemoClient.Locator;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Interop;
using NemoClient.View;
using Microsoft.Win32;
using static NemoClient.View.PopupNotify;
using NemoClient.View.Utils;
using VellaLix.Module.RestAPI;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// Exposes call and content-sharing state to its bound window through MvvmLight change
    /// notification. The same instance receives call events and runs the toolbar commands, so every
    /// state change it makes is seen at once by the bindings.
    /// </summary>
    public class ContentRecvViewModel : ViewModelBase
    {
        // caption show
        private VideoLabel mCaptionVideoLabel;
        /// <summary>
        /// Backing field for ToolBarTitle; besides its own setter, it is overwritten by the
        /// UserNumber setter.
        /// </summary>
        private string toolBarTitleVar;
        /// <summary>
        /// = 5000
        /// </summary>
        int FAILURE_CLEAN_INTERVAL = 5000;
        /// <summary>
        /// Timeout passed to popupNotify for in-call hint messages; FAILURE_CLEAN_INTERVAL is used
        /// instead for call failures and password errors.
        /// </summary>
        int MSG_INCALL_CLEAN_INTERVAL = 6000;
        int DEFAULT_CONTENT_TYEP = 0;
        int DEFAULT_CLIENT_ID = 0;
        /// <summary>
        /// Counts failed password results in onPasswordResult; when it reaches 3 it goes back to 0
        /// and the caller is told to give up.
        /// </summary>
        private int mPasswordRetryCount = 0;
        private bool mPasswordError = false;
        private string mUserDisplayName = string.Empty;
        private string mUserNumber = string.Empty;
        private string mTitle = string.Empty;
        private string password = string.Empty;
        /// <summary>
        /// Fallback text shown by the failure popup; reset replaces it with the text for the actual
        /// disconnect reason before it changes State.
        /// </summary>
        private string mErrorString = (string)Application.Current.FindResource("DefaultErrorTip");
        private string mMsgString = string.Empty;
        /// <summary>
        /// Stored by onValidatPassword and dialled by onPasswordResult once the password is
        /// accepted.
        /// </summary>
        private string mCallUrl = string.Empty;
        /// <summary>
        /// Owner passed to every popupNotify call and searched for the "ContentToolBar" row by the
        /// toolbar animations; onUpdateScreenList also casts it to ContentRecvWindow.
        /// </summary>
        private Window mWindow = null;
        /// <summary>
        /// Set by LoadedCommand; the caption label is created against it and takes its width and
        /// left edge from it.
        /// </summary>
        private Window srcWin = null;
        /// <summary>
        /// Grid found by name in srcWin; it is passed to VideoLabel.SetPosition as the layout
        /// reference for captions.
        /// </summary>
        private Grid layoutGrid = null;
        private ICommand mLoadedCommand;

        private EDeviceType mDeviceType = EDeviceType.EDTNemo;
        /// <summary>
        /// Starts at eCallInit, and every path that ends or abandons a call returns here.
        /// </summary>
        private CallSessionState mState = CallSessionState.eCallInit;
        private MsgIncallShowState mMsgIncallShowState = MsgIncallShowState.MsgIncallHide;
        /// <summary>
        /// Latest received content frame; onContentFrameReady updates it only while State is
        /// eCallInContentRecv.
        /// </summary>
        private BitmapSource mContentImage = null;
        public ContentRecvViewModel()
        {
        }

        private BitmapImage mDeviceIcon = (BitmapImage)Application.Current.FindResource("meetingRoomIcon");
        /// <summary>
        /// Picks the type-specific placeholder portrait by resource key. EDTAPP and any type not
        /// listed fall through to the contact image, which is also the default argument.
        /// FindResource throws if a key is missing from the application resources.
        /// </summary>
        public void SetDefaultRemoteHeaderImage(EDeviceType type = EDeviceType.EDTAPP)
        {
            switch (type)
            {
                case EDeviceType.EDTNemo:
                    RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultNEBig");
                    break;
                case EDeviceType.EDTCloudMeetingRoom:
                    RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultCloudBig");
                    break;
                case EDeviceType.EDTGroup:
                    RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultGroupBig");
                    break;
                case EDeviceType.EDTH323:
                    RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultH323Big");
                    break;
                case EDeviceType.EDTBRUCE:
                    RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultMEBig");
                    break;
                case EDeviceType.EDTTVBOX:
                    RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultCEBig");
                    break;
                case EDeviceType.EDTAPP:
                default:
                    RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultContactBig");
                    break;
            }
        }

        /// <summary>
        /// Initial portrait before any call sets one; it matches the EDTAPP branch of
        /// SetDefaultRemoteHeaderImage.
        /// </summary>
        private BitmapImage mRemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultContactBig");
        /// <summary>
        /// Initial network-quality icon; this class never changes it after construction.
        /// </summary>
        private BitmapImage mNetworkStImg = (BitmapImage)Application.Current.FindResource("imageNetworkst04");
        /// <summary>
        /// 轻会议质量图标
        /// </summary>
        public BitmapImage NetworkStImg
        {
            get
            {
                return mNetworkStImg;
            }
            set
            {
                mNetworkStImg = value;
                RaisePropertyChanged("NetworkStImg");
            }
        }
        /// <summary>
        /// 轻会议头像
        /// </summary>
        public BitmapImage RemoteHeaderImage
        {
            get
            {
                return mRemoteHeaderImage;
            }
            set
            {
                // A null image is ignored, so the previous portrait stays on screen and no change
                // is raised.
                if (value != null)
                {
                    mRemoteHeaderImage = value;
                    RaisePropertyChanged("RemoteHeaderImage");
                }
            }
        }
        /// <summary>
        /// 远端设备类型
        /// </summary>
        public EDeviceType DeviceType
        {
            get
            {
                return mDeviceType;
            }
            set
            {
                // Raises DeviceType only when the value actually changes, so assigning the same
                // type during repeated call events is silent.
                if (value != mDeviceType)
                {
                    mDeviceType = value;
                    RaisePropertyChanged("DeviceType");
                }
            }
        }
        /// <summary>
        /// Plain property with no change notification; it is expected to be assigned once when the
        /// window is created.
        /// </summary>
        public Window Window
        {
            get
            {
                return mWindow;
            }
            set
            {
                mWindow = value;
            }
        }

        /// <summary>
        /// Latest conference-management snapshot; UpdateConfMgrState reads it again each time
        /// AppList is rebuilt.
        /// </summary>
        private WinXYSDK.ConfMgmtInfoManaged mConfInfo;

        /// <summary>
        /// Fully transparent border brush, used whenever the content being shared is not a captured
        /// screen.
        /// </summary>
        private System.Windows.Media.Brush Brush_transparent = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#00ffffff"));
        /// <summary>
        /// Highlight brush for the capture border, applied only when screen sharing is selected.
        /// </summary>
        private System.Windows.Media.Brush Brush_capture = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#53a9df"));

        /// <summary>
        /// Stores the new conference-management snapshot and reapplies its restrictions to the
        /// share list and content buttons.
        /// </summary>
        public void onConfMgmtStateChanged(WinXYSDK.ConfMgmtInfoManaged info)
        {
            // Assigned before the null check, so a null snapshot still replaces the old one and
            // later UpdateConfMgrState calls return early.
            mConfInfo = info;

            if (info == null)
            {
                log.Error("onConfMgmtStateChanged info is null");
                return;
            }
            UpdateConfMgrState();
        }

        /// <summary>
        /// Applies the chairman's restrictions. Screen, camera, file and application entries in
        /// AppList are hidden together when content is disabled, and the whiteboard entry is hidden
        /// on its own flag. Hidden entries get IsVisible "hide" and allowed ones get an empty
        /// string. Exactly one content button is then made visible. For example, with content
        /// disabled but whiteboard allowed, only the whiteboard entry stays visible and the normal
        /// button shows. With both disabled, the forbidden button shows. Outside chairman mode
        /// nothing changes, so items and buttons keep their previous values.
        /// </summary>
        private void UpdateConfMgrState()
        {
            bool showScreenControl = false;
            bool showWhiteboardControl = false;

            if (mConfInfo == null || !mConfInfo.isChairmanMode)
            {
                return;
            }

            //会议中控制，是否显示共享内容窗口的可选项로 컨텐츠 공유 가능 여부에 대한 선택 요구
            if (mConfInfo.contentIsDisabled)
            {
                // The null-conditional count is null when AppList is null, and null > 0 is false,
                // so the loop is skipped rather than throwing.
                if (AppList?.Count > 0)
                {
                    foreach (var item in AppList)
                    {
                        if (item.category == ConfAppCategory.PLUGIN_SCREENSHARING || item.category == ConfAppCategory.PLUGIN_CAMERASHARING || item.category == ConfAppCategory.PLUGIN_FILESHARING || item.category == ConfAppCategory.PLUGIN_APPLICATIONSHARING)
                        {
                            item.IsVisible = "hide";
                        }
                    }
                }
            }
            else
            {
                // Recorded so the button logic below knows that at least one kind of sharing is
                // still allowed.
                showScreenControl = true;
                if (AppList?.Count > 0)
                {
                    foreach (var item in AppList)
                    {
                        if (item.category == ConfAppCategory.PLUGIN_SCREENSHARING || item.category == ConfAppCategory.PLUGIN_CAMERASHARING || item.category == ConfAppCategory.PLUGIN_FILESHARING || item.category == ConfAppCategory.PLUGIN_APPLICATIONSHARING)
                        {
                            item.IsVisible = "";
                        }
                    }
                }
            }

            if (mConfInfo.whiteboardIsDisabled)
            {
                if (AppList?.Count > 0)
                {
                    foreach (var item in AppList)
                    {
                        if (item.category == ConfAppCategory.PLUGIN_WHITEBOARD)
                        {
                            item.IsVisible = "hide";
                        }
                    }
                }
            }
            else
            {
                showWhiteboardControl = true;
                if (AppList?.Count > 0)
                {
                    foreach (var item in AppList)
                    {
                        if (item.category == ConfAppCategory.PLUGIN_WHITEBOARD)
                        {
                            item.IsVisible = "";
                        }
                    }
                }
            }
            //是否显示内容共享按钮的判断逻辑로 컨텐츠 버튼 가시성 판단 로직.
            this.ContentNormalBtnVisible = Visibility.Collapsed;
            // Both buttons are collapsed first, so the if/else below leaves exactly one of them
            // visible.
            this.ContentForbiddenBtnVisible = Visibility.Collapsed;
            if ((showScreenControl || showWhiteboardControl))
            {
                this.ContentNormalBtnVisible = Visibility.Visible;
            }
            else
            {
                this.ContentForbiddenBtnVisible = Visibility.Visible;
            }
        }


        /// <summary>
        /// Sources listed in the content window, rebuilt in place by onUpdateScreenList; the last
        /// entry is never accepted by shareContentExecute.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ScreenInfo> mScreenList = new System.Collections.ObjectModel.ObservableCollection<ScreenInfo>();

        public System.Collections.ObjectModel.ObservableCollection<ScreenInfo> ScreenList
        {
            get
            {
                return mScreenList;
            }
            set
            {
                // Replacing the whole collection raises ScreenList; clearing or adding items
                // relies on the collection's own notifications instead.
                mScreenList = value;
                RaisePropertyChanged("ScreenList");
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                // A null value or an unchanged value is ignored, so no change is raised.
                // onValidatPassword and onPasswordResult clear the field by assigning an empty
                // string.
                if (value != null && !value.Equals(this.password))
                {
                    this.password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }

        public string UserDisplayName
        {
            get { return this.mUserDisplayName; }
            set
            {
                // Same null and equality guard as Password; the display name feeds the Title
                // strings built in the call handlers.
                if (value != null && !value.Equals(this.mUserDisplayName))
                {
                    this.mUserDisplayName = value;
                    RaisePropertyChanged("UserDisplayName");
                }
            }
        }

        public string UserNumber
        {
            get { return this.mUserNumber; }
            set
            {
                // A new number also becomes the toolbar title, and that happens before UserNumber
                // itself is raised.
                if (value != null && !value.Equals(this.mUserNumber))
                {
                    this.mUserNumber = value;

                    ToolBarTitle = value;

                    RaisePropertyChanged("UserNumber");
                }
            }
        }

        public string Title
        {
            get { return this.mTitle; }
            set
            {
                // Title is always built as "name(number)"; for example "Room A" with "10001" gives
                // "Room A(10001)".
                if (value != null && !value.Equals(this.mTitle))
                {
                    this.mTitle = value;
                    RaisePropertyChanged("Title");
                }
            }
        }


        public CallSessionState State
        {
            get
            {
                return this.mState;
            }
            set
            {
                // Assigning the current state again does nothing, so the failure popup cannot be
                // raised twice by the same state.
                if (this.mState != value)
                {
                    this.mState = value;
                    RaisePropertyChanged("State");
                    // Entering either failure state shows ErrorString; the popup's timeout
                    // callback, OnTimedFailureCleanCallBack, returns State to eCallInit.
                    // ErrorString must therefore be set before State, as reset does.
                    if (this.mState == CallSessionState.eCallFailure
                        || this.mState == CallSessionState.eCallLongInfoFailure)
                    {
                        AppUIState.getIntance().popupNotify(this.ErrorString,
                                                                            this.mWindow,
                                                                            250,
                                                                            FAILURE_CLEAN_INTERVAL,
                                                                            new OnTimeOutCallBack(this.OnTimedFailureCleanCallBack),
                                                                            14, 0.8, false);
                    }

                }
            }
        }

        public MsgIncallShowState MsgIncallState
        {
            get
            {
                return mMsgIncallShowState;
            }
            set
            {
                // Unlike most setters here, this one has no equality check: it raises a change and
                // shows the popup on every show-state assignment, even a repeated one.
                mMsgIncallShowState = value;
                RaisePropertyChanged("MsgIncallState");

                // Both show states use the same popup with MsgString; its timeout callback sets
                // MsgIncallHide, which raises a change but shows nothing.
                if (mMsgIncallShowState == MsgIncallShowState.MsgIncallShow ||
                        mMsgIncallShowState == MsgIncallShowState.MsgIncallLongInfoShow)
                {
                    AppUIState.getIntance().popupNotify(this.MsgString,
                                                                        this.mWindow,
                                                                        224,
                                                                        MSG_INCALL_CLEAN_INTERVAL,
                                                                        new OnTimeOutCallBack(this.OnTimedMsgIncallCleanCallback),
                                                                        14, 0.8, false);
                }
            }
        }

        public string MsgString
        {
            get { return this.mMsgString; }
            set
            {
                // Null and unchanged values are ignored; HintMessageShow sets this before the show
                // state so the popup reads the new text.
                if (value != null && !value.Equals(this.mMsgString))
                {
                    this.mMsgString = value;
                    RaisePropertyChanged("MsgString");
                }
            }
        }


        /// <summary>
        /// Looks up the message text by resource key and then triggers the in-call popup. A missing
        /// key is logged and no popup appears, because the state assignment is skipped when
        /// FindResource throws.
        /// </summary>
        public void HintMessageShow(String resource, MsgIncallShowState state)
        {
            try
            {
                MsgString = (String)Application.Current.FindResource(resource);
                MsgIncallState = state;
            }
            catch (System.Windows.ResourceReferenceKeyNotFoundException ex)
            {
                log.Error("HintMessageShow Resource: " + resource + " Not Found");
            }
        }
        public string ErrorString
        {
            get { return this.mErrorString; }
            set
            {
                // Null and unchanged values are ignored; reset always assigns a resource string
                // here before it changes State.
                if (value != null && !value.Equals(this.mErrorString))
                {
                    this.mErrorString = value;
                    RaisePropertyChanged("ErrorString");
                }
            }
        }

        public bool PasswordError
        {
            get
            {
                return this.mPasswordError;
            }
            set
            {
                // Acts only on change, so PasswordError must go back to false before another
                // failure can show the popup again. The popup's callback and
                // validatePasswordExecute both reset it.
                if (value != this.mPasswordError)
                {
                    this.mPasswordError = value;
                    RaisePropertyChanged("PasswordError");
                    if (mPasswordError)
                    {
                        // The error text is looked up each time it is shown, so a missing resource
                        // key throws here rather than at construction.
                        string stringPasswordError = (String)Application.Current.FindResource("MeetingPasswordError");
                        AppUIState.getIntance().popupNotify(stringPasswordError,
                                                                            this.mWindow,
                                                                            224,
                                                                            FAILURE_CLEAN_INTERVAL,
                                                                            new OnTimeOutCallBack(this.OnPasswordFailureCleanCallback),
                                                                            14, 0.8, false);
                    }
                }
            }
        }

        /// <summary>
        /// Default host button text; onCallConnected switches it between the participate and
        /// control texts for cloud meeting rooms.
        /// </summary>
        private string mHostMeetingText = (String)Application.Current.FindResource("CtlParticipatefBtnTxt");

        public string HostBtnTxt
        {
            get
            {
                return mHostMeetingText;
            }
            set
            {
                mHostMeetingText = value;
                RaisePropertyChanged("HostBtnTxt");
            }
        }

        public string ToolBarTitle
        {
            get { return toolBarTitleVar; }
            set
            {
                // No equality check, so every assignment raises ToolBarTitle even when the text is
                // unchanged.
                toolBarTitleVar = value;
                RaisePropertyChanged("ToolBarTitle");
            }
        }

        public ICommand LoadedCommand
        {
            get
            {
                // The command is created once and then reused. When it runs with the loaded
                // window, it keeps that window and its "layoutGrid" for caption placement; the as
                // cast leaves layoutGrid null if the named element is not a Grid.
                return mLoadedCommand ?? (mLoadedCommand = new RelayCommand<Window>(e =>
                {
                    {
                        srcWin = e;
                        layoutGrid = srcWin.FindName("layoutGrid") as Grid;
                    }
                }));
            }
        }

        /// <summary>
        /// Initial background for the share-window tip; it changes only through its setter.
        /// </summary>
        private System.Windows.Media.Brush shareWindowTipBg = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#2394dc"));

        public System.Windows.Media.Brush ShareWindowTipBg
        {
            get
            {
                return shareWindowTipBg;
            }
            set
            {
                shareWindowTipBg = value;
                RaisePropertyChanged("ShareWindowTipBg");
            }
        }

        /// <summary>
        /// Uninitialised, so it starts as Visibility.Visible, the enum's zero value; the normal
        /// content button shows until UpdateConfMgrState decides otherwise.
        /// </summary>
        private Visibility contentNormalBtnVisible;
        /// <summary>
        /// Starts collapsed, so a forbidden content button appears only after chairman restrictions
        /// disable both screen and whiteboard sharing.
        /// </summary>
        private Visibility contentForbiddenBtnVisible = Visibility.Collapsed;
        // 녹화 버튼
        private Visibility startRecordBtnVisible = Visibility.Collapsed;
        // 회의중통제버튼
        private Visibility meetingMgrForbiddenBtn = Visibility.Collapsed;
        // 손을들다 버튼
        private Visibility handsUpBtnVisible = Visibility.Collapsed;
        // 손 내리기 버튼
        private Visibility handsDownBtnVisible = Visibility.Collapsed;
        // 発言取りやめ버튼
        private Visibility endSpeakerBtnVisible = Visibility.Collapsed;
        // 손들기 무효 버튼
        private Visibility handsUpDisableBtnVisible = Visibility.Collapsed;

        public Visibility ContentNormalBtnVisible
        {
            get
            {
                return contentNormalBtnVisible;
            }
            set
            {
                // No equality check; UpdateConfMgrState assigns this twice per run, first
                // Collapsed and then possibly Visible, so each assignment raises a change.
                contentNormalBtnVisible = value;
                RaisePropertyChanged("ContentNormalBtnVisible");
            }
        }

        public Visibility ContentForbiddenBtnVisible
        {
            get
            {
                return contentForbiddenBtnVisible;
            }
            set
            {
                contentForbiddenBtnVisible = value;
                RaisePropertyChanged("ContentForbiddenBtnVisible");
            }
        }
        public Visibility StartRecordBtnVisible
        {
            get
            {
                return startRecordBtnVisible;
            }
            set
            {
                startRecordBtnVisible = value;
                RaisePropertyChanged("StartRecordBtnVisible");
            }
        }
        public Visibility MeetingMgrForbiddenBtn
        {
            get
            {
                return meetingMgrForbiddenBtn;
            }
            set
            {
                meetingMgrForbiddenBtn = value;
                RaisePropertyChanged("MeetingMgrForbiddenBtn");
            }
        }

        // 회의 통제 패널、손들기 버튼이 보이는가?
        public Visibility HandsUpBtnVisible
        {
            get
            {
                return handsUpBtnVisible;
            }
            set
            {
                handsUpBtnVisible = value;
                RaisePropertyChanged("HandsUpBtnVisible");
            }
        }
        // 회의 통제 패널、손 내리기 버튼이 보이는가?
        public Visibility HandsDownBtnVisible
        {
            get
            {
                return handsDownBtnVisible;
            }
            set
            {
                handsDownBtnVisible = value;
                RaisePropertyChanged("HandsDownBtnVisible");
            }
        }
        // 회의 통제 패널、취소 발표 버튼이 보일까?
        public Visibility EndSpeakerBtnVisible
        {
            get
            {
                return endSpeakerBtnVisible;
            }
            set
            {
                endSpeakerBtnVisible = value;
                RaisePropertyChanged("EndSpeakerBtnVisible");
            }
        }
        // 회의 통제 패널、손들기 무효 버튼이 보이는가?
        public Visibility HandsUpDisableBtnVisible
        {
            get
            {
                return handsUpDisableBtnVisible;
            }
            set
            {
                handsUpDisableBtnVisible = value;
                RaisePropertyChanged("HandsUpDisableBtnVisible");
            }
        }

        /// <summary>
        /// 공유 이미지
        /// </summary>
        public BitmapSource ContentImage
        {
            get
            {
                return mContentImage;
            }
            set
            {
                // Set to null when content reception starts or clearContentImage is called, so the
                // view does not keep showing a stale frame.
                mContentImage = value;
                RaisePropertyChanged("ContentImage");
            }
        }

        /// <summary>
        /// 참가 후에, 장치의 소유자 이름/업무 번호로 표시
        /// </summary>
        public string BusinessName
        {
            get
            {
                // Read from DataManager on each get and never raised, so bindings see a new name
                // only when they re-read the property.
                return DataManager.GetInstance().BusinessName;
            }
        }

        /// <summary>
        /// Prepares the password prompt for an outgoing call. It stores the target and URL for
        /// onPasswordResult, clears any earlier entry, and moves to eCallRequirePassword.
        /// </summary>
        public void onValidatPassword(DeviceInfo target, String callUrl)
        {
            log.Info("onValidatPassword " + target.Number + "callurl: " + callUrl);
            mCallUrl = callUrl;
            UserDisplayName = target.DisplayName;
            UserNumber = target.Number;
            Title = string.Format("{0}({1})", target.DisplayName, target.Number);
            DeviceType = target.Type;
            Password = string.Empty;
            State = CallSessionState.eCallRequirePassword;
        }

        /// <summary>
        /// Returns true while the password dialog should stay usable, and false once failures reach
        /// three. For example, the first two failures each show the password error and return true.
        /// The third resets the counter to 0 and returns false with no popup. Success dials the
        /// stored URL and moves to eCalling.
        /// </summary>
        public bool onPasswordResult(bool succeed)
        {
            log.Info("onPasswordResult " + succeed.ToString());
            if (succeed)
            {
                // Dials with the URL saved in onValidatPassword, so onValidatPassword must have
                // run first for this call.
                AppUIState.getIntance().MakeCall(mCallUrl, WinXYSDK.CallModeManaged.eModeManagedNormal, "", "", "", "");
                State = CallSessionState.eCalling;
                return true;
            }
            else
            {
                Password = string.Empty;
                // The state is already eCallRequirePassword on the usual path, so the setter
                // raises nothing; the error is shown through PasswordError instead.
                State = CallSessionState.eCallRequirePassword;
                mPasswordRetryCount++;

                if (mPasswordRetryCount >= 3)
                {
                    this.mPasswordRetryCount = 0;
                    return false;
                }
                PasswordError = true;
                return true;
            }
        }

        /// <summary>
        /// Timeout callback for the in-call message popup: it returns the message state to hidden.
        /// </summary>
        private void OnTimedMsgIncallCleanCallback()
        {
            MsgIncallState = MsgIncallShowState.MsgIncallHide;
        }


        /// <summary>
        /// Timeout callback for the failure popup. It returns the session to eCallInit and then
        /// lets AppUIState clear its own call-error state.
        /// </summary>
        private void OnTimedFailureCleanCallBack()
        {
            State = CallSessionState.eCallInit;
            AppUIState.getIntance().onCallErrorClean();
        }

        /// <summary>
        /// Timeout callback for the password-error popup; setting false lets the next failure raise
        /// the popup again.
        /// </summary>
        private void OnPasswordFailureCleanCallback()
        {
            PasswordError = false;
        }

        /**
         * return True if terminate call, false if in fail state to stay.
         */
        public bool reset(String disconnectReason)
        {
            // The call index is cleared first, so endCallExecute, shareContentExecute and sharing
            // selection treat the call as gone whatever the state was.
            AppUIState.getIntance().CallIndex = -1;
            log.Info("reset" + " disconnect reason: " + disconnectReason + " State: " + State);

            // Only an active call (calling or connected) becomes a visible failure. Any other
            // state, including eCallInContentRecv, goes back to eCallInit and returns true.
            if (CallSessionState.eCalling == State ||
                    CallSessionState.eCallConnected == State)
            {
                string strErr = string.Empty;

                try
                {
                    // The disconnect reason is used as a resource key; an unknown key falls back
                    // to the default error text, and that fallback lookup is not guarded.
                    strErr = (String)Application.Current.FindResource(disconnectReason);
                }
                catch (ResourceReferenceKeyNotFoundException e)
                {
                    log.Error("reset Resource: " + disconnectReason + " Not Found, Use Default" + e);
                    strErr = (String)Application.Current.FindResource("DefaultErrorTip");
                }
                ErrorString = strErr;
                // The listed reasons select the long-info failure state; every other reason gives
                // eCallFailure. For example, reset("CONF_SESSION_EXCEED") during a connected call
                // sets eCallLongInfoFailure and returns false, leaving the failure popup up.
                if (disconnectReason != null &&
                        (disconnectReason.Equals("PSTN_CONF_CALL") ||
                         disconnectReason.Equals("PSTN_EN_CONF_LOW_BALANCE") ||
                         disconnectReason.Equals("PSTN_OFFICE_NEMO_LOW_BALANCE") ||
                         disconnectReason.Equals("PSTN_OFFICE_NEMO_UNSUPPORT_DISTRICT") ||
                         disconnectReason.Equals("PSTN_EN_NEMO_LOW_BALANCE") ||
                         disconnectReason.Equals("OFFICE_NEMO_SESSION_EXCEED") ||
                         disconnectReason.Equals("CONF_SESSION_EXCEED") ||
                         disconnectReason.Equals("EN_CONF_SESSION_EXCEED_LOW_BALANCE") ||
                         disconnectReason.Equals("NORMAL_CONF_SESSION_EXCEED") ||
                         disconnectReason.Equals("LARGE_CONF_SESSION_EXCEED") ||
                         disconnectReason.Equals("EN_NEMO_SESSION_EXCEED_LOW_BALANCE") ||
                         disconnectReason.Equals("CONF_SESSION_EXCEED_LIMIT_TIME")))

                    State = CallSessionState.eCallLongInfoFailure;
                else
                    State = CallSessionState.eCallFailure;

                return false;
            }
            else
            {
                State = CallSessionState.eCallInit;
                return true;
            }
        }

        /// <summary>
        /// Closes any current caption label and creates a new one over srcWin, so each caption
        /// notification starts from an empty label. It needs LoadedCommand to have set srcWin.
        /// </summary>
        public void RestCaptionNotifyPopWin()
        {
            if (mCaptionVideoLabel != null)
            {
                mCaptionVideoLabel.Close();
            }
            mCaptionVideoLabel = new VideoLabel(srcWin);
        }

        /// <summary>
        /// Handles a caption push or removal. The label is always recreated first; a caption
        /// without action or content leaves that fresh label unshown. Action "push" builds outlined
        /// text, sizes and positions the label, and may start scrolling. Any other action closes
        /// the label and drops it.
        /// </summary>
        public void OnCaptionNotify(CaptionNotify caption)
        {
            RestCaptionNotifyPopWin();
            if (caption != null && caption.action != null && caption.action.Length > 0 &&
                caption.content != null && caption.content.Length > 0)
            {
                log.Info("---caption---: cation: " + caption.action +
                    ", content: " + caption.content +
                    ", location: " + caption.location +
                    ", scroll: " + caption.scroll);
                if (caption.action.Equals("push"))
                {
                    // Created hidden so the text does not appear until the deferred step below has
                    // set up the animation and position.
                    var captioContent = new OutlinedText() 
                    { 
                        Visibility = Visibility.Hidden
                    };

                    //换行
                    String[] parts = caption.content.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                    // The height allows one line more than the CRLF-separated parts. For example,
                    // "A\r\nB" splits into 2 parts, giving 3 lines and a MaxTextHeight of 90.
                    int lines = 1 + (parts != null ? parts.Length : 0);

                    captioContent.Text = caption.content;
                    captioContent.Font = new System.Windows.Media.FontFamily("Microsoft YaHei Bold");
                    captioContent.FontSize = 20;
                    // Text wraps at the source window's current width; a scrolling caption still
                    // uses this width for its label.
                    captioContent.MaxTextWidth = srcWin.Width;
                    captioContent.MaxTextHeight = 30 * lines;
                    captioContent.Bold = true;
                    captioContent.Fill = System.Windows.Media.Brushes.White;
                    captioContent.Stroke = (System.Windows.Media.Brush)Application.Current.FindResource("WindowContentFontColor");
                    captioContent.StrokeThickness = 1;

                    captioContent.VerticalAlignment = VerticalAlignment.Center;
                    captioContent.HorizontalAlignment = HorizontalAlignment.Center;
                    // Scrolling captions start left-aligned so the margin animation below moves
                    // them from a known edge.
                    if(caption.scroll > 0)
                        captioContent.HorizontalAlignment = HorizontalAlignment.Left;
                    else
                        captioContent.HorizontalAlignment = HorizontalAlignment.Center;

                    mCaptionVideoLabel.Background = System.Windows.Media.Brushes.Transparent;
                    mCaptionVideoLabel.Opacity = 1;
                    mCaptionVideoLabel.SetChild(captioContent);

                    // After the child is set, the label is shown and then placed. "top" is offset
                    // 20 from the top, "bottom" is offset -76 at the bottom, and any other
                    // location is offset -56 centred. Each uses the window width and the text's
                    // MaxTextHeight within layoutGrid.
                    if (!String.IsNullOrEmpty(captioContent.Text))
                    {
                        mCaptionVideoLabel.Show();
                    }
                    else
                    {
                        mCaptionVideoLabel.Hide();
                    }

                    //set location
                    if (caption.location == "top")
                        mCaptionVideoLabel.SetPosition(0, 20, (int)srcWin.Width, (int)captioContent.MaxTextHeight, HorizontalAlignment.Center, VerticalAlignment.Top, layoutGrid);
                    else if(caption.location == "bottom")
                        mCaptionVideoLabel.SetPosition(0, -76, (int)srcWin.Width, (int)captioContent.MaxTextHeight, HorizontalAlignment.Center, VerticalAlignment.Bottom, layoutGrid);
                    else
                        mCaptionVideoLabel.SetPosition(0, -56, (int)srcWin.Width, (int)captioContent.MaxTextHeight, HorizontalAlignment.Center, VerticalAlignment.Center, layoutGrid);

                    //set view.
                    srcWin.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Runs later on the window's dispatcher. For scrolling captions it
                        // animates the label's left margin from the label width to minus the text
                        // width over 30 seconds, repeating forever. For example, an 800-wide label
                        // with 1200-wide text moves from 800 to -1200, so the text enters at the
                        // right and leaves fully at the left.
                        if (caption.scroll > 0)
                        {
                            captioContent.HorizontalAlignment = HorizontalAlignment.Left;
                            mCaptionVideoLabel.Left = srcWin.Left;

                            ThicknessAnimation _lblAnim = new ThicknessAnimation();
                            _lblAnim.From = new Thickness(mCaptionVideoLabel.ActualWidth, 0, 0, 0);
                            _lblAnim.To = new Thickness(-captioContent.ActualWidth, 0, 0, 0);
                            _lblAnim.Duration = new Duration(TimeSpan.FromSeconds(30));
                            _lblAnim.RepeatBehavior = RepeatBehavior.Forever;
                            mCaptionVideoLabel.RunGridThicknessAnimation(_lblAnim);
                        }

                        // Only now is the text revealed and the label repositioned, after the
                        // alignment and animation have been applied.
                        captioContent.Visibility = Visibility.Visible;
                        mCaptionVideoLabel.UpdatePosition();
                    }));
                }
                else
                {
                    CloseCaptionNotifyPopWin();
                }
            }
        }

        public void CloseCaptionNotifyPopWin()
        {
            if (mCaptionVideoLabel != null)
            {
                mCaptionVideoLabel.Close();
                // Nulling the field means RestCaptionNotifyPopWin will not try to close this label
                // a second time.
                mCaptionVideoLabel = null;
            }
        }

        /// <summary>
        /// Starts tracking an outgoing call. A null target goes straight to eCallFailure, which
        /// shows the current ErrorString popup. Otherwise it sets the portrait, call index and
        /// names, and then enters eCalling.
        /// </summary>
        public void onCalling(int callIndex, DeviceInfo target)
        {
            if (target == null)
            {
                log.Info("callSessionVM target is null ");
                State = CallSessionState.eCallFailure;
                return;
            }

            log.Info("onCalling " + callIndex + target.Number);
            // The type-specific placeholder is set first, so a portrait exists before the portrait
            // URL is handed to AppUIState.
            SetDefaultRemoteHeaderImage(target.Type);
            AppUIState.getIntance().SetRemoteHeaderImage(target.PortrailUrl);

            // Recording the call index here is what lets endCallExecute reject the call and lets
            // sharing start on it.
            AppUIState.getIntance().CallIndex = callIndex;
            UserDisplayName = target.DisplayName;
            UserNumber = target.Number;
            Title = string.Format("{0}({1})", this.UserDisplayName, this.UserNumber);
            DeviceType = target.Type;
            State = CallSessionState.eCalling;
        }


        /// <summary>
        /// Completes the connection. For a meeting number that differs from the dialled number, it
        /// replaces UserNumber and asks the service for that number's call URL information. It then
        /// sets host or participant flags for cloud meeting rooms, records the call index and
        /// enters eCallConnected.
        /// </summary>
        public void onCallConnected(int callIndex, String vcNumber)
        {
            log.Info("onCallConnected: " + callIndex + " vcNumber: " + vcNumber);

            // 会议室呼入呼出的场合，需要取得会议号码的会议室名和会议号码的情报和TITLE更换
            if (vcNumber != null && vcNumber != string.Empty)
            {
                // Only a different, non-empty meeting number triggers the REST lookup, so repeated
                // connect events for the same number do not request it again.
                if (UserNumber != vcNumber)
                {
                    UserNumber = vcNumber;
                    ToolBarTitle = UserNumber;
                    VellaLix.Service.NemoServiceFactory.getNemoService().restGetCallUrlInfo(vcNumber);
                }
            }

            var callSessionVM = ViewModelLocator.Instance.CallSessionVM;
            // The call-session view model gets the raw meeting number as its title, even when it
            // is null or empty.
            callSessionVM.ToolBarTitle = vcNumber;

            if (DeviceType == EDeviceType.EDTCloudMeetingRoom)
            {
                AppUIState.getIntance().IsMeeting = true;
                string strJoinMeetingBtnTxt = (String)Application.Current.FindResource("CtlParticipatefBtnTxt");
                string strCtlBtnTxt = (String)Application.Current.FindResource("CtlConfBtnTxt");
                // The user owns the meeting only when the connected number equals their own cloud
                // meeting number; owners get the control text and everyone else gets the
                // participate text.
                if (vcNumber.Equals(DataManager.GetInstance().MyCloudMeetingNumber))
                {
                    HostBtnTxt = strCtlBtnTxt;
                    AppUIState.getIntance().IsMeetingOwner = true;
                }
                else
                {
                    HostBtnTxt = strJoinMeetingBtnTxt;
                    AppUIState.getIntance().IsMeetingOwner = false;
                }
            }
            else
            {
                AppUIState.getIntance().IsMeeting = false;
            }
            AppUIState.getIntance().CallIndex = callIndex;
            // State is set last, so anything reacting to eCallConnected already sees the updated
            // names, flags and call index.
            State = CallSessionState.eCallConnected;
        }

        public void onCallUrlInfo(VellaLix.Module.RestAPI.CallUrlInfoResponse info, RestAPIResults err)
        {
            // A response without a display name is logged with its error and ignored, leaving the
            // current name and title.
            if ((info == null) || (info.displayName == null))
            {
                log.Error("onCallUrlInfo info is null, err: " + err);
                return;
            }
            UserDisplayName = info.displayName;

            // The title is rebuilt with the number already in place, for example "Board
            // Room(9001)".
            Title = string.Format("{0}({1})", this.UserDisplayName, this.UserNumber);
        }

        public void clearContentImage()
        {
            this.ContentImage = null;
        }

        /// <summary>
        /// Starting reception clears the old frame and enters eCallInContentRecv. Stopping returns
        /// to eCallConnected only from that state, so a failure or init state set in the meantime
        /// is not overwritten.
        /// </summary>
        public void onContentRecving(bool inRecving)
        {
            if (inRecving)
            {
                this.State = CallSessionState.eCallInContentRecv;
                this.ContentImage = null;
            }
            else
            {
                if (this.State == CallSessionState.eCallInContentRecv)
                {
                    this.State = CallSessionState.eCallConnected;
                }
            }
        }

        public void onContentFrameReady(BitmapSource bs)
        {
            // Frames that arrive outside eCallInContentRecv are dropped, including any that come
            // after reception has stopped.
            if (this.State == CallSessionState.eCallInContentRecv)
            {
                this.ContentImage = bs;
            }
        }
        /// <summary>
        /// Ends or abandons the call. From a failure or password prompt there is nothing to reject,
        /// so it only returns to init. Otherwise a valid call index is rejected and the state
        /// becomes eDropping, or without one it falls back to init. The sharing windows are closed
        /// in every case, and a content-only call reopens the main control window.
        /// </summary>
        private void endCallExecute()
        {
            log.Info("endCall " + " State:" + State);
            if (CallSessionState.eCallFailure == State || CallSessionState.eCallRequirePassword == State)
            {
                State = CallSessionState.eCallInit;
            }
            else
            {
                if (-1 != AppUIState.getIntance().CallIndex)
                {
                    AppUIState.getIntance().RejectCall(AppUIState.getIntance().CallIndex, string.Empty);
                    State = CallSessionState.eDropping;
                }
                else
                {
                    log.Warn("endCall " + "invalid AppState.getIntance().CallIndex ");
                    State = CallSessionState.eCallInit;
                }
            }
            AppUIState.getIntance().CloseWhiteboardWindow();
            AppUIState.getIntance().CloseContentSendWindow();
            AppUIState.getIntance().CloseContentRecvWindow();
            AppUIState.getIntance().CloseShareMediaWindow();
            // Only content-only calls go back to the main control window; other call types leave
            // window switching to the code that reacts to State.
            if (AppUIState.getIntance().CallType == UIDialType.ContentOnly)
                AppUIState.getIntance().OpenMainControlWindow();
        }

        /// <summary>
        /// Always true, so EndMeeting can always be executed.
        /// </summary>
        private Boolean CanDropCall()
        {
            return true;
        }

        public ICommand EndMeeting
        {
            get
            {
                // A new command is built on every read of EndMeeting, unlike DropCall, which
                // caches its command.
                return new RelayCommand(() =>
                {
                    endCallExecute();
                }
                , () =>
                {
                    return CanDropCall();
                });
            }
        }
        /// <summary>
        /// Public entry point for code outside the bindings; it shares the same end-call path as
        /// both commands.
        /// </summary>
        public void endCall()
        {
            endCallExecute();
        }



        private ICommand dropCall;

        /// <summary>
        /// Gets the DropCall.
        /// </summary>
        public ICommand DropCall
        {
            get
            {
                // Created once and cached; it runs the same end-call path as EndMeeting.
                return dropCall
                    ?? (dropCall = new RelayCommand(
                    () =>
                    {
                        Action_DropCall();
                    }));
            }
        }

        public void Action_DropCall()
        {
            endCallExecute();
        }

        /// <summary>
        /// Rebuilds ScreenList in place. It adds one entry per monitor in dictionary order, then
        /// the media file and video entries, then a whiteboard entry if enabled, and passes the
        /// list to ContentRecvWindow. For example, two monitors with whiteboard enabled give five
        /// entries: 0 and 1 are monitors, 2 is the file, 3 is the video and 4 is the whiteboard.
        /// </summary>
        public void onUpdateScreenList(Dictionary<String, System.Drawing.Rectangle> scs)
        {
            ScreenList.Clear();

            foreach (KeyValuePair<String, System.Drawing.Rectangle> sc in scs)
            {
                ScreenInfo info = new ScreenInfo();
                info.name = sc.Key;
                info.rect = sc.Value;
                info.IsOriginal = "1";//默认显示的
                ScreenList.Add(info);
            }
            var materialFile = new ScreenInfo { IsOriginal = "1" };
            materialFile.name = (String)Application.Current.FindResource("MEDIA_SHARING_FILE");
            ScreenList.Add(materialFile);
            var scVideoFile = new ScreenInfo
            {
                IsOriginal = "1"
            };
            scVideoFile.name = (String)Application.Current.FindResource("OTHER_SHARING_VIDEO");
            ScreenList.Add(scVideoFile);
            // The whiteboard entry is added without IsOriginal, unlike every other entry, and only
            // when the client configuration enables it.
            if (DataManager.GetInstance().ClientConfigs.enableWhiteboard)
            {
                ScreenInfo whiteboardInfo = new ScreenInfo();
                whiteboardInfo.name = (String)Application.Current.FindResource("WHITE_BOARD");
                ScreenList.Add(whiteboardInfo);
            }

            (Window as ContentRecvWindow).dealWithScreenList(ScreenList);
        }

        /// <summary>
        /// Starts screen sharing for the entry at index. An empty ScreenList is first filled from
        /// the service's monitors, keyed by monitor name, so monitors with the same name collapse
        /// into one entry. The index must be between 0 and Count-2; with five entries, 0 to 3 are
        /// accepted and 4 is not. A call index must also be set. The mode includes loopback audio
        /// only when content audio is enabled.
        /// </summary>
        public void shareContentExecute(int index)
        {
            if (ScreenList.Count == 0)
            {
                Dictionary<String, System.Drawing.Rectangle> scs = new Dictionary<String, System.Drawing.Rectangle>();
                // A null monitor list is replaced by an empty array, so the loop runs zero times
                // and the list ends up with only the fixed entries.
                foreach (WinXYSDK.MonitorInfoManaged monitor in NemoServiceFactory.getNemoService().getMonitorList() ?? new WinXYSDK.MonitorInfoManaged[0])
                    scs[monitor.monitorName] = monitor.monitorRect;
                onUpdateScreenList(scs);
            }
            log.Info("shareContentExecute " + "callIndex: " + AppUIState.getIntance().CallIndex + ", screen count: " + ScreenList.Count + ",index: " + index);

            if (-1 != AppUIState.getIntance().CallIndex && index < ScreenList.Count - 1 && index >= 0)
            {
                System.Drawing.Rectangle rect = ScreenList.ElementAt(index).rect;
                // The sharing screen name is recorded and the capture rectangle set before the
                // stream starts, so the stream begins on the chosen area.
                AppUIState.getIntance().setContentSharingScreen(ScreenList.ElementAt(index).name);
                NemoServiceFactory.getNemoService().setSeleteScreenRect(rect);
                AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.Screen;
                WinXYSDK.DualStreamModeManaged mode = WinXYSDK.DualStreamModeManaged.eModeManagedShareContent; /*共有コンテンツのみ*/
                if (AppUIState.getIntance().EnableContentAudio) mode = WinXYSDK.DualStreamModeManaged.eModeManagedShareContentAndAudio; /*Loopback音声付き*/
                NemoServiceFactory.getNemoService().dualStreamStart(AppUIState.getIntance().CallIndex, mode, WinXYSDK.DualStreamTypeManaged.eDualStreamTypeContent);
            }
            else
            {
                log.Warn("endCall " + "invalid AppState.getIntance().CallIndex ");
            }
        }

        /// <summary>
        /// Label for the monitor that holds the content-receive window; prepareContentExecute uses
        /// it in place of a numbered name.
        /// </summary>
        private string mWorkingScreen = (string)Application.Current.FindResource("workingScreen");

        /// <summary>
        /// Rebuilds AppList for the share window. It adds monitors first, then the whiteboard when
        /// both the config and DataManager allow it, then camera sharing and media-file sharing. It
        /// then reapplies chairman restrictions before opening the window. For example, with three
        /// monitors and the window on the second one, the names are "shareContent 1", the
        /// working-screen label, and "shareContent 2".
        /// </summary>
        private void prepareContentExecute()
        {
            AppList.Clear();
            int i = 1;
            System.Windows.Forms.Screen screen = null;
            IntPtr interIntPtr = IntPtr.Zero;
            if (AppUIState.getIntance().mContentRecvWindow != null)
            {
                interIntPtr = new WindowInteropHelper(AppUIState.getIntance().mContentRecvWindow).Handle;
            }
            // Screen.FromHandle returns the monitor that contains the window, and that monitor's
            // DeviceName is matched against each service monitor name below.
            screen = System.Windows.Forms.Screen.FromHandle(interIntPtr);

            WinXYSDK.MonitorInfoManaged[] monitorList = VellaLix.Service.NemoServiceFactory.getNemoService().getMonitorList();
            // A null or empty monitor list adds no screen entries; the fixed entries below are
            // still added.
            if (monitorList != null && monitorList.Length > 0)
            {
                foreach (WinXYSDK.MonitorInfoManaged monitor in monitorList)
                {
                    AppInfoManagedWrapped item = new AppInfoManagedWrapped();
                    if (screen != null && monitor.monitorName.Equals(screen.DeviceName))
                    {
                        item.category = ConfAppCategory.PLUGIN_SCREENSHARING;
                        item.AppName = mWorkingScreen;
                        item.Thumbnail = monitor.thumbnail;
                        item.monitorRect = monitor.monitorRect;
                    }
                    else
                    {
                        // Each other monitor gets the next number: 1, 2, ...
                        string displayName = (String)Application.Current.FindResource("shareContent") + " " + i.ToString();
                        item.category = ConfAppCategory.PLUGIN_SCREENSHARING;
                        item.AppName = displayName;
                        item.Thumbnail = monitor.thumbnail;
                        item.monitorRect = monitor.monitorRect;
                        i++;
                    }
                    AppList.Add(item);
                }
            }

            if (DataManager.GetInstance().ClientConfigs.enableWhiteboard
                && DataManager.GetInstance().ShowWhiteboard)
            {
                AppList.Add(new AppInfoManagedWrapped
                {
                    category = ConfAppCategory.PLUGIN_WHITEBOARD,
                    AppName = (String)Application.Current.FindResource("WHITE_BOARD"),
                    Thumbnail = (BitmapImage)Application.Current.FindResource("imgWhiteIcon")
                });
            }
            AppList.Add(new AppInfoManagedWrapped
            {
                category = ConfAppCategory.PLUGIN_CAMERASHARING,
                AppName = (String)Application.Current.FindResource("OTHER_SHARING_VIDEO"),
                Thumbnail = (BitmapImage)Application.Current.FindResource("imgOtherMediaFileIcon")
            });
            AppList.Add(new AppInfoManagedWrapped
            {
                category = ConfAppCategory.PLUGIN_FILESHARING,
                AppName = (String)Application.Current.FindResource("MEDIA_SHARING_FILE"),
                Thumbnail = (BitmapImage)Application.Current.FindResource("imgMediaFileIcon")
            });
            // Must come after the list is rebuilt, because the new items start without the hidden
            // flag that chairman restrictions apply.
            UpdateConfMgrState();
            AppUIState.getIntance().OpenShareContentWindow();
        }

        private bool CanPrepareContent()
        {
            return true;
        }

        public ICommand PrepareContent
        {
            get
            {
                // A new command object is built on each read, and its can-execute check always
                // returns true.
                return new RelayCommand(() =>
                {
                    prepareContentExecute();
                }
                , () =>
                {
                    return CanPrepareContent();
                });
            }
        }

        /// <summary>
        /// Opens meeting management for the current number. Nothing happens until a number is
        /// known, because an empty number skips the window entirely.
        /// </summary>
        private void openMeetingMgrExecute()
        {
            log.Info("openMeetingMgrExecute number: " + mUserNumber);
            if (mUserNumber.Length > 0)
            {
                AppUIState.getIntance().SetMeetingMgrDisplayName(mUserDisplayName);
                AppUIState.getIntance().SetMeetingRoomNumber(mUserNumber);
                // Display name and room number are pushed to AppUIState before the window opens,
                // so it starts with them.
                AppUIState.getIntance().OpenMeetingMgrWindow(false, false);
            }
        }

        private bool CanOpenMeetingMgr()
        {
            return true;
        }

        public ICommand OpenMeetingMgr
        {
            get
            {
                return new RelayCommand(() =>
                {
                    openMeetingMgrExecute();
                }
                , () =>
                {
                    return CanOpenMeetingMgr();
                });
            }
        }

        /// <summary>
        /// Clears the error flag first so a later failure can raise its popup again, because
        /// PasswordError acts only on change. An empty password sends no request.
        /// </summary>
        private void validatePasswordExecute()
        {
            PasswordError = false;
            if (Password.Length > 0)
            {
                // Validates against UserNumber, which onValidatPassword set for the callee; the
                // result comes back through onPasswordResult.
                NemoServiceFactory.getNemoService().restValidateCalleePassword(UserNumber, Password);
            }
        }

        private Boolean CanValidatePassword()
        {
            return true;
        }

        public ICommand ValidatePassword
        {
            get
            {
                return new RelayCommand(() =>
                {
                    validatePasswordExecute();
                }
                , () =>
                {
                    return CanValidatePassword();
                });
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<AppInfoManagedWrapped> appList = new System.Collections.ObjectModel.ObservableCollection<AppInfoManagedWrapped>();

        /// <summary>
        /// Its setter does not raise a change, so views see only the collection's own item
        /// notifications, not a replaced list.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<AppInfoManagedWrapped> AppList
        {
            get
            {
                return appList;
            }
            set
            {
                appList = value;
            }
        }

        /// <summary>
        /// Last category chosen for sharing, or -1 before any choice. Application sharing uses it
        /// to decide between switching the shared window and starting a new stream.
        /// </summary>
        public int curCategory = -1;
        private AppInfoManagedWrapped shareAppSelectedItem;

        /// <summary>
        /// 选中共享应用
        /// </summary>
        public AppInfoManagedWrapped ShareAppSelectedItem
        {
            get
            {
                return shareAppSelectedItem;
            }
            set
            {
                // The field is updated even for null, but a null selection leaves AppUIState's
                // previous selection in place.
                shareAppSelectedItem = value;
                if (value == null)
                {
                    return;
                }
                // AppUIState gets its own object with the fields copied, so it does not hold the
                // list item itself; IsVisible is not carried over.
                AppUIState.getIntance().ShareAppSelectedItem = new AppInfoManagedWrapped()
                {
                    AppName = shareAppSelectedItem.AppName,
                    category = shareAppSelectedItem.category,
                    categeryDescription = shareAppSelectedItem.categeryDescription,
                    HAppMainWnd = shareAppSelectedItem.HAppMainWnd,
                    monitorRect = shareAppSelectedItem.monitorRect,
                    Thumbnail = shareAppSelectedItem.Thumbnail
                };
            }
        }

        /// <summary>
        /// Starts transparent; it is switched to the capture colour only when screen sharing is
        /// chosen.
        /// </summary>
        private System.Windows.Media.Brush contentSendBorderBrush = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#00ffffff"));
        private ICommand selectAppToShare;

        /// <summary>
        /// The command is created once and cached; it runs Action_SelectAppToShare with the current
        /// ShareAppSelectedItem.
        /// </summary>
        public ICommand SelectAppToShare
        {
            get
            {
                return selectAppToShare
                    ?? (selectAppToShare = new RelayCommand(
                    () =>
                    {
                        Action_SelectAppToShare();
                    }));
            }
        }

        /// <summary>
        /// Acts on the chosen share source. Screen sharing sets the capture area and starts a
        /// stream if pre-play allows. Whiteboard stops any screen or app stream or media window
        /// first. Camera opens its settings dialog, file opens the media picker, and app sharing
        /// either switches the target window or starts a stream. The share window is closed at the
        /// end, except when the camera dialog is cancelled, which returns early.
        /// </summary>
        public void Action_SelectAppToShare()
        {
            // Without a call or a selection, nothing is shared and the share window is simply
            // closed.
            if (-1 == AppUIState.getIntance().CallIndex || ShareAppSelectedItem == null)
            {
                AppUIState.getIntance().CloseShareContentWindow();
                return;
            }
            WinXYSDK.DualStreamModeManaged mode = WinXYSDK.DualStreamModeManaged.eModeManagedShareContent; /*共有コンテンツのみ*/
            // Loopback audio is added to the content stream only when content audio is enabled in
            // AppUIState.
            if (AppUIState.getIntance().EnableContentAudio) mode = WinXYSDK.DualStreamModeManaged.eModeManagedShareContentAndAudio; /*Loopback音声付き*/
            switch (ShareAppSelectedItem.category)
            {
                case ConfAppCategory.PLUGIN_SCREENSHARING:
                    // The pre-play result decides only whether the stream starts; the rectangle,
                    // sharing type and border are set regardless.
                    bool canStartScreen = NemoClient.AppUIState.getIntance().PrePlayDualStream(UIDualStreamSharingType.Screen);
                    (AppUIState.getIntance().CaptureContentWindow.FindName("uc_toolbar") as NemoClient.Controls.UserControl.ToolBarUC).DisplayAnotation(true);
                    curCategory = ConfAppCategory.PLUGIN_SCREENSHARING;

                    // The chosen monitor rectangle is stored in DataManager and then used for both
                    // the content window location and the capture area.
                    DataManager.GetInstance().Rect = ShareAppSelectedItem.monitorRect;
                    AppUIState.getIntance().setContentSharingScreen(ShareAppSelectedItem.AppName);
                    AppUIState.getIntance().SetContentWindowsLocation(DataManager.GetInstance().Rect);
                    NemoServiceFactory.getNemoService().setSeleteScreenRect(DataManager.GetInstance().Rect);
                    AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.Screen;
                    ContentSendBorderBrush = Brush_capture;
                    if (canStartScreen)
                        NemoServiceFactory.getNemoService().dualStreamStart(AppUIState.getIntance().CallIndex, mode, WinXYSDK.DualStreamTypeManaged.eDualStreamTypeContent);
                    break;
                case ConfAppCategory.PLUGIN_WHITEBOARD:
                    // Any running screen or app capture is stopped, and any media sharing window
                    // closed, before the whiteboard starts, so only one content source stays
                    // active.
                    if ((AppUIState.getIntance().UIDualStreamSharingType == UIDualStreamSharingType.Screen)
                        || (AppUIState.getIntance().UIDualStreamSharingType == UIDualStreamSharingType.App))
                    {
                        NemoServiceFactory.getNemoService().stopScreenCapture();
                        NemoServiceFactory.getNemoService().dualStreamStop(AppUIState.getIntance().CallIndex,
                                            AppUIState.getIntance().DualStreamMode, WinXYSDK.DualStreamTypeManaged.eDualStreamTypeContent);
                    }
                    if ((AppUIState.getIntance().UIDualStreamSharingType == UIDualStreamSharingType.MediaLocal)
                        || (AppUIState.getIntance().UIDualStreamSharingType == UIDualStreamSharingType.MediaUrl))
                    {
                        AppUIState.getIntance().CloseShareMediaWindow();
                    }
                    AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.NONE;
                    ContentSendBorderBrush = Brush_transparent;
                    curCategory = ConfAppCategory.PLUGIN_WHITEBOARD;
                    NemoServiceFactory.getNemoService().startWhiteboard(AppUIState.getIntance().CallIndex, "whiteboard");
                    break;
                case ConfAppCategory.PLUGIN_CAMERASHARING:
                    // The camera settings dialog's result decides the outcome; a false result
                    // returns before the share window is closed.
                    if (!AppUIState.getIntance().OpenSharingCameraSettingWindow().Value)
                    {
                        return;
                    }
                    ContentSendBorderBrush = Brush_transparent;
                    curCategory = ConfAppCategory.PLUGIN_CAMERASHARING;
                    break;
                case ConfAppCategory.PLUGIN_FILESHARING:
                    curCategory = ConfAppCategory.PLUGIN_FILESHARING;
                    // The file branch leaves the border, stream start and error hint to
                    // OpenMediaFile.
                    OpenMediaFile();
                    break;
                case ConfAppCategory.PLUGIN_APPLICATIONSHARING:
                    ContentSendBorderBrush = Brush_transparent;
                    bool canStartApp = NemoClient.AppUIState.getIntance().PrePlayDualStream(UIDualStreamSharingType.App);
                    AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.App;
                    // If app or screen sharing is already the current category, the running stream
                    // is redirected. The target window is restored if minimised, brought to the
                    // top and handed to the service, without starting a new stream.
                    if (curCategory == ConfAppCategory.PLUGIN_APPLICATIONSHARING || curCategory == ConfAppCategory.PLUGIN_SCREENSHARING)
                    {
                        if (View.Win32.IsIconic(ShareAppSelectedItem.HAppMainWnd))
                        {
                            View.Win32.ShowWindow(ShareAppSelectedItem.HAppMainWnd, View.Win32.SW_RESTORE);
                        }
                        View.Win32.BringWindowToTop(ShareAppSelectedItem.HAppMainWnd);
                        ContentSendBorderBrush = Brush_transparent;
                        NemoServiceFactory.getNemoService().SelectAppWindowToShare(ShareAppSelectedItem.HAppMainWnd);
                    }
                    else
                    {
                        curCategory = ConfAppCategory.PLUGIN_APPLICATIONSHARING;
                        NemoServiceFactory.getNemoService().dualStreamStart(AppUIState.getIntance().CallIndex, mode, WinXYSDK.DualStreamTypeManaged.eDualStreamTypeContent);
                    }
                    break;
                default:
                    break;
            }
            AppUIState.getIntance().CloseShareContentWindow();
        }

        /// <summary>
        /// CaptureContentWindow 에서 Border에 대한 색상을 분류합니다.
        /// </summary>
        public System.Windows.Media.Brush ContentSendBorderBrush
        {
            get
            {
                return contentSendBorderBrush;
            }
            set
            {
                contentSendBorderBrush = value;
                RaisePropertyChanged("ContentSendBorderBrush");
            }
        }

        /// <summary>
        /// Lets the user pick one or more media files and starts media sharing for the first one.
        /// Any screen or app capture is stopped first. The selection is stored as a playlist in
        /// DataManager, with the first entry marked "playing", and the mode comes from
        /// SetDualStreamMode. A cancelled dialog changes nothing, and a rejected file shows the
        /// out-of-range hint instead of starting.
        /// </summary>
        private void OpenMediaFile()
        {
            WinXYSDK.DualStreamModeManaged mode = WinXYSDK.DualStreamModeManaged.eModeManagedShareContentAndAudio; /*Loopback音声付き*/
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Multiselect = true;
            // The first filter lists media extensions and the second allows all files; FilterIndex
            // is 1-based, so the media filter is the default.
            dlg.Filter = "Media Files(*.wmv,*.mp4,*.mpeg,*.avi,*.mov,*.rmvb,*.mkv,*.3gp,*.mp3,*.wav,*.wma)|*.wmv;*.mp4;*.mpeg;*.avi;*.mov;*.rmvb;*.mkv;*.3gp;*.mp3;*.wav;*.wma|All Files(*.*)|*.*";
            dlg.FilterIndex = 1;
            if (dlg.ShowDialog() == true)
            {
                ContentSendBorderBrush = Brush_transparent;
                AppUIState.getIntance().CloseContentSendWindow();
                if ((AppUIState.getIntance().UIDualStreamSharingType == UIDualStreamSharingType.Screen)
                        || (AppUIState.getIntance().UIDualStreamSharingType == UIDualStreamSharingType.App))
                {
                    // Screen capture is stopped only when a call index exists, even though the
                    // sharing type is switched to local media below in every case.
                    if (-1 != AppUIState.getIntance().CallIndex)
                    {
                        NemoServiceFactory.getNemoService().stopScreenCapture();
                    }
                }
                ObservableCollection<DataManager.MediaFileInfo> mediaFiles = new ObservableCollection<DataManager.MediaFileInfo>();
                // SafeFileNames and FileNames are parallel arrays in the same order, so index i
                // pairs a short name with its full path.
                for (int i = 0; i < dlg.SafeFileNames.Length; i++)
                {
                    DataManager.MediaFileInfo mediaFile = new DataManager.MediaFileInfo();
                    mediaFile.mSafeFileName = dlg.SafeFileNames[i];
                    mediaFile.mFilePath = dlg.FileNames[i];
                    mediaFile.CurPlaying = "";
                    if (i == 0)
                    {
                        mediaFile.CurPlaying = "playing";
                    }
                    mediaFiles.Add(mediaFile);
                }
                DataManager.GetInstance().MediaFilePlayList = mediaFiles;
                // mediaFiles[0] always exists here because ShowDialog returned true, so at least one
                // file was chosen.
                AppUIState.getIntance().MediaSharingFileName = mediaFiles[0].mSafeFileName;
                AppUIState.getIntance().MediaSharingFilePath = mediaFiles[0].mFilePath;
                // The sharing type changes to local media before the mode check, so it stays
                // MediaLocal even when the file is rejected.
                AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.MediaLocal;

                //파일 형식에 따라 모드를 결정
                if (SetDualStreamMode(dlg.FileName))
                {
                    // The stream uses the mode SetDualStreamMode has just stored in AppUIState and
                    // opens as a media stream rather than a content stream.
                    NemoServiceFactory.getNemoService().dualStreamStart(AppUIState.getIntance().CallIndex
                           ,AppUIState.getIntance().DualStreamMode
                           ,WinXYSDK.DualStreamTypeManaged.eDualStreamTypeMedia);
                }
                else
                {
                    HintMessageShow("MEDIA_SHARING_VIDEO_OUTOFRANGE", MsgIncallShowState.MsgIncallShow);
                    return;
                }
            }
        }
        //当预先播放文件：：공유할 파일을 미리 재생：：경우 모드설정을 결정한다
        private bool SetDualStreamMode(string fileName)
        {
            WinXYSDK.MediaFileInfoManaged file = VellaLix.Service.NemoServiceFactory.getNemoService().getMediaFileType(fileName);
            // Both limits must be exceeded: 2560x1440 is rejected, while 2560x1080 and 1920x1200
            // pass.
            if ((file.width > 1920) && (file.height > 1080))
            {
                log.Error("sharing media file resulution large than 1080p, height: " + file.height + " width: " + file.width);
                return false;
            }
            WinXYSDK.DualStreamModeManaged mode = WinXYSDK.DualStreamModeManaged.eModeManagedShareContentAndAudio;
            // Audio files share as AV, AV files with content and audio, AVAudio files as content
            // only, and AVNA files as AVNA; any other type keeps content and audio.
            switch (file.type)
            {
                case WinXYSDK.MediaFileTypeManaged.eManagedMediaFileTypeAudio:
                    mode = WinXYSDK.DualStreamModeManaged.eModeManagedShareAV;
                    break;
                case WinXYSDK.MediaFileTypeManaged.eManagedMediaFileTypeAV:
                    mode = WinXYSDK.DualStreamModeManaged.eModeManagedShareContentAndAudio;
                    break;
                case WinXYSDK.MediaFileTypeManaged.eManagedMediaFileTypeAVAudio:
                    mode = WinXYSDK.DualStreamModeManaged.eModeManagedShareContent;
                    break;
                case WinXYSDK.MediaFileTypeManaged.eManagedMediaFileTypeAVNA:
                    mode = WinXYSDK.DualStreamModeManaged.eModeManagedShareAVNA;
                    break;
            }
            AppUIState.getIntance().DualStreamMode = mode;

            return true;
        }

        /// <summary>
        /// Length of the toolbar show and hide animations, in milliseconds.
        /// </summary>
        static readonly double DURATION = 1000;
        /// <summary>
        /// Animates the "ContentToolBar" row of mWindow from 0 to 56 high over one second; mWindow
        /// must be set and must contain that row.
        /// </summary>
        public void ShowToolBarWithAnimation()
        {
            NemoClient.Controls.Animation.GridLengthAnimation gridLengthAnimation =
                                       new NemoClient.Controls.Animation.GridLengthAnimation();
            gridLengthAnimation.Duration = TimeSpan.FromMilliseconds(DURATION);
            gridLengthAnimation.From = new GridLength(0);
            gridLengthAnimation.To = new GridLength(56);

            (mWindow.FindName("ContentToolBar") as RowDefinition).BeginAnimation(RowDefinition.HeightProperty, gridLengthAnimation);
        }

        /// <summary>
        /// Reverse of ShowToolBarWithAnimation: shrinks the same row from 56 to 0 over the same
        /// duration.
        /// </summary>
        public void HideToolBarWithAnimation()
        {
            NemoClient.Controls.Animation.GridLengthAnimation gridLengthAnimation =
                                       new NemoClient.Controls.Animation.GridLengthAnimation();
            gridLengthAnimation.Duration = TimeSpan.FromMilliseconds(DURATION);
            gridLengthAnimation.From = new GridLength(56);
            gridLengthAnimation.To = new GridLength(0);

            (mWindow.FindName("ContentToolBar") as RowDefinition).BeginAnimation(RowDefinition.HeightProperty, gridLengthAnimation);
        }

        /// <summary>
        /// Shared logger for all instances, named after this class.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(ContentRecvViewModel).Name);
    }
}
