// Stand-in for the native media SDK WinXYSDK (capture, codecs, rendering, SIP call signalling):
// this machine has no such device or renderer. Data classes passed to and from the SDK.

using System;
using System.Drawing;
using System.Windows.Media.Imaging;

namespace WinXYSDK
{
    /// <summary>
    /// Declares the plain data holders passed between the client and the SDK: public fields only,
    /// with no constructors, checks or behaviour. Each field starts at its default, so a new
    /// instance has null strings and arrays such as layoutInfos, recvDetail and sendDetail. Nested
    /// objects such as callInfo and audioDevInfo also start null, handles start at IntPtr.Zero, and
    /// enum fields start at 0, for example CALL_STATE_NULL in state. Many classes declare no fields
    /// at all and carry nothing beyond their type. MonitorInfoManaged ties this file to WPF through
    /// BitmapImage and to System.Drawing through Rectangle.
    /// </summary>
    public class WinXYSDKParamManaged
    {
        public string logpath;
        public int logLevel;
        public int sysType;
        public string nemoMachineType;
        public string deviceModel;
        public string osVersion;
        public string swVersion;
        public string hwVersion;
        public string mpDebugFodler;
        public uint mpDebugMask;
        public string recordingStorageFolder;
        public string sdkFolder;
    }

    public class IconDataManaged
    {
        public IntPtr data;
        public int width;
        public int height;
    }

    public class UILayoutResourceManaged
    {
        public IntPtr viewId;
    }

    public class LayoutChangedInfoManaged
    {
        public SDKLayoutInfoManaged[] layoutInfos;
        public int participantsCount;
        public bool hasContent;
        public bool showContent;
        public bool hasVideoContent;
    }

    public class SDKLayoutInfoManaged
    {
        public LayoutVideoStateManaged layoutVideoState;
        public string dataSourceID;
        public bool isAudioMute;
        public UILayoutResourceManaged layoutUIResources;
        public string remoteName;
        public bool isContent;
        public bool isActiveSpeaker;
        public uint participantId;
        public uint feccOri;
        public bool isVideoMute;
        public string remoteID;
        public MuteReasonManaged videoMuteReason;
    }

    public class VideoStreamInfoManaged
    {
        public string sourceID;
        public bool bAudioMuted;
        public IntPtr viewHandle;
        public string displayName;
    }

    public class CallStateChangedInfoManaged
    {
        public CallStateManaged state;
        public int callIndex;
        public string reason;
        public string vcnumber;
        public string meetingId;
    }

    public class CallInfoManaged
    {
        public CallStateManaged callState;
        public string disconnectReason;
        public string vcNumber;
        public string meetingId;
        public CallModeManaged callMode;
        public string remoteURI;
        public string remoteName;
        public string remoteTel;
        public string remoteDeviceType;
        public string peerType;
        public string append;
    }

    public class IncomingCallInfoManaged
    {
        public int callIndex;
        public CallInfoManaged callInfo;
    }

    public class CallReplaceInfoManaged
    {
        public int callIndex;
        public int oldCallIndex;
        public string newRemoteUri;
        public CallModeManaged callMode;
        public string vcNmuber;
        public string newMeetingId;
    }

    public class CallExceptionInfoManaged
    {
        public int callIndex;
        public string exception;
    }

    public class ConfereeStateInfoManaged
    {
        public int callIndex;
    }

    public class CallEventReportInfoManaged
    {
        public CallEventTypeManaged callEventType;
        public int callIndex;
        public string eventContent;
    }

    public class RecordStateChangedManaged
    {
        public bool isRecorded;
        public RecordingStateManaged state;
        public string reason;
    }

    public class RecordStateNotifyManaged
    {
        public bool isStart;
        public string uri;
    }

    public class IMNotificationManaged
    {
        public string msg;
    }

    public class SigMsgInfoManaged
    {
        public string message;
    }

    public class VideoExceptionInfoManaged
    {
        public bool inException;
        public MediaSourceManaged dataSource;
    }

    public class ContentStateInfoManaged
    {
        public string contentKey;
        public string contentResourceId;
        public string restUrl;
        public ContentStateManaged contentState;
    }

