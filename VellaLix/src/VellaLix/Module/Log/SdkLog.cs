namespace VellaLix.Module.Log
{
    /// <summary>
    /// Receives the native SDK's log lines (handed to the SDK as its log callback) and writes them
    /// to the log4net logger "XYSDK".
    /// </summary>
    public static class SdkLog
    {
        private static readonly log4net.ILog sLog = log4net.LogManager.GetLogger("XYSDK");

        public static void log(string msg)
        {
            sLog.Info(msg);
        }
    }
}
