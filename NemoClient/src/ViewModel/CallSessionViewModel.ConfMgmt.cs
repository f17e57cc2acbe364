/*
 * Handles conference-management and call-session events for the in-call window and keeps its bound
 * buttons, FECC (camera control) flags and layout in step. onConfMgmtStateChanged takes each host
 * update. It moves chairman mode, FECC, the parallel-session flag, mute/hand-raise buttons and mic
 * mute into the AppUIState, DataManager and ViewModelLocator singletons. It then refreshes the
 * layout, record buttons and conference state. onValidatPassword and onPasswordResult run the
 * password step before dialing the stored call URL. The rest toggles toolbar, sharing, camera and
 * record controls, hooks the window procedure and exposes resize commands.
 */
using log4net;
using NemoClient.Controls.Animation;
using NemoClient.Locator;
using NemoClient.View;
using NemoClient.View.Utils;
using VellaLix.Service;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using WinXYSDK;

namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Named after the window type, so these entries share the window's logger;
        /// conference-management traces go to the separate "ConfMgrLog" logger below.
        /// </summary>
        static log4net.ILog log = log4net.LogManager.GetLogger(typeof(CallSessionWindow).Name);
        static log4net.ILog mConfMgrLog = log4net.LogManager.GetLogger("ConfMgrLog");
        private static readonly int mAvatar_Height_Width = 72;
        private static readonly int FAILURE_CLEAN_INTERVAL = 5000;  // 5s失败清理
        private static readonly int MSG_INCALL_CLEAN_INTERVAL = 6000;
        private static readonly int DEFAULT_CONTENT_TYEP = 0;
        private static readonly int DEFAULT_CLIENT_ID = 0;

        // data bind
        #region

        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            // Stored before the null check, so a null update also clears mConfInfo;
            // AdjustRecordBtnVisibility reads it only behind a null guard.
            mConfInfo = info;

            if (info == null)
            {
                log.Error("onConfMgmtStateChanged info is null");
                return;
            }
            mConfMgrLog.Info("onConfMgmtStateChanged isChairmanMode: "+ info.isChairmanMode + 
                " muteIsDisabled: " + info.muteIsDisabled + 
                " chaimanUri :"+ info.chairmanUri +
                " isContenRecv"+ mIsContentRecv+
                "feccIsDisabled"+ info.feccIsDisabled +
                "recordIsDisabled" + info.recordIsDisabled +
                "whiteboardIsDisabled"+ info.whiteboardIsDisabled +
                "layoutMode"+ info.layoutMode +
                " operation: " + (info.operation != null ? info.operation : "null") +
                " contentIsDisabled: " + info.contentIsDisabled
                );
            // Chairman handling needs a non-empty chairman URI and no incoming content. While
            // content is being received, the else branch runs and clears chairman state even when
            // info.isChairmanMode is true.
            if (info.isChairmanMode && info.chairmanUri != null && info.chairmanUri.Length > 0 && !mIsContentRecv)
            {
                AppUIState.getIntance().IsChairmanMode = true;
                AppUIState.getIntance().ChairmanPID = info.chairmanUri;
                // The match is ordinal and case-sensitive: a chairman URI containing DESK, APP or
                // SOFT disables camera control, and any other URI enables it before the TVBOX
                // check.
                if(info.chairmanUri.Contains("DESK") || info.chairmanUri.Contains("APP") || info.chairmanUri.Contains("SOFT"))
                {
                    ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;
                }
                else
                {
                    ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;
                    // 主会场为TVbox时，feccOri == 0不能响应按钮


                    if (info.chairmanUri.Contains("TVBOX") && AppUIState.getIntance().LayoutInfo != null)
                    {
                        // Looks up the layout entry whose remoteID equals the chairman URI. Camera
                        // control is turned off only if that entry exists and its feccOri is 0;
                        // with no entry it stays enabled.
                        var chariLayoutinfo = AppUIState.getIntance().LayoutInfo.layoutInfos.ToList().Find(item => { return item.remoteID == info.chairmanUri; });
                        if(chariLayoutinfo!=null && chariLayoutinfo.feccOri == 0)
                        {
                            ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;
                        }
                    }
                }

                mConfMgrLog.Info("is chairman mode , disable switchlayoutmode.");
                // Gallery mode is switched off. LayoutModeChanged then clears forced-stream state
                // and re-requests streams for the chairman layout.
                DataManager.GetInstance().IsLayoutIsGalleryMode = false;
                LayoutModeChanged();
            }
            else  //非主会场
            {
                AppUIState.getIntance().IsChairmanMode = false;
                AppUIState.getIntance().ChairmanPID = string.Empty;
                // Leaving chairman mode restores the layout-switch button and empties ChairmanPID,
                // so later checks of IsChairmanMode see false.
                EnableSwitchLayoutModeBtn();
            }

            // This runs after the chairman block. The host's feccIsDisabled flag turns camera
            // control off; otherwise it is turned on, except in chairman mode, where the
            // DESK/APP/SOFT and TVBOX results above stay.
            if (info.feccIsDisabled)
            {
                AppUIState.getIntance().IsConfMgrEnableFecc = false;
                ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false; ///禁用
                // The FECC window is closed only when its IsEnabled is true.
                if (AppUIState.getIntance().FECCWindow.IsEnabled)
                {
                    AppUIState.getIntance().FECCWindow.Close();
                }
            }
            else
            {
                AppUIState.getIntance().IsConfMgrEnableFecc = true;
                if (!AppUIState.getIntance().IsChairmanMode)
                {
                    ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;
                }
            }

            // Recomputed on every update. ChairmanUri is emptied first and filled only when a
            // chairman exists whose URI differs from this device's provisioned URI. Unlike the
            // block above, this test ignores mIsContentRecv.
            bool isLocalParallel = false;
            DataManager.GetInstance().ChairmanUri = "";
            if ((info.isChairmanMode && info.chairmanUri != null
                && info.chairmanUri.Length > 0 && info.chairmanUri != NemoServiceFactory.getNemoService().restGetProvision().uri))
            {
                isLocalParallel = true;
                DataManager.GetInstance().ChairmanUri = info.chairmanUri;
            }
            // Acts only when the flag changes. The chairman-mode hint is shown only on entering,
            // and only outside content receive and content-send layouts. mForceId -1 drops any
            // forced stream before UpdateRequiredStream asks for streams again.
            if (DataManager.GetInstance().IsLocalParallelSession != isLocalParallel)
            {
                if (isLocalParallel && !mIsContentRecv && !mIsContentSendLayout)
                {
                    HintMessageShow("chairmanMode", MsgIncallShowState.MsgIncallShow);
                }
                DataManager.GetInstance().IsLocalParallelSession = isLocalParallel;
                mCustomLayoutMgr.mForceId = -1;
                mCustomLayoutMgr.UpdateRequiredStream();
            }
            
            if (!info.isChairmanMode)
            {
                // Outside chairman mode, hand-raise buttons are hidden and the mute buttons and
                // mic follow the local mAudioMuteState. The mic mute is applied only when there is
                // an active call session.
                EndSpeakerBtn.Visibility = Visibility.Collapsed;
                HandsDownBtn.Visibility = Visibility.Collapsed;
                HandsUpBtn.Visibility = Visibility.Collapsed;

                if (mAudioMuteState)
                {
                    Mute.Visibility = Visibility.Collapsed;
                    UnMute.Visibility = Visibility.Visible;
                    if (DataManager.GetInstance().ActiveCallSession != null)
                    {
                        NemoServiceFactory.getNemoService().SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, true);
                    }
                }
                else
                {
                    Mute.Visibility = Visibility.Visible;
                    UnMute.Visibility = Visibility.Collapsed;
                    if (DataManager.GetInstance().ActiveCallSession != null)
                    {
                        NemoServiceFactory.getNemoService().SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, false);
                    }
                }
                // The sharing limit is lifted. The sharing button comes back only when nothing is
                // being shared; EnableSharingStatus re-enables it later otherwise.
                mLimitSharing = false;
                if (!mIsSharing)
                     EnableSharingBtn();

            }

            bool isMute =false;
            // Desired mute comes from the host operation: "mute" or "forcemute" gives true and
            // "unmute" gives false. Null or any other text keeps the current local
            // mAudioMuteState, so the branches below keep the present state.
            if (info.operation!=null && (info.operation.Equals("mute") || info.operation.Equals("forcemute")))
            {
                isMute = true;
            }else if (info.operation != null && info.operation.Equals("unmute"))
            {
                isMute = false;
            }
            else
            {
                if (mAudioMuteState)
                    isMute = true;
                else
                    isMute = false;
            }
            //mute
            if (info.isChairmanMode && info.muteIsDisabled)
            {
                // With mute disabled in chairman mode, both mic buttons are hidden and hand
                // buttons replace them. A muted user gets HandsUp and an unmuted one gets
                // EndSpeaker.
                Mute.Visibility = Visibility.Collapsed;
                UnMute.Visibility = Visibility.Collapsed;

                if (isMute)
                {
                    EndSpeakerBtn.Visibility = Visibility.Collapsed;
                    HandsDownBtn.Visibility = Visibility.Collapsed;
                    HandsUpBtn.Visibility = Visibility.Visible;

                    // The hint and state change fire only when the host changes the state, while
                    // SetMicMute is reapplied on every update. Example: mAudioMuteState false with
                    // operation "forcemute" sets true, shows "forceMuteByAdmin" and mutes the
                    // active call.
                    if (mAudioMuteState != isMute)
                    {
                        mAudioMuteState = true;
                        HintMessageShow("forceMuteByAdmin", MsgIncallShowState.MsgIncallShow);
                    }
                    if (DataManager.GetInstance().ActiveCallSession != null)
                    {
                        NemoServiceFactory.getNemoService().SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, true);
                    }
                }
                else
                {
                    EndSpeakerBtn.Visibility = Visibility.Visible;
                    HandsDownBtn.Visibility = Visibility.Collapsed;
                    HandsUpBtn.Visibility = Visibility.Collapsed;
                    if (mAudioMuteState != isMute)
                    {
                        mAudioMuteState = false;
                        HintMessageShow("handsUpResponse", MsgIncallShowState.MsgIncallShow);
                    }
                    if (DataManager.GetInstance().ActiveCallSession != null)
                    {
                        NemoServiceFactory.getNemoService().SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, false);
                    }
                }
            }
            else
            {
                // In ordinary mode the hand buttons are hidden and the Mute/UnMute pair shows the
                // resulting state.
                EndSpeakerBtn.Visibility = Visibility.Collapsed;
                HandsDownBtn.Visibility = Visibility.Collapsed;
                HandsUpBtn.Visibility = Visibility.Collapsed;

                if (isMute)
                {
                    Mute.Visibility = Visibility.Collapsed;
                    UnMute.Visibility = Visibility.Visible;
                    // Example: local state true with operation "unmute" takes the else branch
                    // below, sets false, shows "unMuteByAdmin" and unmutes. The same operation
                    // again changes nothing and shows no hint.
                    if (mAudioMuteState != isMute)
                    {
                        mAudioMuteState = true;
                        HintMessageShow("muteByAdmin", MsgIncallShowState.MsgIncallShow);
                    }
                    if (DataManager.GetInstance().ActiveCallSession != null)
                    {
                        NemoServiceFactory.getNemoService().SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, true);
                    }
                }
                else
                {

                    Mute.Visibility = Visibility.Visible;
                    UnMute.Visibility = Visibility.Collapsed;
                    if (mAudioMuteState != isMute)
                    {
                        mAudioMuteState = false;
                        HintMessageShow("unMuteByAdmin", MsgIncallShowState.MsgIncallShow);
                    }
                    if (DataManager.GetInstance().ActiveCallSession != null)
                    {
                        NemoServiceFactory.getNemoService().SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, false);
                    }
                }
            }

            // mMaxELemNum is set to -1 by LayoutModeChanged, so a layout reset earlier in this
            // update makes the camera layout redraw here.
            if (mMaxELemNum < 1)
                DrawCameraVideoLayout(false);

            // Must follow the mConfInfo assignment, because the record buttons read
            // mConfInfo.recordIsDisabled.
            AdjustRecordBtnVisibility();
            UpdateConfMgrState();
        }

        //callUrl is the real call url of this callee
        /// <summary>
        /// target.DisplayName可能包含&amp;和@
        /// </summary>
        /// <param name="target"></param>
        /// <param name="callUrl"></param>
        public void onValidatPassword(DeviceInfo target, string callUrl)
        {
            // The callee's DisplayName can hold '&' and '@', so it goes through CheckSchemeTopic
            // before being formatted into the title as "Name(Number)".
            log.Info("onValidatPassword " + target.Number+"callUrl: "+ callUrl);
            // Kept so that onPasswordResult can dial this URL once the password is accepted.
            mCallUrl = callUrl;
            UserNumber = target.Number;
            Title = string.Format("{0}({1})", CheckSchemeTopic(target.DisplayName), target.Number);
            DeviceType = target.Type;
            State = CallSessionState.eCallRequirePassword;  // must at the end
            // A password carried in from a scheme call, or else from the meeting list's link
            // (ScheduledEvent), is checked right away, without asking the user.
            if (AppUIState.getIntance().SchemeCallHasPwd || !string.IsNullOrEmpty(AppUIState.getIntance().ScheduledEvent.password))
            {
                // A non-empty scheme password wins; otherwise the meeting-list password is used.
                // If SchemeCallHasPwd is set but both passwords are empty, validation still runs
                // with an empty password.
                Password = string.IsNullOrEmpty(AppUIState.getIntance().SchemeCallPwd) ? AppUIState.getIntance().ScheduledEvent.password : AppUIState.getIntance().SchemeCallPwd;
                ValidateCalleePassword();
            }
            else
            {
                // Clears any earlier entry so that the user starts with an empty password field.
                Password = string.Empty;
            }
        }

        public bool onPasswordResult(bool succeed)
        {
            // Returns true while the session should keep going: after success, or after a failure
            // short of the third. Returns false on the third consecutive failure.
            log.Info("onPasswordResult " + succeed);
            if (succeed)
            {
                String liveid = "";
                // The live id is passed only in NemoLive mode; every other mode dials with an
                // empty live id.
                if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive) {
                    liveid = AppUIState.getIntance().NemoLiveId;
                }
                AppUIState.getIntance().MakeCall(mCallUrl, CallModeManaged.CALL_MODE_NEMO, "", liveid, "", "");
                ShowToolBar();
                State = CallSessionState.eCalling;
                return true;
            }
            else
            {
                Password = string.Empty;
                State = CallSessionState.eCallRequirePassword;
                // Example: failures one and two set PasswordError and return true; the third
                // returns false and resets the counter to 0, so another attempt starts a fresh
                // count of three.
                mPasswordRetryCount++;
                if (mPasswordRetryCount >= 3)
                {
                    mPasswordRetryCount = 0;
                    return false;
                }
                else
                {
                    PasswordError = true;
                    return true;
                }
            }
        }

        public void StartTimer()
        {
            // Only starts the in-call timer; StopTimer stops it and resets the shown text to
            // 00:00:00.
            mIncallTimer.Start();
        }

        public void ShowToolBar()
        {
            // Shows or hides the toolbar at once, with no animation, unlike the pair below.
            callSessionGToolBar.Visibility = Visibility.Visible;
        }
        public void HideToolBar()
        {
            callSessionGToolBar.Visibility = Visibility.Collapsed;
        }
        public void ShowToolBarWithAnimation()
        {

            // Animates the bottom row's height from 0 to 56 over DURATION milliseconds. The
            // null-conditional call skips this when the grid is not yet set.
            var animation = new GridLengthAnimation()
            {
                Duration = TimeSpan.FromMilliseconds(DURATION),
                From = new GridLength(0),
                To = new GridLength(56),
            };

            layoutBootomGrid?.BeginAnimation(RowDefinition.HeightProperty, animation);
        }

        public void HideToolBarWithAnimation()
        {

            // The reverse of the show animation: the row height goes from 56 to 0 over the same
            // duration.
            var animation = new GridLengthAnimation()
            {
                Duration = TimeSpan.FromMilliseconds(DURATION),
                From = new GridLength(56),
                To = new GridLength(0),
            };

            layoutBootomGrid?.BeginAnimation(RowDefinition.HeightProperty, animation);
        }

        public void DualStreamNobandwidthHint()
        {
            // The message text is read from application resources, so it follows the loaded
            // language dictionary, and is popped up over srcWin.
            string text = (string)Application.Current.FindResource("DUAL_STREAM_STATE_NOBANDWIDTH");
            AppUIState.getIntance().popupNotify(text, srcWin, 224, 3000, null, 14, 0.8, false);
        }
        public void MinimizeWindow()
        {
            WindowState = WindowState.Minimized;
        }
        public void NormalWindow()
        {
            // Acts only on a minimized window: the top bar height is put back to 30 before the
            // window is restored.
            if (WindowState == WindowState.Minimized)
            {
                windowTopBar.Height = new GridLength(30);
                WindowState = WindowState.Normal;
            }

        }

        public void SetContentSendLayout(bool isContentSend)
        {
            // Returns early when the layout is already in the wanted state, so repeated calls
            // neither resize the window nor rebuild the layout.
            if (mIsContentSendLayout == isContentSend)
            {
                return;
            }

            mIsContentSendLayout = isContentSend;
            NormalWindow();
            // On each switch the window is restored and set to the minimum width and height from
            // resources. Layout switching is disabled while content is sent.
            Width = (double)Application.Current.FindResource("minCallSessionWindowWidth");
            Height = (double)Application.Current.FindResource("minCallSessionWindowHeight");
            if (mIsContentSendLayout)
                DisableSwitchLayoutModeBtn();
            else
                EnableSwitchLayoutModeBtn();

            LayoutModeChanged();
        }

        public void LayoutModeChanged()
        {
            // The -1 marks the element count as unknown, and onConfMgmtStateChanged redraws on it.
            // The force fields are cleared so no participant stays forced into the new layout.
            mMaxELemNum = -1;
            AppUIState.getIntance().ForceID = -1;
            AppUIState.getIntance().ForceOri = 0;
            AppUIState.getIntance().ForceLayoutIsVideoMute = false;
            // The FECC window's device capability is refreshed because the forced participant was
            // just cleared.
            AppUIState.getIntance().FECCWindow.updatePidDevCapability();

            InitReflashMark();
            mBCleanAll = false;
            InitLayoutInfo();
            // The stream request comes last, once marks and layout info are rebuilt, so it uses
            // the new layout.
            mCustomLayoutMgr.UpdateRequiredStream();
        }

        public void SetWindowEnableStatus(bool isEnable)
        {
            IsEnabled = isEnable;
        }

        public void EnableSharingStatus()
        {
            // Sharing has ended: the window is enabled again. The sharing button comes back only
            // when onConfMgmtStateChanged has not set mLimitSharing.
            IsEnabled = true;
            mIsSharing = false;
            if (!mLimitSharing)
            {
                EnableSharingBtn();
            }
        }

        public void DisableSharingStatus()
        {
            // mIsSharing stops onConfMgmtStateChanged from re-enabling the sharing button while
            // sharing is on.
            mIsSharing = true;
            DisableSharingBtn();
        }
        public void EnableCameraBtn()
        {
            // The camera state is kept only through these visibilities: IsCameraOn reads
            // CloseCameraVisible, so these two methods decide what it returns.
            CloseCameraVisible = Visibility.Visible;
            disableCameraVisible = Visibility.Collapsed;
        }

        public void DisableCameraBtn()
        {
            CloseCameraVisible = Visibility.Collapsed;
            disableCameraVisible = Visibility.Visible;
        }

        public bool IsCameraOn()
        {
            return CloseCameraVisible == Visibility.Visible;
        }

        public void RecordControl(bool isStart)
        {
            // Remote or UI callers reach the same handlers as the start and stop record buttons.
            log.Info("---layout--- RecordControl isStart: " + isStart);
            if (isStart)
            {
                Action_StartRecordBtn_Click();
            }
            else
            {
                Action_StopRecordBtn_Click();
            }
        }

        public void HandsDown()
        {
            Action_HandsDownCmd();
        }

        /// <summary>
        /// recordIsDisabled的状态可直接将开始录制按钮置灰。
        /// </summary>
        private void AdjustRecordBtnVisibility()
        {
            // All four bound visibilities start collapsed, and the branches below then show a
            // button.
            StartRecordForbiddenBtnVisible = Visibility.Collapsed;
            StopRecordForbiddenBtnVisible = Visibility.Collapsed;
            StartRecordBtnVisible = Visibility.Collapsed;
            StopRecordBtnVisible = Visibility.Collapsed;

            // Without record permission, only the forbidden start button is shown, whatever the
            // conference settings.
            if (!mIsHasPermissionToRecord)
            {
                //权限问题被错误的禁用
                StartRecordForbiddenBtn.Visibility = Visibility.Visible;
            }
            else
            {
                // 开始录制的判断条件
                if (DeviceType == EDeviceType.EDTCloudMeetingRoom)
                {
                    /// 1.有权限（mIsHasPermissionToRecord）
                    /// 2.允许录制（recordIsDisabled==false）
                    /// 3.没有其他用户在录制（mIsOtherUserRecorded）
                    if (!mIsHasPermissionToRecord
                        || (mConfInfo != null && mConfInfo.recordIsDisabled)
                        || mIsOtherUserRecorded
                        )
                    {
                        //原逻辑
                        if (IsRecording)
                        {
                            // When recording becomes disallowed during a recording (host disabled
                            // it or another user records), the recording is stopped before the
                            // forbidden button appears.
                            Action_StopRecordBtn_Click();
                        }
                        StartRecordForbiddenBtn.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        if (!IsRecording)//没录制
                        {
                            StartRecordBtnVisible = Visibility.Visible;
                        }
                        else  //正在录制
                        {
                            StopRecordBtnVisible = Visibility.Visible;
                        }
                    }

                }
                else
                {
                    StartRecordForbiddenBtn.Visibility = Visibility.Visible;
                }

                // Logs each input and the resulting button visibilities, with "v" for visible and
                // "c" for collapsed.
                log.Info("AdjustRecordBtnVisibility : " +
                     string.Format("\r\n     mIsHasPermissionToRecord :{0}", mIsHasPermissionToRecord)       +
                     string.Format("\r\n     mIsOtherUserRecorded :{0}", mIsOtherUserRecorded)     +
                     string.Format("\r\n     conf-recordIsDisabled :{0}", mConfInfo?.recordIsDisabled)     +
                     string.Format("\r\n     mRecordTimer is running :{0}", mRecordTimer.IsEnabled) +
                    string.Format("\r\n     StartRecordForbiddenBtn :{0}", StartRecordForbiddenBtn.Visibility == Visibility.Visible ? "v" : "c") +
                    string.Format("\r\n     StartRecordBtn :{0} ", StartRecordBtnVisible == Visibility.Visible ? "v" : "c") +
                     string.Format("\r\n     StopRecordBtn  :{0}", StopRecordBtnVisible == Visibility.Visible ? "v" : "c")
                 );
            }
        }
        private void StopTimer()
        {
            mIncallTimer.Stop();
            tbTimer.Text = "00:00:00";
        }

        private void StopRecordTimer()
        {
            // The display is reset to the recording label plus 00:00 before both timers stop. The
            // timer panel is hidden only when the record tip setting is not collapsed.
            mTb_RecordTimer_Text = string.Format("{0} 00:00", recording);
            mRecordTimer.Stop();
            mRecordIconTimer.Stop();

            if (DataManager.GetInstance().ShowRecordTip == Visibility.Collapsed)
            {
            }
            else
                SpRecordTimerVisible = Visibility.Collapsed;
        }
        private void StartRecordTimer()
        {
            mTb_RecordTimer_Text = string.Format("{0} 00:00", recording);
            // When another user is recording, the label is shown without elapsed time, since this
            // client did not start the count.
            if (mIsOtherUserRecorded)
            {
                mTb_RecordTimer_Text = string.Format("{0}", recording);
            }
            // The counter restarts at 0 on each start, and the timer ticks count up from it.
            mRecordTimerCounter = 0;
            mRecordTimer.Start();
            mRecordIconTimer.Start();

            if (DataManager.GetInstance().ShowRecordTip == Visibility.Collapsed)
            {
            }
            else
                SpRecordTimerVisible = Visibility.Visible;
        }

        private void RequestStartRecord()
        {
            log.Info("-----------start recording");
            // Only sends the request; the record timer is not started here.
            NemoServiceFactory.getNemoService().requestStartRecording(AppUIState.getIntance().CallIndex, mRecordingUrl, false);
        }

        private void RequestStopRecord()
        {
            log.Info("---------- stop recroding");
            // The local timer stops before the stop request is sent, so the display resets even if
            // the request fails.
            StopRecordTimer();
            NemoServiceFactory.getNemoService().requestStopRecording(AppUIState.getIntance().CallIndex, mRecordingUrl);
        }
        private void DisableSwitchLayoutModeBtn()
        {
            // Each enable/disable pair sets the normal and forbidden variants to opposite
            // visibilities, so exactly one of the pair shows.
            SwitchLayoutModeBtnVisible = Visibility.Collapsed;
            SwitchLayoutModeForbiddenBtnVisible = Visibility.Visible;
        }
        private void EnableSwitchLayoutModeBtn()
        {
            SwitchLayoutModeBtnVisible = Visibility.Visible;
            SwitchLayoutModeForbiddenBtnVisible = Visibility.Collapsed;
        }

        private void DisableSharingBtn()
        {
            ContentForbiddenBtnVisible = Visibility.Visible;
            ContentNormalBtnVisible = Visibility.Collapsed;
        }
        private void EnableSharingBtn()
        {
            ContentForbiddenBtnVisible = Visibility.Collapsed;
            ContentNormalBtnVisible = Visibility.Visible;
        }
        public class LayoutElemArea
        {
            /// <summary>
            /// A grid placement: top-left cell plus row and column spans. Example: new
            /// LayoutElemArea(0, 1, 2, 1) is row 0, column 1, two rows tall and one column wide.
            /// </summary>
            public int row { get; set; }
            public int column { get; set; }

            public int rSpan { get; set; }
            public int cSpan { get; set; }

            public LayoutElemArea(int r, int c, int rs, int cs)
            {
                row = r;
                column = c;
                rSpan = rs;
                cSpan = cs;
            }
        }
        #endregion

        // end data bind

        #region

        public struct POINT
        {
            /// <summary>
            /// Sequential int fields so it marshals as a Win32 POINT inside MINMAXINFO.
            /// </summary>
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }
        }

        private enum MonitorOptions : uint
        {
            /// <summary>
            /// Flag values passed to Win32 MonitorFromWindow: no monitor, primary monitor, or
            /// nearest monitor when the window is on none.
            /// </summary>
            MONITOR_DEFAULTTONULL = 0x00000000,
            MONITOR_DEFAULTTOPRIMARY = 0x00000001,
            MONITOR_DEFAULTTONEAREST = 0x00000002
        }

        // http://msdn.microsoft.com/en-us/library/windows/desktop/dd145064(v=vs.85).aspx
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            /// <summary>
            /// Win32 GetMonitorInfo expects cbSize set to the structure's marshaled size, so it is
            /// filled in at construction.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));

            public RECT rcMonitor = new RECT();

            public RECT rcWork = new RECT();

            public int dwFlags = 0;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 0)]
        public struct RECT
        {
            /// <summary>
            /// Edges in Win32 order (left, top, right, bottom); width is Right minus Left.
            /// </summary>
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            /// <summary>
            /// Field order matches Win32 MINMAXINFO, which the system fills in for
            /// WM_GETMINMAXINFO; reordering would break the marshaling.
            /// </summary>
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        };

        private void AddWindowProcHook()
        {
            // Needs srcWin to already have a window handle; before that, HwndSource.FromHwnd
            // returns null and AddHook cannot run. WindowProc then sees every message for this
            // window.
            IntPtr windowHan = new WindowInteropHelper(srcWin).Handle;
            HwndSource source = HwndSource.FromHwnd(windowHan);
            source.AddHook(new HwndSourceHook(WindowProc));
        }

        public ICommand Resize
        {
            get
            {
                // Built once on first read and cached in the backing field, so bindings keep one
                // command instance.
                return resize ??
                    (resize = new GalaSoft.MvvmLight.Command.RelayCommand<System.Windows.Input.MouseButtonEventArgs>(Action_Resize));
            }
        }

        private void Action_Resize(System.Windows.Input.MouseButtonEventArgs e)
        {
            // The element that raised the mouse event tells mResizer which edge or corner to drag.
            mResizer.resizeWindow(e.Source);
        }

        public ICommand DisplayResizeCursor
        {
            get
            {
                // Cached like Resize; it hands the hovered element to mResizer so the cursor
                // matches that edge.
                return displayResizeCursor ??
                    (displayResizeCursor = new GalaSoft.MvvmLight.Command.RelayCommand<System.Windows.Input.MouseEventArgs>(
                            (e) =>
                            {
                                mResizer.displayResizeCursor(e.Source);
                            }));
            }
        }

        public ICommand ResetCursor
        {
            get
            {
                return resetCursor ??
                    (resetCursor = new GalaSoft.MvvmLight.Command.RelayCommand<System.Windows.Input.MouseEventArgs>(
                            (e) =>
                            {
                                mResizer.resetCursor();
                            }));
            }
        }
        public ObservableCollection<AppInfoManagedWrapped> AppList
        {
            get { return appList; }
            set
            {
                appList = value;
            }
        }

        public AppInfoManagedWrapped ShareAppSelectedItem
        {
            get
            {
                return this.shareAppSelectedItem;
            }
            set
            {
                // A null selection clears only the local field; AppUIState keeps its previous
                // copy.
                this.shareAppSelectedItem = value;
                if (value == null)
                    return;

                // AppUIState gets a new wrapper with six fields copied from the selection rather
                // than the list item itself, so replacing or editing the list entry leaves it
                // unchanged.
                AppUIState.getIntance().ShareAppSelectedItem = new AppInfoManagedWrapped()
                {
                    AppName = this.shareAppSelectedItem.AppName,
                    category = this.shareAppSelectedItem.category,
                    categeryDescription = this.shareAppSelectedItem.categeryDescription,
                    HAppMainWnd = this.shareAppSelectedItem.HAppMainWnd,
                    monitorRect = this.shareAppSelectedItem.monitorRect,
                    Thumbnail = this.shareAppSelectedItem.Thumbnail
                };
            }
        }
        #endregion
    }
}
