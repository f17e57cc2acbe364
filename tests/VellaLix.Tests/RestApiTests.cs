using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>
    /// The REST jobs end to end: RestAPI joined as NemoServiceImpl joins it (observer, DatabaseMgr,
    /// PC_CLIENT), pointed at the cloud stand-in with setServerAddress, results read from the
    /// callbacks.
    /// </summary>
    [Collection("CloudServer")]
    public class RestApiTests : IDisposable
    {
        private static int sPhone = new Random().Next(1000, 9000) * 1000;
        private readonly CloudServerFixture mCloud;
        private readonly List<IDatabaseMgr> mDbs = new List<IDatabaseMgr>();
        private readonly List<string> mDirs = new List<string>();

        public RestApiTests(CloudServerFixture cloud)
        {
            mCloud = cloud;
        }

        public void Dispose()
        {
            foreach (IDatabaseMgr db in mDbs)
                db.shutdown();
            foreach (string dir in mDirs)
                try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        private string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            mDirs.Add(dir);
            return dir;
        }

        private RestAPI NewRestAPI(RestObserver observer)
        {
            DatabaseMgr db = new DatabaseMgr(observer, TempDir());
            mDbs.Add(db);
            RestAPI rest = new RestAPI(observer, db, WinDeviceType.PC_CLIENT);
            rest.setServerAddress(mCloud.BaseUrl);
            return rest;
        }

        private string VerificationCode(string phone)
        {
            string line = mCloud.WaitForOutput(l => l.Contains("verification code for " + phone + " "));
            Assert.NotNull(line);
            return Regex.Match(line, @": (\d+)$").Groups[1].Value;
        }

        /// <summary>Registers a fresh account through the client's flow and returns its phone.</summary>
        private string Register(string password)
        {
            string phone = "+86-139" + Interlocked.Increment(ref sPhone);
            RestObserver o = new RestObserver();
            RestAPI rest = NewRestAPI(o);
            rest.getVerficationCode(phone, true);
            Assert.Equal(RestAPIResults.NoError, o.Wait("onRestGetVerficationCodeResult")[0]);
            rest.registerAccount(phone, "User " + phone, password, "", VerificationCode(phone));
            Assert.Equal(RestAPIResults.NoError, o.Wait("onRestRegisterResult")[0]);
            return phone;
        }

        private LoginResponse Login(RestAPI rest, RestObserver o, string phone, string password)
        {
            rest.Login(phone, password);
            object[] r = o.Wait("onRestLoginResult");
            Assert.Equal(RestAPIResults.NoError, r[1]);
            return (LoginResponse)r[0];
        }

        [Fact]
        public void Register_then_login_opens_a_session_whose_addresses_follow_the_server_config()
        {
            string phone = Register("secret1");
            RestObserver o = new RestObserver();
            RestAPI rest = NewRestAPI(o);

            LoginResponse login = Login(rest, o, phone, "secret1");

            Assert.Equal(phone, ((UserProfile)o.Wait("onRestUserProfileChanged")[0]).cellPhone);
            ServerConfigResponse config = (ServerConfigResponse)o.Wait("onRestServerConfigChanged")[0];
            Assert.StartsWith("ws://127.0.0.1", config.accessServer);
            Assert.Equal("ws" + mCloud.BaseUrl.Substring(4) + "/websocket/message?securityKey=" + login.securityKey + "&deviceType=5", rest.getPushServerUri().ToString());
            Assert.Equal(mCloud.BaseUrl, rest.getLogServer());
            Assert.NotNull(((DeviceConfigs)o.Wait("onRestDeviceConfigResponse")[0]).config);
            Assert.Same(login, rest.loginData);
            Assert.Equal(login.userDevice.id + "@DESK", rest.getProvision().uri);
        }

        [Fact]
        public void Login_with_a_wrong_password_is_refused()
        {
            string phone = Register("secret1");
            RestObserver o = new RestObserver();
            RestAPI rest = NewRestAPI(o);

            rest.Login(phone, "wrong");

            object[] r = o.Wait("onRestLoginResult");
            Assert.Null(r[0]);
            Assert.Equal(RestAPIResults.E_403_4104_PasswordError, r[1]);
            Assert.Null(rest.loginData);
        }

        [Fact]
        public void Logout_ends_the_session_on_the_server()
        {
            RestObserver o = new RestObserver();
            RestAPI rest = NewRestAPI(o);
            Login(rest, o, Register("secret1"), "secret1");

            rest.Logout("");
            Assert.Equal(RestAPIResults.NoError, o.Wait("onRestLogoutResult")[0]);
            Assert.Null(rest.getPushServerUri());

            rest.getEnterpriseContacts();
            Assert.Equal(RestAPIResults.E_403_UserPasswordError, o.Wait("onRestEnterpriseContactsResult")[1]);
        }

        [Fact]
        public void Verification_code_is_checked_by_the_server()
        {
            string phone = "+86-137" + Interlocked.Increment(ref sPhone);
            RestObserver o = new RestObserver();
            RestAPI rest = NewRestAPI(o);
            rest.getVerficationCode(phone, true);
            Assert.Equal(RestAPIResults.NoError, o.Wait("onRestGetVerficationCodeResult")[0]);
            string code = VerificationCode(phone);

            rest.vertifyVerficationCode(phone, code == "111111" ? "222222" : "111111");
            Assert.Equal(RestAPIResults.E_403_2034_VertifyCodeError, o.Wait("onRestVerifyVerficationCodeResult")[0]);
            rest.vertifyVerficationCode(phone, code);
            Assert.Equal(RestAPIResults.NoError, o.Wait("onRestVerifyVerficationCodeResult")[0]);
        }

        [Fact]
        public void An_empty_verification_code_is_refused_without_asking_the_server()
        {
            RestObserver o = new RestObserver();
            RestAPI rest = NewRestAPI(o);
            rest.setServerAddress("http://127.0.0.1:1");

            rest.vertifyVerficationCode("+86-13900000000", "");

            Assert.Equal(RestAPIResults.E_403_2034_VertifyCodeError, o.Wait("onRestVerifyVerficationCodeResult")[0]);
        }

        [Fact]
        public void Changed_password_is_the_one_that_logs_in()
        {
            string phone = Register("secret1");
            RestObserver o = new RestObserver();
            RestAPI rest = NewRestAPI(o);

            rest.changePassword("secret1", "secret2", phone, "");
            object[] r = o.Wait("onRestChangedPasswordResult");
            Assert.Equal("secret2", r[0]);
            Assert.Equal(RestAPIResults.NoError, r[1]);

            rest.Login(phone, "secret1");
            Assert.Equal(RestAPIResults.E_403_4104_PasswordError, o.Wait("onRestLoginResult")[1]);
            Login(rest, o, phone, "secret2");
        }

        [Fact]
        public void Call_url_lookup_resolves_users_and_meeting_rooms()
        {
            RestObserver other = new RestObserver();
            LoginResponse callee = Login(NewRestAPI(other), other, Register("secret1"), "secret1");
            RestObserver o = new RestObserver();
            RestAPI rest = NewRestAPI(o);
            Login(rest, o, Register("secret1"), "secret1");

            rest.getCallUrlInfo(callee.userDevice.nemoNumber);
            object[] user = o.Wait("onRestCallUrlInfo");
            Assert.Equal(RestAPIResults.NoError, user[2]);
            Assert.Equal(callee.userDevice.id + "@DESK", ((CallUrlInfoResponse)user[1]).callUrl);
            Assert.Equal("APP", ((CallUrlInfoResponse)user[1]).numberType);

            rest.getCallUrlInfo("9009");
            CallUrlInfoResponse room = (CallUrlInfoResponse)o.Wait("onRestCallUrlInfo")[1];
            Assert.Equal("CONFERENCE", room.numberType);
            Assert.Equal("9009@CONFNO", room.callUrl);
        }

        [Fact]
        public void Meeting_password_is_validated_by_the_server()
        {
            RestObserver o = new RestObserver();
            RestAPI rest = NewRestAPI(o);
            Login(rest, o, Register("secret1"), "secret1");

            rest.validateCalleePassword("9009", "4321");
            Assert.Equal(RestAPIResults.E_401_InvalidConfPassword, o.Wait("onRestValidatePasswordResult")[0]);
            rest.validateCalleePassword("9009", "1234");
            Assert.Equal(RestAPIResults.NoError, o.Wait("onRestValidatePasswordResult")[0]);
        }

        [Fact]
        public void Enterprise_contacts_list_the_registered_accounts_with_their_display_names()
        {
            RestObserver o = new RestObserver();
            RestAPI rest = NewRestAPI(o);
            LoginResponse me = Login(rest, o, Register("secret1"), "secret1");

            rest.SetDisplayName("Renamed " + me.id);
            Assert.NotNull(mCloud.WaitForOutput(l => l.Contains("display name of " + me.id + ": ")));
            rest.getEnterpriseContacts();

            object[] r = o.Wait("onRestEnterpriseContactsResult");
            Assert.Equal(RestAPIResults.NoError, r[1]);
            UserItem self = ((EntContResponse)r[0]).enterprises[0].add.users.Single(u => u.id == me.id.ToString());
            Assert.Equal("Renamed " + me.id, self.name);
        }

        [Fact]
        public void Call_history_is_stored_for_the_user()
        {
            RestObserver o = new RestObserver();
            RestAPI rest = NewRestAPI(o);
            LoginResponse me = Login(rest, o, Register("secret1"), "secret1");

            rest.SetCallHistory2Server(new CallHistory { callUrl = "9000@CONFNO", callType = 1 });

            Assert.NotNull(mCloud.WaitForOutput(l => l.Contains("call history of " + me.id + ": ") && l.Contains("9000@CONFNO")));
        }

        [Fact]
        public void Device_config_upload_comes_back_at_the_next_login()
        {
            string phone = Register("secret1");
            RestObserver o = new RestObserver();
            RestAPI rest = NewRestAPI(o);
            LoginResponse me = Login(rest, o, phone, "secret1");
            Assert.Equal("0", ((DeviceConfigs)o.Wait("onRestDeviceConfigResponse")[0]).config.autoAnswer);

            rest.updateDeviceConfigToServer("{\"autoAnswer\":\"1\"}");
            Assert.NotNull(mCloud.WaitForOutput(l => l.Contains("device config of " + me.id + ": ")));

            RestObserver o2 = new RestObserver();
            Login(NewRestAPI(o2), o2, phone, "secret1");
            Assert.Equal("1", ((DeviceConfigs)o2.Wait("onRestDeviceConfigResponse")[0]).config.autoAnswer);
        }

        [Fact]
        public void Version_check_answers_with_the_latest_version()
        {
            RestObserver o = new RestObserver();
            NewRestAPI(o).getLatestVersion("desktop_pc");

            object[] r = o.Wait("onRestUpgradeEvent");
            Assert.Equal(RestAPIResults.NoError, r[1]);
            Assert.Equal("desktop_pc", ((VersionResponse)r[0]).platform);
            Assert.Matches(@"^\d+\.\d+\.\d+\.\d+$", ((VersionResponse)r[0]).versionName);
        }

        [Fact]
        public void Licence_activation_is_refused()
        {
            RestObserver o = new RestObserver();
            NewRestAPI(o).NemoRoomTouchLicenseActive("machine-1", "ACTIVATE-ME");

            object[] r = o.Wait("onRestLicenseActiveResult");
            Assert.Null(r[0]);
            Assert.Equal(RestAPIResults.E_400_700001_TouchLicenseInvalid, r[1]);
        }

        [Fact]
        public void Logs_are_zipped_and_arrive_at_the_log_server()
        {
            RestObserver o = new RestObserver();
            RestAPI rest = NewRestAPI(o);
            LoginResponse me = Login(rest, o, Register("secret1"), "secret1");
            o.Wait("onRestServerConfigChanged");
            string appData = TempDir();
            Directory.CreateDirectory(Path.Combine(appData, "log"));
            File.WriteAllText(Path.Combine(appData, "log", "client.log"), "a log line");
            LogUploader uploader = new LogUploader(rest, o, appData, WinDeviceType.PC_CLIENT);

            uploader.updateLogServer(rest.getLogServer());
            uploader.uploadLog("it froze", false);

            object[] r = o.Wait("onLogUploadResult");
            Assert.Equal(LogType.LOG_TYPE_APP, r[0]);
            Assert.Equal(true, r[1]);
            Assert.NotNull(mCloud.WaitForOutput(l => l.Contains("log upload /api/rest/v3/en/debugLogUpload from " + me.id + ": ")
                && l.Contains("entries: log/client.log") && l.Contains("comments: it froze")));
        }
    }

    /// <summary>
    /// Records every callback with its arguments; Wait takes the next one of a name.
    /// </summary>
    internal class RestObserver : IRestAPICallBacks, ILogUploaderCallbacks, IDatabaseMgrCallbacks
    {
        private readonly List<KeyValuePair<string, object[]>> mEvents = new List<KeyValuePair<string, object[]>>();

        public object[] Wait(string name, int timeoutMs = 15000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (mEvents)
            {
                while (true)
                {
                    int i = mEvents.FindIndex(e => e.Key == name);
                    if (i >= 0)
                    {
                        object[] args = mEvents[i].Value;
                        mEvents.RemoveAt(i);
                        return args;
                    }
                    int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0)
                        throw new TimeoutException("no " + name + "; got: " + string.Join(", ", mEvents.Select(e => e.Key)));
                    Monitor.Wait(mEvents, left);
                }
            }
        }

        private void Add(string name, params object[] args)
        {
            lock (mEvents)
            {
                mEvents.Add(new KeyValuePair<string, object[]>(name, args));
                Monitor.PulseAll(mEvents);
            }
        }

        public void onRestLoginResult(object resp, RestAPIResults result) { Add(nameof(onRestLoginResult), resp, result); }
        public void onRestLogoutResult(RestAPIResults result) { Add(nameof(onRestLogoutResult), result); }
        public void onRestLicenseActiveResult(object resp, RestAPIResults result) { Add(nameof(onRestLicenseActiveResult), resp, result); }
        public void onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse urlInfo, RestAPIResults result) { Add(nameof(onRestCallUrlInfo), type, urlInfo, result); }
        public void onRestNemoNumberChanged(string number, RestAPIResults result) { Add(nameof(onRestNemoNumberChanged), number, result); }
        public void onRestUserDeviceListChanged(List<UserDevice> devices, RestAPIResults result) { Add(nameof(onRestUserDeviceListChanged), devices, result); }
        public void onRestCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults result) { Add(nameof(onRestCloudMeetingListChanged), rooms, result); }
        public void onRestCloudMeetingConfigResult(CloudMeetingRoom config, RestAPIResults result) { Add(nameof(onRestCloudMeetingConfigResult), config, result); }
        public void onRestHtml5UrlChanged(Html5Urls h5Urls) { Add(nameof(onRestHtml5UrlChanged), h5Urls); }
        public void onRestServerConfigChanged(ServerConfigResponse serverConfig) { Add(nameof(onRestServerConfigChanged), serverConfig); }
        public void onRestUpgradeEvent(VersionResponse version, RestAPIResults result) { Add(nameof(onRestUpgradeEvent), version, result); }
        public void onRestUserProfileChanged(UserProfile userProfile, bool isEnterprise, UserDevice userDevice) { Add(nameof(onRestUserProfileChanged), userProfile, isEnterprise, userDevice); }
        public void onRestValidatePasswordResult(RestAPIResults result) { Add(nameof(onRestValidatePasswordResult), result); }
        public void onRestEnterpriseContactsResult(EntContResponse enterpriseContacts, RestAPIResults result) { Add(nameof(onRestEnterpriseContactsResult), enterpriseContacts, result); }
        public void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result) { Add(nameof(onRestRecordAuthResult), recordAuthor, result); }
        public void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result) { Add(nameof(onRestChargeStorageResult), chargeStorage, result); }
        public void onRestLocalTimeError(RestAPIResults result) { Add(nameof(onRestLocalTimeError), result); }
        public void onRestChangedPasswordResult(string newPass, RestAPIResults result) { Add(nameof(onRestChangedPasswordResult), newPass, result); }
        public void onRestVerifyVerficationCodeResult(RestAPIResults result) { Add(nameof(onRestVerifyVerficationCodeResult), result); }
        public void onRestGetVerficationCodeResult(RestAPIResults result) { Add(nameof(onRestGetVerficationCodeResult), result); }
        public void onRestRegisterResult(RestAPIResults result) { Add(nameof(onRestRegisterResult), result); }
        public void onRestBindEmailResult(RestAPIResults result) { Add(nameof(onRestBindEmailResult), result); }
        public void onRestCheckRegisterFormatResult(RestAPIResults result) { Add(nameof(onRestCheckRegisterFormatResult), result); }
        public void onRestSDKUserResponse(SDKUserResponse resp, RestAPIResults err) { Add(nameof(onRestSDKUserResponse), resp, err); }
        public void onRestSDKConferenceResponse(SDKConferenceResponse resp, RestAPIResults err) { Add(nameof(onRestSDKConferenceResponse), resp, err); }
        public void onRestDeviceConfigResponse(DeviceConfigs configs) { Add(nameof(onRestDeviceConfigResponse), configs); }
        public void onRestCustomConfigResponse(CustomConfigs customCfg) { Add(nameof(onRestCustomConfigResponse), customCfg); }
        public void onRestUICustomConfigResponsse(UICustomizationConfigs uiCfg) { Add(nameof(onRestUICustomConfigResponsse), uiCfg); }
        public void onRestReportConnectionTestResponse(RestAPIResults result) { Add(nameof(onRestReportConnectionTestResponse), result); }

        public void onLogUploadResult(LogType type, bool result, int errorCode) { Add(nameof(onLogUploadResult), type, result, errorCode); }
        public void onLogUploadProgress(LogType type, int progress) { Add(nameof(onLogUploadProgress), type, progress); }

        public void onDBGetLoginUserListResult(List<DBLoginUserInfo> userList) { }
        public void onDBGetLoginUserResult(DBLoginUserInfo userInfo) { }
        public void onDBGetCallRecordInfoListResult(List<DBCallRecordInfo> callRecordList) { }
        public void onDBScheduleInfoListResult(List<DBScheduleInfo> scheduleInfoList) { }
    }
}
