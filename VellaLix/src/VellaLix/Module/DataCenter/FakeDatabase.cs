/*
 * Keeps each kind of record in its own dictionary, keyed by id, user, location or channel, with
 * every field guarded by one lock. Objects are copied by a JSON round trip. Most getters answer
 * directly under the lock. The login-user, call-record and schedule queries take a snapshot under
 * the lock, then post it to a single handler thread that passes it to the callbacks given at
 * construction. A few settings are held as JSON text and rebuilt on every read. shutdown stops
 * only that handler thread; the stored data stays.
 */
using System.Collections.Generic;
using System.Linq;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;

namespace VellaLix.Module.DataCenter
{
    /// <summary>
    /// The store for the APPSDK device type: it keeps what it is given in memory for the life of
    /// the process and writes nothing to disk. Objects are copied on the way in and out, as a
    /// database would. The queries that answer through IDatabaseMgrCallbacks (login users, call
    /// records, schedules) answer as DatabaseMgr does: after the call returns, in call order, on the
    /// store's own thread, with what was stored when the call was made.
    /// </summary>
    public class FakeDatabase : IDatabaseMgr
    {
        /// <summary>
        /// This lock guards every field below. Each public method takes it at most once, and
        /// callbacks are never invoked while it is held.
        /// </summary>
        private readonly object mLock = new object();
        /// <summary>
        /// Receives the results of the login-user, call-record and schedule queries, always on the
        /// handler thread.
        /// </summary>
        private readonly IDatabaseMgrCallbacks mCallbacks;
        /// <summary>
        /// Posted actions run one at a time in post order, which is what keeps callback order equal
        /// to call order.
        /// </summary>
        private readonly Handler mHandler = new Handler("FakeDatabaseThread");

        private string mProxy = null;
        private string mServerAddress = null;
        /// <summary>
        /// These three fields hold JSON text instead of objects, so the stored value and any
        /// returned object never share an instance.
        /// </summary>
        private string mCustomerConfig = null;
        private string mAutoRecall = null;
        private string mServerRoute = null;
        private DBNemoRoomConfig mNemoRoomConfig = null;
        private int mDBVersion = 0;
        private long mNotificationFloor = 0;

        /// <summary>
        /// A set per group, so an id added twice to the same group is stored once.
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> mGroupContacts = new Dictionary<string, HashSet<string>>();
        private readonly Dictionary<string, DBEnterpriseContactInfo> mContacts = new Dictionary<string, DBEnterpriseContactInfo>();
        private readonly Dictionary<string, EnterpriseContactVersion> mContactVersions = new Dictionary<string, EnterpriseContactVersion>();
        private readonly Dictionary<string, DBAppSettingsInfo> mAppSettings = new Dictionary<string, DBAppSettingsInfo>();
        /// <summary>
        /// Maps location to index to preset. Deleting entries can leave an inner dictionary empty;
        /// the dict getter skips such locations.
        /// </summary>
        private readonly Dictionary<string, Dictionary<int, DBCameraPresetInfo>> mCameraPresets = new Dictionary<string, Dictionary<int, DBCameraPresetInfo>>();
        private readonly Dictionary<string, DBCameraParamSettingInfo> mCameraSettings = new Dictionary<string, DBCameraParamSettingInfo>();
        private readonly Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> mCameraAutoSwitch = new Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>>();
        private readonly Dictionary<string, DBLoginUserInfo> mLoginUsers = new Dictionary<string, DBLoginUserInfo>();
        private readonly Dictionary<string, DBCallRecordInfo> mCallRecords = new Dictionary<string, DBCallRecordInfo>();
        private readonly Dictionary<string, DBScheduleInfo> mSchedules = new Dictionary<string, DBScheduleInfo>();

        public FakeDatabase(IDatabaseMgrCallbacks callbacks)
        {
            mCallbacks = callbacks;
        }

