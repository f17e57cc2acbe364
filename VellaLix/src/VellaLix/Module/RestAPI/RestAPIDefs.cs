using System;
using System.Collections.Generic;

namespace VellaLix.Module.RestAPI
{
using VellaLix.Service.Types;

/// <summary>
/// RestAPI的调用错误码
/// </summary>
public enum RestAPIResults
{

    /// <summary>
    ///  成功
    /// </summary>
    NoError = 0,

    /// <summary>
    /// 无响应
    /// </summary>
    NoResponse,

    /// <summary>
    /// RestToken过期?
    /// </summary>
    E_400_Error,

    /// <summary>
    /// 密码已经过期
    /// </summary>
    E_400_2030_PasswordExpired,

    /// <summary>
    /// 无效邀请码
    /// </summary>
    E_400_2034_ActivationCodeError,

    /// <summary>
    /// 无效的绑定码，请重新输入
    /// </summary>
    E_400_2037_BindCodeError,

    /// <summary>
    /// 无效邮箱
    /// </summary>
    E_400_3080_InvalidPassword,

    /// <summary>
    /// 非企业会议(开启enterprisemeetings时，call/取码会返回这个错误码)
    /// </summary>
    E_400_3903_NotEnterpriseMeeting,

    /// <summary>
    /// 存储空间不足
    /// </summary>
    E_400_3904_NoStorageSpace,

    /// <summary>
    /// 无效的手写笔码
    /// </summary>
    E_400_700001_TouchLicenseInvalid,

    /// <summary>
    /// 手写笔码已使用
    /// </summary>
    E_400_700003_TouchLicenseUsed,

    /// <summary>
    /// 投屏需要序客APP版本号为3.2.0及更高，请您在App内升级版本，支持移动办公&投屏
    /// </summary>
    E_410_VersionTooLow,

    /// <summary>
    /// 密码错误，请重新输入。
    /// 推荐处理方式：
    ///		弹框密码错误，提示用户重新输入密码
    /// </summary>
    E_401_InvalidConfPassword,

    /// <summary>
    /// 用户密码错误或者用户已被删除
    /// </summary>
    E_403_UserPasswordError,

    /// <summary>
    /// 非企业账号
    /// </summary>
    E_403_2018_NotEnterpriseUser,

    /// <summary>
    /// 8~16位英文大小写字母、数字、特殊字符（~！@#$%^&*_-+=`|\(){}[]:;”‘<>,.?/）两种以上组合
    /// </summary>
    E_403_2001_InvalidAccountPsw,

    /// <summary>
    /// 手机号格式不对
    /// </summary>
    E_403_2030_PhoneNumberError,

    /// <summary>
    /// 手机号已经被注册
    /// </summary>
    E_403_2032_AlreadyRegistered,

    /// <summary>
    /// 手机号不能为空
    /// </summary>
    E_403_2033_PhoneNumberNull,

    /// <summary>
    /// 验证码错误
    /// </summary>
    E_403_2034_VertifyCodeError,

    /// <summary>
    /// 请求超过最大次数5次
    /// </summary>
    E_403_2035_MaxRequestTimes,

    /// <summary>
    /// 此账号未被注册
    /// </summary>
    E_403_2036_NotRegistered,

    /// <summary>
    /// 请求超过最大次数5次
    /// </summary>
    E_403_4101_MaxRequestTimes,

    /// <summary>
    /// 密码错误次数超过5次，尝试重置密码或5分钟后重试
    /// </summary>
    E_403_4103_PswErrorOver5Times,

    /// <summary>
    /// 密码错误
    /// </summary>
    E_403_4104_PasswordError,

    /// <summary>
    /// 今日请求过多，请明天尝试
    /// </summary>
    E_403_2009_TooManyCountCode,

    /// <summary>
    /// 邮箱已存在
    /// </summary>
    E_40X_600001_EmailExist,

    /// <summary>
    /// 500
    /// </summary>
    ServerError,
}

/// <summary>
/// 设备类型
/// </summary>
public enum RestAPIDeviceType
{
    /// <summary>
    /// 软终端
    /// </summary>
    SOFT = 1,

    /// <summary>
    /// 硬终端
    /// </summary>
    HARD = 2,

    /// <summary>
    /// 浏览器
    /// </summary>
    BROWSER = 3,

    /// <summary>
    /// 掌中宝
    /// </summary>
    NEMONO = 4,

    /// <summary>
    /// 桌面版
    /// </summary>
    DESKTOP = 5,
}
/// <summary>
/// 设备信息更新类型
/// </summary>
public enum DeviceUpdateOp
{
    /// <summary>
    /// These are used together with UserDevice in onAccessServerUserDeviceChanged.
    /// </summary>
    DEVICE_REMOVED,
    DEVICE_MODIFY_AVTAR,
    DEVICE_MODIFY_NAME,
    /// <summary>
    /// This is a count sentinel and not a real operation.
    /// </summary>
    DEVICE_MODIFY_MAX
}
/// <summary>
/// 通道定时消息类型
/// </summary>
public enum ScheduledEventType
{
    /// <summary>
    /// Keep these in step with ScheduledMeetingMsgType, which has the same member set.
    /// </summary>
    Create,
    Update,
    Cancel,
    Reminder
}
/// <summary>
/// 会议定时消息类型
/// </summary>
public enum ScheduledMeetingMsgType
{
    Create,
    Update,
    Cancel,
    Reminder
}
/// <summary>
/// 通话记录类型
/// </summary>
public enum CallInfoType
{
    /// <summary>
    /// Used for an ordinary call/url lookup.
    /// </summary>
    NORMAL,
    /// <summary>
    /// 匿名登录计算call/url时，callserver选路不同
    /// </summary>
    ANONYMOUS,
    /// <summary>
    /// 收到INVITE，呼叫计算call/url时，为了防止host调用导致掌中宝无法加会
    /// </summary>
    INCOMING

}

/// <summary>
/// 回调RestAPI消息
/// </summary>
public interface IRestAPICallBacks
{
    /// <summary>
    /// rest登录回调
    /// </summary>
    /// <param name="resp">LoginDataResponse</param>
    /// <param name="result"></param>
    void onRestLoginResult(Object resp, RestAPIResults result);

