/*
 * Holds one device's room settings as public fields with fixed defaults, plus a small record of
 * app video limits. A fresh DBNemoRoomConfig starts from the field initializers. Clone copies it
 * field by field, Equal compares two instances field by field, and PrintLog writes its values
 * through a logger shared by all instances. These three methods name every field by hand, so each
 * must be edited together when a field is added. ResetScreenOffset returns only the four
 * screen-offset fields to their defaults.
 */
using System.Collections.Generic;
using log4net;
using VellaLix.Service.Types;

namespace VellaLix.Service.Types
{
    /// <summary>
    /// Room and device settings. Any field added here must also be added to Equal, Clone and
    /// PrintLog, or comparisons and copies will silently leave it out.
    /// </summary>
    public class DBNemoRoomConfig
    {
        /// <summary>
        /// Static, so every instance writes through this one logger, which is named after the
        /// class's short name rather than its full namespace path; PrintLog is the only user shown
        /// here.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(DBNemoRoomConfig).Name);
        // nemo-plus configurations
        public const string DefaultSerialNumber = "";
        /// <summary>
        /// Both default constants are empty strings, so a new config starts with an empty serial
        /// number and an empty device name, not null.
        /// </summary>
        public const string DefaultDevName = "";
        public string mSerialNumber = DefaultSerialNumber;
        public string mDeviceName = DefaultDevName;
        /// <summary>
        /// Unlike the two fields above, this one has no named default constant and starts as
        /// string.Empty.
        /// </summary>
        public string mDeviceNumber = string.Empty;
        /// <summary>
        /// Both versions start at "1.0" rather than empty, so a fresh config never equals one with
        /// empty versions.
        /// </summary>
        public string mSwVersion = "1.0";
        public string mHwVersion = "1.0";
        /// <summary>
        /// These string fields start as string.Empty, so PrintLog's null checks print "null" only
        /// if a caller later assigns null.
        /// </summary>
        public string mServerAddress = string.Empty;
        public string mVideoInputDev = string.Empty;
        public string mAudioInputDev = string.Empty;
        public string mAudioOutputDev = string.Empty;
        public string mLanguage = string.Empty;

        /// <summary>
        /// 0 means answer by hand and 1 means answer automatically.
        /// </summary>
        public int mAutoAnswer = 0;						// 呼叫方式，0：手动接听	1：自动接听

        //early configurations
        public bool mIsDhcp = true;
        /// <summary>
        /// mIsDhcp starts true, and the address, gateway and DNS strings start empty until a value
        /// is loaded.
        /// </summary>
        public string mIpAddress = string.Empty;
        public string mGateway = string.Empty;
        /// <summary>
        /// Stored as a prefix length. The default 32 covers a single host address.
        /// </summary>
        public int mSubMask = 32;
        /// <summary>
        /// Both DNS entries default to empty, and Equal compares them separately, so swapping dns1
        /// and dns2 makes two configs unequal.
        /// </summary>
        public string mDns1 = string.Empty;
        public string mDns2 = string.Empty;
        /// <summary>
        /// Volume starts at 50.
        /// </summary>
        public int mVolmueValue = 50;
        /// <summary>
        /// Starts true, so a fresh config reports this flag as set.
        /// </summary>
        public bool mOOBFlag = true;
        /// <summary>
        /// A fresh config reports the hardware model "ME80" until a value is loaded.
        /// </summary>
        public string mHwModel = "ME80";

        /// <summary>
        /// An int flag rather than a bool; it starts at 0 and is compared, copied and logged as a
        /// number.
        /// </summary>
        public int mCameraAutoSwitchFlag = 0;

        /// <summary>
        /// Starts false in a new config.
        /// </summary>
        public bool mDotDisturbIncall = false;

        // 1080p HD Camear Settings
        public bool mFeccControlOpened = true;
        // Camera config: Chroms/Brightness/Acutance/Saturation/Contrast/FlipVertical

        public int mScreenoffset_left = 0;
        public int mScreenoffset_top = 0;
        public int mScreenoffset_width = 0;
        public int mScreenoffset_height = 0;

