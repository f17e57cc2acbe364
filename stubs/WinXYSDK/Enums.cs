// Stand-in for the native media SDK WinXYSDK (capture, codecs, rendering, SIP call signalling):
// this machine has no such device or renderer. Enums; where the library and the client name one value in two ways, both names are here.

namespace WinXYSDK
{
    /// <summary>
    /// Declares the enum values that the client and the SDK exchange. A member with no explicit
    /// value counts on from the member before it, so aliases share numbers. In CallStateManaged,
    /// NONE is 0 and DISCONNECTED is 6, which makes TERMINATED 7. In LayoutVideoStateManaged,
    /// VIDEO_STATE_NORMAL and STREAMS_SENDING both equal LAYOUT_VIDEO_STATE_PLAYING (0), which
    /// leaves MEDIA_SHARING_AUDIO_ONLY at 1. Two aliases of one value cannot both be case labels in
    /// a single switch, and ToString may return either name. Several enums declare no members, so
    /// none of their values has a name.
    /// </summary>
    public enum CallStateManaged
    {
        CALL_STATE_NULL,
        CALL_STATE_CALLING,
        CALL_STATE_CALLFAILED,
        CALL_STATE_INCOMING,
        CALL_STATE_OUTGOING,
        CALL_STATE_CONNECTED,
        CALL_STATE_DISCONNECTED,
        NONE = CALL_STATE_NULL,
        DISCONNECTED = CALL_STATE_DISCONNECTED,
        TERMINATED
    }

    public enum CallModeManaged
    {
        CALL_MODE_NEMO,
        eModeManagedNormal = CALL_MODE_NEMO
    }

    public enum CallEventTypeManaged
    {
        CALLEVENT_SERVER_MSG
    }

    public enum RecordingStateManaged
    {
        RECORDING_STATUS_STARTED,
        RECORDING_STATUS_STOPPED
    }

    public enum DualStreamModeManaged
    {
        DS_MODE_GLOBAL_H239_ANNOTATION,
        DS_MODE_I2P_H239_ANNOTATION,
        DUALSTREAM_MODE_DOC_SHARING,
        DUALSTREAM_MODE_LOCALHANDLE,
        DUAL_STREAM_H264,
        DUAL_STREAM_MPEG4,
        DUAL_STREAM_WMA,
        DUAL_STREAM_WMV,
        eModeManagedShareAV,
        eModeManagedShareAVNA,
        eModeManagedShareContent,
        eModeManagedShareContentAndAudio
    }

    public enum DualStreamTypeManaged
    {
        DS_TYPE_DUAL,
        DS_TYPE_MEDIA,
        DUALSTREAM_TYPE_NONE,
        DUAL_STREAM_OBJECT,
        DUAL_STREAM_USER,
        SEND_ONLY,
        eDualStreamTypeContent,
        eDualStreamTypeMedia
    }

    public enum DualStreamStateManaged
    {
        STATE_STOPPED,
        STATE_STARTING,
        STATE_STARTED,
        STATE_STOPPING,
        STATE_FAILED,
        STATE_BLOCKED
    }

    public enum DualStreamReasonManaged
    {

    }

    public enum VideoCaptureOrdinalManaged
    {
        VIDEO_CAPTURE_ORDINAL_PEOPLE_CMAERA,
        CAPTURE_MAIN = VIDEO_CAPTURE_ORDINAL_PEOPLE_CMAERA,
        CAPTURE_CONTENT,
        LOCAL_CAMERA_ORDINAL = VIDEO_CAPTURE_ORDINAL_PEOPLE_CMAERA
    }

    public enum VideoStreamTypeManaged
    {
        VIDEO_STREAM_TYPE_PEOPLE
    }

    public enum MediaDevTypeManaged
    {
        MEDIA_DEVICE_TYPE_AUDIOPLAY,
        MEDIA_DEVICE_TYPE_AUDIORECORDER,
        MEDIA_DEVICE_TYPE_VIDEOCAPTURE,
        MEDIA_DEV_TYPE_AUDIO_IN = MEDIA_DEVICE_TYPE_AUDIORECORDER,
        MEDIA_DEV_TYPE_AUDIO_OUT = MEDIA_DEVICE_TYPE_AUDIOPLAY,
        MEDIA_DEV_TYPE_CAMERA = MEDIA_DEVICE_TYPE_VIDEOCAPTURE
    }

