
namespace VellaLix.Module.WebSocket
{
    using WSConnectionStatus = VellaLix.Service.Types.WSConnectionStatus;
    using WSError = VellaLix.Service.Types.WSError;

    /// <summary>
    /// AnnotationServer的异步接口回调
    /// </summary>
    public interface IAnnotationMgrCallbacks
    {
        /// <summary>
        /// AnnotationServer状态改变
        /// </summary>
        /// <param name="status"></param>
        void onAnnotationServerConnChanged(WSConnectionStatus status);

        /// <summary>
        /// 主席开启批注
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        void onAnnotationOpened(int width, int height);

        /// <summary>
        /// 主席关闭批注
        /// </summary>
        void onAnnotationClosed();

        /// <summary>
        /// 画笔
        /// </summary>
        /// <param name="line"></param>
        void onAnnotationLineDrawed(DrawLineResponseData data);

        /// <summary>
        /// 清空所有
        /// </summary>
        void onAnnotationAllLinesCleared();
    }
}
