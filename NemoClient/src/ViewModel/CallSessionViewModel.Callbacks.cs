/*
 * Handles the call engine's and REST service's callbacks for one call window, turning each event
 * into view-model properties, toolbar visibility, timers and video-cell drawing. Most handlers
 * write shared state in the AppUIState and DataManager singletons, and other handlers read it back
 * later: ForceID, IsChairmanMode and IsLayoutIsGalleryMode drive the cell ordering in
 * onVideoLayoutChanged. Layout handling keeps mStreamInfo, mIsContentRecv and mMaxELemNum between
 * calls, and uses them to choose a full redraw or an incremental one. onCallConnected and
 * onCallUrlInfo send the record-permission request whose answer sets the flags that
 * onRestRecordAuthResult and the recording callbacks feed into AdjustRecordBtnVisibility.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using System.Xml.Serialization;
using VellaLix;
using VellaLix.Module.RestAPI;
using WinXYSDK;
using VellaLix.Module;
using NemoClient.View;
using VellaLix.Service;
using VellaLix.Utils.Common;
using NemoClient.Locator;
using System.Windows.Interop;
using log4net;
using System.Windows.Threading;
using NemoClient.View.Utils;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Threading;
using System.Net.NetworkInformation;
namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel : ViewModelBase
    {
        #region Call Backs

        /// <summary>
        /// Saves the new layout and works out whether far-end camera control is allowed. Unless the
        /// call is on hold, it then reorders layoutInfos in place so the cell that should be
        /// largest sits at index 0, and redraws either everything or only the largest cell.
        /// </summary>
        public void onVideoLayoutChanged(LayoutChangedInfoManaged info)
        {

            // A zero participant count leaves notifyTimer running. Any other count stops it.
            if (info.participantsCount != 0)
            {
                notifyTimer.Stop();
            }
            // layoutInfos is an array, so the swaps made later in this method also reorder the
            // array that AppUIState.LayoutInfo refers to.
            AppUIState.getIntance().LayoutInfo = info;
            if (info.layoutInfos.Length > 0)
            {


                // The MaxCell values come from index 0 before any reordering, so they describe the
                // engine's own first cell, not the cell this method later moves to the front.
                AppUIState.getIntance().MaxCell = (int)info.layoutInfos[0].participantId;
                AppUIState.getIntance().MaxCellOri = info.layoutInfos[0].feccOri;
                AppUIState.getIntance().MaxCellIsVideoMute = info.layoutInfos[0].isVideoMute;
                // A ForceID of 0 means no participant is forced. If the forced participant has no
                // cell, ForceLayoutIsVideoMute keeps its previous value.
                if (AppUIState.getIntance().ForceID != 0)
                {
                    SDKLayoutInfoManaged forceLayout = info.layoutInfos.ToList().Find(item => (int)item.participantId == AppUIState.getIntance().ForceID);
                    if (forceLayout != null)
                    {
                        AppUIState.getIntance().ForceLayoutIsVideoMute = forceLayout.isVideoMute;
                    }
                }
            }
            else
            {
                // -1 marks that there is no largest cell. MaxCellIsVideoMute is not reset here and
                // keeps its last value.
                AppUIState.getIntance().MaxCell = -1;
                AppUIState.getIntance().MaxCellOri = 0;
            }
            AppUIState.getIntance().FECCWindow.updatePidDevCapability();
            //当前占满
            if (mIsContentRecv && info.hasContent && info.showContent && info.hasVideoContent)
            {
                ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;

            }
            else
            {
                // Only without chairman mode, content and a forced participant is FECC recomputed.
                // In every other case IsFeccEnable keeps the value it had. Both count branches do
                // the same thing: FECC is on if any cell has a non-zero feccOri. For example,
                // three participants with one cell at feccOri 2 give true. A count of 0 changes
                // nothing.
                if (!AppUIState.getIntance().IsChairmanMode && (!info.hasContent && AppUIState.getIntance().ForceID <= 0))
                {
                    if (info.participantsCount > 1)
                    {
                        //分屏
                        ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;
                        foreach (var item in info.layoutInfos)
                        {
                            if (item.feccOri != 0)
                            {
                                ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;
                            }
                        }
                    }

                    if (info.participantsCount == 1)
                    {
                        //分屏
                        ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;
                        foreach (var item in info.layoutInfos)
                        {
                            if (item.feccOri != 0)
                            {
                                ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;
                            }
                        }
                    }

                }
            }
            
            // While on hold, the AppUIState fields above are still updated. No reordering or
            // drawing happens, and mStreamInfo keeps the previous layout.
            if (mIsOnholdState)
            {
                log.Info("---layout--- is onhold state ");
                return;
            }

            // An empty layout after a drawn one sets the element count to -1, which forces
            // InitLayoutInfo below to rebuild every cell.
            if (mMaxELemNum > 0)
            {
                if (info.layoutInfos.Length == 0)
                {
                    mMaxELemNum = -1;
                }
            }
            bool contentFlag = false;
            // Cleared first so a speaker from an earlier layout does not linger. Only the
            // active-speaker branch sets it again, so it stays null while ForceID is positive.
            DataManager.GetInstance().ActiveLayoutInfo = null;
            // For each cell the branches are tried in order: content, then forced participant,
            // then active speaker, then chairman. Swaps happen during the walk, so a later match
            // can displace an earlier one. The speaker and chairman branches check slot 0 for
            // content first. For example, if content sits at index 2 and the speaker at 3, content
            // moves to 0 and the speaker is left at 3.
            for (int i = 0; i < info.layoutInfos.Length; ++i)
            {
                if (info.layoutInfos[i].isContent)
                {
                    // A content cell already at index 0 needs no swap, but it still sets
                    // contentFlag.
                    if (i > 0)
                    {
                        SDKLayoutInfoManaged tmp = info.layoutInfos[i];
                        info.layoutInfos[i] = info.layoutInfos[0];
                        info.layoutInfos[0] = tmp;
                    }
                    contentFlag = true;
                }
                // 强制某个参会者为主画面
                else if (AppUIState.getIntance().ForceID > 0)
                {
                    // participantId is cast to long so it can be compared with ForceID.
                    if ((long)info.layoutInfos[i].participantId == AppUIState.getIntance().ForceID)
                    {
                        SDKLayoutInfoManaged tmp = info.layoutInfos[i];
                        info.layoutInfos[i] = info.layoutInfos[0];
                        info.layoutInfos[0] = tmp;
                    }
                }
                else if (info.layoutInfos[i].isActiveSpeaker && i >= 0)
                {
                    DataManager.GetInstance().ActiveLayoutInfo = info.layoutInfos[i];
                    // The speaker takes slot 0 only when slot 0 holds no content and gallery mode
                    // is off. In chairman mode it also stays put if slot 0 already holds the
                    // chairman, so the chairman keeps the main cell.
                    if (info.layoutInfos[0].isContent == false && DataManager.GetInstance().IsLayoutIsGalleryMode == false)
                    {
                        if (AppUIState.getIntance().IsChairmanMode == false ||
                            info.layoutInfos[0].remoteID != AppUIState.getIntance().ChairmanPID)
                        {
                            SDKLayoutInfoManaged tmp = info.layoutInfos[i];
                            info.layoutInfos[i] = info.layoutInfos[0];
                            info.layoutInfos[0] = tmp;
                        }
                    }

                }
                else if (AppUIState.getIntance().IsChairmanMode)
                {
                    // In chairman mode the chairman's cell is pulled to slot 0 under the same
                    // content and gallery conditions.
                    if (i > 0 && info.layoutInfos[i].remoteID == AppUIState.getIntance().ChairmanPID)
                    {
                        if (info.layoutInfos[0].isContent == false && DataManager.GetInstance().IsLayoutIsGalleryMode == false)
                        {
                            SDKLayoutInfoManaged tmp = info.layoutInfos[i];
                            info.layoutInfos[i] = info.layoutInfos[0];
                            info.layoutInfos[0] = tmp;
                        }
                    }
                }
            }

            // The analysis runs on the reordered array, so it sees the final main cell at index 0.
            AnalyzeLayoutChangedInfo(info);

            mPrevLayoutInfo = mStreamInfo;
            mStreamInfo = info;


            // A change in whether content is received rules out incremental drawing. The element
            // count is reset to -1, and when mBCleanAll is set the refresh marks are reset too.
            if (contentFlag != mIsContentRecv)
            {
                // 如果接收内容流的状态发生变化，需要重绘画面，不适用增量绘制
                mIsContentRecv = contentFlag; 
                mMaxELemNum = -1;
                if (mBCleanAll)
                {
                    InitReflashMark();
                }
            }

            if (mIsContentRecv == true)
                EnableSwitchLayoutModeBtn();

            // -1 means a full rebuild through InitLayoutInfo. Any other value redraws only the
            // largest element.
            if (mMaxELemNum == -1)
            {
                InitLayoutInfo();
            }
            else
            {
                DrawMaxLayoutElem();
            }


            mPrevLayoutInfo = mStreamInfo;

            // While content is both present and received, the annotation menu is left as it is. In
            // every other case a visible annotation menu is closed.
            if (info.hasContent && mIsContentRecv == true)
            {
                return;
            } else {
                if (AppUIState.getIntance().ContentRecvAnnotationMenu.Visibility == Visibility.Visible) {
                    AppUIState.getIntance ().CloseContentRecvAnnotationMenu ();
                }
            }
        }

        /// <summary>
        /// Fills titles, meeting role and button states from the target device, then asks for
        /// record permission and URL info when a VC number is given. It records the call index and
        /// connected state, resets the content layout mode, and applies mute choices made before
        /// the call.
        /// </summary>
        public void onCallConnected(int callIndex, string vcNumber, DeviceInfo target)
        {
            log.Info("-: " + callIndex + " vcNumber: " + vcNumber + " target.type:" +
                (target != null ? target.Type + "" : "null") + " InCallVideoMute:" + DataManager.GetInstance().InCallVideoMute
                 + " InCallMicMute:" + DataManager.GetInstance().InCallMicMute);            
            // With a null target, the title, meeting flags, meeting-management buttons and FECC
            // keep their earlier values.
            if (target != null)
            {
                UserNumber = target.Number;
                Title = string.Format("{0}({1})", CheckSchemeTopic(target.DisplayName), target.Number);
                ToolBarTitle = target.Number;
                if (target.Type != EDeviceType.EDTCloudMeetingRoom)
                {
                    AdjustRecordBtnVisibility();
                }

                if (target.Type == EDeviceType.EDTCloudMeetingRoom)
                {

                    AppUIState.getIntance().IsMeeting = true;
                    Object partStr = Application.Current.FindResource("CtlParticipatefBtnTxt");
                    Object confStr = Application.Current.FindResource("CtlConfBtnTxt");
                    Object liveStr = Application.Current.FindResource("CtlLiveBtnTxt");
                    // The user owns the meeting when the target number equals their own cloud
                    // meeting number; that picks the host or the participant button label.
                    // NemoLive mode then replaces either label with the live label.
                    if (target.Number.Equals(DataManager.GetInstance().MyCloudMeetingNumber))
                    {
                        HostBtnTxt = string.Format("{0}", confStr);
                        AppUIState.getIntance().IsMeetingOwner = true;
                    }
                    else
                    {
                        HostBtnTxt = string.Format("{0}", partStr);
                        AppUIState.getIntance().IsMeetingOwner = false;
                    }
                    if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                    {
                        HostBtnTxt = string.Format("{0}", liveStr);
                    }

                }
                else
                {
                    AppUIState.getIntance().IsMeeting = false;
                }

                // Meeting management is disabled for app, unknown and group targets, and enabled
                // for every other type.
                if (target.Type == EDeviceType.EDTAPP ||
                    target.Type == EDeviceType.EDTUnknown ||
                    target.Type == EDeviceType.EDTGroup)
                {
                    MeetingMgrBtnVisible = Visibility.Collapsed;
                    MeetingMgrForbiddenBtn = Visibility.Visible;
                }
                else
                {
                    MeetingMgrBtnVisible = Visibility.Visible;
                    MeetingMgrForbiddenBtn = Visibility.Collapsed;
                }

                // FECC starts enabled for every target type except app devices.
                // onVideoLayoutChanged may change it later.
                if (target.Type == EDeviceType.EDTAPP)
                {
                    ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;
                }
                else
                {
                    ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;
                }
            }
            // Sends the record-permission check each time a non-empty VC number is given. URL info
            // is requested only when the number differs from the UserNumber set just above. For
            // example, a target number of 1234 with VC number 5678 switches UserNumber to 5678 and
            // requests info; equal numbers send no request.
            if (vcNumber != null && vcNumber != string.Empty)
            {
                VellaLix.Service.NemoServiceFactory.getNemoService().restCheckRecordAuth(vcNumber);

                if (UserNumber != vcNumber)
                {
                    UserNumber = vcNumber;
                    VellaLix.Service.NemoServiceFactory.getNemoService().restGetCallUrlInfo(vcNumber);
                }
            }
            AppUIState.getIntance().CallIndex = callIndex;
            State = CallSessionState.eCallConnected;
            
            // Each connection starts in multi-picture mode with content given high priority, and
            // with gallery mode off. onVideoLayoutChanged reads the gallery flag when choosing the
            // main cell.
            DataManager.GetInstance().ContentRecvLayoutMode = UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY;
            DataManager.GetInstance().IsLayoutIsGalleryMode = false;

            // If video was muted before the call, or no camera exists, the open-camera button is
            // shown and the mute flag is set. The local cell is drawn once so its on-screen
            // overlay is recalculated.
            if (DataManager.GetInstance().InCallVideoMute == true || DataManager.GetInstance().NoCameraAvailable == true)
            {
                CloseCameraVisible = Visibility.Hidden;
                OpenCameraVisible = Visibility.Visible;

                // 标记为关闭摄像头
                mVideoMuteState = true;

                // 补画一格，以便重新计算单点 osd
                DrawCameraVideoLayout(false);
            }

            // A mic mute chosen before the call is applied through the same action the toolbar
            // button uses.
            if (DataManager.GetInstance().InCallMicMute == true)
            {
                Action_MuteMic();
            }

            // Anonymous users get zero-width record columns, which hides the record button and its
            // text.
            if (AppUIState.getIntance().mAnonymousLogin) {
                GridRecordBtn.Width = new GridLength (0);
                GridRecordTxt.Width = new GridLength (0);
            }
            initAEDumper ();

        }

        /// <summary>
        /// Returns early, only logging, when the response or its display name is null. Otherwise it
        /// restarts the call timer, resets the record timers, sets titles and device type, and sets
        /// meeting ownership, the record button and meeting-management buttons. It also leaves
        /// NemoLive mode when a live overlay is open.
        /// </summary>
        public void onCallUrlInfo(CallUrlInfoResponse info, RestAPIResults err)
        {
            if (info == null || info.displayName == null)
            {
                log.Error("onCallUrlInfo info is null, err: " + err);
                return;
            }

            string userNumber = info.number;
            // An empty number falls back to callNumber, so a response that carries only callNumber
            // still yields a title.
            if (userNumber == null || userNumber == string.Empty || userNumber.Length <= 0)
                userNumber = info.callNumber;

            string callNumber = string.Empty;
            // The record-permission check is sent again only when the active session has a
            // non-empty VC number.
            if (DataManager.GetInstance().ActiveCallSession != null && DataManager.GetInstance().ActiveCallSession.mCallInfoManaged != null
                && DataManager.GetInstance().ActiveCallSession.mCallInfoManaged.vcNumber != null && DataManager.GetInstance().ActiveCallSession.mCallInfoManaged.vcNumber.Length > 0)
            {
                callNumber = DataManager.GetInstance().ActiveCallSession.mCallInfoManaged.vcNumber;
                VellaLix.Service.NemoServiceFactory.getNemoService().restCheckRecordAuth(callNumber);
            }
            // The call timer starts again from a fresh state each time URL info arrives. The
            // record timers are stopped and rebuilt but not started here; the recording callbacks
            // start them.
            StopTimer();
            initTimer();
            StartTimer();
            StopRecordTimer();
            initRecordTimer();
            initRecordIconTimer();

            UserNumber = userNumber;
            Title = string.Format("{0}({1})", CheckSchemeTopic(info.displayName), userNumber);
            ToolBarTitle = info.callNumber;
            EDeviceType deviceType = EDeviceType.EDTUnknown;
            // The device type comes from the response itself, not from the DeviceInfo that
            // onCallConnected used.
            NemoClient.View.Utils.AppUtils.analysisDeviceType(info, ref userNumber, ref deviceType);
            DeviceType = deviceType;

            if (deviceType == EDeviceType.EDTCloudMeetingRoom)
            {
                AppUIState.getIntance().IsMeeting = true;
                Object partStr = Application.Current.FindResource("CtlParticipatefBtnTxt");
                Object confStr = Application.Current.FindResource("CtlConfBtnTxt");
                // Ownership is decided here by callNumber, while onCallConnected compares
                // target.Number.
                if (info.callNumber.Equals(DataManager.GetInstance().MyCloudMeetingNumber))
                {
                    HostBtnTxt = string.Format("{0}", confStr);
                    AppUIState.getIntance().IsMeetingOwner = true;
                }
                else
                {
                    HostBtnTxt = string.Format("{0}", partStr);
                    AppUIState.getIntance().IsMeetingOwner = false;
                }
            }
            else
            {
                AppUIState.getIntance().IsMeeting = false;
            }
            if (DeviceType != EDeviceType.EDTCloudMeetingRoom)
            {
                AdjustRecordBtnVisibility();
            }

            if (DeviceType == EDeviceType.EDTAPP ||
            DeviceType == EDeviceType.EDTUnknown ||
            DeviceType == EDeviceType.EDTGroup)
            {
                MeetingMgrBtnVisible = Visibility.Collapsed;
                MeetingMgrForbiddenBtn = Visibility.Visible;
            }
            else
            {
                MeetingMgrBtnVisible = Visibility.Visible;
                MeetingMgrForbiddenBtn = Visibility.Collapsed;
            }

            // When a live overlay is open, its browser is disposed and the overlay closed and
            // cleared, so a second response skips this block. The normal call toolbar is restored,
            // the live controls are hidden, and the live column is collapsed.
            if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive
                && mWebBrowserOverlay != null)
            {
                HostBtnTxt = (string)Application.Current.FindResource("CtlConfBtnTxt");
                mWebBrowserOverlay.Browser.Dispose();
                mWebBrowserOverlay.Close();
                mWebBrowserOverlay = null;
                DropCallBtn.Visibility = Visibility.Visible;
                CallOnlyTitle.Visibility = Visibility.Visible;
                StartRecordForbiddenBtn.Visibility = Visibility.Visible;
                ColumnNemoLive.Width = new GridLength(0);
                NemoLiveTitle.Visibility = Visibility.Hidden;
                EndLiveBtn.Visibility = Visibility.Hidden;
                QuitLiveBtn.Visibility = Visibility.Hidden;
            }

        }
        
        /// <summary>
        /// Ignored while an incoming call is shown, so an outgoing update cannot overwrite the
        /// incoming call's UI. A null target marks the call as failed.
        /// </summary>
        public void onCalling(int callIndex, DeviceInfo target)
        {
            if (State == CallSessionState.eIncomingCall)
            {
                log.Info("onCalling is incoming calling ");
                return;
            }

            if (target == null)
            {
                log.Info("onCalling target is null ");
                State = CallSessionState.eCallFailure;
                return;
            }

            if (target.Type == EDeviceType.EDTAPP ||
            target.Type == EDeviceType.EDTUnknown ||
            target.Type == EDeviceType.EDTGroup)
            {
                MeetingMgrBtnVisible = Visibility.Collapsed;
                MeetingMgrForbiddenBtn = Visibility.Visible;
            }
            else
            {
                MeetingMgrBtnVisible = Visibility.Visible;
                MeetingMgrForbiddenBtn = Visibility.Collapsed;
            }
            // The NemoLive overlay created here is closed again by onCallUrlInfo once the call's
            // URL info arrives.
            if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
            {
                InitNemoLiveWeb();
            }

            log.Info("onCalling " + callIndex + target.Number);
            // The default picture for the device type is set first, then replaced by the target's
            // portrait URL.
            SetDefaultRemoteHeaderImage(target.Type);
            AppUIState.getIntance().SetRemoteHeaderImage(target.PortrailUrl);
            UserNumber = target.Number;
            Title = string.Format("{0}({1})", CheckSchemeTopic(target.DisplayName), target.Number);
            DeviceType = target.Type;
            State = CallSessionState.eCalling;
        }

        /// <summary>
        /// Setting Topmost to true and then false brings the window to the front without keeping it
        /// above other windows.
        /// </summary>
        public void onIncomingCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            Topmost = true;
            Topmost = false;
            // Any REST error marks the call as failed before the incoming state is ever set.
            if (result != RestAPIResults.NoError)
            {
                log.Info("onIncomingCallUrlInfo info is null ");
                State = CallSessionState.eCallFailure;
                return;
            }

            // The incoming state is set before the session check, so onCalling ignores outgoing
            // updates from here on.
            State = CallSessionState.eIncomingCall;

            CallSession call = DataManager.GetInstance().IncomingCallSession;
            if (call == null || call.mCallInfoManaged == null)
            {
                log.Info("onIncomingCall info is null ");
                State = CallSessionState.eCallFailure;
                return;
            }

            // Without URL info, the name, number, picture and title fall back to the session's
            // remote name, number and URI.
            if (urlInfo == null)
            {
                AppUIState.getIntance().SetRemoteHeaderImage(call.mCallInfoManaged.remoteURI);
                UserDisplayName = call.mCallInfoManaged.remoteName;
                UserNumber = call.mCallInfoManaged.remoteTel;
                Title = string.Format("{0}({1})", call.mCallInfoManaged.remoteName, call.mCallInfoManaged.remoteTel);
                return;
            }

            log.Info("onIncomingCallUrlInfo " + urlInfo.avatar + urlInfo.callUrl + urlInfo.dialNumber + urlInfo.displayName + urlInfo.number + urlInfo.numberType);
            SetDefaultRemoteHeaderImage(urlInfo.numberType);
            AppUIState.getIntance().SetRemoteHeaderImage(urlInfo.avatar);
            UserDisplayName = urlInfo.displayName;
            UserNumber = urlInfo.number;
            EDeviceType deviceType = DeviceType;
            string number = UserNumber;
            // The analysed type and number go into local variables; DeviceType and UserNumber are
            // not assigned from them.
            NemoClient.View.Utils.AppUtils.analysisDeviceType(urlInfo, ref number, ref deviceType);

            Title = string.Format("{0}({1})", urlInfo.displayName, urlInfo.number);
        }

        /// <summary>
        /// Only server messages are shown, as long hint messages. Other event types are only
        /// logged, and a null info or null content is ignored.
        /// </summary>
        public void onCallEventReport(WinXYSDK.CallEventReportInfoManaged info)
        {
            if (info == null || info.eventContent == null)
            {
                log.Info("onCallEventReport info or info.eventContent is null");
                return;    
            }

            log.Info("onCallEventReport type: " + info.callEventType + " eventContent" + info.eventContent);
            if (info.callEventType == CallEventTypeManaged.CALLEVENT_SERVER_MSG)
            {
                HintMessageShow(info.eventContent, MsgIncallShowState.MsgIncallLongInfoShow);
            }
        }

        /// <summary>
        /// Reports recording started or stopped by another participant. On start, the flag is set
        /// before the button is adjusted and the timer started. On stop, the timer is stopped
        /// before the button is adjusted.
        /// </summary>
        public void onRecordingStateNotification(RecordStateNotifyManaged info)
        {
            log.Info("onRecordingStateNotification isStart: " + info.isStart + " uri: " + info.uri);
            String msgStr = info.uri + " ";
            if (info.isStart == true)
            {
                mIsOtherUserRecorded = true;
                AdjustRecordBtnVisibility();
                StartRecordTimer();
                msgStr += (string)Application.Current.FindResource("recordStart");
            }
            else
            {
                mIsOtherUserRecorded = false;
                StopRecordTimer();
                AdjustRecordBtnVisibility();
                msgStr += (string)Application.Current.FindResource("recordStop");
            }
        }

        /// <summary>
        /// Handles this client's own recording. Only the started and stopped states change
        /// anything. Stopping clears the timer text and shows the reason from the engine as a hint.
        /// </summary>
        public void onRecordingStateChanged(RecordStateChangedManaged info)
        {
            log.Info("onRecordingStateChanged isRecorded: " + info.isRecorded + " state: " + info.state + " reason: " + info.reason);
            switch (info.state)
            {
                case RecordingStateManaged.RECORDING_STATUS_STARTED:

                    StartRecordTimer();
                    IsRecording = true;
                    AdjustRecordBtnVisibility();
                    break;

                case RecordingStateManaged.RECORDING_STATUS_STOPPED:

                    Tb_RecordTimer_Text = string.Empty;
                    StopRecordTimer();
                    IsRecording = false;
                    AdjustRecordBtnVisibility();
                    HintMessageShow(info.reason, MsgIncallShowState.MsgIncallShow);
                    break;
            }
        }

        /// <summary>
        /// With no error and storage available, recording is requested. With no error and no
        /// storage, nothing happens.
        /// </summary>
        public void onRestChargeStorageResult(VellaLix.Module.RestAPI.ChargeStorage chargeStorage,
            VellaLix.Module.RestAPI.RestAPIResults result)
        {
            log.Info("onChargeStorageResult result: " + result + " available: " + chargeStorage.available);
            if (result == RestAPIResults.NoError)
            {
                if (chargeStorage.available)
                {
                    RequestStartRecord();
                }
            }
            else
            {
                // On any error the record button visibility is updated again. Only the
                // not-enterprise-user and no-storage errors also show a hint; other errors show
                // nothing.
                AdjustRecordBtnVisibility();
                if (result == RestAPIResults.E_403_2018_NotEnterpriseUser)
                {
                    HintMessageShow("recordNotInEnterprise", MsgIncallShowState.MsgIncallShow);
                }
                else if (result == RestAPIResults.E_400_3904_NoStorageSpace)
                {
                    HintMessageShow("recordNoStorageSpace", MsgIncallShowState.MsgIncallShow);
                }
            }
        }

        /// <summary>
        /// Permission needs both the server's authorize flag and ShowRecordInCall. A refusal leaves
        /// the earlier URL and permission flag unchanged.
        /// </summary>
        public void onRestRecordAuthResult(VellaLix.Module.RestAPI.RecordAuthor recordAuthor,
            VellaLix.Module.RestAPI.RestAPIResults result)
        {
            log.Info("onRecordAuthorResult result: " + result + " authorize: " + recordAuthor.authorize);
            if (recordAuthor.authorize == true && DataManager.GetInstance().ShowRecordInCall)
            {
                mRecordingUrl = recordAuthor.recordingUrl;
                mIsHasPermissionToRecord = true;
                // While another participant is recording, the button is left for the recording
                // notifications to manage.
                if (mIsOtherUserRecorded == false)
                {
                    AdjustRecordBtnVisibility();
                }
            }
        }

        /// <summary>
        /// An empty or missing action or content closes the caption. The action "push" shows it,
        /// and any other action closes it.
        /// </summary>
        public void OnCaptionNotify(VellaLix.Module.RestAPI.CaptionNotify caption)
        {
            if (caption == null || caption.action == null || caption.action.Length <= 0 || caption.content == null || caption.content.Length <= 0)
            {
                CloseCaptionNotifyPopWin();
                return;
            }
            log.Info("---caption---: cation: " + caption.action + ", content: " + caption.content + ", location: " + caption.location + ", scroll: " + caption.scroll);
            if (caption.action.Equals("push"))
            {
                OutlinedText captioContent = null;
                // If a caption label exists, only its text is replaced. Its position, font and any
                // scroll animation stay as before.
                if (mCaptionVideoLabel != null)
                {
                    if (((Grid)mCaptionVideoLabel.Content).Children != null && ((Grid)mCaptionVideoLabel.Content).Children.Count > 0)
                    {
                        captioContent = ((Grid)mCaptionVideoLabel.Content).Children[0] as OutlinedText;
                        if (captioContent != null)
                        {
                            captioContent.Text = caption.content;
                            mCaptionVideoLabel.Show();
                            return;
                        }
                    }
                }
                // Otherwise a new label is built. It stays hidden until the deferred block below
                // has run after layout.
                RestCaptionNotifyPopWin();
                captioContent = new OutlinedText();
                captioContent.Visibility = Visibility.Hidden;
                String newline = "\r\n";
                string[] linesStr = caption.content.Split(new string[] { newline }, StringSplitOptions.None);
                // Only "\r\n" separates lines, and one extra line is added. For example, "a\r\nb"
                // splits into 2 parts, giving 3 lines and a height of 90.
                int numOfLine = 1 + (linesStr != null ? linesStr.Length : 0);
                captioContent.Text = caption.content;
                captioContent.Font = new FontFamily("Microsoft YaHei Bold");
                captioContent.FontSize = 20;
                // The text may be as wide as the window.
                captioContent.MaxTextWidth = Width;
                captioContent.MaxTextHeight = 30 * numOfLine;
                captioContent.Bold = true;
                captioContent.Fill = Brushes.White;
                captioContent.Stroke = (Brush)Application.Current.FindResource("WindowContentFontColor");
                captioContent.StrokeThickness = 1;
                captioContent.VerticalAlignment = VerticalAlignment.Center;
                captioContent.HorizontalAlignment = HorizontalAlignment.Center;
                // A scrolling caption is left-aligned so the margin animation can move it across
                // the label. A static caption is centred.
                if (caption.scroll > 0)
                    captioContent.HorizontalAlignment = HorizontalAlignment.Left;
                else
                    captioContent.HorizontalAlignment = HorizontalAlignment.Center;
                mCaptionVideoLabel.Background = Brushes.Transparent;
                mCaptionVideoLabel.Opacity = 1;
                mCaptionVideoLabel.SetChild(captioContent);
                if (!String.IsNullOrEmpty(captioContent.Text))
                {
                    mCaptionVideoLabel.Show();
                }
                else
                {
                    mCaptionVideoLabel.Hide();
                }
                // The caption is placed at the top with offset 20, at the bottom with offset -76,
                // and for any other location centred with offset -56, always as wide as the
                // window.
                if (caption.location == "top")
                    mCaptionVideoLabel.SetPosition(0, 20, (int)Width, (int)captioContent.MaxTextHeight, HorizontalAlignment.Center, VerticalAlignment.Top, layoutGrid, false);
                else if (caption.location == "bottom")
                    mCaptionVideoLabel.SetPosition(0, -76, (int)Width, (int)captioContent.MaxTextHeight, HorizontalAlignment.Center, VerticalAlignment.Bottom, layoutGrid, false);
                else
                    mCaptionVideoLabel.SetPosition(0, -56, (int)Width, (int)captioContent.MaxTextHeight, HorizontalAlignment.Center, VerticalAlignment.Center, layoutGrid, false);
                // Deferred on the window's dispatcher so ActualWidth values are measured before
                // the animation reads them.
                srcWin.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (caption.scroll > 0)
                    {
                        captioContent.HorizontalAlignment = HorizontalAlignment.Left;
                        mCaptionVideoLabel.Left = srcWin.Left;
                        ThicknessAnimation captionWidthAnimation = new ThicknessAnimation();
                        // The margin moves from the label's full width to minus the text width, so
                        // the text enters from the right and leaves fully to the left. Each pass
                        // takes 30 seconds and repeats forever.
                        captionWidthAnimation.From = new Thickness(mCaptionVideoLabel.ActualWidth, 0, 0, 0);
                        captionWidthAnimation.To = new Thickness(-captioContent.ActualWidth, 0, 0, 0);
                        captionWidthAnimation.Duration = new Duration(TimeSpan.FromSeconds(30));
                        captionWidthAnimation.RepeatBehavior = RepeatBehavior.Forever;

                        mCaptionVideoLabel.RunGridThicknessAnimation(captionWidthAnimation);
                    }
                    captioContent.Visibility = Visibility.Visible;
                    mCaptionVideoLabel.SetParentFullScreenState(mFullScreenState);
                    mCaptionVideoLabel.UpdatePosition();
                }));
            }
            else
            {
                CloseCaptionNotifyPopWin();
            }
        }

        /// <summary>
        /// Closes any existing caption label and always leaves a new one attached to srcWin.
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
        /// Clearing the field makes the next push build a fresh label instead of reusing one.
        /// </summary>
        public void CloseCaptionNotifyPopWin()
        {
            if (mCaptionVideoLabel != null)
            {
                mCaptionVideoLabel.Close();
                mCaptionVideoLabel = null;
            }
        }

        /// <summary>
        /// The default hint is the transfer message. When the JSON carries a non-empty ccs list,
        /// the hint becomes a wait message with the first entry placed between two resource
        /// strings. A parse failure is logged and shows no hint.
        /// </summary>
        public void onIMNotification(IMNotificationManaged info)
        {
            String hintMsgShow = (String)Application.Current.FindResource("ImCssTransfer");
            try
            {
                IMNotifyInfo notifyInfo = (IMNotifyInfo)JsonUtil.toObject(info.msg, typeof(IMNotifyInfo));
                if (notifyInfo != null)
                {
                    if (notifyInfo.ccs != null && notifyInfo.ccs.Length > 0)
                    {
                        hintMsgShow = (String)Application.Current.FindResource("ImCssWait1");
                        hintMsgShow += notifyInfo.ccs[0].ToString();
                        hintMsgShow += (String)Application.Current.FindResource("ImCssWait2");
                    }
                }
            }
            catch (Exception e)
            {
                log.Warn("onIMNotification, e: " + e);
                return;
            }
            HintResourceStringShow(hintMsgShow, MsgIncallShowState.MsgIncallShow);
        }

        /// <summary>
        /// Roster changes are passed on to the custom layout manager unchanged.
        /// </summary>
        public void OnRosterChanged(RosterInfoManaged rosterInfo)
        {
            mCustomLayoutMgr.OnRosterChanged(rosterInfo);
        }

        #endregion Call Backs
    }
}
