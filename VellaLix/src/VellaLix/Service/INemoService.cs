/*
 * Declares the facade the GUI drives the conferencing core through: call control keyed by an int
 * callIndex, media file and screen sharing, camera, audio and display device control, REST account
 * and meeting requests, server connections, and a db-prefixed group that largely mirrors
 * IDatabaseMgr. Most members return void, so any outcome has to come back another way, for example
 * through IRestAPICallBacks or IDatabaseMgrCallbacks. Direct results come only from getters such
 * as video elements, device and monitor lists, camera property reads and several database gets.
 * Media file sharing has an order: prepare, start only after the playing status, release when
 * done.
 */
using System;
using System.Collections.Generic;

using System.Windows;

namespace VellaLix.Service
{
using VellaLix.Service.Types;

using RestAPI = Module.RestAPI;
using DeviceConfigs = Module.RestAPI.DeviceConfigs;
using CallUrlInfoResponse = Module.RestAPI.CallUrlInfoResponse;
using UserProfile = Module.RestAPI.UserProfile;
using UserDevice = Module.RestAPI.UserDevice;

using XYSDKSocksProxyType = WinXYSDK.XYSDKSocksProxyTypeManaged;
using CallModeManaged = WinXYSDK.CallModeManaged;
using MicArrayProcessManaged = WinXYSDK.MicArrayProcessManaged;
using DualStreamModeManaged = WinXYSDK.DualStreamModeManaged;
using DualStreamTypeManaged = WinXYSDK.DualStreamTypeManaged;
using AudioOutputDeviceTypeManaged = WinXYSDK.AudioOutputDeviceTypeManaged;
using MediaFileInfoManaged = WinXYSDK.MediaFileInfoManaged;
using XYSDKLogCategoryManaged = WinXYSDK.XYSDKLogCategoryManaged;
using FECCCommandMananged = WinXYSDK.FECCCommandMananged;
using VideoCaptureOrdinalManaged = WinXYSDK.VideoCaptureOrdinalManaged;
using VideoStreamType = WinXYSDK.VideoStreamTypeManaged;
using MediaDevInfoManaged = WinXYSDK.MediaDevInfoManaged;
using MediaDevTypeManaged = WinXYSDK.MediaDevTypeManaged;
using ChooseDevParamManaged = WinXYSDK.ChooseDevParamManaged;
using DisplayDevInfoManaged = WinXYSDK.DisplayDevInfoManaged;
using XYSDKStatisticsManaged = WinXYSDK.XYSDKStatisticsManaged;
using MonitorInfoManaged = WinXYSDK.MonitorInfoManaged;
using AppInfoManaged = WinXYSDK.AppInfoManaged;
using XYLinkVGAFormatManaged = WinXYSDK.XYLinkVGAFormatManaged;
using CustomLayoutInfoManaged = WinXYSDK.CustomLayoutInfoManaged;
using AnnotationStateInfoManaged = WinXYSDK.AnnotationStateInfoManaged;

using WSConnectionStatus = Types.WSConnectionStatus;
using NetworkTypeManaged = WinXYSDK.NetworkTypeManaged;
using ExternalVideoData = WinXYSDK.ExternalVideoData;
using ExternalAudioData = WinXYSDK.ExternalAudioData;


/// <summary>
///  NemoCore向GUI提供的服务接口
/// </summary>
public interface INemoService
{
    void orientationChanged(int orientation);

    /// <summary>
    /// Calls begin from MakeCallInfo or AcceptCallInfo objects; hangup, mode, focus and recording
    /// controls then name their call by the int callIndex.
    /// </summary>
    void startCall(MakeCallInfo info);
    void acceptCall(AcceptCallInfo info);
    void addOtherCallee(AddOtherCalleeInfo info);
    void cancelAddCallee(CancelAddCallee info);
    void hangup(int callIndex, string reason);
    void changeCallMode(int callIndex, CallModeManaged callMode);
    void setForcedFocus(int callIndex, bool isFocus);
    /// <summary>
    /// Only the start request carries isLocal; stopping names the recording by call index and
    /// remote URI alone.
    /// </summary>
    void requestStartRecording(int callIndex, string remoteUri, bool isLocal);
    void requestStopRecording(int callIndex, string remoteUri);

    //---  配置类接口----
    void setDeviceConfig(DeviceConfigs deviceConfigs);
    /// <summary>
    /// Proxy credentials travel as plain strings; validateSocksProxy takes the same ip, port,
    /// username and password, so one set of values can be checked and then applied.
    /// </summary>
    void setSOCKS5ProxyParm(string ip, int port, string username, string pwd);
    void setDisplayName(string name);

