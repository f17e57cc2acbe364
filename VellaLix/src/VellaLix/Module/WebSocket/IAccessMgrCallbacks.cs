using System;
using VellaLix.Service.Types;

namespace VellaLix.Module.WebSocket
{

using DeviceConfigs = RestAPI.DeviceConfigs;
using UserDevice = RestAPI.UserDevice;
using CallUrlInfoResponse = RestAPI.CallUrlInfoResponse;
using ScheduleMeetingContent = RestAPI.ScheduleMeetingContent;
using ScheduledEvent = RestAPI.ScheduledEvent;
using DeviceUpdateOp = RestAPI.DeviceUpdateOp;
using ScheduledEventType = RestAPI.ScheduledEventType;
using ScheduledMeetingMsgType = RestAPI.ScheduledMeetingMsgType;
using WSConnectionStatus = VellaLix.Service.Types.WSConnectionStatus;
using InDRCNotify = VellaLix.Module.RestAPI.InDRCNotify;
using CaptionNotify = VellaLix.Module.RestAPI.CaptionNotify;

/// <summary>
/// AccessServer的异步接口回调
/// </summary>
public interface IAccessMgrCallbacks
{
    #region WebSocket 请求回调
    /// <summary>
    /// AccessServer的呼叫信令消息
    /// </summary>
    /// <param name="sigMsg"> 收到的SIP消息体 </param>
    void onAccessServerCallMsgReceived(string signalingMsg);

    /// <summary>
    /// 设备列表信息发生改变(同路演不再使用，保留)
    /// </summary>
    /// <param name="type"></param>
    /// <param name="device"></param>
    void onAccessServerUserDeviceChanged(DeviceUpdateOp type, UserDevice device);

    /// <summary>
    /// WebSocket连接状态改变
    /// </summary>
    /// <param name="status"></param>
    void onAccessServerConnChanged(WSConnectionStatus status);

    /// <summary>
    /// 通道预约消息发生改变
    /// </summary>
    /// <param name="type"></param>
    /// <param name="smContent"></param>
    void onAccessServerScheduleMeetingNotify(ScheduleMeetingContent smContent, ScheduledMeetingMsgType type);

    /// <summary>
    /// 会议预约消息发生改变
    /// </summary>
    /// <param name="type"></param>
    /// <param name="smContent"></param>
    void onAccessServerScheduleEventNotify(ScheduledEvent smContent, ScheduledEventType type);

    /// <summary>
    /// 设备参数配置发生改变
    /// </summary>
    /// <param name="configs"></param>
    void onAccessServerDeviceConfigChangedNotify(DeviceConfigs configs);

    /// <summary>
    /// 被邀请会议
    /// </summary>
    /// <param name="info"></param>
    void onAccessServerInviteCallNotify(CallUrlInfoResponse callInfo);

    /// <summary>
    /// 重启
    /// </summary>
    void onAccessServerRebootNotify();

    /// <summary>
    /// 恢复出厂设置
    /// </summary>
    void onAccessServerRecoveryNotify();

    /// <summary>
    /// 升级
    /// </summary>
    void onAccessServerUpgradeNotify();

    /// <summary>
    /// 开启/关闭录制
    /// </summary>
    /// <param name="isStart"></param>
    void onAccessServerRecordControlNotify(bool isStart);

    /// <summary>
    /// 开启/关闭内容录制
    /// </summary>
    /// <param name="isStart"></param>
    void onAccessServerContentControlNotify(bool isStart);

    /// <summary>
    /// 开启/关闭字幕
    /// </summary>
    /// <param name="isStart"></param>
    void onAccessServerCaptionNotify(CaptionNotify caption);

    /// <summary>
    /// 开启/关闭DRC
    /// </summary>
    /// <param name="e"></param>
    void onAccessServerInDRCNotify(InDRCNotify inDRC);
        /// <summary>
        /// DeltaTime
        /// </summary>
        /// <param name="deltaTime"></param>
    void onAccessServerDeltaTimeNotify(long deltaTime);

    /// <summary>
    /// This comes from the server with no parameters; it is the counterpart of restHandsdown.
    /// </summary>
    void onAccessServerHandDownNotify();

    /// <summary>
    /// This fires only on success; there is no matching failure notification.
    /// </summary>
    void onAccessServerValidateMailSuccessed();

    /// <summary>
    /// The expiry date arrives as a string alongside the number of days it is valid.
    /// </summary>
    void onAccessServerExpDateInfoUpdate(string expDate, int effectiveDays);

    /// <summary>
    /// 实时更新用户界面状态
    /// </summary>
    /// <remarks>
    /// Message Type: "UI_STATE_NOTIFY"
    /// </remarks>
    /// <param name="uiStateInfo">用户界面信息，遵循 JSON 格式</param>
    void onAccessServerUIStateNotify(string uiStateInfo);
    #endregion
}

}