        // video Parameters
        public string mLayoutmodeCount = "4X4";		// Speaker Layout: Auto, MAX 7*7, 9*1, 1+1, 1+5,	1+7
        /// <summary>
        /// Starts at 1, paired with the "4X4" layout text above.
        /// </summary>
        public int mLayoutBaseMode = 1;

        /// <summary>
        /// Proxy settings start switched off, with an empty domain and port 3128.
        /// </summary>
        public bool mIsProxySet = false;				
        public string mProxyDomain = string.Empty;
        /// <summary>
        /// Port default for the HTTP proxy; the UDP forward and socks5 ports each default to 5000
        /// instead.
        /// </summary>
        public int mProxyPort = 3128;
        /// <summary>
        /// Holds the proxy user name and password, so PrintLog writes only whether it is set.
        /// </summary>
        public string mProxyAuthMode = string.Empty;			// 代理用户名 密码

        public bool mIsUdpForwardSet = false;			// UDP转发设置
        public string mForwardDomain = string.Empty;		// UDP 转发域名
        public int mForwarPort = 5000;					// UDP 端口
        /// <summary>
        /// Accepts DVI, dual or VGA output choices. The default is "DVI_AUTO".
        /// </summary>
        public string mDVIorVGA = "DVI_AUTO";			// DVI Duaul VGA

        /// <summary>
        /// Index 0 by default; PrintLog prints it under a different label.
        /// </summary>
        public int mMainWindowScreenIndex = 0;
        public bool mMEHardSupportTouch = false;

        /// <summary>
        /// These display and startup switches start false, except mEnabledAEDumper, which starts
        /// true.
        /// </summary>
        public bool mSoftKeyboradOpen = false;
        public bool mStartupOnReboot = false;           // Open software after platform reboot
        public bool mEnabledAEDumper = true;
        public bool mLocalViewMirror = false;
        // screen effect
        public int mSysSleepTime = 15;
        public int mScreenSaversTime = 5;
        public bool mOpen4KTest = false;

        // Mix&Mute Setting
        public bool mInput1ECEnable = true;
        public bool mInput1MusicEnable = false;

        public bool mInput2Open = false;
        public bool mInput2MusicEnable = true;
        public bool mInput2MixOutput = false;

        // Customer Server
        public string mCustomerServiceNemo = "";
        public string mCustomerServicePhone = "";
        public bool mRecordingNotify = true;
        /// <summary>
        /// The AP password starts empty, and PrintLog shows it as "******" once it holds any text.
        /// </summary>
        public string mAPPassword = "";
        public bool mAPIsOpened = true;

        // 增加socks5代理配置
        public bool mIsSocks5ProxySet = false;
        public string mSock5ProxyDomain = string.Empty;
        public int mSock5ProxyPort = 5000;
        public string mSock5Username = string.Empty;
        public string mSock5Password = string.Empty;

        // 只显示会议主席摄像头视频
        public bool mOnlyShowChairman = false;
        // 显示名称大小  0:"小" 1:"中" 2:"大"
        public int mDisplayNameSizeIndex = 0;