    // ------ FECC ------
    /// <summary>
    /// 使能远遥
    /// </summary>
    /// <param name="enabled"></param>
    void enableFecc(bool enabled);
    /// <summary>
    /// 控制远遥摄像头云台
    /// </summary>
    /// <param name="participantId">远端参会者id</param>
    /// <param name="command"></param>
    /// <param name="angle">绝对位置时，要设定的角度</param>
    void farEndHardwareControl(int participantId, FECCCommandMananged command, int angle);
    /// <summary>
    /// 准备向主连接发送媒体文件
	/// Prepair to send media file as choosed presenation video source
    /// </summary>
    void mediaFilePrepare(string fileName, float volume);
    /// <summary>
    /// 开始向主连接发送媒体文件
	/// 需在收到 onMediaFileStatus MEDIAFILE_PLAYER_STATUS_PLAYING 后调用
	/// Start send media file to main connect after or optional following mediaFilePrepare. 
	/// mediaFileStart must be called after onMediaFileStatus MEDIAFILE_PLAYER_STATUS_PLAYING received.
    /// </summary>
    void mediaFileStart();
    void mediaFilePause();
    void mediaFileStop();
    /// <summary>
    /// Seek takes a long position, and the volume change uses the same float scale as the volume
    /// given to mediaFilePrepare.
    /// </summary>
    void mediaFileSeek(long postion);
    void mediaFileAdjustVolume(float volume);
    // 释放多媒体文件
    void mediaFileRelease();
    // 设置只用文件共享，禁用其他模式的共享
    void setMediaFileShareOnlyMode();

    /// <summary>
    /// Returns its result directly, unlike the void media file controls, so a file can be inspected
    /// before mediaFilePrepare.
    /// </summary>
    MediaFileInfoManaged getMediaFileType(string fileName);

    /// <summary>
    /// Start and stop take the same call index, mode and type triple, so a stop names exactly which
    /// dual stream it ends.
    /// </summary>
    void dualStreamStart(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type);
    void dualStreamStop(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type);

    void setAudioInDRCParam(int gain);

    void setDualStreamSupport(bool dualStreamSupport);

    // ---dtmf----
    void dialDtmf(int callIndex, string peerUri, string content);

    /// <summary>
    /// 设置语音拾取和有源降噪
    /// </summary>
    /// <param name="processingMode"></param>
    void setMicArrayProcess(MicArrayProcessManaged processingMode, int param);
    /// <summary>
    /// 通知 XYSDK 新收到的 SIP 信令
    /// </summary>
    /// <param name="sigMsg"></param>
    void notifyCallMsgReceived(string sigMsg);
    /// <summary>
    /// 通知 XYSDK 网络发生变化
    /// </summary>
    /// <param name="ipAddr"></param>
    /// <param name="networkType"></param>
    void notifyNetworkChanged(string ipAddr, NetworkTypeManaged networkType, string netKey);

    /// <summary>
    /// Only the whiteboard start carries a data string; the annotation start and both stops need
    /// just the call index.
    /// </summary>
    void startWhiteboard(int callIndex, string data);
    void stopWhiteboard(int callIndex);
    void startAnnotation(int callIndex);
    void stopAnnotation(int callIndex);
    void validateSocksProxy(string ip, int port, string username, string password);
    void reportVersionInfo(RegisterVersionInfo info);

    void SetPairDeviceUri(string uri);
    void SetJsonConfig(string json);
    void setAudioInputConfig(WinXYSDK.AudioInputIndexManaged index, WinXYSDK.AudioInputConfigManaged config);

    // Exchange Online begin
    void startExStreamManager(string ip, int port);
    /// <summary>
    /// Pairs with startExStreamManager, which takes the ip and port; stopping needs no arguments,
    /// and the stream's video is fetched separately through getVideoElement4ExStream.
    /// </summary>
    void stopExStreamManager();
    System.Windows.FrameworkElement getVideoElement4ExStream();
    void stopActiveExStream();
    // Exchange Online end

    void saveDump();
    /// <summary>
    /// Takes a statistics object and returns nothing; getStatisticsInfo is the form that returns a
    /// value directly.
    /// </summary>
    void getStatistics(XYSDKStatisticsManaged sta);
    StatisticsInfo getStatisticsInfo();
    /// <summary>
    /// The mask is a uint, so up to 32 independent dump flags fit in one value.
    /// </summary>
    void setMediaDumpMask(uint dumpMask);

