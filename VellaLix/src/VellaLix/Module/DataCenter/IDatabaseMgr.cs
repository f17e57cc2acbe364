/*
 * Declares a persistence contract grouped by record kind, where each group pairs update and get
 * calls with delete or clear calls keyed by user id, group id, camera location plus an int, or a
 * contact id. Several reads return void: the login user list, a single login user, call records
 * and schedules. The callback interface below declares result methods carrying exactly those
 * types, so those reads complete through a registered callback rather than a return value. Some
 * writers take optional waitDone or isDefault flags that default to false.
 */
using System.Collections.Generic;

namespace VellaLix.Module.DataCenter
{
    using DBEnterpriseContactInfo = Service.Types.DBEnterpriseContactInfo;
    using DBAppSettingsInfo = Service.Types.DBAppSettingsInfo;
    using EnterpriseContactVersion = Service.Types.EnterpriseContactVersion;
    using DBNemoRoomConfig = Service.Types.DBNemoRoomConfig;
    using DBCameraPresetInfo = Service.Types.DBCameraPresetInfo;
    using DBCameraParamSettingInfo = Service.Types.DBCameraParamSettingInfo;
    using DBCameraAutoSwitchInfo = Service.Types.DBCameraAutoSwitchInfo;
    using DBLoginUserInfo = Service.Types.DBLoginUserInfo;
    using DBCallRecordInfo = Service.Types.DBCallRecordInfo;
    using DBScheduleInfo = Service.Types.DBScheduleInfo;
    using DBCustomerInfo = Service.Types.DBCustomerInfo;
    using DBAutoRecallInfo = Service.Types.DBAutoRecallInfo;
    using DBServerRouteConfig = Service.Types.DBServerRouteConfig;

/// <summary>    
/// 数据存贮的接口类
/// </summary>
public interface IDatabaseMgr
{
    /// <summary>
    /// 关闭数据库
    /// </summary>
    /// <returns>
    /// void
    /// </returns>
    void shutdown();

    /// <summary>
    /// The proxy is stored and read back as one plain string; only the writer carries the isDefault
    /// flag.
    /// </summary>
    string getProxyInfo();
    void updateProxyInfo(string proxyStr, bool isDefault);

    /// <summary>
    /// Group membership is a list of user id strings per group id; update and delete both take a
    /// list, so several members change in one call.
    /// </summary>
    List<string> getEntGroupConInfo(string groupId);
    void updateEntGroupConInfo(string groupId, List<string> userIds);
    void deleteEntGroupConInfo(string groupId, List<string> userIds);
    void clearAllEntGroupConInfo();

    /// <summary>
    /// The array overload returns a string-keyed dictionary of contact lists, the single-type
    /// overload one list; update and delete each come in list and single-item forms.
    /// </summary>
    Dictionary<string, List<DBEnterpriseContactInfo> > getEntConInfo(string[] types);
    List<DBEnterpriseContactInfo> getEntConInfo(string type);
    void updateEntConInfo(List<DBEnterpriseContactInfo> contactList);
    void updateEntConInfo(DBEnterpriseContactInfo info);
    void deleteEntConInfo(List<string> Ids);
    void deleteEntConInfo(string Id);
    void clearAllEntConInfo();

    void clearAllEntConVer();
    void updateContactsVersion(Service.Types.EnterpriseContactVersion info);
    EnterpriseContactVersion getContactsVersion(string userID);

    void updateAppSettingsInfo(DBAppSettingsInfo appSettingInfo);
    DBAppSettingsInfo getAppSettingsInfo(string userID);

    void updateDBVersion(int ver);
    int getDBVersion();

    void updateServerAddress(string address, bool isDefault);
    string getServerAddress();

    DBNemoRoomConfig getNemoRoomConfig();
    /// <summary>
    /// waitDone is optional and false by default; clearAllCallRecordInfo takes the same flag.
    /// </summary>
    void updateNemoRoomConfig(DBNemoRoomConfig config, bool waitDone = false);

    /// <summary>
    /// Presets form a two-level map, location string then int index, and delete and update address
    /// one entry by that pair.
    /// </summary>
    void clearCameraPreset();
    void delCameraPreSet(string location, int index);
    void updateCameraPreset(string location, int index, DBCameraPresetInfo config);
    Dictionary<string, Dictionary<int, DBCameraPresetInfo>> getCameraPresetDict();

    void clearAllCameraSetting();
    void delCameraSetting(string KeyId);
    void updateCameraSetting(DBCameraParamSettingInfo config);
    List<DBCameraParamSettingInfo> getAllCameraSetting();

    /// <summary>
    /// Same two-level shape as the presets, except the inner int key is the microphone channel.
    /// </summary>
    void clearCameraAutoSwitchConfig();
    void delCameraAutoSwitch(string location, int micChannel);
    void updateCameraAutoSwitch(string location, int micChannel, DBCameraAutoSwitchInfo info);
    Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> getCameraAutoSwitchDict();

    void updateNotificationFloor(long floor);
    long getNotificationFloor();

    /// <summary>
    /// Returns nothing; the list is delivered through onDBGetLoginUserListResult, and getLoginUser
    /// likewise through onDBGetLoginUserResult.
    /// </summary>
    void getLoginUserList();
    void updateLoginUser(DBLoginUserInfo userInfo);
    void deleteLoginUser(string userID);
    void clearAllLoginUser();
    void getLoginUser(string userID);

    void getCallRecordInfoList(string userID);
    void updateCallRecordInfo(DBCallRecordInfo callInfo);
    void deleteCallRecordInfo(string recordID);
    void clearCallRecordInfoByUser(string userID);
    void clearAllCallRecordInfo(bool waitDone = false);

    /// <summary>
    /// The only synchronous schedule call; the list read is keyed by a yearWeek string and answers
    /// through onDBScheduleInfoListResult.
    /// </summary>
    bool hasScheduleById(string id);
    void getScheduleInfoList(string yearWeek);
    void updateScheduleInfo(DBScheduleInfo scheduleInfo);
    void deleteScheduleInfo(string id);

    /// <summary>
    /// The update takes a DBCustomerInfo, but the getter hands back a string.
    /// </summary>
    void updateCustomerConfig(DBCustomerInfo info);
    string getCustomerConfig();

    void updateAutoRecallInfo(DBAutoRecallInfo info, bool isDefault = false);
    DBAutoRecallInfo getAutoRecallInfo();

    void updateServerRouteInfo(DBServerRouteConfig info, bool isDefault = false);
    DBServerRouteConfig getServerRouteInfo();
}
/// <summary>    
/// 数据存贮的回调消息
/// </summary>
public interface IDatabaseMgrCallbacks
{
    /// <summary>
    /// 登录用户信息获取成功
    /// </summary>
    /// <returns>
    /// void
    /// </returns>
    void onDBGetLoginUserListResult(List<DBLoginUserInfo> userList);

    void onDBGetLoginUserResult(DBLoginUserInfo userInfo);



    void onDBGetCallRecordInfoListResult(List<DBCallRecordInfo> callRecordList);


    /// <summary>
    /// schedule 列表
    /// </summary>
    void onDBScheduleInfoListResult(List<DBScheduleInfo> scheduleInfoList);
}

}
