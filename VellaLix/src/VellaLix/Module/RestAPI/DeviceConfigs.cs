/*
 * Holds a device id and a nested ConfigInfo of per-device settings. Every ConfigInfo field starts
 * with a default: strings are empty, and each switch is fixed at true or false.
 */
namespace VellaLix.Module.RestAPI
{
    public class DeviceConfigs
    {
        public class ConfigInfo
        {
            public string customerServiceNemo = string.Empty;
            public string customerServicePhone = string.Empty;
            public string mediaConfig = string.Empty;
            public string RemoteSDKConfig = string.Empty;
            public string audio_spkpos = string.Empty;
            public bool audio_bestmicselect = false;
            public string autoAnswer = string.Empty;
            public bool enableFecc = true;
            public bool noDisturbIncall = false;
            //白板启用开关
            public bool enableWhiteboard = true;            
            //阿里流服务反向连接服务依赖 
            public bool enableAEStreamAliNew = false;
            //AE Dump 功能启用开关
            public bool enableAEDumper = true;
            // 恢复开关
            public bool showCallRecovery = true;
            // winclient播放恢复提示开关
            public bool enableCallRecovery = true;
        }

        public string deviceId = string.Empty;
        /// <summary>
        /// Null until assigned, unlike the other fields, so a reader must check it before touching
        /// any setting.
        /// </summary>
        public ConfigInfo config = null;
    }
}
