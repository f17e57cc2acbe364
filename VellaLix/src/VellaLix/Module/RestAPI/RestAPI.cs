/*
 * Each public method either edits local state (the Provision object or RestUris) directly on the
 * caller's thread, or queues work through run onto mHandler. Queued work calls send for the HTTP
 * exchange, and toResult turns failed replies into RestAPIResults before a callback fires. The
 * login methods share doLogin or doRoomLogin. These call onSignedIn to store the key and ids, then
 * fetchAfterLogin to read the server config and device settings; the logout methods clear those
 * same fields. Requests made after sign-in read the key and ids from RestUris, and connectTestRun
 * and the log and page addresses need the stored server config, so they only give results once a
 * login has completed.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using log4net;
using VellaLix.Module.DataCenter;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// The REST client. Every network call runs on its own thread and reports through
    /// IRestAPICallBacks; every address comes from RestUris. After a login the security key, user id
    /// and device id are filled into RestUris, and after the server config is read it is kept there
    /// too, so the push, log and page addresses follow from it.
    /// </summary>
    public class RestAPI
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RestAPI).Name);

        private IRestAPICallBacks mCallbacks;
        private IDatabaseMgr mDbMgr;
        private WinDeviceType mDeviceType;
        private RestUris mRestUris;
        private Provision mProvision;
        /// <summary>
        /// Empty until a room login stores the serial or machine code. Login, changePassword,
        /// getVerficationCode and getLatestVersion send whatever value it holds at that time.
        /// </summary>
        private string mDeviceSn = string.Empty;
        /// <summary>
        /// The single worker that every queued request runs on.
        /// </summary>
        private Handler mHandler = new Handler("RestAPIThread");

        /// <summary>
        /// The last successful sign-in, set by onSignedIn and cleared by doLogout; null means not
        /// signed in.
        /// </summary>
        public LoginResponse loginData = null;

        public RestAPI(IRestAPICallBacks callbacks, IDatabaseMgr dbMgr, WinDeviceType deviceType)
        {
            mCallbacks = callbacks;
            mDbMgr = dbMgr;
            mDeviceType = deviceType;
            // Both objects are built once per instance from the device type, and the later setters
            // edit them in place.
            mRestUris = new RestUris(deviceType);
            mProvision = new Provision(deviceType, new CPUSpec());
            mProvision.softwareVersion = VersionUtil.getSoftwareVersion();
        }

        #region local state

        public Provision getProvision()
        {
            return mProvision;
        }

        public string getProvisionConfigJson()
        {
            // Serialises the current Provision, so the JSON reflects every setter and login
            // applied so far.
            return JsonUtil.toJson(mProvision);
        }

        public void setProvisionMediaConfig(int pvrxFrameRate, int pvtxFrameRate, string pvrxResolution, string pvtxResolution, List<string> pvtxEncoderGroups)
        {
            // Each value overwrites the current setting only when it is positive or non-empty, and
            // a null encoder list keeps the current list. For example, setProvisionMediaConfig(0,
            // 30, null, "720p", null) changes only the transmit frame rate and resolution.
            if (pvrxFrameRate > 0)
                mProvision.maxFrameRateRx = pvrxFrameRate;
            if (pvtxFrameRate > 0)
                mProvision.maxFrameRateTx = pvtxFrameRate;
            if (!string.IsNullOrEmpty(pvrxResolution))
                mProvision.maxResolutionRx = pvrxResolution;
            if (!string.IsNullOrEmpty(pvtxResolution))
                mProvision.maxResolutionTx = pvtxResolution;
            if (pvtxEncoderGroups != null)
                mProvision.encoderGroups = pvtxEncoderGroups;
        }

        public void setProvisionRemoteSDKConfig(string json)
        {
            mProvision.RemoteSDKConfig = json;
        }

        /// <summary>
        /// Local only: the name the SDK announces in calls. SetDisplayName sends it to the server.
        /// </summary>
        public void setDisplayName(string name)
        {
            mProvision.displayName = name;
        }

        public void setSOCKSProxyParam(string ip, int port, string user, string pwd)
        {
            mProvision.SocksProxyIp = ip;
            mProvision.SocksProxyPort = port;
            mProvision.SocksProxyUserName = user;
            mProvision.SocksProxyPassword = pwd;
        }

        public void setFeccOri(int ori)
        {
            mProvision.feccOri = ori;
        }

        public void setMediaProxy(string host, int port)
        {
            // Stored as host:port; for example, host media and port 5000 give media:5000. An empty
            // or null host clears the override, and the port is then ignored.
            mProvision.KEY_FORCE_MEDIA_REMOTE_ADDR = string.IsNullOrEmpty(host) ? string.Empty : host + ":" + port;
        }

        public void setAppVideoParam(AppVideoParam param)
        {
            // layoutMode is always copied. The other limits follow the same keep-unless-set rule
            // as setProvisionMediaConfig, and one MaxBandwidth sets both the up-link and down-link
            // limits.
            mProvision.layoutMode = param.layoutMode;
            if (!string.IsNullOrEmpty(param.MaxTxResolution))
                mProvision.maxResolutionTx = param.MaxTxResolution;
            if (param.MaxTxFrameRate > 0)
                mProvision.maxFrameRateTx = param.MaxTxFrameRate;
            if (!string.IsNullOrEmpty(param.MaxRxResolution))
                mProvision.maxResolutionRx = param.MaxRxResolution;
            if (param.MaxRxFrameRate > 0)
                mProvision.maxFrameRateRx = param.MaxRxFrameRate;
            if (param.MaxBandwidth > 0)
            {
                mProvision.KEY_DBA_UP_LINK_LIMIT = param.MaxBandwidth;
                mProvision.KEY_DBA_DOWN_LINK_LIMIT = param.MaxBandwidth;
            }
            if (param.EncoderGroupsPVTX != null)
                mProvision.encoderGroups = param.EncoderGroupsPVTX;
        }

        public void setServerAddress(string address)
        {
            mRestUris.SetServerAddress(address);
        }

        public void setCustomerKey(string key)
        {
            mRestUris.SetCustomerKey(key);
        }

        public Uri getPushServerUri()
        {
            return mRestUris.getPushServerUri();
        }

        public string getLogServer()
        {
            return mRestUris.getDebuglogServer();
        }

        public Uri getDebugLogUpload()
        {
            return mRestUris.getDebugLogUpload();
        }

        public Uri getCrashUpload()
        {
            return mRestUris.getCrashUpload();
        }

        public Uri getAIFeatureUploadUri()
        {
            return mRestUris.getAIFeatureUploadUri();
        }

        public string getNemoRoomLiveUrl()
        {
            return mRestUris.getNemoRoomLiveUrl();
        }

        /// <summary>
        /// The position from the Windows location service, or null when it gives none within a
        /// second. The location types are named only inside this method.
        /// </summary>
        public System.Device.Location.GeoCoordinate GetGeoCoordinate()
        {
            try
            {
                using (var watcher = new System.Device.Location.GeoCoordinateWatcher())
                {
                    // The first argument suppresses the permission prompt, so without existing
                    // access the start fails quietly within the one-second wait.
                    if (!watcher.TryStart(true, TimeSpan.FromMilliseconds(1000)))
                        return null;
                    return watcher.Position.Location;
                }
            }
            catch (Exception e)
            {
                // Any exception from the location service is logged and treated like no position.
                log.Warn("GetGeoCoordinate failed: " + e.Message);
                return null;
            }
        }

        #endregion

        #region sign in / out

        public void Login(string user, string password)
        {
            // The request is filled on the caller's thread, but the login address is read only
            // when the queued task runs.
            LoginRequest req = new LoginRequest();
            req.account = user;
            req.password = password;
            // Empty unless a room login ran earlier in this instance.
            req.deviceSn = mDeviceSn;
            req.deviceDisplayName = mProvision.displayName;
            req.deviceType = mRestUris.deviceType();
            req.model = mProvision.deviceType;
            log.Info("Login " + req);
            run(() => doLogin(mRestUris.getLogin(), req, false));
        }

        public void anonymousLogin(string displayName)
        {
            LoginRequest req = new LoginRequest();
            // The anonymous request carries only the display name, device type and model.
            req.deviceDisplayName = displayName;
            req.deviceType = mRestUris.deviceType();
            req.model = mProvision.deviceType;
            run(() => doLogin(mRestUris.getAnonymousLoginUrl(), req, true));
        }

        public void sdkLogin(string extId, string username, string password)
        {
            LoginRequest req = new LoginRequest();
            req.account = username;
            req.password = password;
            req.deviceType = mRestUris.deviceType();
            req.model = mProvision.deviceType;
            // extId selects the SDK login address. Unlike Login, the request carries no serial
            // number or display name.
            run(() => doLogin(mRestUris.getSDKLogin(extId), req, false));
        }

        public void NemoRoomlogin(string sn, string model)
        {
            // Kept for later requests that send the serial, such as verification codes, password
            // changes and version checks.
            mDeviceSn = sn;
            LoginRequest req = new LoginRequest();
            req.deviceSn = sn;
            // The model comes from the caller here instead of from Provision.
            req.model = model;
            req.deviceDisplayName = mProvision.displayName;
            req.deviceType = mRestUris.deviceType();
            run(() => doRoomLogin(mRestUris.getLogin(), req));
        }

        public void NemoRoomTouchlogin(string machineCode)
        {
            mDeviceSn = machineCode;
            LoginRequest req = new LoginRequest();
            req.deviceSn = machineCode;
            req.deviceDisplayName = mProvision.displayName;
            req.deviceType = mRestUris.deviceType();
            req.model = mProvision.deviceType;
            // A different address from NemoRoomlogin, but the same room-login handling.
            run(() => doRoomLogin(mRestUris.getBruceTouchLogin(), req));
        }

        public void NemoRoomTouchLicenseActive(string machineCode, string activationCode)
        {
            Dictionary<string, string> body = new Dictionary<string, string>();
            body["machineCode"] = machineCode;
            body["activationCode"] = activationCode;
            run(() =>
            {
                string resp;
                // The body is a plain dictionary serialised to JSON. The parsed answer is passed
                // only on NoError; otherwise null goes with the error result.
                RestAPIResults result = send("POST", mRestUris.getBruceTouchLicenseActive(), body, out resp);
                TouchLicenseActiveResp active = result == RestAPIResults.NoError ? (TouchLicenseActiveResp)JsonUtil.toObject(resp, typeof(TouchLicenseActiveResp)) : null;
                mCallbacks.onRestLicenseActiveResult(active, result);
            });
        }

        public void Logout(string user)
        {
            run(() => doLogout(mRestUris.getLogout()));
        }

        public void sdkLogout()
        {
            run(() => doLogout(mRestUris.getSDKLogout()));
        }

        /// <summary>
        /// Ends the anonymous session on the server and forgets its sign-in locally.
        /// </summary>
        public void anonymousLogout()
        {
            run(() => doLogout(mRestUris.getLogout()));
        }

        private void doLogin(Uri uri, LoginRequest req, bool anonymous)
        {
            string resp;
            // The login address was resolved when the task started, not when the public method was
            // called.
            RestAPIResults result = send("POST", uri, req, out resp);
            LoginResponse login = null;
            if (result == RestAPIResults.NoError)
            {
                login = (LoginResponse)JsonUtil.toObject(resp, typeof(LoginResponse));
                // A success status whose body does not parse is turned into NoResponse, so the
                // callback never gets NoError with a null login.
                if (login == null)
                    result = RestAPIResults.NoResponse;
            }
            if (result != RestAPIResults.NoError)
            {
                mCallbacks.onRestLoginResult(null, result);
                return;
            }

            // A user login answers with a profile and a device. When either is missing, the
            // top-level id stands in for it, so userId and deviceId can end up equal.
            long userId = login.userProfile != null ? login.userProfile.id : login.id;
            long deviceId = login.userDevice != null ? login.userDevice.id : login.id;
            // The key and ids go into RestUris before any callback fires, so requests queued by
            // the receivers, which run after this task, are built for the new session.
            onSignedIn(login, userId, deviceId);
            // The server's video limits override the local ones only where it sends them: an empty
            // resolution or a frame rate of 0 keeps the current value.
            if (!string.IsNullOrEmpty(login.resolution))
                mProvision.maxResolutionTx = login.resolution;
            if (login.frameRate > 0)
                mProvision.maxFrameRateTx = login.frameRate;
            if (!string.IsNullOrEmpty(login.rxResolution))
                mProvision.maxResolutionRx = login.rxResolution;
            if (login.rxFrameRate > 0)
                mProvision.maxFrameRateRx = login.rxFrameRate;

            mCallbacks.onRestLoginResult(login, RestAPIResults.NoError);
            // Anonymous sessions never raise the profile event, and fetchAfterLogin skips the
            // device and meeting lists for them.
            if (!anonymous && login.userProfile != null)
                mCallbacks.onRestUserProfileChanged(login.userProfile, login.userInEnterprise, login.userDevice);
            // fetchAfterLogin runs inside this same task, so its requests finish before any
            // request queued after the login.
            fetchAfterLogin(!anonymous);
        }

        private void doRoomLogin(Uri uri, LoginRequest req)
        {
            string resp;
            RestAPIResults result = send("POST", uri, req, out resp);
            LoginEPResponse ep = null;
            if (result == RestAPIResults.NoError)
            {
                ep = (LoginEPResponse)JsonUtil.toObject(resp, typeof(LoginEPResponse));
                // As in doLogin, a body that does not parse turns success into NoResponse.
                if (ep == null)
                    result = RestAPIResults.NoResponse;
            }
            if (result != RestAPIResults.NoError)
            {
                mCallbacks.onRestLoginResult(null, result);
                return;
            }

            // Rooms answer with a flat endpoint record. It is reshaped into a LoginResponse with a
            // TYPE_NEMO device so loginData has the same form as after a user login, while the
            // callback receives the original record.
            LoginResponse login = new LoginResponse();
            login.id = ep.id;
            login.securityKey = ep.securityKey;
            login.nemoNumber = ep.number;
            login.userDevice = new UserDevice();
            login.userDevice.id = ep.id;
            login.userDevice.type = UserDevice.TYPE_NEMO;
            login.userDevice.nemoNumber = ep.number;
            login.userDevice.displayName = ep.name;
            login.userDevice.deviceSN = ep.sn;
            login.userDevice.securityKey = ep.securityKey;
            // A room has a single id, used as both the user id and the device id.
            onSignedIn(login, ep.id, ep.id);
            mCallbacks.onRestLoginResult(ep, RestAPIResults.NoError);
            fetchAfterLogin(false);
        }

        private void onSignedIn(LoginResponse login, long userId, long deviceId)
        {
            loginData = login;
            mRestUris.mSecureKey = login.securityKey;
            mRestUris.userid = userId;
            mRestUris.deviceId = deviceId;
            mProvision.id = deviceId.ToString();
            mProvision.deviceId = deviceId;
            // Example: device id 123 on a BRUCE device gives 123@BRUCE; every other device type
            // gets the @DESK suffix.
            mProvision.uri = deviceId + (mDeviceType == WinDeviceType.BRUCE ? "@BRUCE" : "@DESK");
        }

        /// <summary>
        /// What a fresh session needs from the server: its config first (push, log and page
        /// addresses), then this device's settings, and for a user also the device and meeting room
        /// lists.
        /// </summary>
        private void fetchAfterLogin(bool isUser)
        {
            string resp;
            // The server config is stored in RestUris before the callbacks fire, so the page
            // addresses collected by buildHtml5Urls are built with it.
            if (send("GET", mRestUris.getConfig(), null, out resp) == RestAPIResults.NoError)
            {
                ServerConfigResponse config = (ServerConfigResponse)JsonUtil.toObject(resp, typeof(ServerConfigResponse));
                if (config != null)
                {
                    mRestUris.mServerCofig = config;
                    if (!string.IsNullOrEmpty(config.stunserver))
                        mProvision.stunServer = config.stunserver;
                    mCallbacks.onRestServerConfigChanged(config);
                    mCallbacks.onRestHtml5UrlChanged(buildHtml5Urls(config));
                }
            }

            // Each request stands alone: a failed or unparsable answer only skips its own
            // callback, and the next request still runs.
            if (send("GET", mRestUris.getDeviceConfigUri(mRestUris.deviceId), null, out resp) == RestAPIResults.NoError)
            {
                DeviceConfigs configs = (DeviceConfigs)JsonUtil.toObject(resp, typeof(DeviceConfigs));
                // A parsed answer without a config field is ignored as well.
                if (configs != null && configs.config != null)
                    mCallbacks.onRestDeviceConfigResponse(configs);
            }

            if (send("GET", mRestUris.getUICustomization(mRestUris.deviceId), null, out resp) == RestAPIResults.NoError)
            {
                UICustomizationConfigs uiCfg = (UICustomizationConfigs)JsonUtil.toObject(resp, typeof(UICustomizationConfigs));
                if (uiCfg != null)
                    mCallbacks.onRestUICustomConfigResponsse(uiCfg);
            }

            if (!isUser)
                return;

            // Unlike the config steps, the list callbacks also fire on failure, with an empty list
            // and the failing result.
            RestAPIResults result = send("GET", mRestUris.getDevicesList(), null, out resp);
            List<UserDevice> devices = result == RestAPIResults.NoError ? (List<UserDevice>)JsonUtil.toObject(resp, typeof(List<UserDevice>)) : null;
            mCallbacks.onRestUserDeviceListChanged(devices ?? new List<UserDevice>(), result);

            result = send("GET", mRestUris.getCloudMettingRoomsList(), null, out resp);
            List<CloudMeetingRoom> rooms = result == RestAPIResults.NoError ? (List<CloudMeetingRoom>)JsonUtil.toObject(resp, typeof(List<CloudMeetingRoom>)) : null;
            mCallbacks.onRestCloudMeetingListChanged(rooms ?? new List<CloudMeetingRoom>(), result);
        }

        private Html5Urls buildHtml5Urls(ServerConfigResponse config)
        {
            Html5Urls urls = new Html5Urls();
            urls.participantControlUrl = mRestUris.getParticipantControlUrl();
            urls.meetingControlUrl = mRestUris.getMeetingControlUrl();
            urls.shareCenterUrl = mRestUris.getShareCenterUrl();
            urls.liveListUrl = mRestUris.getNemoLiveListUrl();
            urls.liveInfoUrl = mRestUris.getNemoLiveInfoUrl();
            urls.liveHostUrl = mRestUris.getHostLiveUrl();
            urls.pcScheduledMeetingUrl = mRestUris.getScheduledMeetingUrl();
            urls.pcEditScheduledMeetingUrl = mRestUris.getEditScheduledMeetingUrl();
            urls.pcJoinMeetingUrl = mRestUris.getJoinMeetingUrl();
            urls.pcInviteMeetingUrl = mRestUris.getInviteMeetingUrl();
            urls.pcHostMeetingUrl = mRestUris.getHostMeetingUrl();
            urls.pcEditLiveUrl = mRestUris.getEditLiveUrl();
            urls.pcCalendarUrl = mRestUris.getMyCalendarUrl();
            urls.pcContactUrl = mRestUris.getContactUrl();
            // The web server address is the only value taken straight from the config; null
            // becomes an empty string.
            urls.webServerUrl = config.webServerUrl ?? string.Empty;
            urls.pcMeetingDetailUrl = mRestUris.getMeetingDetailUrl();
            return urls;
        }

        private void doLogout(Uri uri)
        {
            string resp;
            // Local sign-in state is cleared whatever the server answers, so the client is signed
            // out even when the request fails; the callback still reports that result.
            RestAPIResults result = send("POST", uri, null, out resp);
            loginData = null;
            mRestUris.mSecureKey = "";
            mRestUris.userid = 0;
            mRestUris.deviceId = 0;
            // With the config gone, connectTestRun does nothing until the next login stores a new
            // one.
            mRestUris.mServerCofig = null;
            mCallbacks.onRestLogoutResult(result);
        }

        #endregion

        #region calls

        public void anonymousCallInfo(string shareCode)
        {
            run(() => doCallUrlInfo(CallInfoType.ANONYMOUS, mRestUris.getAnonymousCallUriInfo(shareCode)));
        }

        public void getIncomingCallUrlInfo(string callUrl, bool isConfReplace)
        {
            // A conference-replace lookup is reported as NORMAL, any other incoming lookup as
            // INCOMING.
            run(() => doCallUrlInfo(isConfReplace ? CallInfoType.NORMAL : CallInfoType.INCOMING, mRestUris.getIncomingCallUriInfo(callUrl)));
        }

        public void getCallUrlInfo(string number)
        {
            run(() => doCallUrlInfo(CallInfoType.NORMAL, mRestUris.getCallUriInfo(number, string.Empty)));
        }

        public void getUserIdCallUrlInfo(string userId)
        {
            run(() => doCallUrlInfo(CallInfoType.NORMAL, mRestUris.getCallUriInfoWithUserId(userId)));
        }

        public void sdkGetCallUrlInfo(string number)
        {
            run(() => doCallUrlInfo(CallInfoType.NORMAL, mRestUris.getSDKCallUriInfo(number, string.Empty)));
        }

        private void doCallUrlInfo(CallInfoType type, Uri uri)
        {
            string resp;
            RestAPIResults result = send("GET", uri, null, out resp);
            // info is null on any failure, and also when the body does not parse, in which case
            // result can still be NoError.
            CallUrlInfoResponse info = result == RestAPIResults.NoError ? (CallUrlInfoResponse)JsonUtil.toObject(resp, typeof(CallUrlInfoResponse)) : null;
            mCallbacks.onRestCallUrlInfo(type, info, result);
        }

        public void getCloudMeetingConfig(string number)
        {
            run(() =>
            {
                string resp;
                RestAPIResults result = send("GET", mRestUris.getCloudMettingRoomConfig(number), null, out resp);
                CloudMeetingRoom room = result == RestAPIResults.NoError ? (CloudMeetingRoom)JsonUtil.toObject(resp, typeof(CloudMeetingRoom)) : null;
                mCallbacks.onRestCloudMeetingConfigResult(room, result);
            });
        }

        public void modifyCloudMeeting(CloudMeetingRoom meeting)
        {
            run(() =>
            {
                string resp;
                // A PUT to the meeting's own address with the whole object as JSON. The server's
                // copy, when it parses, goes to the same callback as getCloudMeetingConfig.
                RestAPIResults result = send("PUT", mRestUris.getCloudMeetingModifyUrl(meeting.id.ToString()), meeting, out resp);
                CloudMeetingRoom room = result == RestAPIResults.NoError ? (CloudMeetingRoom)JsonUtil.toObject(resp, typeof(CloudMeetingRoom)) : null;
                mCallbacks.onRestCloudMeetingConfigResult(room, result);
            });
        }

        public void validateCalleePassword(string number, string password)
        {
            Dictionary<string, string> body = new Dictionary<string, string>();
            body["number"] = number;
            body["password"] = password;
            run(() =>
            {
                string resp;
                // Only the result is reported; the response body is ignored.
                mCallbacks.onRestValidatePasswordResult(send("POST", mRestUris.getValidatePwd(), body, out resp));
            });
        }

        public void SetCallHistory2Server(CallHistory history)
        {
            run(() =>
            {
                string resp;
                // No callback fires, and the result is dropped.
                send("POST", mRestUris.getCallHistoryUrl(), history, out resp);
            });
        }

        public void checkRecordAuth(string conferenceNo)
        {
            run(() =>
            {
                string resp;
                RestAPIResults result = send("GET", mRestUris.getRecordAuthorUrl(conferenceNo), null, out resp);
                // The receivers read the answer's fields whatever the result, so a failure
                // answers with an empty one (no permission).
                RecordAuthor author = (result == RestAPIResults.NoError ? (RecordAuthor)JsonUtil.toObject(resp, typeof(RecordAuthor)) : null) ?? new RecordAuthor();
                mCallbacks.onRestRecordAuthResult(author, result);
            });
        }

        public void checkChargeStorage(string recordingUrl)
        {
            run(() =>
            {
                string resp;
                RestAPIResults result = send("GET", mRestUris.getChargeStorageUrl(recordingUrl), null, out resp);
                // Same empty-object fallback as checkRecordAuth.
                ChargeStorage storage = (result == RestAPIResults.NoError ? (ChargeStorage)JsonUtil.toObject(resp, typeof(ChargeStorage)) : null) ?? new ChargeStorage();
                mCallbacks.onRestChargeStorageResult(storage, result);
            });
        }

        public void handsUp(string meetingId)
        {
            // No body and no callback; a failure shows up only in send's log.
            run(() => { string resp; send("POST", mRestUris.getHandsUpUrl(meetingId), null, out resp); });
        }

        public void handsDown(string meetingId)
        {
            run(() => { string resp; send("POST", mRestUris.getHandsDownUrl(meetingId), null, out resp); });
        }

        public void endSpeaking(string meetingId)
        {
            run(() => { string resp; send("POST", mRestUris.getEndSpeakingUrl(meetingId), null, out resp); });
        }

        #endregion

        #region account

        public void getEnterpriseContacts()
        {
            run(() =>
            {
                EntContRequest req = new EntContRequest();
                // The stored contacts version is looked up by the signed-in user id. Without a
                // database or a stored version, the request goes with its default fields.
                EnterpriseContactVersion version = mDbMgr != null ? mDbMgr.getContactsVersion(mRestUris.userid.ToString()) : null;
                if (version != null)
                {
                    req.vs = version.vs;
                    if (!string.IsNullOrEmpty(version.enterpriseId))
                        req.enterpriseId = version.enterpriseId;
                }
                string resp;
                RestAPIResults result = send("POST", mRestUris.getEnterContactUrl(), req, out resp);
                EntContResponse contacts = result == RestAPIResults.NoError ? (EntContResponse)JsonUtil.toObject(resp, typeof(EntContResponse)) : null;
                mCallbacks.onRestEnterpriseContactsResult(contacts, result);
            });
        }

        public void updateDeviceConfigToServer(string configJson)
        {
            run(() =>
            {
                string resp;
                // send passes a string body through unchanged, so configJson must already be JSON.
                send("PUT", mRestUris.getDeviceConfigUri(mRestUris.deviceId), configJson, out resp);
            });
        }

        public void getCustomConfig()
        {
            run(() =>
            {
                string resp;
                CustomConfigs cfg = null;
                if (send("GET", mRestUris.getCustomConfigUri(mRestUris.deviceId), null, out resp) == RestAPIResults.NoError)
                    cfg = (CustomConfigs)JsonUtil.toObject(resp, typeof(CustomConfigs));
                // The client waits for this answer before it shows the login window, so a failed
                // request still answers, with the built-in defaults.
                mCallbacks.onRestCustomConfigResponse(cfg ?? new CustomConfigs());
            });
        }

        /// <summary>
        /// Remote: stores the device's display name on the server. setDisplayName is the local one.
        /// </summary>
        public void SetDisplayName(string name)
        {
            DisplayName body = new DisplayName();
            body.displayName = name;
            run(() =>
            {
                string resp;
                // loginData's copy of the name changes only after the server accepts it and while
                // signed in; Provision's display name is never touched.
                if (send("PUT", mRestUris.getSetDisplayNameUrl(), body, out resp) == RestAPIResults.NoError
                    && loginData != null && loginData.userDevice != null)
                {
                    loginData.userDevice.displayName = name;
                }
            });
        }

        public void changePassword(string password, string newPassword, string phone, string verificationCode)
        {
            PasswordProfile body = new PasswordProfile();
            body.account = phone;
            body.deviceSn = mDeviceSn;
            body.verificationCode = verificationCode;
            body.password = password;
            body.newPassword = newPassword;
            run(() =>
            {
                string resp;
                // The new password is passed back together with the result.
                mCallbacks.onRestChangedPasswordResult(newPassword, send("PUT", mRestUris.getPasswordModifyUrl(), body, out resp));
            });
        }

        public void getVerficationCode(string cellphone, bool isRegister)
        {
            VerificationCodeProfile body = new VerificationCodeProfile();
            body.phone = cellphone;
            // deviceSn is empty unless a room login ran first.
            body.deviceSn = mDeviceSn;
            run(() =>
            {
                string resp;
                mCallbacks.onRestGetVerficationCodeResult(send("POST", mRestUris.getVerificationCodeUrl(isRegister), body, out resp));
            });
        }

        public void vertifyVerficationCode(string cellphone, string code)
        {
            run(() =>
            {
                Uri uri = mRestUris.getVertifyVertificationCodeUrl(cellphone, code);
                if (uri == null)
                {
                    // RestUris builds no address from an empty phone or code.
                    mCallbacks.onRestVerifyVerficationCodeResult(string.IsNullOrEmpty(cellphone) ? RestAPIResults.E_403_2033_PhoneNumberNull : RestAPIResults.E_403_2034_VertifyCodeError);
                    return;
                }
                string resp;
                mCallbacks.onRestVerifyVerficationCodeResult(send("GET", uri, null, out resp));
            });
        }

        public void registerAccount(string cellphone, string displayName, string password, string email, string code)
        {
            RegisterProfile body = new RegisterProfile();
            body.user = new RegisterUserProfile();
            body.user.cellPhone = cellphone;
            body.user.displayName = displayName;
            body.password = password;
            body.loginIdentifier = cellphone;
            body.verificationCode = code;
            // A null email is sent as an empty string, and the phone number doubles as the login
            // identifier.
            body.email = email ?? string.Empty;
            run(() =>
            {
                string resp;
                mCallbacks.onRestRegisterResult(send("POST", mRestUris.getRegisterUrl(), body, out resp));
            });
        }

        public void bindEmail(string email)
        {
            BindEmailProfile body = new BindEmailProfile();
            body.mail = email;
            run(() =>
            {
                string resp;
                mCallbacks.onRestBindEmailResult(send("POST", mRestUris.getBindEmailUrl(), body, out resp));
            });
        }

        public void checkRegisterFormat(int type, string validateStr)
        {
            run(() =>
            {
                Uri uri = mRestUris.getCheckRegisterFormatUrl(type, validateStr);
                if (uri == null)
                {
                    // RestUris builds no address for type -1 or an empty value.
                    mCallbacks.onRestCheckRegisterFormatResult(RestAPIResults.E_400_Error);
                    return;
                }
                string resp;
                mCallbacks.onRestCheckRegisterFormatResult(send("GET", uri, null, out resp));
            });
        }

        #endregion

        #region app

        /// <summary>
        /// The server answers with its clock in milliseconds since 1970 (UTC); a local clock more
        /// than five minutes off is reported.
        /// </summary>
        public void checkWssTime()
        {
            run(() =>
            {
                string resp;
                // A failed request or a non-numeric answer ends the check with no callback.
                if (send("GET", mRestUris.getCheckWssTimeUrl(), null, out resp) != RestAPIResults.NoError)
                    return;
                long serverMs;
                if (!long.TryParse(resp.Trim(), out serverMs))
                    return;
                long localMs = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                // Example: a server value of 1000000 ms and a local value of 1400000 ms differ by
                // 400000 ms, which is above the 300000 ms limit, so the error is raised. The
                // callback carries NoError because the request itself succeeded.
                if (Math.Abs(localMs - serverMs) > 5 * 60 * 1000)
                    mCallbacks.onRestLocalTimeError(RestAPIResults.NoError);
            });
        }

        public void getLatestVersion(string platform)
        {
            run(() =>
            {
                string resp;
                // mDeviceSn is empty for non-room logins.
                RestAPIResults result = send("GET", mRestUris.getVersion(platform, mDeviceSn), null, out resp);
                VersionResponse version = result == RestAPIResults.NoError ? (VersionResponse)JsonUtil.toObject(resp, typeof(VersionResponse)) : null;
                mCallbacks.onRestUpgradeEvent(version, result);
            });
        }

        public void sdkGetUser(string extId, string displayName, string extUserId)
        {
            run(() =>
            {
                string resp;
                // The three values go into the address, and the user is parsed only on NoError.
                RestAPIResults result = send("GET", mRestUris.getSDKUser(extId, displayName, extUserId), null, out resp);
                SDKUserResponse user = result == RestAPIResults.NoError ? (SDKUserResponse)JsonUtil.toObject(resp, typeof(SDKUserResponse)) : null;
                mCallbacks.onRestSDKUserResponse(user, result);
            });
        }

        public void sdkGetConference(string extId, SDKConferenceRequest request)
        {
            run(() =>
            {
                string resp;
                // The request object is sent as the JSON body.
                RestAPIResults result = send("POST", mRestUris.getSDKConference(extId), request, out resp);
                SDKConferenceResponse conf = result == RestAPIResults.NoError ? (SDKConferenceResponse)JsonUtil.toObject(resp, typeof(SDKConferenceResponse)) : null;
                mCallbacks.onRestSDKConferenceResponse(conf, result);
            });
        }

        /// <summary>
        /// Tries a TCP connection to every address the server config lists ("host:port" or a URL),
        /// each within its timeout, and reports the outcome to the network topology address; the
        /// report is sent up to three times.
        /// </summary>
        public void connectTestRun()
        {
            // The config is read on the caller's thread, so a logout after this call does not stop
            // the queued test. With no config or no test targets, nothing is queued and no
            // callback fires.
            ServerConfigResponse config = mRestUris.mServerCofig;
            if (config == null || config.connectionTest == null || config.connectionTest.Length == 0)
                return;
            run(() =>
            {
                ConnectTestResultReport report = new ConnectTestResultReport();
                // The report's sequence is the current Unix time in seconds, cast to int. Each
                // target's own sequence is its index in the config list.
                report.sequence = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                List<ConnectTestResultReport.testResult> results = new List<ConnectTestResultReport.testResult>();
                // Targets are tried one after another, so the task can last up to the sum of their
                // timeouts.
                for (int i = 0; i < config.connectionTest.Length; i++)
                {
                    ConnectTestCallBackData data = new ConnectTestCallBackData();
                    data.testTarget = config.connectionTest[i];
                    data.sequence = i;
                    results.Add(connectTest(data));
                }
                report.test = results.ToArray();

                ConnectTestReportCallBackData reportData = new ConnectTestReportCallBackData();
                reportData.reportResult = report;
                RestAPIResults result = RestAPIResults.NoResponse;
                // Up to three attempts, stopping at the first NoError. The callback gets the
                // result of the last attempt.
                for (reportData.retry = 0; reportData.retry < 3; reportData.retry++)
                {
                    string resp;
                    result = send("POST", mRestUris.getConnectTestReportUrl(), reportData.reportResult, out resp);
                    if (result == RestAPIResults.NoError)
                        break;
                }
                mCallbacks.onRestReportConnectionTestResponse(result);
            });
        }

        private ConnectTestResultReport.testResult connectTest(ConnectTestCallBackData data)
        {
            ConnectTestResultReport.testResult r = new ConnectTestResultReport.testResult();
            // The address is copied before parsing, so every target yields an entry carrying its
            // address even when parsing throws.
            r.addr = data.testTarget.addr;
            try
            {
                string host;
                int port;
                // A URL gives host and port through Uri, with the scheme's default port when none
                // is written. Otherwise the text after the last colon is the port, so host:5060
                // gives port 5060. A value with no colon or a non-numeric port throws, and the
                // catch records it as a failed test.
                if (r.addr.Contains("://"))
                {
                    Uri uri = new Uri(r.addr);
                    host = uri.Host;
                    port = uri.Port;
                }
                else
                {
                    int colon = r.addr.LastIndexOf(':');
                    host = r.addr.Substring(0, colon);
                    port = int.Parse(r.addr.Substring(colon + 1));
                }
                // A timeout of 0 or less falls back to 3000 ms.
                int timeout = data.testTarget.timeout > 0 ? data.testTarget.timeout : 3000;
                using (TcpClient client = new TcpClient())
                {
                    // Wait returns false when the timeout runs out. A refused connection throws
                    // instead, wrapped by the task, which is why the catch reports the inner
                    // exception's message.
                    if (client.ConnectAsync(host, port).Wait(timeout) && client.Connected)
                    {
                        r.result = "success";
                        r.reason = string.Empty;
                    }
                    else
                    {
                        r.result = "fail";
                        r.reason = "timeout";
                    }
                }
            }
            catch (Exception e)
            {
                r.result = "fail";
                r.reason = (e.InnerException ?? e).Message;
            }
            return r;
        }

        public void sendCDRReport(WinXYSDK.CDREventInfoManaged info)
        {
            // Both report kinds share one address and one path through sendReport.
            sendReport(info);
        }

        public void sendEventReport(WinXYSDK.EventReportInfoManaged info)
        {
            sendReport(info);
        }

        private void sendReport(object info)
        {
            // The address is resolved on the caller's thread. Without one, the report is dropped
            // and no request is made.
            Uri uri = mRestUris.getEventReportUrl();
            if (uri == null)
                return;
            run(() => { string resp; send("POST", uri, info, out resp); });
        }

        #endregion

        #region wire

        /// <summary>
        /// Requests run one after another on the RestAPI thread, so a logout or a lookup never
        /// overtakes the login sequence before it.
        /// </summary>
        private void run(Action action)
        {
            // Exceptions from the action are caught and logged here, so they never reach mHandler,
            // and a task that throws before its callback reports nothing.
            mHandler.postAction(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    log.Error("RestAPI task failed: " + e);
                }
            });
        }

        /// <summary>
        /// Sends one request (body as JSON unless it is already a string) and returns the mapped
        /// result with the response text.
        /// </summary>
        private RestAPIResults send(string method, Uri uri, object body, out string respText)
        {
            respText = null;
            // A null address, a thrown exception and a null response all map to NoResponse, with
            // respText left null.
            if (uri == null)
                return RestAPIResults.NoResponse;
            byte[] data = null;
            if (body != null)
                data = Encoding.UTF8.GetBytes(body is string ? (string)body : JsonUtil.toJson(body));
            HttpResponse resp;
            try
            {
                resp = HttpConnector.execute(method, uri, "application/json; charset=utf-8", data);
            }
            catch (Exception e)
            {
                log.Warn(method + " " + uri.AbsolutePath + " failed: " + e.Message);
                return RestAPIResults.NoResponse;
            }
            if (resp == null)
                return RestAPIResults.NoResponse;
            // Once a response exists, respText is never null; a missing body becomes an empty
            // string.
            respText = resp.Data != null ? Encoding.UTF8.GetString(resp.Data) : string.Empty;
            // HttpResponse decides success, and only non-success replies go through toResult.
            RestAPIResults result = resp.isSuccess() ? RestAPIResults.NoError : toResult(resp.StatusCode, respText);
            log.Info(method + " " + uri.AbsolutePath + " -> " + resp.StatusCode + " " + result);
            return result;
        }

        /// <summary>
        /// Maps an HTTP status and the server's {errorCode, ...} body to a RestAPIResults value.
        /// </summary>
        internal static RestAPIResults toResult(int status, string body)
        {
            int errorCode = 0;
            // An empty or unparsable body leaves errorCode at 0, so the status alone picks the
            // result.
            RestAPIExecptionResponse error = string.IsNullOrEmpty(body) ? null : (RestAPIExecptionResponse)JsonUtil.toObject(body, typeof(RestAPIExecptionResponse));
            if (error != null)
                errorCode = error.errorCode;

            // Checked before the status switch, so error 600001 means EmailExist for any 4xx
            // status, including those not listed below.
            if (errorCode == 600001 && status >= 400 && status < 500)
                return RestAPIResults.E_40X_600001_EmailExist;
            // Example: status 400 with errorCode 2034 gives ActivationCodeError, while 403 with
            // the same code gives VertifyCodeError; 401 and 410 ignore the code.
            switch (status)
            {
                case 400:
                    switch (errorCode)
                    {
                        case 2030: return RestAPIResults.E_400_2030_PasswordExpired;
                        case 2034: return RestAPIResults.E_400_2034_ActivationCodeError;
                        case 2037: return RestAPIResults.E_400_2037_BindCodeError;
                        case 3080: return RestAPIResults.E_400_3080_InvalidPassword;
                        case 3903: return RestAPIResults.E_400_3903_NotEnterpriseMeeting;
                        case 3904: return RestAPIResults.E_400_3904_NoStorageSpace;
                        case 700001: return RestAPIResults.E_400_700001_TouchLicenseInvalid;
                        case 700003: return RestAPIResults.E_400_700003_TouchLicenseUsed;
                        default: return RestAPIResults.E_400_Error;
                    }
                case 401:
                    return RestAPIResults.E_401_InvalidConfPassword;
                case 403:
                    switch (errorCode)
                    {
                        case 2018: return RestAPIResults.E_403_2018_NotEnterpriseUser;
                        case 2001: return RestAPIResults.E_403_2001_InvalidAccountPsw;
                        case 2030: return RestAPIResults.E_403_2030_PhoneNumberError;
                        case 2032: return RestAPIResults.E_403_2032_AlreadyRegistered;
                        case 2033: return RestAPIResults.E_403_2033_PhoneNumberNull;
                        case 2034: return RestAPIResults.E_403_2034_VertifyCodeError;
                        case 2035: return RestAPIResults.E_403_2035_MaxRequestTimes;
                        case 2036: return RestAPIResults.E_403_2036_NotRegistered;
                        case 4101: return RestAPIResults.E_403_4101_MaxRequestTimes;
                        case 4103: return RestAPIResults.E_403_4103_PswErrorOver5Times;
                        case 4104: return RestAPIResults.E_403_4104_PasswordError;
                        case 2009: return RestAPIResults.E_403_2009_TooManyCountCode;
                        default: return RestAPIResults.E_403_UserPasswordError;
                    }
                case 410:
                    return RestAPIResults.E_410_VersionTooLow;
            }
            // Unlisted statuses such as 404 or 3xx fall through to the generic E_400_Error, and
            // 5xx statuses map to ServerError.
            if (status >= 500)
                return RestAPIResults.ServerError;
            return RestAPIResults.E_400_Error;
        }

        #endregion
    }
}
