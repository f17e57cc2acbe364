/*
 * Forwards application log calls into the native SDK logger: each call becomes one line prefixed
 * with file, line and function, its level is mapped onto the SDK enum, and its category is cast by
 * integer value before going to the SDK module singleton. Any exception, such as a format string
 * that doesn't match its arguments, is swallowed, so logging never throws into the caller.
 */
using System;


using WinXYSDK;
using log4net;

using VellaLix.Service.Types;

namespace VellaLix.Module.Log
{
	/// <summary>
	/// Summary description for XYSDKLog
	/// </summary>
    using XYSDKLogLevel = WinXYSDK.LogLevel;
    using LogLevel = VellaLix.Service.Types.LogLevel;
    using XYSDKLogCategoryManaged = WinXYSDK.XYSDKLogCategoryManaged;
    using XYSDKLogCategory = VellaLix.Service.Types.XYSDKLogCategory;
    using Module = WinXYSDK.Module;

	public class XYSDKLog: ILogUtil
	{
        static ILog sXYSDKLog = LogManager.GetLogger("XYSDK");

        #region ILogUtil Members

        public void init(LogLevel level, string cfgPath) { }

        public void outputLog(LogLevel logLevel, XYSDKLogCategory category, string file, int line, string function, string format, params Object[] pArgs)
        {
            try
            {
                string msgLog = file + " Line" + line + " " + function + ": " + string.Format(format, pArgs);

                XYSDKLogLevel xysdkLogLevel;
                // INFO and any unlisted level fall to INFO through default; VERBOSE, placed after
                // default, still matches its own case.
                switch (logLevel)
                {
                    case LogLevel.ERROR:
                        xysdkLogLevel = XYSDKLogLevel.ERROR;
                        break;
                    case LogLevel.WARN:
                        xysdkLogLevel = XYSDKLogLevel.WARN;
                        break;
                    case LogLevel.INFO:
                    default:
                        xysdkLogLevel = XYSDKLogLevel.INFO;
                        break;
                    case LogLevel.VERBOSE:
                        xysdkLogLevel = XYSDKLogLevel.VERBOSE;
                        break;
                }

                // The category crosses enums by its int value, so both enums must keep the same
                // numbers for each category.
                Module.getInstance().log(xysdkLogLevel, (XYSDKLogCategoryManaged)((int)category), msgLog);
            }
            catch(Exception e)
            {
                // do nothing
            }
        }
        #endregion
    }
}
