        /*
         * Builds the REST, WebSocket and web-page addresses the client calls. It combines a server
         * address, per-session values and an optional server configuration. The constructor picks
         * path prefixes and a deviceType query suffix from the device type. Most getters then pass
         * the server address, a prefix-based path and a query carrying the security key to
         * httpUri, which adds an https scheme when the host has none. Callers set the server
         * address, customer key, security key, user id and server config on the instance, and
         * every getter reads these at call time, so a change shows up in the next address built.
         * Getters that depend on the server config return null or an empty string, or fall back to
         * the main server, when it is absent; several string getters return templates with a {0}
         * slot for the caller to fill with string.Format.
         */
        using System;
using System.Linq;
using System.Text;
using VellaLix.Service.Types;
using VellaLix.Utils;
using log4net;
using VellaLix.Utils.Common;
 
namespace VellaLix.Module.RestAPI
{
    public class RestUris
    {
        /// <summary>
        /// Device type fixed at construction. Several getters branch on it again at call time
        /// instead of relying on the prefixes, for example the login, version, validation, hand-up,
        /// mute, recording and storage addresses.
        /// </summary>
        public WinDeviceType mDeviceType;
        /// <summary>
        /// Prefix used only by getLogin. It differs from mPathPrefix only for BRUCE, whose login
        /// sits under the bruce segment.
        /// </summary>
        private string mLoginPathPrefix = string.Empty;
        /// <summary>
        /// Prefix for most v3 paths; both device types get the same value.
        /// </summary>
        private string mPathPrefix = string.Empty;
        /// <summary>
        /// v4 prefix, used by getIncomingCallUriInfo, getCallUriInfo and getRemoteUriInfo.
        /// </summary>
        private string mPathPrefixV4 = string.Empty;

        /// <summary>
        /// User id placed in many paths (nemos, logout, call history, album, hand-up di=). It stays
        /// 0 until a caller sets it, and a 0 then appears in the path literally.
        /// </summary>
        public long userid = 0;
        /// <summary>
        /// Device id read only by getNemoNumber. The other device-scoped getters take the id as a
        /// parameter, which hides this field inside them.
        /// </summary>
        public long deviceId = 0;
        /// <summary>
        /// Client version sent as version= to the H5 page addresses. It is read once, when the
        /// instance is built.
        /// </summary>
        public string mH5Version = VersionUtil.getSoftwareVersion();
        /// <summary>
        /// Security key appended as securityKey= to most queries. While it is empty the parameter
        /// is still sent, with no value.
        /// </summary>
        public string mSecureKey = "";
        /// <summary>
        /// Server configuration holding the auxiliary hosts (access, log, vod, ai, semantic,
        /// content source) and the page addresses. It is null until assigned, which makes each
        /// getter that depends on it return null or an empty string, or fall back to mServer.
        /// </summary>
        public ServerConfigResponse mServerCofig = null;

        /// <summary>
        /// Sets the prefixes and the device-type suffix once. The suffix begins with &amp; because
        /// every getter using it concatenates it directly after another query parameter such as
        /// securityKey=… or customizedkey=….
        /// </summary>
        public RestUris(WinDeviceType deviceType)
        {
            mDeviceType = deviceType;
            if (deviceType == WinDeviceType.BRUCE)
            {
                mLoginPathPrefix = "/api/rest/v3/bruce/";
                mPathPrefix = "/api/rest/v3/en/";
                mPathPrefixV4 = "/api/rest/v4/en/";
                mUrlDeviceType = "&deviceType=7";
            }
            else
            {
                mLoginPathPrefix = "/api/rest/v3/en/";
                mPathPrefix = "/api/rest/v3/en/";
                mPathPrefixV4 = "/api/rest/v4/en/";
                mUrlDeviceType = "&deviceType=5";
            }
        }

        /// <summary>
        /// Returns the same number the constructor writes into mUrlDeviceType: 7 for BRUCE and 5
        /// otherwise.
        /// </summary>
        public int deviceType()
        {
            if (mDeviceType == WinDeviceType.BRUCE)
                return 7;
            return 5;
        }

        /// <summary>
        /// Joins host and path, adds the query, and hands the string to ResourceHelper.CreateUri. A
        /// path that already contains ? gets the query joined with &amp;, otherwise with ?: path
        /// a?x=1 with query y=2 gives a?x=1&amp;y=2. A null or empty query adds nothing, which the
        /// getters passing a complete path-with-query and "" depend on.
        /// </summary>
        private Uri httpUri(string host, string path, string query, string fragment)
        {
            string uristring = string.Empty;
            if (host.IndexOf("//") == -1)
                uristring = "https://" + host + path;
            else
                uristring = host + path;
            if (query != null && query != "")
            {
                if (uristring.Contains("?"))
                {
                    uristring = uristring + "&" + query;
                }
                else
                {
                    uristring = uristring + "?" + query;
                }
            }
            return ResourceHelper.CreateUri(uristring);
        }
        #region "url"
        /// <summary>
        /// Main REST host, with or without a scheme; empty until SetServerAddress is called.
        /// </summary>
        private string mServer = string.Empty;

