using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using VellaLix.Module.DataCenter;
using VellaLix.Service.Types;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>The local database's operations, each through DatabaseMgr as NemoServiceImpl creates it, on a fresh folder.</summary>
    public class DatabaseMgrTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "vl-db-" + Guid.NewGuid().ToString("N"));
        readonly Observer observer = new Observer();
        readonly List<DatabaseMgr> opened = new List<DatabaseMgr>();

        public DatabaseMgrTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            foreach (DatabaseMgr db in opened)
                db.shutdown();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        DatabaseMgr Open()
        {
            var db = new DatabaseMgr(observer, folder);
            opened.Add(db);
            Settle(db);
            return db;
        }

        /// <summary>Jobs queued on the database thread run in order: this returns once those before it ran.</summary>
        static void Settle(DatabaseMgr db)
        {
            db.getServerAddress();
        }

        /// <summary>Test double for the callbacks DatabaseMgr reports its lists to.</summary>
        class Observer : IDatabaseMgrCallbacks
        {
            readonly BlockingCollection<object> results = new BlockingCollection<object>();

            public T Next<T>()
            {
                Assert.True(results.TryTake(out object result, TimeSpan.FromSeconds(10)), "no callback");
                return Assert.IsType<T>(result);
            }

            public void onDBGetLoginUserListResult(List<DBLoginUserInfo> userList) { results.Add(userList); }
            public void onDBGetLoginUserResult(DBLoginUserInfo userInfo) { results.Add(userInfo); }
            public void onDBGetCallRecordInfoListResult(List<DBCallRecordInfo> callRecordList) { results.Add(callRecordList); }
            public void onDBScheduleInfoListResult(List<DBScheduleInfo> scheduleInfoList) { results.Add(scheduleInfoList); }
        }

        [Fact]
        public void ServerAddressIsSavedAndReadBack()
        {
            var db = Open();
            db.updateServerAddress("http://127.0.0.1:18080", false);
            Assert.Equal("http://127.0.0.1:18080", db.getServerAddress());
        }

        [Fact]
        public void ProxySettingStartsAtTheDefaultAndIsReplaced()
        {
            var db = Open();
            Assert.Equal(new DBProxyInfo().ToString(), db.getProxyInfo());
            db.updateProxyInfo("socks5 127.0.0.1:1080 'x'", false);
            Assert.Equal("socks5 127.0.0.1:1080 'x'", db.getProxyInfo());
        }

        [Fact]
        public void LoginUsersAreUpdatedListedDeletedAndCleared()
        {
            var db = Open();
            db.updateLoginUser(new DBLoginUserInfo { userID = "alice", storePassword = true, password = "pw", autoLogin = false, date = 100 });
            db.updateLoginUser(new DBLoginUserInfo { userID = "bob", storePassword = false, password = "", autoLogin = false, date = 200 });
            db.updateLoginUser(new DBLoginUserInfo { userID = "alice", storePassword = true, password = "pw2", autoLogin = true, date = 300 });
            db.getLoginUserList();
            var users = observer.Next<List<DBLoginUserInfo>>();
            Assert.Equal(new[] { "alice", "bob" }, users.Select(u => u.userID).OrderBy(id => id));
            db.getLoginUser("alice");
            var alice = observer.Next<DBLoginUserInfo>();
            Assert.Equal(("pw2", true, true, 300L), (alice.password, alice.storePassword, alice.autoLogin, alice.date));

            db.deleteLoginUser("bob");
            db.getLoginUserList();
            Assert.Equal("alice", Assert.Single(observer.Next<List<DBLoginUserInfo>>()).userID);
            db.clearAllLoginUser();
            db.getLoginUserList();
            Assert.Empty(observer.Next<List<DBLoginUserInfo>>());
        }

        [Fact]
        public void CallRecordsAreKeptPerUser()
        {
            var db = Open();
            db.updateCallRecordInfo(new DBCallRecordInfo { id = "c1", userID = "alice", displayName = "Bob", dialNumber = "1001", needPassword = true, type = 2, date = 1700000000000, category = 1 });
            db.updateCallRecordInfo(new DBCallRecordInfo { id = "c2", userID = "alice", displayName = "Carol", dialNumber = "1002" });
            db.updateCallRecordInfo(new DBCallRecordInfo { id = "c3", userID = "bob", displayName = "Alice", dialNumber = "1000" });
            db.getCallRecordInfoList("alice");
            var records = observer.Next<List<DBCallRecordInfo>>().OrderBy(r => r.id).ToList();
            Assert.Equal(new[] { "c1", "c2" }, records.Select(r => r.id));
            Assert.Equal(("Bob", "1001", true, 2, 1700000000000L, 1),
                (records[0].displayName, records[0].dialNumber, records[0].needPassword, records[0].type, records[0].date, records[0].category));

            db.deleteCallRecordInfo("c2");
            db.clearCallRecordInfoByUser("bob");
            db.getCallRecordInfoList("");
            Assert.Equal("c1", Assert.Single(observer.Next<List<DBCallRecordInfo>>()).id);
        }

        static DBScheduleInfo Schedule(string id, long startTime, string yearWeek)
        {
            return new DBScheduleInfo { id = id, startTime = startTime, endTime = startTime + 3600000, title = "Review " + id, owner = 42, conferenceNumber = "9001", yearWeek = yearWeek, dayOfWeek = 3, meetingType = 1, periodDetail = "weekly", periodIndex = 2 };
        }

        [Fact]
        public void SchedulesAreListedByWeekInStartOrder()
        {
            var db = Open();
            db.updateScheduleInfo(Schedule("s2", 1700007200000, "202346"));
            db.updateScheduleInfo(Schedule("s1", 1700000000000, "202346"));
            db.updateScheduleInfo(Schedule("s3", 1700600000000, "202347"));
            var moved = Schedule("s1", 1700000000000, "202346");
            moved.title = "Moved";
            db.updateScheduleInfo(moved);
            db.getScheduleInfoList("202346");
            var week = observer.Next<List<DBScheduleInfo>>();
            Assert.Equal(new[] { "s1", "s2" }, week.Select(s => s.id));
            Assert.Equal(("Moved", 42L, 1, "weekly", 2), (week[0].title, week[0].owner, week[0].meetingType, week[0].periodDetail, week[0].periodIndex));

            Assert.True(db.hasScheduleById("s3"));
            db.deleteScheduleInfo("s3");
            Settle(db);
            Assert.False(db.hasScheduleById("s3"));
        }

        [Fact]
        public void AnOlderScheduleTableIsRebuiltKeepingItsRows()
        {
            // the schedule table as an older version left it: no meetingType, periodDetail, periodIndex
            Open().shutdown();
            using (var sqlite = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + Path.Combine(folder, "desk.mdb"))) {
                sqlite.Open();
                var command = sqlite.CreateCommand();
                command.CommandText = "alter table scheduleInfoV1 drop column meetingType; alter table scheduleInfoV1 drop column periodDetail; alter table scheduleInfoV1 drop column periodIndex;"
                    + "insert into scheduleInfoV1 (ID, startTime, endTime, title, address, details, owner, ownerName, ownerAvatar, autoInvite, conferenceNumber, createTime, week, password, participants, beginDay, endDay, yearWeek, dayOfWeek)"
                    + " values ('old', '1700000000000', '1700003600000', 'Old', '', '', '42', '', '', 0, '9001', '0', 0, '', '', '', '', 'stale', 3)";
                command.ExecuteNonQuery();
            }

            var db = Open();
            Settle(db); // the rebuild is queued behind the start
            DateTime start = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddMilliseconds(1700000000000);
            string yearWeek = start.Year + new GregorianCalendar().GetWeekOfYear(start, CalendarWeekRule.FirstDay, DayOfWeek.Sunday).ToString();
            db.getScheduleInfoList(yearWeek);
            var kept = Assert.Single(observer.Next<List<DBScheduleInfo>>());
            Assert.Equal(("old", "Old", "9001", 3, 0), (kept.id, kept.title, kept.conferenceNumber, kept.dayOfWeek, kept.meetingType));
        }

        [Fact]
        public void AppSettingsAreKeptPerUser()
        {
            var db = Open();
            db.updateAppSettingsInfo(new DBAppSettingsInfo { userId = "alice", displayName = "Alice", audioInID = "mic1", audioOutID = "spk1", videoInID = "cam1" });
            db.updateAppSettingsInfo(new DBAppSettingsInfo { userId = "bob", displayName = "Bob", audioInID = "mic2", audioOutID = "spk2", videoInID = "cam2" });
            db.updateAppSettingsInfo(new DBAppSettingsInfo { userId = "alice", displayName = "Alice L", audioInID = "mic3", audioOutID = "spk1", videoInID = "cam1" });
            Settle(db);
            var alice = db.getAppSettingsInfo("alice");
            Assert.Equal(("Alice L", "mic3", "spk1", "cam1"), (alice.displayName, alice.audioInID, alice.audioOutID, alice.videoInID));
            Assert.Equal("cam2", db.getAppSettingsInfo("bob").videoInID);
        }

        [Fact]
        public void EnterpriseContactsGroupMembersAndVersionAreKept()
        {
            var db = Open();
            db.updateEntConInfo(new List<DBEnterpriseContactInfo> {
                new DBEnterpriseContactInfo { id = "u1", uId = "11", name = "Zed", number = "2001", url = "http://127.0.0.1/z", deviceType = "USER" },
                new DBEnterpriseContactInfo { id = "u2", uId = "12", name = "Amy", number = "2002", url = "", deviceType = "USER" },
                new DBEnterpriseContactInfo { id = "r1", uId = "13", name = "Room", number = "3001", url = "", deviceType = "NEMO" } });
            db.updateEntConInfo(new DBEnterpriseContactInfo { id = "u1", uId = "11", name = "Zoe", number = "2001", url = "", deviceType = "USER" });
            db.deleteEntConInfo("r1");
            var contacts = db.getEntConInfo(new[] { "USER", "NEMO" });
            Assert.Equal(new[] { "USER" }, contacts.Keys);
            Assert.Equal(new[] { "Amy", "Zoe" }, contacts["USER"].Select(c => c.name));

            db.updateEntGroupConInfo("g1", new List<string> { "11", "12", "13" });
            db.deleteEntGroupConInfo("g1", new List<string> { "12" });
            Assert.Equal(new[] { "11", "13" }, db.getEntGroupConInfo("g1").OrderBy(id => id));
            db.clearAllEntGroupConInfo();
            Assert.Empty(db.getEntGroupConInfo("g1"));

            db.updateContactsVersion(new EnterpriseContactVersion { userID = "alice", enterpriseId = "e1", vs = 5 });
            db.updateContactsVersion(new EnterpriseContactVersion { userID = "alice", enterpriseId = "e1", vs = 6 });
            Assert.Equal(6, db.getContactsVersion("alice").vs);
        }

        [Fact]
        public void CameraPresetsAreKeptPerLocationAndIndex()
        {
            var db = Open();
            db.updateCameraPreset("usb1", 0, new DBCameraPresetInfo { mCameraPanPos = 10, mCameraTiltPos = 20, mCameraZoomPos = 30, mCurPosImageCapturePath = "p0.jpg" });
            db.updateCameraPreset("usb1", 1, new DBCameraPresetInfo { mCameraPanPos = 11 });
            db.updateCameraPreset("usb2", 0, new DBCameraPresetInfo { mCameraPanPos = 12 });
            db.updateCameraPreset("usb1", 0, new DBCameraPresetInfo { mCameraPanPos = 15, mCameraTiltPos = 25, mCameraZoomPos = 35, mCurPosImageCapturePath = "p1.jpg" });
            db.delCameraPreSet("usb2", -1);
            Settle(db);
            var presets = db.getCameraPresetDict();
            Assert.Equal(new[] { "usb1" }, presets.Keys);
            var first = presets["usb1"][0];
            Assert.Equal((15, 25, 35, "p1.jpg"), (first.mCameraPanPos, first.mCameraTiltPos, first.mCameraZoomPos, first.mCurPosImageCapturePath));
            db.delCameraPreSet("usb1", 1);
            Settle(db);
            Assert.Equal(new[] { 0 }, db.getCameraPresetDict()["usb1"].Keys);
        }

        [Fact]
        public void CameraSettingsAreKeptPerCamera()
        {
            var db = Open();
            db.updateCameraSetting(new DBCameraParamSettingInfo { mCameraKeyId = "cam1", mSaturation = 1, mChroma = 2, mBrightness = 3, mContrast = 4, mAcutance = 5, mFlipVertical = true });
            db.updateCameraSetting(new DBCameraParamSettingInfo { mCameraKeyId = "cam2", mSaturation = 9 });
            db.updateCameraSetting(new DBCameraParamSettingInfo { mCameraKeyId = "cam1", mSaturation = 6, mChroma = 2, mBrightness = 3, mContrast = 4, mAcutance = 5, mFlipVertical = true });
            db.delCameraSetting("cam2");
            var cam1 = Assert.Single(db.getAllCameraSetting());
            Assert.Equal(("cam1", 6, 5, true), (cam1.mCameraKeyId, cam1.mSaturation, cam1.mAcutance, cam1.mFlipVertical));
        }

        [Fact]
        public void CameraAutoSwitchIsKeptPerMicChannel()
        {
            var db = Open();
            db.updateCameraAutoSwitch("mic1", 0, new DBCameraAutoSwitchInfo { mCameraLocation = "usb1", mIsPrimaryCamera = true });
            db.updateCameraAutoSwitch("mic1", 1, new DBCameraAutoSwitchInfo { mCameraLocation = "usb2", mIsPrimaryCamera = false });
            db.updateCameraAutoSwitch("mic1", 1, new DBCameraAutoSwitchInfo { mCameraLocation = "usb3", mIsPrimaryCamera = true });
            db.delCameraAutoSwitch("mic1", 0);
            Settle(db);
            var channel = Assert.Single(db.getCameraAutoSwitchDict()["mic1"]);
            Assert.Equal((1, "usb3", true), (channel.Key, channel.Value.mCameraLocation, channel.Value.mIsPrimaryCamera));
            db.clearCameraAutoSwitchConfig();
            Settle(db);
            Assert.Null(db.getCameraAutoSwitchDict());
        }

        [Fact]
        public void AutoRecallIsSavedAndReadBack()
        {
            var db = Open();
            Assert.False(db.getAutoRecallInfo().mIsOpened);
            db.updateAutoRecallInfo(new DBAutoRecallInfo { mIsOpened = true, mRetryCount = 2, mVcNumber = "9001" });
            var info = db.getAutoRecallInfo();
            Assert.Equal((true, 2, "9001"), (info.mIsOpened, info.mRetryCount, info.mVcNumber));
        }

        [Fact]
        public void ServerRouteIsSavedAndReadBack()
        {
            var db = Open();
            Assert.Empty(db.getServerRouteInfo().mUserSelectedSiteCode);
            var route = new DBServerRouteConfig();
            route.mUserSelectedSiteCode["alice"] = "site-2";
            db.updateServerRouteInfo(route);
            Assert.Equal("site-2", db.getServerRouteInfo().mUserSelectedSiteCode["alice"]);
        }

        [Fact]
        public void CustomerConfigIsCreatedThenReplaced()
        {
            var db = Open();
            db.updateCustomerConfig(new DBCustomerInfo { mCustomerTitle = "First", mMaxDisplayScreen = 1 });
            db.updateCustomerConfig(new DBCustomerInfo { mCustomerTitle = "Second", mMaxDisplayScreen = 2 });
            var config = Newtonsoft.Json.JsonConvert.DeserializeObject<DBCustomerInfo>(db.getCustomerConfig());
            Assert.Equal(("Second", 2), (config.mCustomerTitle, config.mMaxDisplayScreen));
        }

        [Fact]
        public void ASecondDatabaseMgrFindsWhatTheFirstWrote()
        {
            var first = Open();
            first.updateServerAddress("http://127.0.0.1:18081", false);
            first.updateLoginUser(new DBLoginUserInfo { userID = "alice", password = "", date = 1 });
            Settle(first);
            first.shutdown();

            var second = Open();
            Assert.Equal(1, second.getDBVersion());
            Assert.Equal("http://127.0.0.1:18081", second.getServerAddress());
            second.getLoginUserList();
            Assert.Equal("alice", Assert.Single(observer.Next<List<DBLoginUserInfo>>()).userID);
        }
    }
}
