using VellaLix.Module.ContentRecv;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;

namespace VellaLix.Service
{
    /// <summary>
    /// The UI's observer of the service. NemoServiceImpl hands it to every module as that module's
    /// callbacks, and forwards the native SDK's call and media callbacks to it.
    /// </summary>
    public interface INemoServiceObserver : IRestAPICallBacks, ILogUploaderCallbacks, IDatabaseMgrCallbacks,
        IContentReceiverCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks, IAccessMgrCallbacks,
        WinXYSDK.IWinXYSDKCallbacks, WinXYSDK.INativeMediaCallbacks
    {
    }
}