        private static T copy<T>(T obj) where T : class
        {
            // Serializing to JSON and back means caller and store never share an instance. Only
            // what survives that round trip is kept, and null stays null.
            return obj == null ? null : (T)JsonUtil.toObject(JsonUtil.toJson(obj), typeof(T));
        }

        public void shutdown()
        {
            mHandler.shutdown();
        }

        public string getProxyInfo()
        {
            lock (mLock) return mProxy;
        }

        public void updateProxyInfo(string proxyStr, bool isDefault)
        {
            lock (mLock) mProxy = proxyStr;
        }

        public List<string> getEntGroupConInfo(string groupId)
        {
            lock (mLock)
            {
                HashSet<string> ids;
                // An unknown group gives an empty list, not null. The new list is detached from
                // the set, and its order is the set's enumeration order.
                return mGroupContacts.TryGetValue(groupId, out ids) ? new List<string>(ids) : new List<string>();
            }
        }

        public void updateEntGroupConInfo(string groupId, List<string> userIds)
        {
            lock (mLock)
            {
                HashSet<string> ids;
                // The group's set is created on its first update.
                if (!mGroupContacts.TryGetValue(groupId, out ids))
                {
                    ids = new HashSet<string>();
                    mGroupContacts[groupId] = ids;
                }
                // Update merges and never removes. For example, {a,b} updated with [b,c] becomes
                // {a,b,c}.
                ids.UnionWith(userIds);
            }
        }

        public void deleteEntGroupConInfo(string groupId, List<string> userIds)
        {
            lock (mLock)
            {
                HashSet<string> ids;
                // An unknown group is a no-op. A group emptied here keeps its now-empty set.
                if (mGroupContacts.TryGetValue(groupId, out ids))
                    ids.ExceptWith(userIds);
            }
        }

        public void clearAllEntGroupConInfo()
        {
            lock (mLock) mGroupContacts.Clear();
        }

        /// <summary>
        /// Contacts of each asked type, ordered by name; types without contacts are left out.
        /// </summary>
        public Dictionary<string, List<DBEnterpriseContactInfo>> getEntConInfo(string[] types)
        {
            Dictionary<string, List<DBEnterpriseContactInfo>> dict = new Dictionary<string, List<DBEnterpriseContactInfo>>();
            lock (mLock)
            {
                foreach (string type in types)
                {
                    // Each contact is copied after sorting. String ordering puts a null name
                    // first.
                    List<DBEnterpriseContactInfo> contacts = mContacts.Values.Where(c => c.deviceType == type)
                        .OrderBy(c => c.name).Select(c => copy(c)).ToList();
                    // ContainsKey lets a type repeated in the array be answered once. For example,
                    // types ["A","A","B"] with two A contacts and no B give only {A: two
                    // contacts}.
                    if (contacts.Count > 0 && !dict.ContainsKey(type))
                        dict.Add(type, contacts);
                }
            }
            return dict;
        }

        public List<DBEnterpriseContactInfo> getEntConInfo(string type)
        {
            Dictionary<string, List<DBEnterpriseContactInfo>> dict = getEntConInfo(new string[] { type });
            // Unlike the array overload, a type with no contacts gives null here, not an empty
            // list.
            return dict.ContainsKey(type) ? dict[type] : null;
        }

        public void updateEntConInfo(List<DBEnterpriseContactInfo> contactList)
        {
            lock (mLock)
            {
                // Contacts are keyed by id, so an existing id is replaced, and within one list the
                // later entry with a repeated id wins.
                foreach (DBEnterpriseContactInfo contact in contactList)
                    mContacts[contact.id] = copy(contact);
            }
        }

        public void updateEntConInfo(DBEnterpriseContactInfo info)
        {
            updateEntConInfo(new List<DBEnterpriseContactInfo> { info });
        }

        public void deleteEntConInfo(List<string> Ids)
        {
            lock (mLock)
            {
                // Ids that are not stored are skipped silently.
                foreach (string id in Ids)
                    mContacts.Remove(id);
            }
        }

        public void deleteEntConInfo(string Id)
        {
            deleteEntConInfo(new List<string> { Id });
        }

