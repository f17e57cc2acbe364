namespace VellaLix.Service.Types
{
    /// <summary>
    /// Level of a log line handed to ILogUtil.
    /// </summary>
    public enum LogLevel
    {
        ERROR,
        WARN,
        INFO,
        VERBOSE
    }

    /// <summary>
    /// Log category of a line for the native SDK's logger. XYSDKLog casts it by number to
    /// WinXYSDK.XYSDKLogCategoryManaged, so the two enums keep the same members and values.
    /// </summary>
    public enum XYSDKLogCategory
    {
    }
}
