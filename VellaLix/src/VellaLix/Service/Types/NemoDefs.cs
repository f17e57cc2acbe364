/*
 * Defines WebSocket error codes, server ones non-negative and local ones negative apart from
 * E_UNKOWN at 99, plus the Windows device kinds.
 */
namespace VellaLix.Service.Types
{
public enum WSError : int
{
	E_NOERROR = 0,
	E_INVALIDATE_SECURITY_KEY = 1,
	E_LOGIN_FROM_OTHER_DEVICE = 2,

	// 本地定义错误
	E_INIT = -1,
	E_KEEPALIVE_TIMEOUT = -2,
	E_NO_NEWTWORK = -3,
	E_UNKOWN = 99,
}

/// <summary>
/// 当前设备类型
/// </summary>
public enum WinDeviceType : int
{
    BRUCE,               // 认为与 MATRIX 等效
    MATRIX,
    PC_CLIENT,
    CONF_CONTROL,
    APPSDK,
    UNKNOWN,
}

}