        /// <summary>
        /// Customer key sent as customizedkey=; empty until SetCustomerKey is called.
        /// </summary>
        private string mCustomerKey = "";
        public void SetServerAddress(String address)
        {
            mServer = address;
        }

        public void SetCustomerKey(string customerKey)
        {
            mCustomerKey = customerKey;
        }

        private string mUrlDeviceType = "";

        public Uri getPushServerUri()
        {
            if (mServerCofig == null)
                return null;

            string query = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            return ResourceHelper.CreateUri(mServerCofig.accessServer + "/websocket/message?" + query);
        }
        #region "搜索激活nemo"
        /// <summary>
        /// Same WebSocket path as getPushServerUri, but keyed by device serial, with no security
        /// key and no device-type suffix.
        /// </summary>
        public Uri getWaitActivate(string deviceSn)
        {
            if (mServerCofig == null)
                return null;

            string strParam = "deviceSn=" + deviceSn;
            string uristring = mServerCofig.accessServer + "/websocket/message?" + strParam;
            return ResourceHelper.CreateUri(uristring);
        }

        /// <summary>
        /// The deviceId parameter, not the field, fills the path; the query carries the security
        /// key plus the device-type suffix.
        /// </summary>
        public Uri getDeviceConfigUri(long deviceId)
        {
            string path = string.Format(mPathPrefix + "device/{0}/configs", deviceId);
            string strQuery = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, path, strQuery, null);
        }
        #endregion