        public void clearAllEntConInfo()
        {
            lock (mLock) mContacts.Clear();
        }

        public void clearAllEntConVer()
        {
            lock (mLock) mContactVersions.Clear();
        }

        public void updateContactsVersion(EnterpriseContactVersion info)
        {
            lock (mLock) mContactVersions[info.userID] = copy(info);
        }

        public EnterpriseContactVersion getContactsVersion(string userID)
        {
            lock (mLock)
            {
                EnterpriseContactVersion v;
                // A user with no stored version gets a fresh default object, never null.
                return mContactVersions.TryGetValue(userID, out v) ? copy(v) : new EnterpriseContactVersion();
            }
        }

        public void updateAppSettingsInfo(DBAppSettingsInfo appSettingInfo)
        {
            lock (mLock) mAppSettings[appSettingInfo.userId] = copy(appSettingInfo);
        }

        public DBAppSettingsInfo getAppSettingsInfo(string userID)
        {
            lock (mLock)
            {
                DBAppSettingsInfo info;
                // An unknown user likewise gets a fresh default settings object.
                return mAppSettings.TryGetValue(userID, out info) ? copy(info) : new DBAppSettingsInfo();
            }
        }

        public void updateDBVersion(int ver)
        {
            lock (mLock) mDBVersion = ver;
        }

        public int getDBVersion()
        {
            lock (mLock) return mDBVersion;
        }

        public void updateServerAddress(string address, bool isDefault)
        {
            lock (mLock) mServerAddress = address;
        }

        public string getServerAddress()
        {
            lock (mLock) return mServerAddress;
        }

        public DBNemoRoomConfig getNemoRoomConfig()
        {
            // This returns null until a config has been stored, or after null was stored.
            lock (mLock) return copy(mNemoRoomConfig);
        }

        public void updateNemoRoomConfig(DBNemoRoomConfig config, bool waitDone = false)
        {
            lock (mLock) mNemoRoomConfig = copy(config);
        }

        public void clearCameraPreset()
        {
            lock (mLock) mCameraPresets.Clear();
        }

        public void delCameraPreSet(string location, int index)
        {
            lock (mLock)
            {
                Dictionary<int, DBCameraPresetInfo> presets;
                if (mCameraPresets.TryGetValue(location, out presets))
                    presets.Remove(index);
            }
        }

        public void updateCameraPreset(string location, int index, DBCameraPresetInfo config)
        {
            lock (mLock)
            {
                Dictionary<int, DBCameraPresetInfo> presets;
                // The inner dictionary is created on a location's first preset; storing the same
                // index again overwrites it.
                if (!mCameraPresets.TryGetValue(location, out presets))
                {
                    presets = new Dictionary<int, DBCameraPresetInfo>();
                    mCameraPresets[location] = presets;
                }
                presets[index] = copy(config);
            }
        }

        /// <summary>
        /// Null when no preset is stored.
        /// </summary>
        public Dictionary<string, Dictionary<int, DBCameraPresetInfo>> getCameraPresetDict()
        {
            lock (mLock)
            {
                // This returns null, not an empty dictionary, when no location holds a preset,
                // including when every inner dictionary was emptied by deletes.
                if (!mCameraPresets.Values.Any(p => p.Count > 0))
                    return null;
                // Only locations that still have presets are returned, and every preset is copied,
                // so the result can be changed freely.
                return mCameraPresets.Where(p => p.Value.Count > 0)
                    .ToDictionary(p => p.Key, p => p.Value.ToDictionary(e => e.Key, e => copy(e.Value)));
            }
        }

        public void clearAllCameraSetting()
        {
            lock (mLock) mCameraSettings.Clear();
        }

        public void delCameraSetting(string KeyId)
        {
            lock (mLock) mCameraSettings.Remove(KeyId);
        }

