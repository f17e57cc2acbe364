using VellaLix.Service.Types;

namespace VellaLix.Module.Log
{
    /// <summary>
    /// A log sink with the native SDK's levels and categories.
    /// </summary>
    public interface ILogUtil
    {
        void init(LogLevel level, string cfgPath);

        void outputLog(LogLevel logLevel, XYSDKLogCategory category, string file, int line, string function, string format, params object[] args);
    }
}