        /// <summary>
        /// Compares every field by value. Passing null throws.
        /// </summary>
        public bool Equal(DBNemoRoomConfig config)
        {
            // Uses string == for the string fields, which compares by value and ordinally, so two
            // nulls count as equal and case matters. The && chain stops at the first field that
            // differs. For example, a Clone of a default config matches, and setting mVolmueValue
            // to 60 on the clone makes the result false. This is a plain method, not an override
            // of Equals, so collections and the == operator on two configs do not use it.
            return mSerialNumber == config.mSerialNumber &&
                mDeviceName == config.mDeviceName &&
                mSwVersion == config.mSwVersion &&
                mDeviceNumber == config.mDeviceNumber &&
                mHwVersion == config.mHwVersion &&
                mServerAddress == config.mServerAddress &&
                mVideoInputDev == config.mVideoInputDev &&
                mAudioInputDev == config.mAudioInputDev &&
                mAudioOutputDev == config.mAudioOutputDev &&
                mLanguage == config.mLanguage &&
                mIsDhcp == config.mIsDhcp &&
                mAutoAnswer == config.mAutoAnswer &&
                mIpAddress == config.mIpAddress &&
                mGateway == config.mGateway &&
                mSubMask == config.mSubMask &&
                mDns1 == config.mDns1 &&
                mDns2 == config.mDns2 &&
                mVolmueValue == config.mVolmueValue &&
                mOOBFlag == config.mOOBFlag &&
                mHwModel == config.mHwModel &&
                mCameraAutoSwitchFlag == config.mCameraAutoSwitchFlag &&
                mDotDisturbIncall == config.mDotDisturbIncall &&
                mFeccControlOpened == config.mFeccControlOpened &&
                mScreenoffset_left == config.mScreenoffset_left &&
                mScreenoffset_top == config.mScreenoffset_top &&
                mScreenoffset_width == config.mScreenoffset_width &&
                mScreenoffset_height == config.mScreenoffset_height &&
                mLayoutmodeCount == config.mLayoutmodeCount &&
                mLayoutBaseMode == config.mLayoutBaseMode &&
                mIsProxySet == config.mIsProxySet &&
                mProxyDomain == config.mProxyDomain &&
                mProxyPort == config.mProxyPort &&
                mProxyAuthMode == config.mProxyAuthMode &&
                mIsUdpForwardSet == config.mIsUdpForwardSet &&
                mForwardDomain == config.mForwardDomain &&
                mForwarPort == config.mForwarPort &&
                mDVIorVGA == config.mDVIorVGA &&
                mMainWindowScreenIndex == config.mMainWindowScreenIndex &&
                mMEHardSupportTouch == config.mMEHardSupportTouch &&
                mSoftKeyboradOpen == config.mSoftKeyboradOpen &&
                mStartupOnReboot == config.mStartupOnReboot &&
                mEnabledAEDumper == config.mEnabledAEDumper &&
                mLocalViewMirror == config.mLocalViewMirror &&
                mSysSleepTime == config.mSysSleepTime &&
                mScreenSaversTime == config.mScreenSaversTime &&
                mOpen4KTest == config.mOpen4KTest &&
                mInput1ECEnable == config.mInput1ECEnable &&
                mInput1MusicEnable == config.mInput1MusicEnable &&
                mInput2Open == config.mInput2Open &&
                mInput2MusicEnable == config.mInput2MusicEnable &&
                mInput2MixOutput == config.mInput2MixOutput &&
                mCustomerServiceNemo == config.mCustomerServiceNemo &&
                mCustomerServicePhone == config.mCustomerServicePhone &&
                mRecordingNotify == config.mRecordingNotify &&
                mAPPassword == config.mAPPassword &&
                mAPIsOpened == config.mAPIsOpened &&
                mIsSocks5ProxySet == config.mIsSocks5ProxySet &&
                mSock5ProxyDomain == config.mSock5ProxyDomain &&
                mSock5ProxyPort == config.mSock5ProxyPort &&
                mSock5Username == config.mSock5Username &&
                mSock5Password == config.mSock5Password &&
                mOnlyShowChairman == config.mOnlyShowChairman &&
                mDisplayNameSizeIndex == config.mDisplayNameSizeIndex;
        }