        public void updateCameraSetting(DBCameraParamSettingInfo config)
        {
            // Camera settings are copied with Clone instead of the JSON copy, keyed by
            // mCameraKeyId; getAllCameraSetting clones again on the way out.
            lock (mLock) mCameraSettings[config.mCameraKeyId] = config.Clone();
        }

        public List<DBCameraParamSettingInfo> getAllCameraSetting()
        {
            lock (mLock) return mCameraSettings.Values.Select(c => c.Clone()).ToList();
        }

        public void clearCameraAutoSwitchConfig()
        {
            lock (mLock) mCameraAutoSwitch.Clear();
        }

        public void delCameraAutoSwitch(string location, int micChannel)
        {
            lock (mLock)
            {
                Dictionary<int, DBCameraAutoSwitchInfo> infos;
                if (mCameraAutoSwitch.TryGetValue(location, out infos))
                    infos.Remove(micChannel);
            }
        }

        public void updateCameraAutoSwitch(string location, int micChannel, DBCameraAutoSwitchInfo info)
        {
            lock (mLock)
            {
                Dictionary<int, DBCameraAutoSwitchInfo> infos;
                // This follows the same scheme as presets: the inner dictionary per location is
                // created on first use, and the mic channel is the inner key.
                if (!mCameraAutoSwitch.TryGetValue(location, out infos))
                {
                    infos = new Dictionary<int, DBCameraAutoSwitchInfo>();
                    mCameraAutoSwitch[location] = infos;
                }
                infos[micChannel] = copy(info);
            }
        }

        /// <summary>
        /// Null when nothing is stored.
        /// </summary>
        public Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> getCameraAutoSwitchDict()
        {
            lock (mLock)
            {
                // As with presets, this returns null when every location is empty, and otherwise
                // only non-empty locations with copied entries.
                if (!mCameraAutoSwitch.Values.Any(p => p.Count > 0))
                    return null;
                return mCameraAutoSwitch.Where(p => p.Value.Count > 0)
                    .ToDictionary(p => p.Key, p => p.Value.ToDictionary(e => e.Key, e => copy(e.Value)));
            }
        }

        public void updateNotificationFloor(long floor)
        {
            lock (mLock) mNotificationFloor = floor;
        }

        public long getNotificationFloor()
        {
            lock (mLock) return mNotificationFloor;
        }

        public void getLoginUserList()
        {
            List<DBLoginUserInfo> users;
            // The snapshot is taken under the lock before posting, so updates made after this call
            // returns never show in the result.
            lock (mLock) users = mLoginUsers.Values.Select(u => copy(u)).ToList();
            mHandler.postAction(() => mCallbacks.onDBGetLoginUserListResult(users));
        }

        public void updateLoginUser(DBLoginUserInfo userInfo)
        {
            lock (mLock) mLoginUsers[userInfo.userID] = copy(userInfo);
        }

        public void deleteLoginUser(string userID)
        {
            lock (mLock) mLoginUsers.Remove(userID);
        }

        public void clearAllLoginUser()
        {
            lock (mLock) mLoginUsers.Clear();
        }

        /// <summary>
        /// An empty DBLoginUserInfo when the user is not stored.
        /// </summary>
        public void getLoginUser(string userID)
        {
            DBLoginUserInfo stored, user;
            // For example, getLoginUser("u1") with nothing stored under "u1" posts a new
            // DBLoginUserInfo, not null.
            lock (mLock) user = mLoginUsers.TryGetValue(userID, out stored) ? copy(stored) : new DBLoginUserInfo();
            mHandler.postAction(() => mCallbacks.onDBGetLoginUserResult(user));
        }

        /// <summary>
        /// The records of the user; an empty userID gives every record.
        /// </summary>
        public void getCallRecordInfoList(string userID)
        {
            List<DBCallRecordInfo> records;
            // Records are returned in dictionary enumeration order, not sorted; a non-empty userID
            // keeps only exact matches.
            lock (mLock) records = mCallRecords.Values.Where(r => userID.Length == 0 || r.userID == userID).Select(r => copy(r)).ToList();
            mHandler.postAction(() => mCallbacks.onDBGetCallRecordInfoListResult(records));
        }