    void startScreenCapture();
    void stopScreenCapture();
    /// <summary>
    /// A monitor is chosen by the name string from this list, an application by the window handle
    /// from GetTopLevelAppList; only the window selection returns a bool.
    /// </summary>
    MonitorInfoManaged[] getMonitorList();
    void selectMonitorToShare(string monitorName);
    AppInfoManaged[] GetTopLevelAppList();
    bool SelectAppWindowToShare(IntPtr hAppMain);

    // ----  REST API ----
    /// <summary>
    /// 匿名登录
    /// </summary>
    /// <param name="displayName"></param>
    void restAnonymousLogin(string displayName);
    /// <summary>
    /// 通过分享码匿名加入会议
    /// </summary>
    /// <param name="shareCode"></param>
    void restAnonymousCallInfo(string shareCode);
    /// <summary>
    /// 匿名注销，主要清理数据库
    /// </summary>
    void restAnonymousLogout();

    /// <summary>
    /// Each login form has a logout counterpart keyed the same way: restLogout by user,
    /// restNemoRoomlogout by the sn string.
    /// </summary>
    void restLogin(string user, string password);
    void restNemoRoomlogin(string sn, string model);
    void restNemoRoomTouchlogin(string machineCode, string model);
    /// <summary>
    /// Uses the same machineCode string as restNemoRoomTouchlogin, plus the activation code.
    /// </summary>
    void restNemoRoomTouchLicenseActive(string machineCode, string activationCode);
    void restNemoRoomlogout(string sn);
    void restLogout(string user);

    /// <summary>
    /// The URL info is reported through onRestCallUrlInfo with CallInfoType.INCOMING (NORMAL for a replaced call).
    /// </summary>
    void restGetIncomingCallUrlInfo(string callUrl, bool isConfReplace);
    void restGetCallUrlInfo(string number);
    void restGetCloudMeetingConfig(string number);
    void restGetUserIdCallUrlInfo(string userId);
    void restValidateCalleePassword(string number, string password);

    /// <summary>
    /// Takes only comments, whereas ILogManager.uploadLog also takes a log type.
    /// </summary>
    void restUploadLog(string comments);
    void restUploadAudioEnhancement(string path, string comment);
    void restGetEnterpriseContacts();
    void restCheckRecordAuth(string conferenceNo);
    void restCheckChargeStorage(string recordingUrl);

    void restSetDisplayName(string name);
    /// <summary>
    /// Hands up, hands down and end speaking all address the meeting by its conferenceNo string
    /// alone.
    /// </summary>
    void restHandsup(string conferenceNo);
    void restHandsdown(string conferenceNo);
    void restEndSpeaking(string conferenceNo);

    /// <summary>
    /// Carries the old and new passwords together with a phone number and verification code in one
    /// call.
    /// </summary>
    void restModifyPassword(string password, string newPassword, string phone, string verficationCode);
    void restVerifyVerficationCode(string cellPhone, string vertificationCode);
    void restVerficationCode(string cellphone, bool isRegister);
    void restRegisterAccountCode(string cellphone, string displayName, string password, string email, string vertificationCode);
    void restBindEmail(string email);
    /// <summary>
    /// The format type is a plain int here, not an enum.
    /// </summary>
    void restCheckRegisterFormat(int type, string validateStr);


    void restModifyCloudMeeting(RestAPI.CloudMeetingRoom meeting);

    void restCheckWssTime();
    void restGetLatestVersion(string platform);
    void restGetCustomConfig();
    void RestSetCallHistory2Server(RestAPI.CallHistory callHistory);

    /// <summary>
    /// restSDKLogin, restSDKGetUser and restSDKGetConference carry an extId beside their other
    /// arguments; restSDKLogout takes none.
    /// </summary>
    void restSDKLogin(string extId, string username, string password);
    void restSDKGetCallUrlInfo(string number);
    void restSDKLogout();
    void restSDKGetUser(string extId, string displayName, string extUserId);
    void restSDKGetConference(string extId, RestAPI.SDKConferenceRequest request);
    /// <summary>
    /// Unlike the void REST calls around it, restGetProvision and restGetNemoRoomLiveUrl hand back
    /// their values directly, a Provision object and a string.
    /// </summary>
    RestAPI.Provision restGetProvision();
    void restSetDeviceConfig(string configJson);
    string restGetNemoRoomLiveUrl();

