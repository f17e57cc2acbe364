/*
 * Declares the logging contracts: callbacks reporting upload progress and results per LogType, the
 * LogType values, and an internal manager for saving SDK and app log lines, registering callbacks,
 * uploading and compressing logs.
 */
using System;

using log4net;
using log4net.Config;
using log4net.Core;


using System.Collections.Generic;
using System.IO.Compression;

using System.Device.Location;
using System.Management;

using VellaLix.Service.Types;

namespace VellaLix.Module.Log
{
    using Module = WinXYSDK.Module;

    /// <summary>
    /// 日志上传的回调消息
    /// </summary>
    public interface ILogUploaderCallbacks
    {
        void onLogUploadResult(LogType type, bool result, int errorCode);
        void onLogUploadProgress(LogType type, int progress);
    }

    /// <summary>
    /// 日志类型
    /// </summary>
    public enum LogType
    {
        LOG_TYPE_APP,
        LOG_TYPE_APP_CRASH,
        LOG_TYPE_AE_DIAGNOSIS,
        LOG_TYPE_AE_DUMPER,
    }

    interface ILogManager
    {
        void saveXYSdkLog(string log);
        void saveAppLog(string log);
        void registerCallback(ILogUploaderCallbacks cb);
        void unregisterCallback(ILogUploaderCallbacks cb);
        /// <summary>
        /// The type arrives as an int here rather than as LogType.
        /// </summary>
        void uploadLog(int type, string comments);

        void compressAppLog(List<string> fileNameVec, string targetFileName, Object obj);
    }


}