        public void updateCallRecordInfo(DBCallRecordInfo callInfo)
        {
            lock (mLock) mCallRecords[callInfo.id] = copy(callInfo);
        }

        public void deleteCallRecordInfo(string recordID)
        {
            lock (mLock) mCallRecords.Remove(recordID);
        }

        public void clearCallRecordInfoByUser(string userID)
        {
            lock (mLock)
            {
                // Matching keys are collected into a list first, because removing from a
                // Dictionary while enumerating it throws.
                foreach (string id in mCallRecords.Where(r => r.Value.userID == userID).Select(r => r.Key).ToList())
                    mCallRecords.Remove(id);
            }
        }

        public void clearAllCallRecordInfo(bool waitDone = false)
        {
            lock (mLock) mCallRecords.Clear();
        }

        public bool hasScheduleById(string id)
        {
            // A null id returns false here, since ContainsKey would throw on it.
            lock (mLock) return id != null && mSchedules.ContainsKey(id);
        }

        /// <summary>
        /// The schedules of the week, in start order; an empty yearWeek gives every schedule.
        /// </summary>
        public void getScheduleInfoList(string yearWeek)
        {
            List<DBScheduleInfo> schedules;
            lock (mLock)
            {
                // yearWeek must not be null. Only the filtered branch is ordered by startTime; the
                // empty-yearWeek branch returns schedules in dictionary order.
                schedules = yearWeek.Length == 0 ? mSchedules.Values.Select(x => copy(x)).ToList()
                    : mSchedules.Values.Where(x => x.yearWeek == yearWeek).OrderBy(x => x.startTime).Select(x => copy(x)).ToList();
            }
            mHandler.postAction(() => mCallbacks.onDBScheduleInfoListResult(schedules));
        }

        public void updateScheduleInfo(DBScheduleInfo scheduleInfo)
        {
            lock (mLock) mSchedules[scheduleInfo.id] = copy(scheduleInfo);
        }

        public void deleteScheduleInfo(string id)
        {
            lock (mLock) mSchedules.Remove(id);
        }

        public void updateCustomerConfig(DBCustomerInfo info)
        {
            // Only the JSON text is kept, so getCustomerConfig hands back that text, not a
            // DBCustomerInfo.
            lock (mLock) mCustomerConfig = JsonUtil.toJson(info);
        }

        /// <summary>
        /// The stored DBCustomerInfo as JSON, or null.
        /// </summary>
        public string getCustomerConfig()
        {
            lock (mLock) return mCustomerConfig;
        }

        public void updateAutoRecallInfo(DBAutoRecallInfo info, bool isDefault = false)
        {
            lock (mLock) mAutoRecall = JsonUtil.toJson(info);
        }

        public DBAutoRecallInfo getAutoRecallInfo()
        {
            lock (mLock)
            {
                // Deserializing on each read gives every caller its own instance. When nothing is
                // stored, or the JSON yields null, a new default DBAutoRecallInfo is returned.
                DBAutoRecallInfo info = mAutoRecall == null ? null : (DBAutoRecallInfo)JsonUtil.toObject(mAutoRecall, typeof(DBAutoRecallInfo));
                return info ?? new DBAutoRecallInfo();
            }
        }

        public void updateServerRouteInfo(DBServerRouteConfig info, bool isDefault = false)
        {
            lock (mLock) mServerRoute = JsonUtil.toJson(info);
        }

        public DBServerRouteConfig getServerRouteInfo()
        {
            lock (mLock)
            {
                // This is the same as getAutoRecallInfo: a fresh object on every read, and a
                // default DBServerRouteConfig when nothing usable is stored.
                DBServerRouteConfig info = mServerRoute == null ? null : (DBServerRouteConfig)JsonUtil.toObject(mServerRoute, typeof(DBServerRouteConfig));
                return info ?? new DBServerRouteConfig();
            }
        }
    }
}