        /// <summary>
        /// A field-by-field copy. Strings are shared, but they are immutable, so edits to either
        /// object stay separate.
        /// </summary>
        public DBNemoRoomConfig Clone()
        {
            // The new instance first takes every initializer default, then each line below
            // overwrites one field. Any field left out here would keep its default value in the
            // copy instead of the source's value.
            DBNemoRoomConfig into = new DBNemoRoomConfig();
            into.mSerialNumber = this.mSerialNumber;
            into.mDeviceName = this.mDeviceName;
            into.mDeviceNumber = this.mDeviceNumber;
            into.mSwVersion = this.mSwVersion;
            into.mHwVersion = this.mHwVersion;
            into.mServerAddress = this.mServerAddress;
            into.mVideoInputDev = this.mVideoInputDev;
            into.mAudioInputDev = this.mAudioInputDev;
            into.mAudioOutputDev = this.mAudioOutputDev;
            into.mLanguage = this.mLanguage;
            into.mIsDhcp = this.mIsDhcp;
            into.mAutoAnswer = this.mAutoAnswer;
            into.mIpAddress = this.mIpAddress;
            into.mGateway = this.mGateway;
            into.mSubMask = this.mSubMask;
            into.mDns1 = this.mDns1;
            into.mDns2 = this.mDns2;
            into.mVolmueValue = this.mVolmueValue;
            into.mOOBFlag = this.mOOBFlag;
            into.mHwModel = this.mHwModel;
            into.mCameraAutoSwitchFlag = this.mCameraAutoSwitchFlag;
            into.mDotDisturbIncall = this.mDotDisturbIncall;
            into.mFeccControlOpened = this.mFeccControlOpened;
            into.mScreenoffset_left = this.mScreenoffset_left;
            into.mScreenoffset_top = this.mScreenoffset_top;
            into.mScreenoffset_width = this.mScreenoffset_width;
            into.mScreenoffset_height = this.mScreenoffset_height;
            into.mLayoutmodeCount = this.mLayoutmodeCount;
            into.mLayoutBaseMode = this.mLayoutBaseMode;
            into.mIsProxySet = this.mIsProxySet;
            into.mProxyDomain = this.mProxyDomain;
            into.mProxyPort = this.mProxyPort;
            into.mProxyAuthMode = this.mProxyAuthMode;
            into.mIsUdpForwardSet = this.mIsUdpForwardSet;
            into.mForwardDomain = this.mForwardDomain;
            into.mForwarPort = this.mForwarPort;
            into.mDVIorVGA = this.mDVIorVGA;
            into.mMainWindowScreenIndex = this.mMainWindowScreenIndex;
            into.mMEHardSupportTouch = this.mMEHardSupportTouch;
            into.mSoftKeyboradOpen = this.mSoftKeyboradOpen;
            into.mStartupOnReboot = this.mStartupOnReboot;
            into.mEnabledAEDumper = this.mEnabledAEDumper;
            into.mLocalViewMirror = this.mLocalViewMirror;
            into.mSysSleepTime = this.mSysSleepTime;
            into.mScreenSaversTime = this.mScreenSaversTime;
            into.mOpen4KTest = this.mOpen4KTest;
            into.mInput1ECEnable = this.mInput1ECEnable;
            into.mInput1MusicEnable = this.mInput1MusicEnable;
            into.mInput2Open = this.mInput2Open;
            into.mInput2MusicEnable = this.mInput2MusicEnable;
            into.mInput2MixOutput = this.mInput2MixOutput;
            into.mCustomerServiceNemo = this.mCustomerServiceNemo;
            into.mCustomerServicePhone = this.mCustomerServicePhone;
            into.mRecordingNotify = this.mRecordingNotify;
            into.mAPPassword = this.mAPPassword;
            into.mAPIsOpened = this.mAPIsOpened;
            into.mIsSocks5ProxySet = this.mIsSocks5ProxySet;
            into.mSock5ProxyDomain = this.mSock5ProxyDomain;
            into.mSock5ProxyPort = this.mSock5ProxyPort;
            into.mSock5Username = this.mSock5Username;
            into.mSock5Password = this.mSock5Password;
            into.mOnlyShowChairman = this.mOnlyShowChairman;
            into.mDisplayNameSizeIndex = this.mDisplayNameSizeIndex;
            return into;
        }