    /// <summary>
    /// rest注销回调
    /// </summary>
    /// <param name="result"></param>
    void onRestLogoutResult(RestAPIResults result);

    /// <summary>
    /// 密控root用户授权回调
    /// </summary>
    /// <param name="resp">LicenseActivateDataResponse</param>
    /// <param name="result"></param>
    void onRestLicenseActiveResult(Object resp, RestAPIResults result);

    /// <summary>
    /// 通话url信息回调(userid, number, incominguri)
    /// </summary>
    /// <param name="info"></param>
    /// <param name="result"></param>
    void onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse urlInfo, RestAPIResults result);

    /// <summary>
    /// NemoNumber改变回调(For test.)
    /// </summary>
    /// <param name="number"></param>
    /// <param name="result"></param>
    void onRestNemoNumberChanged(string number, RestAPIResults result);

    /// <summary>
    /// 设备列表回调
    /// </summary>
    /// <param name="devices"></param>
    /// <param name="result"></param>
    void onRestUserDeviceListChanged(List<UserDevice> devices, RestAPIResults result);

    /// <summary>
    /// 云会议列表
    /// </summary>
    /// <param name="rooms"></param>
    /// <param name="result"></param>
    void onRestCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults result);

    /// <summary>
    /// 云会议室配置 //
    /// </summary>
    /// <param name="config"></param>
    /// <param name="result"></param>
    void onRestCloudMeetingConfigResult(CloudMeetingRoom config, RestAPIResults result);

    /// <summary>
    /// Unlike most callbacks here, this carries no result code.
    /// </summary>
    void onRestHtml5UrlChanged(Html5Urls h5Urls);

    void onRestServerConfigChanged(ServerConfigResponse serverConfig);

    /// <summary>
    /// 客户端版本升级回调
    /// </summary>
    /// <param name="version"></param>
    /// <param name="result"></param>
    void onRestUpgradeEvent(VersionResponse version, RestAPIResults result);

    /// <summary>
    /// 更新用户信息后获取的信息
    /// </summary>
    /// <param name="profile"></param>
    void onRestUserProfileChanged(UserProfile userProfile, bool isEnterprise, UserDevice userDevice);

    /// <summary>
    /// A password check reports only its outcome, with no payload.
    /// </summary>
    void onRestValidatePasswordResult(RestAPIResults result);

    /// <summary>
    /// 企业通讯录
    /// </summary>
    /// <param name="enterpriseContacts"></param>
    /// <param name="result"></param>
    void onRestEnterpriseContactsResult(EntContResponse enterpriseContacts, RestAPIResults result);

    /// <summary>
    /// 录制权限
    /// </summary>
    /// <param name="recordAuthor"></param>
    /// <param name="result"></param>
    void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result);

    /// <summary>
    /// 检查录制空间
    /// </summary>
    /// <param name="chargeStorage"></param>
    /// <param name="result"></param>
    void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result);

    /// <summary>
    /// 时间错误时回调
    /// </summary>
    /// <param name="result"></param>
    void onRestLocalTimeError(RestAPIResults result);

    /// <summary>
    ///  修改密碼返回
    /// </summary>
    /// <param name="result"></param>
    void onRestChangedPasswordResult(string newPass, RestAPIResults result);

    /// <summary>
    /// 验证验证码返回
    /// </summary>
    /// <param name="result"></param>
    void onRestVerifyVerficationCodeResult(RestAPIResults result);

    /// <summary>
    /// 获取验证码返回
    /// </summary>
    /// <param name="result"></param>
    void onRestGetVerficationCodeResult(RestAPIResults result);
    /// <summary>
    /// 注册结果
    /// </summary>
    /// <param name="result"></param>
    void onRestRegisterResult(RestAPIResults result);
    /// <summary>
    /// 绑定邮箱的回调
    /// </summary>
    /// <param name="result"></param>
    void onRestBindEmailResult(RestAPIResults result);

    /// <summary>
    /// 验证格式的回调
    /// </summary>
    /// <param name="result"></param>
    void onRestCheckRegisterFormatResult(RestAPIResults result);


    /// <summary>
    /// The error argument is named err here rather than result.
    /// </summary>
    void onRestSDKUserResponse(SDKUserResponse resp, RestAPIResults err);
    void onRestSDKConferenceResponse(SDKConferenceResponse resp, RestAPIResults err);

    /// <summary>
    /// Configuration responses carry no result code, so the handler cannot tell failure apart from
    /// this argument alone.
    /// </summary>
    void onRestDeviceConfigResponse(DeviceConfigs configs);
    void onRestCustomConfigResponse(CustomConfigs customCfg);
    void onRestUICustomConfigResponsse(UICustomizationConfigs uiCfg);
    void onRestReportConnectionTestResponse(RestAPIResults result);
}

}