    // data base proxy
    void StartPlayRing(string wavfile, int loopTimes);
    /// <summary>
    /// Ends the ring begun by StartPlayRing, which takes a wav file path and a loop count.
    /// </summary>
    void StopPlayRing();

    void setServerAddress(string address);
    void setCustomerKey(string customerKey);

    #region database接口
    /// <summary>
    /// Unlike IDatabaseMgr.updateServerAddress, this update takes no isDefault flag; the proxy,
    /// auto-recall and server route updates below drop it too.
    /// </summary>
    string dbGetServerAddress();
    void dbUpdateServerAddress(string address);

    DBNemoRoomConfig dbGetNemoRoomConfig();
    /// <summary>
    /// waitDone is optional and false by default, as in IDatabaseMgr.updateNemoRoomConfig.
    /// </summary>
    void dbUpdateNemoRoomConfig(DBNemoRoomConfig config, bool waitDone = false);

    void dbClearCameraPreset();
    /// <summary>
    /// index is optional here and defaults to -1, whereas IDatabaseMgr.delCameraPreSet requires it,
    /// so a caller may pass the location alone.
    /// </summary>
    void dbDelCameraPreSet(string location, int index = -1);
    void dbUpdateCameraPreset(string location, int index, DBCameraPresetInfo config);
    Dictionary<string, Dictionary<int, DBCameraPresetInfo>> dbGetCameraPresetDict();

    void dbClearAllCameraSetting();
    void dbDelCameraSetting(string KeyId);
    void dbUpdateCameraSetting(DBCameraParamSettingInfo config);
    List<DBCameraParamSettingInfo> dbGetAllCameraSetting();

    void dbClearCameraAutoSwitchConfig();
    void dbDelCameraAutoSwitch(string location, int micChannel);
    void dbUpdateCameraAutoSwitch(string location, int micChannel, DBCameraAutoSwitchInfo info);
    Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> dbGetCameraAutoSwitchDict();

    /// <summary>
    /// These reads return void; IDatabaseMgrCallbacks declares matching result callbacks for the
    /// login user list, a single login user, the call record list and the schedule list.
    /// </summary>
    void dbGetLoginUserList();
    void dbUpdateLoginUser(DBLoginUserInfo userInfo);
    void dbDeleteLoginUser(string userID);
    void dbClearAllLoginUser();
    void dbGetLoginUser(string userID);

    /// <summary>
    /// The one synchronous schedule query; the list read takes a yearWeek string and returns
    /// nothing.
    /// </summary>
    bool dbHasScheduleById(string id);
    void dbGetScheduleInfoList(string yearWeek);
    void dbUpdateScheduleInfo(DBScheduleInfo info);
    void dbDeleteScheduleInfo(string id);

    void dbGetCallRecordInfoList(string userID);
    void dbUpdateCallRecordInfo(DBCallRecordInfo callInfo);
    void dbDeleteCallRecordInfo(string recordID);
    void dbClearCallRecordInfoByUser(string userID);
    void dbClearAllCallRecordInfo(bool waitDone = false);

    void dbUpdateAppSettings(DBAppSettingsInfo appSettingsInfo);
    
    /// <summary>
    /// The contact version can be updated here but has no db-prefixed getter.
    /// </summary>
    void dbUpdateContactsVersion(Service.Types.EnterpriseContactVersion info);
    DBAppSettingsInfo dbGetAppSettings(string userID);

    void dbUpdateEntContactInfo(DBEnterpriseContactInfo info);
    /// <summary>
    /// IDatabaseMgr overloads appear here under separate names: the list forms end in WitchList or
    /// WithIds, the multi-type read in WithTypes.
    /// </summary>
    void dbUpdateEntContactInfoWitchList(List<DBEnterpriseContactInfo> contactList);
    List<DBEnterpriseContactInfo> dbGetEntContactInfo(string deviceType);
    Dictionary<string, List<DBEnterpriseContactInfo>> dbGetEntContactInfoWithTypes(string[] deviceTypes);
    void dbDeleteEntContactInfo(string Id);
    void dbDeleteEntContactInfoWithIds(List<string> Ids);
    void dbClearEntContactInfo();

    /// <summary>
    /// The getter returns a string although the update takes a DBCustomerInfo, so what is read back
    /// has a different type than what was written.
    /// </summary>
    string dbGetCustomerConfig();
    void dbUpdateCustomerConfig(DBCustomerInfo info);

