// Stand-in for the native media SDK WinXYSDK (capture, codecs, rendering, SIP call signalling):
// this machine has no such device or renderer. Entry classes: every call does nothing and returns an empty value;
// no call, device or renderer is ever started. WinNetTool.start cannot measure anything: it answers
// at once through its callbacks' onBwTestException (no result).

using System;
using System.Drawing;
using System.Windows;

namespace WinXYSDK
{
    public class WinXYSDK
    {
        public WinXYSDK(WinXYSDKParamManaged param, IWinXYSDKCallbacks callbacks, XYSDKLogCallbackManaged logCallback) { }
        public void setContentSupport(bool support) { }
        public void setAudioLpbSupported(bool supported) { }
        public void setDualStreamSupport(bool dualStreamSupport) { }
        public void setAELoggingFolder(string folder) { }
        public void setLayoutConfig(LayoutModeManaged mode, UILayoutResourceManaged[] resources) { }
        public void setExStreamUIResource(IntPtr render) { }
        public void setVAProcessor4Encoder(IntPtr[] vaPool) { }
        public void setHWCodecFramework(HWCodecFrameworkManaged framework) { }
        public void setAudioInputConfig(AudioInputIndexManaged index, AudioInputConfigManaged config) { }
        public void setAudioFeatures(uint featureMask, uint features, uint reserved) { }
        public void setMicArrayProcess(MicArrayProcessManaged mode, int param) { }
        public void setAudioInDRCParam(int gain) { }
        public void enableAEDumper(string path, uint capacityInMB) { }
        public void disableAEDumper() { }
        public void markAEDumper() { }
        public void setMediaDumpMask(uint dumpMask) { }
        public void mute(int callIndex, MediaMuteTypeManaged type, bool mute) { }
        public void setConfig(string json) { }
        public void setLayoutForceTarget(uint partId) { }
        public void toggleCustomLayout(bool enabled, bool needRoster) { }
        public void customLayout(CustomLayoutInfoManaged layoutInfo) { }
        public void requestRoster(int startIndex, int length) { }
        public void subscribeRoster(string[] devices) { }
        public void getStatistics(XYSDKStatisticsManaged sta) { }
        public string getStatisticsInfo() { return null; }
        public void saveDump() { }
        public void orientationChanged(int orientation) { }
        public int generateCallIndex() { return 0; }
        public void startCall(string json) { }
        public void acceptCall(string json) { }
        public void addOtherCallee(string json) { }
        public void cancelAddCallee(string json) { }
        public void endCall(int callIndex, string reason) { }
        public void changeCallMode(int callIndex, int callMode) { }
        public void setForcedFocus(int callIndex, bool isFocus) { }
        public void requestStartRecording(int callIndex, string remoteUri, bool isLocal) { }
        public void requestStopRecording(int callIndex, string remoteUri) { }
        public void dualStreamStart(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type) { }
        public void dualStreamStop(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type) { }
        public void dialDtmf(int callIndex, string peerUri, string content) { }
        public void whiteboardStart(int callIndex, string data) { }
        public void whiteboardStop(int callIndex) { }
        public void annotationStart(int callIndex) { }
        public void annotationStop(int callIndex) { }
        public void validateSocksProxy(string ip, int port, string username, string password) { }
        public void startExStreamManager(string ip, int port) { }
        public void stopExStreamManager() { }
        public void stopActiveExStream() { }
        public void shutdown() { }
        public void farEndHardwareControl(int participantId, FECCCommandMananged command, int angle) { }
        public void mediaFilePrepare(string fileName, float volume) { }
        public void mediaFileStart() { }
        public void mediaFilePause() { }
        public void mediaFileStop() { }
        public void mediaFileSeek(long position) { }
        public void mediaFileAdjustVolume(float volume) { }
        public void mediaFileRelease() { }
        public void setMediaFileShareOnlyMode() { }
        public void getMediaFileType(string fileName, MediaFileInfoManaged info) { }
        public void notifyCallMsgReceived(string sigMsg) { }
        public void notifyNetworkChanged(string ipAddr, int networkType, string netKey) { }
        public void notifyAudioDeviceEvent(AudioDeviceTypeManaged type, AudioDeviceEventManaged evt) { }
        public void setAudioDeviceParam(AudioDeviceTypeManaged type, AudioDeviceParamManaged param) { }
    }