    public class WhiteboardStateInfoManaged
    {
        public string data;
        public string reason;
    }

    public class AnnotationStateInfoManaged
    {
        public string url;
        public bool isStart;
        public AnnotationStateManaged annotationState;
    }

    public class ConfMgmtInfoManaged
    {
        public bool isChairmanMode;
        public bool muteIsDisabled;
        public string chairmanUri;
        public bool feccIsDisabled;
        public bool recordIsDisabled;
        public bool whiteboardIsDisabled;
        public string layoutMode;
        public string operation;
        public bool contentIsDisabled;
    }

    public class VideoStreamRequestInfoManaged
    {
        public string sourceId;
        public bool isContent;
        public int width;
        public int height;
        public float framerate;
    }

    public class SourceIDInfoManaged
    {
        public string sourceId;
        public bool isContent;
    }

    public class MicVolumeInfoManaged
    {
        public float volumeDB;
    }

    public class MicArrayBestMicInfoManaged
    {
        public int bestMic;
    }

    public class MediaFileInfoManaged
    {
        public int width;
        public int height;
        public MediaFileTypeManaged type;
    }

    public class MediaFileEventArgMananged
    {
        public MediaFileEventTypeMananged eventType;
        public int errorCode;
        public long position;
        public bool hasAudio;
        public bool hasVideo;
        public int videoWidth;
        public int videoHeight;
        public int aspectRatioW;
        public int aspectRatioH;
        public long duration;
    }

    public class MediaDevInfoManaged
    {
        public string symbolicLink;
        public AudioDevInfoManaged audioDevInfo;
    }

    public class AudioDevInfoManaged
    {
        public bool bCommunicationsRole;
    }

    public class ChooseDevParamManaged
    {
        public MediaDevTypeManaged devType;
        public string symbolicLink;
        public VideoCaptureOrdinalManaged vidCapOrdinal;
    }

    public class MediaDevEventParamManaged
    {
        public MediaDevTypeManaged devType;
        public MediaDevEventManaged devEvent;
    }

    public class MicConnectionStatusManaged
    {
        public int channel;
        public int status;
    }

    public class VideoCaptureCapabilityManaged
    {
        public int width;
        public int height;
    }

    public class MonitorInfoManaged
    {
        public string monitorName;
        public BitmapImage thumbnail;
        public Rectangle monitorRect;
    }

    public class ClientParamManaged
    {
        public string serverIp;
        public ushort serverPort;
        public string gwIp;
        public ulong userId;
        public uint startBitrate;
        public uint uploadBitrate;
        public uint uploadPkgSize;
        public uint downloadBitrate;
        public uint downloadPkgSize;
        public bool isAutoDetect;
    }

    public class BwTestResultManaged
    {
        public BwTestDetailManaged[] recvDetail;
        public BwTestDetailManaged[] sendDetail;
    }

    public class BwTestDetailManaged
    {
        public uint bandwidth;
        public uint setBandwidth;
        public uint jitter;
        public float lostRate;
        public uint missorder;
        public uint pktNum;
        public uint rtt;
    }

    public class StateInfoManaged
    {
        public string endpointId;
        public bool isSend;
    }

    public class AudioDeviceEventManaged { }

    public class AudioDeviceParamManaged { }

    public class AudioInputConfigManaged { }

    public class CustomLayoutInfoManaged { }

    public class XYSDKStatisticsManaged { }

    public class DisplayDevInfoManaged { }

    public class AppInfoManaged { }

    public class ExternalVideoData { }

    public class ExternalAudioData { }

    public class CDREventInfoManaged { }

    public class EventReportInfoManaged { }

    public class RosterInfoManaged { }

    public class CameraOperateManaged { }

    public class ExStreamStateManaged { }

    public class ExStreamVideoInfoManaged { }

    public class MediaDevErrorParamManaged { }

    public class VideoCaptureDevEventParamManaged { }

    public class BwTestExceptionManaged { }

    public class PingResultManaged { }

    public class PingExceptionManaged { }

    public class TracerouteResultManaged { }

    public class DisplayManaged { }
}