    string dbGetProxyInfo();
    void dbUpdateProxyInfo(string proxyInfo);
    List<string> dbGetEntGroupConInfo(string groupId);
    void dbUpdateEntGroupConInfo(string groupId, List<string> userIds);
    void dbDeleteEntGroupConInfo(string groupId, List<string> userIds);
    void dbClearAllEntGroupConInfo();

    void dbUpdateAutoRecallInfo(DBAutoRecallInfo info);
    DBAutoRecallInfo dbGetAutoRecallInfo();

    void dbUpdateServerRouteInfo(DBServerRouteConfig info);
    DBServerRouteConfig dbGetServerRouteInfo();

    #endregion

    // ------------------------------------
    // ---          Data Query          ---
    // ------------------------------------

    /// <summary>
    /// 视频设备接口
    /// </summary>
    /// <returns></returns>
    System.Windows.FrameworkElement getVideoElement(string videoSourceId);
    /// <summary>
    /// Each source kind has its own element getter: by source id string, by camera ordinal, or for
    /// the media file being shared.
    /// </summary>
    System.Windows.FrameworkElement getVideoElement4Camera(VideoCaptureOrdinalManaged ordinal);
    System.Windows.FrameworkElement getVideoElement4MediaFile();
    // 摄像头的CameraControl属性接口
    bool cameraControl_GetRange(VideoCaptureOrdinalManaged ordinal, WinXYSDK.CameraControlProperty camCtrlProperty, ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto);
    /// <summary>
    /// Returns a bool and hands the value and auto flag back through ref arguments, which C#
    /// requires the caller to initialize before the call.
    /// </summary>
    bool cameraControl_GetValue(VideoCaptureOrdinalManaged ordinal, WinXYSDK.CameraControlProperty camCtrlProperty, ref int val, ref bool isAuto);
    bool cameraControl_SetValue(VideoCaptureOrdinalManaged ordinal, WinXYSDK.CameraControlProperty camCtrlProperty, int val, bool isAuto);

    // 摄像头的VideoProcAmp属性接口
    bool cameraVideoProcAmp_GetRange(VideoCaptureOrdinalManaged ordinal, WinXYSDK.VideoProcAmpProperty procAmpProperty, ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto);
    /// <summary>
    /// Same pattern as the CameraControl group, over VideoProcAmp properties.
    /// </summary>
    bool cameraVideoProcAmp_GetValue(VideoCaptureOrdinalManaged ordinal, WinXYSDK.VideoProcAmpProperty procAmpProperty, ref int val, ref bool isAuto);
    bool cameraVideoProcAmp_SetValue(VideoCaptureOrdinalManaged ordinal, WinXYSDK.VideoProcAmpProperty procAmpProperty, int val, bool isAuto);

    /// <summary>
    /// 镜像处理
    /// </summary>
    /// <param name="bMirror"></param>
    /// <param name="bFlip"></param>
    /// <returns></returns>
    bool CameraControl_SetFlipping(VideoCaptureOrdinalManaged ordinal, bool bMirror, bool bFlip);
    /// <summary>
    /// The flip state comes back through the two ref flags, in the same order SetFlipping takes
    /// them.
    /// </summary>
    bool CameraControl_GetFlipping(VideoCaptureOrdinalManaged ordinal, ref bool bMirror, ref bool bFlip);

    
    void EnableMicStatusEstimate(bool enable);
    /// <summary>
    /// 设置默认语音输出设备
    /// </summary>
    /// <returns></returns>
    bool SetDefaultAudioPlaybackDevice(string symbolicLink);
    void setLayoutForceTarget(uint partId);
    /// <summary>
    /// The roster is requested by start index and length, while subscribeRoster names devices by
    /// string.
    /// </summary>
    void requestRoster(int startIndex, int length);
    void subscribeRoster(List<string> devices);
    /// <summary>
    /// toggleCustomLayout carries needRoster beside the on/off flag; the layout itself is supplied
    /// through customLayout.
    /// </summary>
    void toggleCustomLayout(bool enabled, bool needRoster);
    void customLayout(CustomLayoutInfoManaged layoutInfo);

    void shutdown();

    /// <summary>
    /// Video and mic mute are per call and take callIndex; speaker mute and volume are not tied to
    /// any call.
    /// </summary>
    void SetVideoMute(int callIndex, bool bMute);
    void StartCamera(VideoCaptureOrdinalManaged ordinal);
    void StopCamera(VideoCaptureOrdinalManaged ordinal);

    void SetLocalPreviewFlipping(VideoCaptureOrdinalManaged ordinal, bool flipping);

    void SelectVideoInput(VideoStreamType streamType, VideoCaptureOrdinalManaged videoInput);