    public enum MediaDevEventManaged
    {
        DEV_EVENT_PROPERTY_DEFAULT_DEVICE,
        DEV_EVENT_STATE_AUDIO_IN_EXCEPTION
    }

    public enum AudioDeviceTypeManaged
    {
        AUDIO_CAPTURE,
        AUDIO_RENDER
    }

    public enum MediaMuteTypeManaged
    {
        MEDIA_MUTE_TYPE_AUDIO_INPUT,
        MEDIA_MUTE_TYPE_AUDIO_SEND,
        MEDIA_MUTE_TYPE_VIDEO_SEND
    }

    public enum MicArrayProcessManaged
    {
        MIC_ARRAY_DISABLE,
        MIC_ARRAY_BESTMIC_DETECTION
    }

    public enum NetworkTypeManaged
    {
        NET_WORK_TYPE_UNAVAILABLE,
        NET_WORK_TYPE_WIRED
    }

    public enum LayoutModeManaged
    {
        LAYOUT_MODE_ACTIVE_SPEAKER
    }

    public enum LayoutVideoStateManaged
    {
        LAYOUT_VIDEO_STATE_PLAYING,
        // The client's names for the same playing state.
        VIDEO_STATE_NORMAL = LAYOUT_VIDEO_STATE_PLAYING,
        STREAMS_SENDING = LAYOUT_VIDEO_STATE_PLAYING,
        MEDIA_SHARING_AUDIO_ONLY,
        LayoutVideoStateMute,
        LayoutVideoStateRequesting,
        LayoutVideoStateBad,
        LayoutVideoStateBadAndFreezed,
        LayoutTelephonyState,
        LayoutAudioOnlyState,
        LayoutVideoStateDisplayFail
    }

    public enum MuteReasonManaged
    {
        LocalUserMute,
        LocalBandwidthMute,
        LocalStreamFlowErrorMute,
        ConfMuteByConfManager
    }

    public enum MediaSourceManaged
    {
        MEDIA_SOURCE_VIDEO_MAIN,
        MEDIA_SOURCE_VIDEO_CONTENT
    }

    public enum ContentStateManaged
    {
        ContentNone,
        ContentWhiteBoard,
        SEND,
        RECVING
    }

    public enum AnnotationStateManaged
    {
        CONTENT_START,
        AS_RECVING
    }

    public enum MediaFileTypeManaged
    {
        FILE_AUDIO_WMA,
        FILE_VIDEO_WMV_WVC1_WMA,
        FILE_VIDEO_MPEG4_AAC_AVC,
        FILE_VIDEO_H264_AAC,
        eManagedMediaFileTypeAudio,
        eManagedMediaFileTypeAV,
        eManagedMediaFileTypeAVAudio,
        eManagedMediaFileTypeAVNA
    }

    public enum MediaFileEventTypeMananged
    {
        MEDIA_FILE_EVENT_OPENED,
        MEDIA_FILE_EVENT_FAILED,
        MEDIA_FILE_EVENT_COMPLETED
    }

    public enum FECCCommandMananged
    {
        FECCCommand_NONE,
        FECCCommand_Left,
        FECCCommand_Up,
        FECCCommand_Right,
        FECCCommand_Down,
        FECCCommand_ZoomIn,
        FECCCommand_ZoomOut,
        FECCCommand_Left_Stop,
        FECCCommand_Up_Stop,
        FECCCommand_Right_Stop,
        FECCCommand_Down_Stop,
        FECCCommand_ZoomIn_Stop,
        FECCCommand_ZoomOut_Stop,
        FECCCommand_Zoom_Stop,
        FECCCommand_TiltVer_Stop
    }

    public enum HWCodecFrameworkManaged
    {
        HW_CODEC_FRAMEWORK_INTEL_MSDK
    }

    public enum LogLevel
    {
        ERROR,
        WARN,
        INFO,
        VERBOSE
    }

    public enum XYSDKLogCategoryManaged
    {

    }

    public enum CameraControlProperty
    {

    }

    public enum VideoProcAmpProperty
    {

    }

    public enum XYLinkVGAFormatManaged
    {

    }

    public enum AudioInputIndexManaged
    {

    }

    public enum VideoCaptureDevEventManaged
    {

    }

    public enum XYSDKSocksProxyTypeManaged
    {

    }

    public enum AudioOutputDeviceTypeManaged
    {

    }
}