        /// <summary>
        /// Writes the config in three log entries so that no single entry grows too long. Only the
        /// AP and socks5 passwords are masked, with "******", and an empty password prints as
        /// empty.
        /// </summary>
        public void PrintLog()
        {
            // Builds each log entry by concatenating strings. This first entry starts with the
            // class name and covers device identity, network, volume, model, camera and
            // screen-offset fields.
            string logText = "DBNemoRoomConfig: ";
            // In this first entry, each string field checked for null prints the word "null", so a
            // null field can be told apart from an empty one.
            logText += "mSerialNumber: " + (mSerialNumber == null ? "null" : mSerialNumber);
            logText += "\r\n mDeviceName: " + (mDeviceName == null ? "null" : mDeviceName);
            logText += "\r\n mDeviceNumber: " + (mDeviceNumber == null ? "null" : mDeviceNumber);
            logText += "\r\n mSwVersion: " + (mSwVersion == null ? "null" : mSwVersion);
            logText += "\r\n mHwVersion: " + (mHwVersion == null ? "null" : mHwVersion);
            logText += "\r\n mServerAddress: " + (mServerAddress == null ? "null" : mServerAddress);
            logText += "\r\n mVideoInputDev: " + (mVideoInputDev == null ? "null" : mVideoInputDev);
            logText += "\r\n mAudioInputDev: " + (mAudioInputDev == null ? "null" : mAudioInputDev);
            logText += "\r\n mAudioOutputDev: " + (mAudioOutputDev == null ? "null" : mAudioOutputDev);
            logText += "\r\n mLanguage: " + (mLanguage == null ? "null" : mLanguage);
            // bool.ToString gives "True" or "False", with the first letter capitalized.
            logText += "\r\n mIsDhcp: " + (mIsDhcp.ToString());

            // An int joined to a string with + becomes its decimal text, for example "50" for the
            // default volume.
            logText += "\r\n mAutoAnswer: " + mAutoAnswer;
            logText += "\r\n mIpAddress: " + (mIpAddress == null ? "null" : mIpAddress);
            logText += "\r\n mGateway: " + (mGateway == null ? "null" : mGateway);
            logText += "\r\n mSubMask: " + mSubMask;

            logText += "\r\n mDns1: " + (mDns1 == null ? "null" : mDns1);
            logText += "\r\n mDns2: " + (mDns2 == null ? "null" : mDns2);
            logText += "\r\n mVolmueValue: " + mVolmueValue;

            logText += "\r\n mOOBFlag: " + (mOOBFlag.ToString());
            // The label here reads mModel, while the field is mHwModel.
            logText += "\r\n mModel: " + mHwModel;
            logText += "\r\n mCameraAutoSwitchFlag: " + mCameraAutoSwitchFlag;
            logText += "\r\n mDotDisturbIncall: " + mDotDisturbIncall.ToString();

            logText += "\r\n mFeccControlOpened: " + (mFeccControlOpened.ToString());

            logText += "\r\n mScreenoffset_left: " + (mScreenoffset_left);
            logText += "\r\n mScreenoffset_top: " + (mScreenoffset_top);
            logText += "\r\n mScreenoffset_width: " + (mScreenoffset_width);
            logText += "\r\n mScreenoffset_height: " + (mScreenoffset_height);
            // The first part goes out as one Info entry before the buffer is reused for the next
            // part.
            log.Info(logText);

            // The buffer is cleared, so this entry begins with "\r\n" and has no
            // "DBNemoRoomConfig:" prefix.
            logText = "";
            // From here on, strings are joined without null checks, and in C# concatenation a null
            // field shows as nothing, the same as an empty one.
            logText += "\r\n mLayoutmode: " + (mLayoutmodeCount);
            logText += "\r\n mLayoutBaseMode: " + (mLayoutBaseMode);
            logText += "\r\n mIsProxySet: " + (mIsProxySet.ToString());
            logText += "\r\n mProxyDomain: " + (mProxyDomain);
            logText += "\r\n mProxyPort: " + (mProxyPort);
            // The proxy credential field prints as three asterisks when it holds text and as
            // nothing when it is null or empty, so its length never shows.
            logText += "\r\n mProxyAuthMode: " + (string.IsNullOrEmpty(mProxyAuthMode) ? "" : "***");

            logText += "\r\n mIsUdpForwardSet: " + (mIsUdpForwardSet.ToString());
            logText += "\r\n mForwardDomain: " + (mForwardDomain);
            logText += "\r\n mForwarPort: " + (mForwarPort);
            logText += "\r\n mDVIorVGA: " + (mDVIorVGA);

            // The label here reads mPrimaryScreenIndex, while the field is mMainWindowScreenIndex.
            logText += "\r\n mPrimaryScreenIndex: " + mMainWindowScreenIndex;
            logText += "\r\n mMEHardSupportTouch: " + mMEHardSupportTouch.ToString();
            logText += "\r\n mSoftKeyboradOpen: " + mSoftKeyboradOpen.ToString();
            logText += "\r\n mStartupOnReboot: " + mStartupOnReboot.ToString();
            logText += "\r\n mEnabledAEDumper: " + mEnabledAEDumper.ToString();
            logText += "\r\n mLocalViewMirror: " + mLocalViewMirror.ToString();
            logText += "\r\n mSysSleepTime: " + (mSysSleepTime);
            logText += "\r\n mScreenSaversTime: " + (mScreenSaversTime);
            logText += "\r\n mOpen4KTest: " + mOpen4KTest.ToString();
            
            // The four mix and mute flags for inputs 1 and 2 are printed in the same order as they
            // are declared.
            logText += "\r\n mInput1ECEnable: " + mInput1ECEnable.ToString();
            logText += "\r\n mInput1MusicEnable: " + mInput1MusicEnable.ToString();
            logText += "\r\n mInput2Open: " + mInput2Open.ToString();
            logText += "\r\n mInput2MusicEnable: " + mInput2MusicEnable.ToString();
            logText += "\r\n mInput2MixOutput: " + mInput2MixOutput.ToString();
            logText += "\r\n mCustomerServiceNemo: " + mCustomerServiceNemo;
            logText += "\r\n mCustomerServicePhone: " + mCustomerServicePhone;
            // A bool joined to a string without ToString still prints "True" or "False".
            logText += "\r\n mRecordingNotify: " + mRecordingNotify;
            logText += "\r\n mAPPassword: " + (string.IsNullOrEmpty(mAPPassword) ? "" : "******");
            logText += "\r\n mAPIsOpened: " + mAPIsOpened;
            // The second entry covers layout, proxy, forwarding, output, touch, power, audio
            // input, customer service and AP fields.
            log.Info(logText);

            // The last entry holds the socks5 settings and the two chairman and name-size display
            // fields.
            logText = "";
            logText += "\r\n mIsSocks5ProxySet: " + mIsSocks5ProxySet;
            logText += "\r\n mSock5ProxyDomain: " + mSock5ProxyDomain;
            logText += "\r\n mSock5ProxyPort: " + mSock5ProxyPort;
            // The socks5 user name prints in plain text, while the password on the next line is
            // masked with six asterisks when it holds any text.
            logText += "\r\n mSock5Username: " + mSock5Username;
            logText += "\r\n mSock5Password: " + (string.IsNullOrEmpty(mSock5Password) ? "" : "******");
            logText += "\r\n mOnlyShowChairman: " + mOnlyShowChairman;
            logText += "\r\n mDisplayNameSizeIndex: " + mDisplayNameSizeIndex;
            // After this third entry, every field in the class has been written in one of the
            // three entries.
            log.Info(logText);
        }
      
        /// <summary>
        /// Zero in all four values is the default state.
        /// </summary>
        public void ResetScreenOffset()
        {
            // Sets only the four offsets; every other field keeps its current value.
            mScreenoffset_left = 0;
            mScreenoffset_top = 0;
            mScreenoffset_width = 0;
            mScreenoffset_height = 0;
        }
    }

    /// <summary>
    /// Video limits for the app. Resolutions are strings, and frame rates and bandwidth are ints
    /// that default to 0.
    /// </summary>
    public class AppVideoParam
    {
        /// <summary>
        /// Layout text starts as "1+N", which is different from the "4X4" default in the room
        /// config above.
        /// </summary>
        public string layoutMode = "1+N";
        /// <summary>
        /// The resolution strings have no initializer, so they stay null until assigned.
        /// </summary>
        public string MaxTxResolution;
        public int MaxTxFrameRate;
        public string MaxRxResolution;
        public int MaxRxFrameRate;
        public int MaxBandwidth;
        /// <summary>
        /// Created empty so that callers can add entries without checking for null first.
        /// </summary>
        public List<string> EncoderGroupsPVTX = new List<string>();
    }
}