    void SetXYLinkVGA_DVIFormat(VideoCaptureOrdinalManaged videoInput, XYLinkVGAFormatManaged fmt);

    void ShowLocalPreviewMuteIcon(VideoCaptureOrdinalManaged ordinal, bool bShowMuteIcon);

        /// <summary>
        /// 获取音量
        /// </summary>
        /// <returns></returns>
        float GetSpeakerEndpointVolumeScaler();
        /// <summary>
        /// 设置远端播放音量，用于个人终端
        /// </summary>
        /// <param name="level"></param>
        void SetSpeakerEndpointVolumeScaler(float level);

    /// <summary>
    /// Two speaker volume controls coexist: this int pair and the float endpoint scaler pair above
    /// it.
    /// </summary>
    void SetSpeakerVolume(int volume);
    void SetSpeakerMute(bool bMute);
    void SetMicMute(int callIndex, bool bMute);
    int GetSpeakerVolume();

    /// <summary>
    /// capacityInMB is a uint counted in megabytes, so 100 means 100 MB; markAEDumper and
    /// disableAEDumper take no arguments.
    /// </summary>
    void enableAEDumper(string path, uint capacityInMB);
    void disableAEDumper();
    void markAEDumper();

    /// <summary>
    /// Takes a System.Drawing rectangle, unlike the WPF Point lists used by the drawing calls.
    /// </summary>
    void setSeleteScreenRect(System.Drawing.Rectangle rect);

    /// <summary>
    /// Devices are listed per MediaDevTypeManaged kind; ChooseMediaDev takes a parameter object
    /// rather than an entry of this array.
    /// </summary>
    MediaDevInfoManaged[] GetMediaDevList(MediaDevTypeManaged t);

    void ChooseMediaDev(ChooseDevParamManaged chooseDevParams);

    DisplayDevInfoManaged[] GetDisplayDevList();

    /// <summary>
    /// 设置HTTP代理
    /// </summary>
    /// <param name="host">代理主机名</param>
    /// <param name="port">代理端口号</param>
    void setWebProxy(string host, int port, int recvBuffSize = 1024); // 1024 表示 1KB

    /// <summary>
    /// 设置媒体流代理，当前仅支持会议媒体流代理
    /// </summary>
    /// <param name="host">代理主机名</param>
    /// <param name="port">代理端口号</param>
    void setMediaProxy(string host, int port);

    /// <summary>
    /// 设置大小流参数，取视频设备支持参数范围的最小和最大分辨率以及帧率，设置低于最小参数时，
    /// 自动使用最小参数，设置超出最大参数时，自动使用最大参数
    /// </summary>
    /// <param name="param">视频参数设置，仅支持 宽 x 高@帧率 这样的设置格式</param>
    void setAppVideoParam(AppVideoParam param);

    /// <summary>
    /// 开始绘制
    /// </summary>
    /// <param name="color">颜色值 例如 #FF0000 FF0000</param>
    /// <param name="width">画笔宽度</param>
    /// <param name="pointList">点坐标 1<x<0，1<y<0</param>
    void startDrawing(string color, int width, List<Point> pointList);

    /// <summary>
    /// 绘制线段
    /// </summary>
    /// <param name="pointList">点坐标 1<x<0，1<y<0</param>
    /// <param name="isComplete">是否结束绘制</param>
    void continueDrawing(List<Point> pointList, bool isComplete);

    /// <summary>
    /// 清空
    /// </summary>
    void clearWhiteboard();

    void accessServerConnect();
    void accessServerDisconnect();

    void logMgrUpdateLogServer();

    /// <summary>
    /// Four independent flags cover people and content, each split into video and audio; each Input
    /// method returns a bool for the data block it is given.
    /// </summary>
    void EnabelExternalMediaInput(bool externalPeopleVideo, bool externalPeopleAudio, bool externalContentVideo, bool externalContentAudio);
    bool InputExternalVideoData(ExternalVideoData videoData);
    bool InputExternalAudioData(ExternalAudioData audioData);


    /// <summary>
    /// Annotation drawing mirrors the whiteboard calls: start with color, width and points,
    /// continue with points and a completion flag, clear all; updateAnnotation also says whether
    /// this side opened it.
    /// </summary>
    void updateAnnotation(AnnotationStateInfoManaged info, bool isOpenBySelf);
    void startAnnotationDrawing(string color, int width, List<Point> pointList);
    void continueAnnotationDrawing(List<Point> pointList, bool isComplete);
    void clearAnnotation();
}

}