        public Uri getUICustomization(long deviceId)
        {
            string path = string.Format(mPathPrefix + "devices/{0}/uicustomization", deviceId);
            string strQuery = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, path, strQuery, null);
        }
        public Uri getCustomConfigUri(long deviceId)
        {//获取客制化配置
            string path = string.Format(mPathPrefix + "clientcustomization", deviceId);
            // Sends customizedkey instead of securityKey, followed by the device-type suffix.
            string strQuery = string.Format("customizedkey={0}", mCustomerKey) + mUrlDeviceType;
            return httpUri(mServer, path, strQuery, null);
        }

        public Uri getUserObserverPermission(long deviceId, long userId)
        {//NEMO获取用户观测开关
            // Device id and user id both go into the path, and this getter adds no device-type
            // suffix.
            string path = string.Format(mPathPrefix + "nemo/{0}/user/{1}/config", deviceId, userId);
            string strQuery = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, strQuery, null);
        }

        public Uri getUpdateNemoStatus()
        {//更新nemo状态
            string strQuery = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, mPathPrefix + "nemostatus", strQuery, null);
        }

        public Uri getNemoNumber()
        {//获得nemo的号码

            // Reads the deviceId field, so it has to be set first; while it is 0 the path is
            // device/0/nemo_number.
            string path = string.Format(mPathPrefix + "device/{0}/nemo_number", deviceId);
            string strQuery = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, path, strQuery, null);
        }

        public Uri getUnbind(long deviceId, string deviceSn)
        {//解绑用户
            // The path segment is built from the userid field, and the serial travels in the query
            // together with the security key.
            string path = string.Format(mPathPrefix + "nemo/{0}/unbindItself", userid);
            string strQuery = string.Format("deviceSn={0}&&securityKey={1}", deviceSn, mSecureKey);
            return httpUri(mServer, path, strQuery, null);
        }

        public Uri getConfig()
        {//获得配置文件
            string strQuery = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
          
            return httpUri(mServer, mPathPrefix + "getServerConfig",strQuery, null);
        }

        //获得会议室配置
        public Uri getNemoRoomConfig(string sn)
        {
            // Same getServerConfig endpoint as getConfig, but queried by serial with fixed
            // version, model and deviceType values in place of the security key. The deviceType
            // here is 7 whatever mDeviceType is.
            string strQuery = string.Format("nemoSn={0}&softVersion=1.0.0-12345&hardVersion=1.0.0&model=bruce&os=0.0.1-001&deviceType=7",sn);
            return httpUri(mServer, mPathPrefix + "getServerConfig", strQuery, null);
        }
		
        public Uri getAnonymousLoginUrl()
        {//获得匿名登录url
            // No query at all, so neither key is sent.
            return httpUri(mServer, mPathPrefix + "anonymous/login", null, null);
        }
		

        public Uri getLogin()
        {
            // BRUCE logs in at loginv2 under its bruce prefix with no query. Other types use login
            // under the shared prefix and pass the customer key.
            if (mDeviceType == WinDeviceType.BRUCE)
                return httpUri(mServer, mLoginPathPrefix + "loginv2", null, null);
            return httpUri(mServer, mLoginPathPrefix + "login", "customizedkey=" + mCustomerKey, null);
        }

        public Uri getBruceTouchLogin()
        {
            // Fixed bruce path that ignores mDeviceType and the prefixes, so it is the same for
            // every device type; getBruceTouchLicenseActive works the same way.
            return httpUri(mServer, "/api/rest/v3/bruce/soft/login", null, null);
        }

        public Uri getBruceTouchLicenseActive()
        {
            return httpUri(mServer, "/api/rest/v3/bruce/soft/activation", null, null);
        }

        public Uri getLogout()
        {
            string path = string.Format(mPathPrefix + "{0}/logout", userid);
            // Sends both the security key and the customer key, unlike most getters, which send
            // only securityKey.
            string query = string.Format("securityKey={0}&customizedkey={1}", mSecureKey, mCustomerKey);
            return httpUri(mServer, path, query, null);
        }

        public Uri getDevicesList()
        {
            string query ;
            query = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            // userid 42 gives the path user/42/nemos, followed by securityKey and the device-type
            // suffix.
            string path = string.Format(mPathPrefix+"user/{0}/nemos", userid.ToString());
            return httpUri(mServer,path,query, null);
        }

        //get cloundMetting reants list 
        public Uri getCloudMettingRoomsList()
        {
            string query = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            string path = string.Format(mPathPrefix + "user/{0}/cloudMeetingRooms", userid.ToString());
            return httpUri(mServer, path, query, null);
        }

        public Uri getCloudMettingRoomConfig(string number)
        {
            string query = string.Format("securityKey={0}", mSecureKey);
            string path = string.Format(mPathPrefix + "cloudMeetingRooms/number/{0}", number);
            return httpUri(mServer, path, query, null);
        }

        public Uri getRemoteBindCode(string deviceSn)
        {
            // Queried by serial only, with no security key.
            string strQuery = string.Format("deviceSn={0}", deviceSn);
            return httpUri(mServer, mPathPrefix + "bindCode", strQuery, null);
        }

        public Uri getCycleCallNotification()
        {
            string strQuery = string.Format("securityKey={0}",mSecureKey);
            // The userid field fills the circleofnemo segment, while getCircleOfNemo takes its id
            // as a string argument.
            string path = string.Format(mPathPrefix + "circleofnemo/{0}/callNotification",userid);
            return httpUri(mServer, path, strQuery, null);
        }

        public Uri getCircleOfNemo(string nemoId)
        {
            string path = string.Format(mPathPrefix + "circleofnemo/{0}", nemoId);
            string strQuery = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer,path,strQuery,null);
        }

        public Uri getCustomizedfeaturesOfNemo()
        {
            string path = string.Format(mPathPrefix + "nemo/{0}/customizedfeatures", userid);
            // httpUri skips an empty query, so the address ends at customizedfeatures with no ?.
            string strQuery = "";
            return httpUri(mServer, path, strQuery, null);
        }

        public Uri getDebugLogUpload()
        {
            if (mServerCofig == null)
                return null;

            string strQuery = string.Format("securityKey={0}", mSecureKey);
            string server =mServerCofig.logServer;
            return httpUri(server, mPathPrefix + "debugLogUpload", strQuery, null);
        }

        public Uri getAlbumOfNemo()
        {
            string path = string.Format(mPathPrefix + "album/records/{0}", userid);
            string strQuery = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, strQuery, null);
        }

        public Uri getVodMetadataOfNemo()
        {
            string path = string.Format(mPathPrefix + "favorites/{0}", userid);
            string strQuery = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, strQuery, null);
        }

        public Uri getAlbumItem(string item_key)
        {
            string path = string.Format(mPathPrefix + "albumitem/{0}", item_key);
            string strQuery = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, strQuery, null);
        }

        //获得图传的配置信息
        public Uri getRealtimePicture()
        {
            string strQuery = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, mPathPrefix + "nemoPicture", strQuery, null);
        }

        //剩下来的
        public Uri getCrashUpload()
        {
            string strQuery = string.Format("securityKey={0}", mSecureKey);
            if (mServerCofig != null)
            {
                // With a config, the log server is joined by concatenation and bypasses httpUri,
                // so no scheme is added. Without a config, the same path is built on mServer
                // through httpUri.
                return ResourceHelper.CreateUri(mServerCofig.logServer + mPathPrefix + "crashLogUpload?" + strQuery);
            }
            return httpUri(mServer, (mPathPrefix + "crashLogUpload"), strQuery, null);
        }

        public Uri getUploadRecordingFile()
        {
            string strQuery = string.Format("securityKey={0}", mSecureKey);
            if (mServerCofig != null)
            {
                // Same pattern as getCrashUpload, using the config's vodUpload host and the upload
                // path.
                return ResourceHelper.CreateUri(mServerCofig.vodUpload + mPathPrefix + "upload?" + strQuery);
            }
            return httpUri(mServer, (mPathPrefix + "upload"), strQuery, null);
        }

        public Uri getAIFeatureUploadUri()
        {
            string strQuery = string.Format("securityKey={0}", mSecureKey);
            if (mServerCofig != null)
            {
                // The AI path has no version prefix and does not depend on the device type; with
                // no config it falls back to mServer.
                return ResourceHelper.CreateUri(mServerCofig.aiUpload + "/ai/v2/upload?" + strQuery);
            }
            return httpUri(mServer, "/ai/v2/upload", strQuery, null);
        }


        /// <summary>
        /// Returns an empty string when there is no config, while getAlbumClearUriPrefix returns
        /// null, so callers have to test each in its own way.
        /// </summary>
        public string getDebuglogServer()
        {
            if (mServerCofig != null)
            {
                return mServerCofig.logServer;
            }
            return "";
        }

        public string getAlbumClearUriPrefix()
        {
            if (mServerCofig != null)
            {
                return mServerCofig.albumServerClearPrefix;
            }
            return null;
        }

        public Uri getVersion(string platform, string queryStr)
        {
            // BRUCE identifies itself with the sn passed in queryStr, while other types send the
            // customer key. GlobalDefs.UpgradeType supplies type= in both cases.
            if (mDeviceType == WinDeviceType.BRUCE)
                return httpUri(mServer, "/api/rest/version", "platform=" + platform + "&type=" + GlobalDefs.UpgradeType + "&sn=" + queryStr, null);
            return httpUri(mServer, "/api/rest/version", "platform=" + platform + "&type=" + GlobalDefs.UpgradeType + "&customizedkey=" + mCustomerKey, null);
        }

        public Uri getVodThumbnailUri(string fileName, long fileId, string secureKey)
        {
            // Uses the secureKey argument rather than mSecureKey.
            string strQuery = string.Format("fileName={0}&fileId={1}&securityKey={2}", fileName,fileId,secureKey);
            return httpUri(mServer, mPathPrefix + "thumbnail", strQuery, null);
        }

        public Uri getVodPlayUrl(string cryptoKey, long fid)
        {
            if (mServerCofig == null)
                return null;

            // Play link on the vod broker host, built by concatenation without httpUri; null while
            // the config is null.
            string strQuery = string.Format("fid={0}&cryptoKey={1}&securityKey={2}", fid, cryptoKey, mSecureKey);
            return ResourceHelper.CreateUri(mServerCofig.vodBrokerHost + "/vod/v3/en/play.link?" + strQuery);
        }

        public Uri getPhoneAreaCode(string province, string city)
        {
            string base64Province = null;
            try
            {
                // Province and city are sent as Base64 of their UTF-8 bytes. A null argument makes
                // GetBytes throw; the exception is written to the console and an empty value is
                // sent for that field.
                base64Province = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(province), Base64FormattingOptions.None);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
                System.Console.Write(e.StackTrace);
            }

            if (base64Province != null)
            {
                // url中有base64编码的 + 与 = 号不能直接使用需要 + 号替换成：%2B， = 号需要替换成：%3d。
                base64Province = base64Province.Replace("+", "%2B");
                // Example: "ab" encodes to YWI=, which is sent as YWI%3d.
                base64Province = base64Province.Replace("=", "%3d");
            }
            else
            {
                base64Province = "";
            }

            string base64City = null;
            try
            {
                base64City = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(city), Base64FormattingOptions.None);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
                System.Console.Write(e.StackTrace);
            }

            if (base64City != null)
            {
                // url中有base64编码的 + 与 = 号不能直接使用需要 + 号替换成：%2B， = 号需要替换成：%3d。
                base64City = base64City.Replace("+", "%2B");
                base64City = base64City.Replace("=", "%3d");
            }
            else
            {
                base64City = "";
            }

            // Both encoded names go in the query after the security key; an empty name still
            // produces its parameter with no value.
            string strQuery = string.Format("securityKey={0}&provincename={1}&cityname={2}", mSecureKey, base64Province, base64City);
            return httpUri(mServer, mPathPrefix + "cityinfo/areacode", strQuery, null);
        }

        //拨打电话需要的接口
        public Uri getPhoneAvailableTime()
        {
            string strQuery = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, mPathPrefix+"pstn/availabletime", strQuery, null);
        }

        public Uri getNemoInfo(string nemoNumber)
        {
            string path = string.Format(mPathPrefix + "nemo_number/{0}", nemoNumber);
            string strQuery = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, strQuery, null);
        }

        public Uri getContactInfo(string phoneNumber)
        {
            string strQuery = string.Format("phone={0}&securityKey={1}", phoneNumber, mSecureKey);
            return httpUri(mServer, mPathPrefix + "users/query", strQuery, null);
        }

        public Uri getAnonymousCallUriInfo(string shareCode)
        {
            string strQuery = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, mPathPrefix + "meetingrooms/" + shareCode + "/callUrlInfo", strQuery, null);
        }

        public Uri getIncomingCallUriInfo(string callUrl)
        {
            // The v4 prefix and version=v4 go together; callUrl is inserted exactly as the caller
            // passes it.
            string strQuery = string.Format("securityKey={0}&callUrl={1}&version=v4", mSecureKey, callUrl) + mUrlDeviceType;
            return httpUri(mServer, mPathPrefixV4 + "incomingcallUrlInfo", strQuery, null);
        }

        public Uri getCallUriInfoWithUserId(string UserId)
        {
            string strQuery = string.Format("securityKey={0}", mSecureKey);
            // Path built from the UserId argument, not from the userid field.
            string fullUrl = mPathPrefix + "user/" + UserId + "/meetingroom/callurl";
            return httpUri(mServer, fullUrl, strQuery, null);
        }

        public Uri getCallUriInfo(string inputNumber, string areaCode)
        {
            // Sends the same query as getSDKCallUriInfo; only the path differs: v4 callUrlInfoV2
            // here, and v3 sdk/callUrlInfo there.
            string strQuery = string.Format("securityKey={0}&number={1}&areaCode={2}&version=v4", mSecureKey, inputNumber, areaCode) + mUrlDeviceType;
            return httpUri(mServer, mPathPrefixV4 + "callUrlInfoV2", strQuery, null);
        }

        public Uri getSDKCallUriInfo(string inputNumber, string areaCode)
        {
            string strQuery = string.Format("securityKey={0}&number={1}&areaCode={2}&version=v4", mSecureKey, inputNumber, areaCode) + mUrlDeviceType;
            return httpUri(mServer, mPathPrefix + "sdk/callUrlInfo", strQuery, null);
        }

        public Uri getRemoteUriInfo(string uri)
        {
            // Same v4 endpoint as getIncomingCallUriInfo, but without version=v4 and without the
            // device-type suffix.
            string strQuery = string.Format("securityKey={0}&callUrl={1}", mSecureKey, uri);
            return httpUri(mServer, mPathPrefixV4 + "incomingcallUrlInfo", strQuery, null);
        }

        public Uri getSemanticsUnderstandUri()
        {
            if (mServerCofig == null)
                return null;

            // No query and no security key are added; null while the config is null. The two
            // content-source getters below follow the same pattern.
            return ResourceHelper.CreateUri(mServerCofig.semanticServer + "/semantics/rest/v1/understand");
        }

        public Uri getContentSourceQueryUri()
        {
            if (mServerCofig == null)
                return null;

            return ResourceHelper.CreateUri(mServerCofig.contentSourceServer + "/contentsource/rest/v1/query");
        }

        public Uri getContentSourceQuerySizeUri()
        {
            if (mServerCofig == null)
                return null;

            return ResourceHelper.CreateUri(mServerCofig.contentSourceServer + "/contentsource/rest/v1/querySize");
        }

        public Uri getEnterpriseMode(string deviceSN)
        {
            string strQuery = string.Format("nemoSN={0}", deviceSN);
            // Unprefixed enterprise path queried by serial only, while getNemoUseMode puts the
            // serial in a prefixed path and adds profileId and the security key.
            return httpUri(mServer, "/api/rest/enterprisenemos", strQuery, null);
        }

        public Uri getNemoUseMode(string deviceSN, string profileId)
        {
            string path = string.Format(mPathPrefix + "enterprisenemos/{0}", deviceSN);
            string strQuery = string.Format("profileId={0}&securityKey={1}", profileId, mSecureKey);
            return httpUri(mServer, path, strQuery, null);
        }

        //获取验证码
        public Uri getValidatePwd()
        {
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                // BRUCE adds deviceType=7 by hand, because this getter does not append
                // mUrlDeviceType; other types send only the security key.
                string strQuery = string.Format("securityKey={0}&deviceType={1}", mSecureKey, "7");
                return httpUri(mServer, mPathPrefix + "cloudmeeting/validation", strQuery, null);
            }
            else
            {
                string query = string.Format("securityKey={0}", mSecureKey);
                return httpUri(mServer, (mPathPrefix + "cloudmeeting/validation"), query, null);
            }
        }

        public string getMeetingControlUrl()
        {
            // Returns a template string, not a Uri: the {0} after conferenceNo= has to be filled
            // by the caller with string.Format. An empty string means the config or its
            // meetingControl entry is missing.
            if (mServerCofig != null && mServerCofig.meetingControl != null && mServerCofig.meetingControl.Length > 0)
            {
                String query = string.Format("version={0}&securityKey={1}&customizedkey={2}", mH5Version, mSecureKey, mCustomerKey);
                return mServerCofig.meetingControl + "?conferenceNo={0}&platform=pc&" + query;
            }
            return string.Empty;
        }

        public string getParticipantControlUrl()
        {
            if (mServerCofig != null && mServerCofig.meetingControlMemebersUrl != null && mServerCofig.meetingControlMemebersUrl.Length > 0)
            {
                string strQuery = string.Format("version={0}&securityKey={1}&customizedkey={2}", mH5Version, mSecureKey, mCustomerKey);
                // Same template shape as getMeetingControlUrl, built on the members page address.
                return mServerCofig.meetingControlMemebersUrl + "?conferenceNo={0}&platform=pc&" + strQuery;
            }
            return string.Empty;
        }

        public string getShareCenterUrl()
        {
            if (mServerCofig != null && mServerCofig.shareCenterUrl != null && mServerCofig.shareCenterUrl.Length > 0)
            {
                string query = string.Format("&version={0}&securityKey={1}&customizedkey={2}", mH5Version, mSecureKey, mCustomerKey);
                // Here {0} sits right after ?, so the caller supplies a whole parameter string;
                // the appended query starts with its own &.
                return mServerCofig.shareCenterUrl + "?{0}&platform=pc&" + query;
            }
            return string.Empty;
        }

        public string getNemoLiveListUrl()
        {
            if (mServerCofig != null && mServerCofig.pcclientLiveEntryUrl != null && mServerCofig.pcclientLiveEntryUrl.Length > 0)
            {
                // h= carries webServerUrl, or contentSourceServer when webServerUrl is empty;
                // getNemoLiveInfoUrl and getContactUrl use the same fallback. Here the user id is
                // filled in directly, so the result has no {0} slot.
                return mServerCofig.pcclientLiveEntryUrl + "list" + "?uid=" + userid + "&version=" + mH5Version + "&customizedkey=" + mCustomerKey + "&h=" + (string.IsNullOrEmpty(mServerCofig.webServerUrl)? mServerCofig.contentSourceServer : mServerCofig.webServerUrl) + "&securitykey=" + mSecureKey;
            }
            return string.Empty;
        }

        public string getNemoLiveInfoUrl()
        {
            if (mServerCofig != null && mServerCofig.pcclientLiveEntryUrl != null && mServerCofig.pcclientLiveEntryUrl.Length > 0)
            {
                // control is followed by a {0} slot that the caller fills before the & parameters.
                return mServerCofig.pcclientLiveEntryUrl + "control" + "{0}" + "&version=" + mH5Version + "&customizedkey=" + mCustomerKey + "&h=" + (string.IsNullOrEmpty(mServerCofig.webServerUrl) ? mServerCofig.contentSourceServer : mServerCofig.webServerUrl) + "&securitykey=" + mSecureKey;
            }
            return string.Empty;
        }

        public string getHostLiveUrl()
        {
            if (mServerCofig != null && mServerCofig.pcclientLiveEntryUrl != null && mServerCofig.pcclientLiveEntryUrl.Length > 0)
            {
                // Returns only the base, the manage segment and the slot, with no keys or version
                // appended.
                return mServerCofig.pcclientLiveEntryUrl + "manage" + "{0}";
            }
            return string.Empty;
        }

        public string getScheduledMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcScheduledMeetingUrl != null && mServerCofig.pcScheduledMeetingUrl.Length > 0)
            {
                // The value filled into {0} is followed directly by &version=…, so the configured
                // page address and that value together have to open the query. The getters down to
                // getMeetingDetailUrl share this shape, each on its own config entry.
                return mServerCofig.pcScheduledMeetingUrl + "{0}" + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }

        public string getEditScheduledMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcEditScheduledMeetingUrl != null && mServerCofig.pcEditScheduledMeetingUrl.Length > 0)
            {
                return mServerCofig.pcEditScheduledMeetingUrl + "{0}" + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }

        public string getJoinMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcJoinMeetingUrl != null && mServerCofig.pcJoinMeetingUrl.Length > 0)
            {
                return mServerCofig.pcJoinMeetingUrl + "{0}" + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }

        public string getInviteMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcInviteMeetingUrl != null && mServerCofig.pcInviteMeetingUrl.Length > 0)
            {
                return mServerCofig.pcInviteMeetingUrl + "{0}" + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }

        public string getHostMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcHostMeetingUrl != null && mServerCofig.pcHostMeetingUrl.Length > 0)
            {
                return mServerCofig.pcHostMeetingUrl + "{0}" + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }

        public string getEditLiveUrl()
        {
            if (mServerCofig != null && mServerCofig.pcEditLiveUrl != null && mServerCofig.pcEditLiveUrl.Length > 0)
            {
                return mServerCofig.pcEditLiveUrl + "{0}" + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }

        public string getMyCalendarUrl()
        {
            if (mServerCofig != null && mServerCofig.pcCalendarUrl != null && mServerCofig.pcCalendarUrl.Length > 0)
            {
                return mServerCofig.pcCalendarUrl + "{0}" + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }

        public string getContactUrl()
        {
            if (mServerCofig != null && mServerCofig.pcContactUrl != null && mServerCofig.pcContactUrl.Length > 0)
            {
                // The slot comes right after ?, and h= uses the same webServerUrl or
                // contentSourceServer fallback as the live-list address.
                return mServerCofig.pcContactUrl + "?{0}&h=" + (string.IsNullOrEmpty(mServerCofig.webServerUrl) ? mServerCofig.contentSourceServer : mServerCofig.webServerUrl) + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }

        public string getMeetingDetailUrl()
        {
            if (mServerCofig != null && mServerCofig.pcMeetingDetailUrl != null && mServerCofig.pcMeetingDetailUrl.Length > 0)
            {
                return mServerCofig.pcMeetingDetailUrl + "{0}" + "&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }
            return string.Empty;
        }

        public Uri getSDKUser(string extId, string displayName, string extUserId)
        {
            // The query is written into the path template and "" is passed as the query, so
            // httpUri appends nothing: extId e1 and displayName d give
            // …sdk/user?extId=e1&displayName=d.
            string path = mPathPrefix + "sdk/user?extId={0}&displayName={1}";
            string strQuery = string.Format(path, extId, displayName);
            // externalUserId is added only when the value is non-null and non-empty.
            if (extUserId != null && extUserId.Length > 0)
            {
                strQuery += "&externalUserId=" + extUserId;
            }
            return httpUri(mServer, strQuery, "", null);
        }

        public Uri getSDKConference(string extId)
        {
            string path = mPathPrefix + "sdk/conference?extId={0}";
            string strQuery = string.Format(path, extId);
            return httpUri(mServer, strQuery, "", null);
        }

        public Uri getSDKLogin(string extId)
        {
            string path = mPathPrefix + "sdk/login?extId={0}";
            string strQuery = string.Format(path, extId);
            return httpUri(mServer, strQuery, "", null);
        }

        public Uri getSDKLogout()
        {
            // One format string fills userid, the security key and the customer key into path and
            // query together.
            String path = mPathPrefix + "sdk/{0}/logout" + "?securityKey={1}" + "&customizedkey={2}";
            String strQuery = string.Format(path, userid, mSecureKey,mCustomerKey);
            return httpUri(mServer, strQuery, "", null);
        }

        public Uri getSetDisplayNameUrl()
        {
            String path = mPathPrefix + "userDevice?securityKey={0}";
            String strQuery = string.Format(path, mSecureKey);
            return httpUri(mServer, strQuery,"", null);
        }

        public Uri getEnterContactUrl()
        {
            string path = mPathPrefix + "buffet/contacts3?securityKey={0}&type={1}";
            // type is fixed to 5 here, for both device types.
            string strQuery = string.Format(path, mSecureKey, "5");
            return httpUri(mServer, strQuery, "", null);
        }

        //举手发言外网，通过服务器转发
        public Uri getHandsUpUrl(string meetingId)
        {            
            // di carries userid tagged @BRUCE or @DESK, and BRUCE also adds deviceType=7; on
            // desktop with userid 42 the query holds di=42@DESK.
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                string path = "/api/rest/v2/page/handup?meetingId={0}&di={1}@BRUCE&securityKey={2}&deviceType={3}";
                string strQuery = string.Format(path, meetingId, userid, mSecureKey, "7");
                return httpUri(mServer, strQuery, "", null);
            }
            else
            {
                string path = "/api/rest/v2/page/handup?meetingId={0}&di={1}@DESK&securityKey={2}";
                string strQuery = string.Format(path, meetingId, userid, mSecureKey);
                return httpUri(mServer, strQuery, "", null);
            }            
        }

        public Uri getHandsDownUrl(string meetingId)
        {
            // Same branching as getHandsUpUrl, using the handdown path.
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                string path = "/api/rest/v2/page/handdown?meetingId={0}&di={1}@BRUCE&securityKey={2}&deviceType={3}";
                string strQuery = string.Format(path, meetingId, userid, mSecureKey, "7");
                return httpUri(mServer, strQuery, "", null);
            }
            else
            {
                string path = "/api/rest/v2/page/handdown?meetingId={0}&di={1}@DESK&securityKey={2}";
                string strQuery = string.Format(path, meetingId, userid, mSecureKey);
                return httpUri(mServer, strQuery, "", null);
            }            
        }

        public Uri getEndSpeakingUrl(string meetingId)
        {
            // Same branching as getHandsUpUrl, using the mute path.
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                string path = "/api/rest/v2/page/mute?meetingId={0}&di={1}@BRUCE&securityKey={2}&deviceType={3}";
                string strQuery = string.Format(path, meetingId, userid, mSecureKey, "7");
                return httpUri(mServer, strQuery, "", null);
            }
            else // WindowsDesktop
            {
                string path = "/api/rest/v2/page/mute?meetingId={0}&di={1}@DESK&securityKey={2}";
                string strQuery = string.Format(path, meetingId, userid, mSecureKey);
                return httpUri(mServer, strQuery, "", null);
            }
        }

        public Uri getRecordAuthorUrl(string conferenceNo)
        {
            // The path is fixed at v3/en instead of coming from mPathPrefix, and BRUCE adds
            // deviceType=7; getChargeStorageUrl follows the same pattern.
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                string path = "/api/rest/v3/en/recording/authorization?confNumber={0}&securityKey={1}&deviceType={2}";
                string strQuery = string.Format(path, conferenceNo, mSecureKey, "7");
                return httpUri(mServer, strQuery, "", null);
            }
            else
            {
                string path = "/api/rest/v3/en/recording/authorization?confNumber={0}&securityKey={1}";
                string strQuery = string.Format(path, conferenceNo, mSecureKey);
                return httpUri(mServer, strQuery, "", null);
            }
        }

        public Uri getChargeStorageUrl(string recordingUrl)
        {
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                string path = "/api/rest/v3/en/charge/storage?recordingUrl={0}&securityKey={1}&deviceType={2}";
                string strQuery = string.Format(path, recordingUrl, mSecureKey, "7");
                return httpUri(mServer, strQuery, "", null);
            }
            else
            {
                string path = "/api/rest/v3/en/charge/storage?recordingUrl={0}&securityKey={1}";
                string strQuery = string.Format(path, recordingUrl, mSecureKey);
                return httpUri(mServer, strQuery, "", null);
            }
        }

        //获取修改账号密码
        public Uri getPasswordModifyUrl()
        {
            // A slash comes before ?, and customizedkey is the only parameter.
            string path = "/api/rest/v3/en/password/?customizedkey=" + mCustomerKey;

            return httpUri(mServer, path, "", null);
        }
        //验证验证码是否有效
        public Uri getVertifyVertificationCodeUrl(String phone,String vertificationCode)
        {
            // Returns null when either input is null or empty, so callers must check the result
            // before use.
            if (phone != null && phone.Length > 0 && vertificationCode != null && vertificationCode.Length > 0)
            {
                string path = "/api/rest/v3/en/verificationCode?phone={0}&verificationCode={1}&action=register" + "&customizedkey=" + mCustomerKey;
                string strQuery = string.Format(path, phone, vertificationCode);

                return httpUri(mServer, strQuery, "", null);
            }
            else
                return null;
        }
        //获取注册验证码
        public Uri getVerificationCodeUrl(bool isRegister = true)
        {
            // Starts as resetpwd and is replaced by register when isRegister is true, which is the
            // default.
            string path = "/api/rest/v3/en/verificationCode?action=resetpwd&channel=sms" + "&customizedkey=" + mCustomerKey;
            if (isRegister)
                path = "/api/rest/v3/en/verificationCode?action=register&channel=sms" + "&customizedkey=" + mCustomerKey;
            

            return httpUri(mServer, path, "", null);
        }
        //注册账号  
        public Uri getRegisterUrl()
        {
            string path = "/api/rest/v3/en/register?customizedkey=" + mCustomerKey;

            return httpUri(mServer, path, "", null);
        }

        public Uri getBindEmailUrl()
        {
            string path = "/api/rest/v3/en/email/bind?securityKey={0}&customizedkey={1}";
            string strQuery = string.Format(path, mSecureKey, mCustomerKey);

                return httpUri(mServer, strQuery, "", null);
        }

        //验证注册格式
        //type == -1 如果是注册传入手机或者邮箱 如果是忘记密码传入手机或者邮箱,如果是修改绑定邮箱传入账号名字
        public Uri getCheckRegisterFormatUrl(int type, String validataStr)
        {
            // A type of -1, or a null or empty string, yields null instead of an address.
            if (type != -1 && validataStr != null && validataStr.Length > 0)
            {
                string path = "/api/rest/v3/en/account/info/validate?type={0}&validate={1}" + "&customizedkey=" + mCustomerKey;
                string strQuery = string.Format(path, type, validataStr);
                return httpUri(mServer, strQuery, "", null);
            }
            else
                return null;
        }

        //云会议室验证身份验证
        public Uri getCloudMeetingModifyUrl(string id)
        {
            string path = "/api/rest/v3/en/cloudMeetingRooms/{0}?securityKey={1}&customizedkey={2}";
            string strQuery = string.Format(path, id, mSecureKey, mCustomerKey);

               return httpUri(mServer, strQuery, "", null);
        }

        //clockCorrect
        public Uri getCheckWssTimeUrl()
        {
            // Time-check endpoint with no keys and no query.
            string path = "/api/rest/crtt2";

            return httpUri(mServer, path, "", null);
        }

        public Uri getEventReportUrl()
        {
            if (mServerCofig == null)
            {
                return null;
            }

            // Event reports go to the log server by concatenation; null while the config is null.
            return ResourceHelper.CreateUri(mServerCofig.logServer + "/api/rest/v3/en/eventReport");
        }

        public Uri getScreenSaverUrl(string sn, string model)
        {
            // Both sn and model must be non-empty, otherwise the getter returns null.
            if(sn != null && sn.Length > 0 && model != null && model.Length >0)
            {
                string path = "/api/rest/v3/en/device/screensaver?sn={0}&model={1}";
                string strQuery = string.Format(path, sn, model);

                return httpUri(mServer, strQuery, "", null);
            }
            else
            {
                return null;
            }
        }        
        
        public Uri getCallHistoryUrl()
        {
            string path = "/api/rest/v3/en/user/{0}/callhistory?securityKey={1}&customizedkey={2}";
            string strQuery = string.Format(path, userid, mSecureKey, mCustomerKey);
            return httpUri(mServer, strQuery, "", null);
        }

        //获得会议室直播url
        public string getNemoRoomLiveUrl()
        {
            if (mServerCofig != null && mServerCofig.hardwareLiveUrl != null && mServerCofig.hardwareLiveUrl.Length > 0)
            {                
                return string.Format(mServerCofig.hardwareLiveUrl + "?securityKey={0}", mSecureKey);
            }
            else
            {
                return string.Format(mServer + "/live/liveVideo/nemo/?securityKey={0}", mSecureKey);
            }
        }
        #endregion     
	 
        public Uri getConnectTestReportUrl()
        {
            // The query is formatted into the path and "" is passed as the query, so httpUri adds
            // nothing further.
            string path = string.Format(mPathPrefix + "networktopology?securityKey={0}", mSecureKey);
            return httpUri(mServer, path, "", null);
        }

        #region "log 相关"

        /// <summary>
        /// Logger named by the class's short name.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(RestUris).Name);

        #endregion
    }
}
