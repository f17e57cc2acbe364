
namespace VellaLix.Module.WebSocket
{
    using WSConnectionStatus = VellaLix.Service.Types.WSConnectionStatus;
    using WSError = VellaLix.Service.Types.WSError;

/// <summary>
/// WhiteboardServer的异步接口回调
/// </summary>
public interface IWhiteboardMgrCallbacks
{
    /// <summary>
    /// WhiteboardServer状态改变
    /// </summary>
    /// <param name="status"></param>
    void onWhiteboardServerConnChanged(WSConnectionStatus status);

    /// <summary>
    /// 电子白板开启
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    void onWhiteboardOpened(int width, int height);

    /// <summary>
    /// 电子白板关闭
    /// </summary>
    void onWhiteboardClosed();

    /// <summary>
    /// 画笔
    /// </summary>
    /// <param name="line"></param>
    void onWhiteboardLineDrawed(DrawLineResponseData data);

    /// <summary>
    /// 清空所有
    /// </summary>
    void onWhiteboardAllLinesCleared();
}

/// <summary>
/// Whiteboard和Annotation 请求类型
/// </summary>
public enum WhiteboardCommandType
{
    /// <summary>
    /// 开始或结束画板 已废弃
    /// </summary>
    START_STOP,

    /// <summary>
    /// 绘制线条
    /// </summary>
    DRAW_LINE,

    /// <summary>
    /// 清空屏幕
    /// </summary>
    CLEAR_ALL_LINES,

    /// <summary>
    /// 获取全部线段
    /// </summary>
    GET_EXISTING_LINES,

    /// <summary>
    /// 撤销上一笔操作
    /// </summary>
    UNDO,

    /// <summary>
    /// 重做上一笔操作
    /// </summary>
    REDO,

    /// <summary>
    /// 获取白板页信息
    /// </summary>
    GET_PAGES,

    /// <summary>
    /// 获取白板页列表
    /// </summary>
    PAGE_LIST,

    /// <summary>
    /// 未知的请求类型
    /// </summary>
    UNKNOWN = 520
}
}
