/*
 * Holds the environment switch that picks the REST server host and upgrade channel, plain field
 * classes for login, license, server-config, version and error payloads, and two classes that read
 * the local machine. CPUSpec queries WMI for the processor once, in its constructor. Provision
 * takes that result together with a device type and derives media limits, layout flags and the
 * screen count from them. ServerHost and UpgradeType recompute from GlobalDefs' public static
 * fields on every read, so those fields must be set before either property is read. Apart from
 * LoginRequest.ToString, the request and response classes carry only data.
 */
using System;

using System.Management;
using System.Windows.Forms;
using log4net;
using VellaLix.Service.Types;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Every value here is a mutable static field, so a change to IsProductionEnv or mCustomerKey
    /// shows up on the next read of ServerHost or UpgradeType.
    /// </summary>
    public sealed class GlobalDefs
    {
        public static bool IsProductionEnv = false; // 开发环境非上线环境
        public static string mCustomerKey = "torrera";
        private static string torreRaServerDevAddress = "dev.server.example";
        private static string TorreRaServerAddress = "cloud.server.example";
        private static string MitaRoServerAddress = "customer.server.example";
        public static string MitaRoCustomizedName = "mitaro";
        /// <summary>
        /// Resolves in two steps. Outside production it returns the dev host whatever the customer
        /// key is; in production the key chooses between the customer host and the cloud host. For
        /// example, IsProductionEnv true with mCustomerKey "mitaro" gives MitaRoServerAddress,
        /// while the initial key "torrera" gives TorreRaServerAddress.
        /// </summary>
        public static string ServerHost
        {
            get
            {
                if (GlobalDefs.IsProductionEnv)
                {
                    // This is an exact, case-sensitive ordinal comparison against
                    // MitaRoCustomizedName. Any other key, including an empty one, falls through
                    // to the default cloud host.
                    if (MitaRoCustomizedName.Equals(mCustomerKey))
                    {
                        return MitaRoServerAddress;
                    }
                    else
                    {
                        return TorreRaServerAddress;
                    }

                }
                else
                {
                    return GlobalDefs.torreRaServerDevAddress;
                }
            }
        }
        
        /// <summary>
        /// Follows the same flag as ServerHost: "release" in production and "adhoc" otherwise, with
        /// no dependence on the customer key.
        /// </summary>
        public static string UpgradeType
        {
            get
            {
                if (GlobalDefs.IsProductionEnv)
                {
                    return "release";
                }
                else
                {
                    return "adhoc";
                }
            }
        }
       
    }
    
    public class LoginRequest
    {
        public string account;
        public string password;
        public string deviceSn;
        public string deviceDisplayName;
        public int deviceType;
        public string model;
        public override string ToString()
        {
            // A password with content is printed as asterisks; a null or empty one is printed as
            // it is. The log therefore shows whether a password was supplied without revealing it.
            return "LoginRequest [account="+account+", password="+(string.IsNullOrEmpty(password) ? password : "******")
                +", deviceSn="+deviceSn
                +", deviceDisplayName="+deviceDisplayName
                +", type="+deviceType
                +", model="+model
                +"]";
        }
    }


    /// <summary>
    /// Nests the UserProfile and UserDevice classes declared below alongside the session key and
    /// media settings.
    /// </summary>
    public class LoginResponse
    {
        public const long STATIC_ID = 1L;

        public long id;

        public UserProfile userProfile;

        public UserDevice userDevice;

        public string securityKey;

        public string resolution;

        public int frameRate;

        public string rxResolution;

        public int rxFrameRate;

        public string serverUrl;

        public string indentity;

        public string kickedOutPrompt;

        public string nemoNumber;

        public bool userInEnterprise;
    }

    public class LoginEPResponse
    {
        public string securityKey;

        public string sn;

        public string number;

        public long id;

        public string name;

        public string expTime;

        public int effectiveDays;

        public bool probation;
    }

    public class TouchLicenseActiveResp
    {
       public bool success;
       public string expTime;
       public int effectiveDays;
    }

    /// <summary>
    /// If the WMI query or parsing throws, the constructor logs the exception instead of
    /// rethrowing. Any field not yet assigned keeps its default of "unknown" or 0.
    /// </summary>
    public class CPUSpec
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CPUSpec).Name);
        public string CPU_Name = "unknown";
        public int CPU_MaxClockSpeed = 0;
        public int CPU_NumberOfCores = 0;
        public int CPU_NumberOfLogicalProcessors = 0;

        public CPUSpec()
        {
            try
            {
                SelectQuery wql = new SelectQuery("select Name,MaxClockSpeed,NumberOfCores,NumberOfLogicalProcessors from Win32_Processor  ");
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(wql))
                using (ManagementObjectCollection processors = searcher.Get())
                {
                    // With several processor entries, each pass overwrites all four fields, so the
                    // values from the last entry remain. A null property value makes ToString
                    // throw, which lands in the catch; fields assigned earlier in that pass keep
                    // their new values.
                    foreach (ManagementObject processor in processors)
                    {
                        CPU_Name = processor.Properties["Name"].Value.ToString();
                        CPU_MaxClockSpeed = int.Parse(processor.Properties["MaxClockSpeed"].Value.ToString());
                        CPU_NumberOfCores = int.Parse(processor.Properties["NumberOfCores"].Value.ToString());
                        CPU_NumberOfLogicalProcessors = int.Parse(processor.Properties["NumberOfLogicalProcessors"].Value.ToString());
                        // Each ManagementObject is released as soon as its properties are read, in
                        // addition to the collection's using block.
                        processor.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to get CPU spec:ex=" + ex.ToString());
            }

        }
    }

    /// <summary>
    /// The parameterless constructor leaves every field at its declared default; the other
    /// constructor applies device-type and CPU-based overrides on top of them.
    /// </summary>
    public class Provision
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RestAPI).Name);

        public string id = string.Empty;
        public string uri = "@DESK";
        public string displayName = "";
        public string softwareVersion = "";
        public string callMode = "AUDIO_VIDEO";
        public bool enableOpus = true;
        public bool enableDba = true;
        public string layoutMode = "1+N";
        public long deviceId = 0;
        public bool enableIce = false;
        public string stunServer = "";
        public int iceRto = 500;
        public int iceRc = 5;
        public int iceRm = 16;
        public int screenNum = 1;
        public string deviceType = string.Empty;

        public int maxRecvVideo = 0;
        /// <summary>
        /// 8 * 1024 * 1000 evaluates to 8,192,000, and both link limits start at that same value.
        /// </summary>
        public long KEY_DBA_DOWN_LINK_LIMIT = 8 * 1024 * 1000;
        public long KEY_DBA_UP_LINK_LIMIT = 8 * 1024 * 1000;
        public int maxFrameRateTx = 30;
        public int maxFrameRateRx = 30;

        /// <summary>
        /// Resolutions are written as width_height strings, for example "1280_720".
        /// </summary>
        public string maxResolutionTx = "1280_720";
        public string maxResolutionRx = "1280_720";

        public string maxResolutionPvtxCapture = "1920_1080";

        public int maxFrameRatePvtxCapture = 60;
        public int maxFrameRateCVRx = 30;
        public int maxFrameRateCVTx = 30;

        public string maxResolutionCVRx = "1920_1080";
        public string maxResolutionCVTx = "1920_1080";
        public bool toggleCustomLayout = false;
        public bool uiNeedRoster = false;
        public int feccOri = 0;
        public string KEY_FORCE_MEDIA_REMOTE_ADDR = "";
        public System.Collections.Generic.List<string> encoderGroups = new System.Collections.Generic.List<string>();
        public string RemoteSDKConfig = "{}";
        public string SocksProxyIp = "";
        public int SocksProxyPort = 8888;
        public string SocksProxyUserName = "";
        public string SocksProxyPassword = "";

        public Provision(){
            
        }

        /// <summary>
        /// Reads the screen count first, then overrides defaults per device type. A type other than
        /// the three handled here keeps every default, including the empty deviceType.
        /// </summary>
        public Provision(WinDeviceType type, CPUSpec cpuSpec)
        {
            updateScreenCount();
            
            
            // BRUCE raises transmit and receive to 1920_1080 at 60 frames. It allows 20 received
            // videos, the same as APPSDK, and is the only branch that sets displayName and
            // feccOri.
            if(type==WinDeviceType.BRUCE){
                this.maxFrameRateTx = 60;
                this.maxFrameRateRx = 60;
                this.maxResolutionTx = "1920_1080";
                this.maxResolutionRx = "1920_1080";
                this.deviceType = "BRUCE";
                this.maxRecvVideo = 20;
                this.displayName = "BRUCE";
                this.feccOri = 22;
                this.enableIce = false;
                this.toggleCustomLayout = true;
                this.uiNeedRoster = true;
            }else if(type==WinDeviceType.PC_CLIENT){
                this.deviceType = "DESK";
                this.maxRecvVideo = 8;
                // A low-spec result lowers both CV frame rates from 30 to 15 and the CV transmit
                // resolution to 1280_720. The CV receive resolution is assigned its unchanged
                // default of 1920_1080.
                if (isLowSpecPC(cpuSpec))
                {
                    this.maxFrameRateCVRx = 15;
                    this.maxFrameRateCVTx = 15;
                    this.maxResolutionCVRx = "1920_1080";
                    this.maxResolutionCVTx = "1280_720";
                }
                this.toggleCustomLayout = true;
                this.uiNeedRoster = true;
            }else if(type==WinDeviceType.APPSDK){
                this.deviceType = "DESK";
                this.maxRecvVideo = 20;
                this.toggleCustomLayout = false;
                this.uiNeedRoster = false;
            }
        }
        /// <summary>
        /// Public and safe to call again later to refresh screenNum; the full constructor calls it
        /// before any device-specific settings.
        /// </summary>
        public void  updateScreenCount(){
            Screen[] screens = null;
            try
            {
                screens = Screen.AllScreens;
            }
            catch (Exception ex)
            {
                // With no display to ask (a headless run), the count stays as it was.
                log.Warn("Failed to get screens:ex=" + ex.Message);
            }
            // Any non-null array replaces screenNum with its length, whatever that length is.
            if(screens!=null){
                screenNum=screens.Length;
            }
        }

        private bool isLowSpecPC(CPUSpec cpuSpec)
        {
            // The score is logical processors times the WMI maximum clock speed in MHz. For
            // example, 4 processors at 1400 give 5600, below 6000, so the PC is low spec; 8 at
            // 2400 give 19200. If the CPU query failed, both values stay 0 and the score of 0 also
            // counts as low spec.
            UInt32 cpuIndex = (UInt32)(cpuSpec.CPU_NumberOfLogicalProcessors*cpuSpec.CPU_MaxClockSpeed);
            if (cpuIndex < 6000)
                return true;
            else return false;
        }
      
    }

    public class NetTestServer
    {
        public string name = string.Empty;
        public string ip = string.Empty;
        public ushort port = 0;
    }

    public class testRest
    {
        public string result;
    }

    public class connectionTestInfo
    {
        public testRest test;
        public string addr;
        public int timeout;
    }

    /// <summary>
    /// Each field is a separate service endpoint or page address. connectionTest can hold any
    /// number of entries, each pairing an address and timeout with a nested result.
    /// </summary>
    public class ServerConfigResponse
    {
        public string serviceLine;
        public string vodBroker;
        public string vodPub;
        public string logServer;
        public string appDownload;
        public string officialSite;
        public string bbs;
        public string shopping;
        public string accessServer;
        public string vodUpload;
        public string aiUpload;
        public string albumServerPrefix;
        public string albumServerClearPrefix;
        public string stunserver;
        public string emptyAlbumImage;
        public string contentSourceServer;
        public string semanticServer;
        public string serviceNumber;
        public string vodBrokerHost;

        public string nemoPublicnemo;
        public string customerServiceNemo;
        public string yellowPageUrl;
        public string conferenceControlUrl;
        public string meetingControl;
        public string shareCenterUrl;
        public string pcclientLiveEntryUrl;
        public string pcScheduledMeetingUrl;
        public string pcEditScheduledMeetingUrl;
        public string pcJoinMeetingUrl;
        public string pcInviteMeetingUrl;
        public string pcHostMeetingUrl;
        public string pcEditLiveUrl;
        public string pcCalendarUrl;
        public string pcContactUrl;
        public string webServerUrl;
        public string clientDownloadUrl;
        public string hardwareLiveUrl;
        public string pcMeetingDetailUrl;
        public string meetingControlMemebersUrl;
        public connectionTestInfo[] connectionTest;
        public NetTestServer netTestServer;
    }
    
    /// <summary>
    /// The *_FIELD constants spell out the names of fields declared below as strings. TYPE_APP and
    /// TYPE_NEMO name two values for the type field.
    /// </summary>
    public class UserDevice
    {
        public const string PRIVILEGE_FIELD = "privilege";
        public const string USERPROFILEID_FIELD = "userProfileID";
        public const string TYPE_FIELD = "type";
        public const string AVATAR_FIELD = "avatar";
        public const string NEMO_NUMBER_FIELD = "nemoNumber";

        public const int TYPE_APP = 1;
        public const int TYPE_NEMO = 2;
        public long id;

        public int type;

        public string nemoNumber;

        public long userProfileID;

        public string displayName;

        public string avatar;

        public string deviceSN;

        public string securityKey;

        public long expirationTime;

        public int privilege;

        public bool privacy;

        public string presence;

        public bool seenDevice;

        public bool isPublicNemo;
    }

    public class UserProfile
    {

        /// <summary>
        /// Matches the name of the profilePicture field below, in the same style as the UserDevice
        /// field-name constants.
        /// </summary>
        public const string PROFILE_PICTURE_FIELD = "profilePicture";

        public long id;

        public string displayName;

        public string cellPhone;

        public string profilePicture;

        public string roundPicture;

        public bool debug;

        public bool privacy;

        public bool hasObserverPermission;

        public string email;

        public bool validate;

        public long passwordExpireTime;
    }
    
    public class VersionResponse
    {
        public string appUrl;

        public string platform;

        public int latestVersion;

        public string releaseNote;

        public long releaseTime;

        public int minSupportVersion;

        public string versionName;

        public int versionCode;

        public int devRevision;
    }

    /// <summary>
    /// Carries an error payload: a numeric errorCode with separate messages meant for users and
    /// developers, plus a moreInfo string.
    /// </summary>
    public class RestAPIExecptionResponse
    {
        public string moreInfo;
        public string userMessage;
        public string developerMessage;
        public int errorCode;
    }
    
}
