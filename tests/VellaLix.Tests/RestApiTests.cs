/*
 * Tests RestAPI end to end against the cloud server fixture. Each test builds its RestAPI through
 * NewRestAPI with a new DatabaseMgr in its own temporary directory, both reporting to one
 * Recorder. Results are read with Recorder.Next, so repeated callbacks of the same name are
 * consumed in order. Accounts are made through the client's own register flow, with codes read
 * from the fixture's output. Server-side effects without a callback (display name, call history,
 * device config, reports, logs) are checked by waiting for the lines the fixture prints. xUnit
 * disposes the class after each test, which shuts the databases down and deletes the directories.
 */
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
    /// The REST calls end to end: RestAPI joined as NemoServiceImpl joins it (observer, DatabaseMgr,
    /// PC_CLIENT), pointed at the cloud stand-in with setServerAddress, results read from the
    /// callbacks.
    /// </summary>
    [Collection("CloudServer")]
    public class RestApiTests : IDisposable
    {
        /// <summary>
        /// This counter is separate from SignedInClient's; both start at a random multiple of 1000
        /// so phones stay unique.
        /// </summary>
        private static int sPhone = new Random().Next(1000, 9000) * 1000;
        private readonly CloudServerFixture mCloud;
        /// <summary>
        /// Every database and directory a test creates is kept here so Dispose can release them.
        /// </summary>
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

        private RestAPI NewRestAPI(Recorder observer)
        {
            DatabaseMgr db = new DatabaseMgr(observer.As<IDatabaseMgrCallbacks>(), TempDir());
            mDbs.Add(db);
            RestAPI rest = new RestAPI(observer.As<IRestAPICallBacks>(), db, WinDeviceType.PC_CLIENT);
            rest.setServerAddress(mCloud.BaseUrl);
            return rest;
        }

        private string VerificationCode(string phone)
        {
            string line = mCloud.WaitForOutput(l => l.Contains("verification code for " + phone + " "));
            Assert.NotNull(line);
            // Takes the digits after the last ": " at the end of the line; for example, a line
            // ending ": 482913" gives "482913".
            return Regex.Match(line, @": (\d+)$").Groups[1].Value;
        }

        /// <summary>Registers a fresh account through the client's flow and returns its phone.</summary>
        private string Register(string password)
        {
            string phone = "+86-139" + Interlocked.Increment(ref sPhone);
            // Registration uses its own Recorder and RestAPI, so its callbacks never reach the
            // test's Recorder.
            Recorder o = new Recorder();
            RestAPI rest = NewRestAPI(o);
            rest.getVerficationCode(phone, true);
            Assert.Equal(RestAPIResults.NoError, o.Next("onRestGetVerficationCodeResult")[0]);
            rest.registerAccount(phone, "User " + phone, password, "", VerificationCode(phone));
            Assert.Equal(RestAPIResults.NoError, o.Next("onRestRegisterResult")[0]);
            return phone;
        }

        private LoginResponse Login(RestAPI rest, Recorder o, string phone, string password)
        {
            rest.Login(phone, password);
            // In onRestLoginResult, argument 0 is the reply and argument 1 is the result code.
            object[] r = o.Next("onRestLoginResult");
            Assert.Equal(RestAPIResults.NoError, r[1]);
            return (LoginResponse)r[0];
        }

        [Fact]
        public void Register_then_login_opens_a_session_whose_addresses_follow_the_server_config()
        {
            string phone = Register("secret1");
            Recorder o = new Recorder();
            RestAPI rest = NewRestAPI(o);

            LoginResponse login = Login(rest, o, phone, "secret1");

            // After login come the profile, server config and device config callbacks, each taken
            // here with Next.
            Assert.Equal(phone, ((UserProfile)o.Next("onRestUserProfileChanged")[0]).cellPhone);
            ServerConfigResponse config = (ServerConfigResponse)o.Next("onRestServerConfigChanged")[0];
            Assert.StartsWith("ws://127.0.0.1", config.accessServer);
            Assert.Equal("ws" + mCloud.BaseUrl.Substring(4) + "/websocket/message?securityKey=" + login.securityKey + "&deviceType=5", rest.getPushServerUri().ToString());
            Assert.Equal(mCloud.BaseUrl, rest.getLogServer());
            Assert.NotNull(((DeviceConfigs)o.Next("onRestDeviceConfigResponse")[0]).config);
            Assert.Same(login, rest.loginData);
            Assert.Equal(login.userDevice.id + "@DESK", rest.getProvision().uri);
        }

        [Fact]
        public void Login_with_a_wrong_password_is_refused()
        {
            string phone = Register("secret1");
            Recorder o = new Recorder();
            RestAPI rest = NewRestAPI(o);

            rest.Login(phone, "wrong");

            object[] r = o.Next("onRestLoginResult");
            // A refused login gives a null reply and leaves loginData unset.
            Assert.Null(r[0]);
            Assert.Equal(RestAPIResults.E_403_4104_PasswordError, r[1]);
            Assert.Null(rest.loginData);
        }

        [Fact]
        public void Logout_ends_the_session_on_the_server()
        {
            Recorder o = new Recorder();
            RestAPI rest = NewRestAPI(o);
            Login(rest, o, Register("secret1"), "secret1");

            rest.Logout("");
            Assert.Equal(RestAPIResults.NoError, o.Next("onRestLogoutResult")[0]);
            // Logout clears the session, so no push URI is left.
            Assert.Null(rest.getPushServerUri());

            rest.getEnterpriseContacts();
            // A call made after logout is refused by the server with E_403_UserPasswordError.
            Assert.Equal(RestAPIResults.E_403_UserPasswordError, o.Next("onRestEnterpriseContactsResult")[1]);
        }

        [Fact]
        public void Verification_code_is_checked_by_the_server()
        {
            string phone = "+86-137" + Interlocked.Increment(ref sPhone);
            Recorder o = new Recorder();
            RestAPI rest = NewRestAPI(o);
            rest.getVerficationCode(phone, true);
            Assert.Equal(RestAPIResults.NoError, o.Next("onRestGetVerficationCodeResult")[0]);
            string code = VerificationCode(phone);

            // The wrong code is chosen so it always differs from the real one: 222222 if the code
            // is 111111, otherwise 111111.
            rest.vertifyVerficationCode(phone, code == "111111" ? "222222" : "111111");
            Assert.Equal(RestAPIResults.E_403_2034_VertifyCodeError, o.Next("onRestVerifyVerficationCodeResult")[0]);
            rest.vertifyVerficationCode(phone, code);
            Assert.Equal(RestAPIResults.NoError, o.Next("onRestVerifyVerficationCodeResult")[0]);
        }

        [Fact]
        public void An_empty_verification_code_is_refused_without_asking_the_server()
        {
            Recorder o = new Recorder();
            RestAPI rest = NewRestAPI(o);
            // Nothing listens on port 1 of loopback, so getting the code error shows the empty
            // code is refused before any request is made.
            rest.setServerAddress("http://127.0.0.1:1");

            rest.vertifyVerficationCode("+86-13900000000", "");

            Assert.Equal(RestAPIResults.E_403_2034_VertifyCodeError, o.Next("onRestVerifyVerficationCodeResult")[0]);
        }

        [Fact]
        public void Changed_password_is_the_one_that_logs_in()
        {
            string phone = Register("secret1");
            Recorder o = new Recorder();
            RestAPI rest = NewRestAPI(o);

            rest.changePassword("secret1", "secret2", phone, "");
            object[] r = o.Next("onRestChangedPasswordResult");
            // Argument 0 of the result carries the new password.
            Assert.Equal("secret2", r[0]);
            Assert.Equal(RestAPIResults.NoError, r[1]);

            rest.Login(phone, "secret1");
            // The old password now fails, and the Login helper asserts success with the new one.
            Assert.Equal(RestAPIResults.E_403_4104_PasswordError, o.Next("onRestLoginResult")[1]);
            Login(rest, o, phone, "secret2");
        }

        [Fact]
        public void Call_url_lookup_resolves_users_and_meeting_rooms()
        {
            Recorder other = new Recorder();
            LoginResponse callee = Login(NewRestAPI(other), other, Register("secret1"), "secret1");
            Recorder o = new Recorder();
            RestAPI rest = NewRestAPI(o);
            Login(rest, o, Register("secret1"), "secret1");

            rest.getCallUrlInfo(callee.userDevice.nemoNumber);
            // In onRestCallUrlInfo, argument 1 is the reply and argument 2 is the result code.
            object[] user = o.Next("onRestCallUrlInfo");
            Assert.Equal(RestAPIResults.NoError, user[2]);
            // A user's number resolves to their device id plus "@DESK", typed APP.
            Assert.Equal(callee.userDevice.id + "@DESK", ((CallUrlInfoResponse)user[1]).callUrl);
            Assert.Equal("APP", ((CallUrlInfoResponse)user[1]).numberType);

            rest.getCallUrlInfo("9009");
            CallUrlInfoResponse room = (CallUrlInfoResponse)o.Next("onRestCallUrlInfo")[1];
            // Room numbers resolve to "number@CONFNO", typed CONFERENCE. The fixture requires a
            // password for 9009 and none for 9000.
            Assert.Equal("CONFERENCE", room.numberType);
            Assert.Equal("9009@CONFNO", room.callUrl);
            Assert.True(room.passwordRequired);
            rest.getCallUrlInfo("9000");
            Assert.False(((CallUrlInfoResponse)o.Next("onRestCallUrlInfo")[1]).passwordRequired);
        }

        [Fact]
        public void Replaced_call_lookup_answers_as_a_normal_lookup()
        {
            Recorder o = new Recorder();
            RestAPI rest = NewRestAPI(o);
            Login(rest, o, Register("secret1"), "secret1");

            rest.getIncomingCallUrlInfo("sip:9000@CONFNO", true);
            object[] r = o.Next("onRestCallUrlInfo");
            // The "sip:" prefix is removed from the returned callUrl, and the replaced call is
            // reported as NORMAL.
            Assert.Equal(CallInfoType.NORMAL, r[0]);
            Assert.Equal("9000@CONFNO", ((CallUrlInfoResponse)r[1]).callUrl);
        }

        [Fact]
        public void Meeting_password_is_validated_by_the_server()
        {
            Recorder o = new Recorder();
            RestAPI rest = NewRestAPI(o);
            Login(rest, o, Register("secret1"), "secret1");

            rest.validateCalleePassword("9009", "4321");
            Assert.Equal(RestAPIResults.E_401_InvalidConfPassword, o.Next("onRestValidatePasswordResult")[0]);
            rest.validateCalleePassword("9009", "1234");
            Assert.Equal(RestAPIResults.NoError, o.Next("onRestValidatePasswordResult")[0]);
        }

        [Fact]
        public void Refused_recording_checks_still_answer_with_a_reply()
        {
            // The in-call view reads the reply's fields whatever the result.
            Recorder o = new Recorder();
            RestAPI rest = NewRestAPI(o);

            // This RestAPI never logged in, so the server refuses the check. The reply object is
            // still passed, with authorize false.
            rest.checkRecordAuth("9000");
            object[] auth = o.Next("onRestRecordAuthResult");
            Assert.Equal(RestAPIResults.E_403_UserPasswordError, auth[1]);
            Assert.False(((RecordAuthor)auth[0]).authorize);
            rest.checkChargeStorage("9000");
            Assert.False(((ChargeStorage)o.Next("onRestChargeStorageResult")[0]).available);
        }

        [Fact]
        public void Enterprise_contacts_list_the_registered_accounts_with_their_display_names()
        {
            Recorder o = new Recorder();
            RestAPI rest = NewRestAPI(o);
            LoginResponse me = Login(rest, o, Register("secret1"), "secret1");

            rest.SetDisplayName("Renamed " + me.id);
            // SetDisplayName has no awaited callback, so the fixture's log line shows the rename
            // was stored before contacts are listed.
            Assert.NotNull(mCloud.WaitForOutput(l => l.Contains("display name of " + me.id + ": ")));
            rest.getEnterpriseContacts();

            object[] r = o.Next("onRestEnterpriseContactsResult");
            Assert.Equal(RestAPIResults.NoError, r[1]);
            // Single fails if this account is missing or listed twice. Contact ids are strings, so
            // the numeric id is converted.
            UserItem self = ((EntContResponse)r[0]).enterprises[0].add.users.Single(u => u.id == me.id.ToString());
            Assert.Equal("Renamed " + me.id, self.name);
        }

        [Fact]
        public void Call_history_is_stored_for_the_user()
        {
            Recorder o = new Recorder();
            RestAPI rest = NewRestAPI(o);
            LoginResponse me = Login(rest, o, Register("secret1"), "secret1");

            rest.SetCallHistory2Server(new CallHistory { callUrl = "9000@CONFNO", callType = 1 });

            Assert.NotNull(mCloud.WaitForOutput(l => l.Contains("call history of " + me.id + ": ") && l.Contains("9000@CONFNO")));
        }

        [Fact]
        public void Device_config_upload_comes_back_at_the_next_login()
        {
            string phone = Register("secret1");
            Recorder o = new Recorder();
            RestAPI rest = NewRestAPI(o);
            LoginResponse me = Login(rest, o, phone, "secret1");
            // A new account first gets autoAnswer "0". After the upload, a separate RestAPI
            // logging in again gets "1".
            Assert.Equal("0", ((DeviceConfigs)o.Next("onRestDeviceConfigResponse")[0]).config.autoAnswer);

            rest.updateDeviceConfigToServer("{\"autoAnswer\":\"1\"}");
            Assert.NotNull(mCloud.WaitForOutput(l => l.Contains("device config of " + me.id + ": ")));

            Recorder o2 = new Recorder();
            Login(NewRestAPI(o2), o2, phone, "secret1");
            Assert.Equal("1", ((DeviceConfigs)o2.Next("onRestDeviceConfigResponse")[0]).config.autoAnswer);
        }

        [Fact]
        public void Server_config_names_a_net_test_server_and_a_connection_test_target_that_connectTestRun_reports()
        {
            Recorder o = new Recorder();
            RestAPI rest = NewRestAPI(o);
            LoginResponse me = Login(rest, o, Register("secret1"), "secret1");
            ServerConfigResponse config = (ServerConfigResponse)o.Next("onRestServerConfigChanged")[0];
            string self = mCloud.BaseUrl.Substring("http://".Length);
            Assert.Equal(self, config.netTestServer.ip + ":" + config.netTestServer.port);

            rest.connectTestRun();

            Assert.Equal(RestAPIResults.NoError, o.Next("onRestReportConnectionTestResponse")[0]);
            string report = mCloud.WaitForOutput(l => l.Contains("connection test report of " + me.id + ": "));
            // The report must have a sequence starting with a nonzero digit and a successful entry
            // for the fixture's own address.
            Assert.Matches("\"sequence\":[1-9]", report);
            Assert.Contains("{\"addr\":\"" + self + "\",\"result\":\"success\"", report);
        }

        [Fact]
        public void Version_check_answers_with_the_latest_version()
        {
            Recorder o = new Recorder();
            // No login is needed for the version check.
            NewRestAPI(o).getLatestVersion("desktop_pc");

            object[] r = o.Next("onRestUpgradeEvent");
            Assert.Equal(RestAPIResults.NoError, r[1]);
            Assert.Equal("desktop_pc", ((VersionResponse)r[0]).platform);
            // The version name must be four dot-separated numbers.
            Assert.Matches(@"^\d+\.\d+\.\d+\.\d+$", ((VersionResponse)r[0]).versionName);
        }

        [Fact]
        public void Licence_activation_is_refused()
        {
            Recorder o = new Recorder();
            NewRestAPI(o).NemoRoomTouchLicenseActive("machine-1", "ACTIVATE-ME");

            object[] r = o.Next("onRestLicenseActiveResult");
            Assert.Null(r[0]);
            Assert.Equal(RestAPIResults.E_400_700001_TouchLicenseInvalid, r[1]);
        }

        [Fact]
        public void Logs_are_zipped_and_arrive_at_the_log_server()
        {
            Recorder o = new Recorder();
            RestAPI rest = NewRestAPI(o);
            LoginResponse me = Login(rest, o, Register("secret1"), "secret1");
            // The server config is taken first, so getLogServer is read only after the config has
            // arrived.
            o.Next("onRestServerConfigChanged");
            string appData = TempDir();
            Directory.CreateDirectory(Path.Combine(appData, "log"));
            // The log file sits under "log" in the app data directory. The fixture reports the zip
            // entry as "log/client.log", so paths are kept relative to that directory.
            File.WriteAllText(Path.Combine(appData, "log", "client.log"), "a log line");
            LogUploader uploader = new LogUploader(rest, o.As<ILogUploaderCallbacks>(), appData, WinDeviceType.PC_CLIENT);

            uploader.updateLogServer(rest.getLogServer());
            uploader.uploadLog("it froze", false);

            object[] r = o.Next("onLogUploadResult");
            // Argument 0 is the log type and argument 1 is the success flag.
            Assert.Equal(LogType.LOG_TYPE_APP, r[0]);
            Assert.Equal(true, r[1]);
            Assert.NotNull(mCloud.WaitForOutput(l => l.Contains("log upload /api/rest/v3/en/debugLogUpload from " + me.id + ": ")
                && l.Contains("entries: log/client.log") && l.Contains("comments: it froze")));
        }
    }
}