    public class NativeMedia
    {
        private static readonly NativeMedia sInstance = new NativeMedia();
        public static NativeMedia GetInstance() { return sInstance; }
        public bool IsIntelMediaSDKAvailable() { return false; }
        public bool Startup(INativeMediaCallbacks callbacks, bool flag, int renderPoolSize, bool intelMediaSDKAvailable, IconDataManaged muteIcon) { return false; }
        public void Shutdown() { }
        public void SetLocalPreviewLabel(VideoCaptureOrdinalManaged ordinal, string label) { }
        public IntPtr[] GetRenderPool() { return new IntPtr[0]; }
        public IntPtr GetExStreamRender() { return IntPtr.Zero; }
        public IntPtr[] GetVAProcessorPool() { return new IntPtr[0]; }
        public bool CameraControl_GetRange(VideoCaptureOrdinalManaged ordinal, CameraControlProperty prop, ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto) { return false; }
        public bool CameraControl_GetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty prop, ref int val, ref bool isAuto) { return false; }
        public bool CameraControl_SetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty prop, int val, bool isAuto) { return false; }
        public bool CameraControl_SetFlipping(VideoCaptureOrdinalManaged ordinal, bool bMirror, bool bFlip) { return false; }
        public bool CameraControl_GetFlipping(VideoCaptureOrdinalManaged ordinal, ref bool bMirror, ref bool bFlip) { return false; }
        public bool CameraVideoProcAmp_GetRange(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty prop, ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto) { return false; }
        public bool CameraVideoProcAmp_GetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty prop, ref int val, ref bool isAuto) { return false; }
        public bool CameraVideoProcAmp_SetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty prop, int val, bool isAuto) { return false; }
        public void StartCamera(VideoCaptureOrdinalManaged ordinal) { }
        public void StopCamera(VideoCaptureOrdinalManaged ordinal) { }
        public void SetLocalPreviewFlipping(VideoCaptureOrdinalManaged ordinal, bool flipping) { }
        public void SelectVideoInput(VideoStreamTypeManaged streamType, VideoCaptureOrdinalManaged videoInput) { }
        public void SetXYLinkVGA_DVIFormat(VideoCaptureOrdinalManaged videoInput, XYLinkVGAFormatManaged fmt) { }
        public void SetSpeakerVolume(int volume) { }
        public void SetSpeakerMute(bool bMute) { }
        public void ShowLocalPreviewMuteIcon(VideoCaptureOrdinalManaged ordinal, bool bShowMuteIcon) { }
        public void SetAudioSpeakerPosition(string position) { }
        public float GetSpeakerEndpointVolumeScaler() { return 0f; }
        public void SetSpeakerEndpointVolumeScaler(float level) { }
        public int GetSpeakerVolume() { return 0; }
        public MediaDevInfoManaged[] GetDevList(MediaDevTypeManaged t) { return new MediaDevInfoManaged[0]; }
        public DisplayDevInfoManaged[] GetDisplayDevList() { return new DisplayDevInfoManaged[0]; }
        public void ChooseDev(ChooseDevParamManaged param) { }
        public VideoCaptureCapabilityManaged GetMaxCameraCapability(VideoCaptureOrdinalManaged ordinal) { return null; }
        public FrameworkElement GetVideoElement(string videoSourceId) { return null; }
        public FrameworkElement GetVideoElement4Camera(VideoCaptureOrdinalManaged ordinal) { return null; }
        public FrameworkElement GetVideoElement4MediaFile() { return null; }
        public FrameworkElement GetVideoElement4ExStream() { return null; }
        public void EnableMicStatusEstimate(bool enable) { }
        public bool SetDefaultAudioPlaybackDevice(string symbolicLink) { return false; }
        public void SetLoopbackCaptureAsContent(bool enable) { }
        public void StartScreenCapture() { }
        public void StopScreenCapture() { }
        public MonitorInfoManaged[] GetMonitorList() { return new MonitorInfoManaged[0]; }
        public void SelectMonitorToShare(string monitorName) { }
        public AppInfoManaged[] GetTopLevelAppList() { return new AppInfoManaged[0]; }
        public bool SelectAppWindowToShare(IntPtr hAppMain) { return false; }
        public void SelectMonitorByRect(Rectangle rect) { }
        public void EnabelExternalMediaInput(bool externalPeopleVideo, bool externalPeopleAudio, bool externalContentVideo, bool externalContentAudio) { }
        public bool InputExternalVideoData(ExternalVideoData videoData) { return false; }
        public bool InputExternalAudioData(ExternalAudioData audioData) { return false; }
        public void StartPlayRing(string wavfile, int loopTimes) { }
        public void StopPlayRing() { }
        public void AddVideoCapRequest(string sourceId, bool isContent, int width, int height, int framerate) { }
        public void RemoveVideoCapRequest(string sourceId, bool isContent) { }
        public void AddAudioCaptureStream(string sourceId, bool isContent) { }
        public void RemoveAudioCaptureStream(string sourceId, bool isContent) { }
        public void AddAudioRenderStream(string sourceId, bool isContent) { }
        public void RemoveAduioRenderStream(string sourceId, bool isContent) { }
        public void UpdateVideoStreams(VideoStreamInfoManaged[] streams) { }
        public void SetMicEndpointVolume(float volumeDB) { }
        public void StartMediafileRendering() { }
        public void StopMediafileRendering() { }
        public AudioDeviceEventManaged GetAudioDeviceVolume(AudioDeviceTypeManaged type) { return null; }
    }

    public class WinNetTool
    {
        private readonly IWinNetToolCallbacks mCallbacks;
        public WinNetTool(IWinNetToolCallbacks callbacks) { mCallbacks = callbacks; }
        public void start(ClientParamManaged param) { mCallbacks.onBwTestException(new BwTestExceptionManaged()); }
        public void stop() { }
    }

    public class Module
    {
        private static readonly Module sInstance = new Module();
        public static Module getInstance() { return sInstance; }
        public void log(LogLevel level, XYSDKLogCategoryManaged category, string msg) { }
    }

    public delegate void XYSDKLogCallbackManaged(string log);
}
