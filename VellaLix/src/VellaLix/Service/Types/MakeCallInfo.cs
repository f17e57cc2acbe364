/*
 * Request records for call operations: placing a call, accepting one, adding callees to a call and
 * canceling added callees. Every record except CalleeInfo carries a call_index that starts at 0.
 * Callees are given as a main uri plus an optional alias array.
 */
namespace VellaLix.Service.Types
{
    public class CalleeInfo
    {
        public string uri = string.Empty;
        /// <summary>
        /// Left null by default, unlike uri, which starts empty.
        /// </summary>
        public string[] uri_alias;
    }

    public class MakeCallInfo
    {
        public int call_index = 0;
        public string call_id = string.Empty;
        public int call_mode = 0;

        /**
         * 被呼叫用户的地址
         */
        public string callee_uri = string.Empty;

        /**
         * 被呼叫用户的地址
         */
        public string[] callee_uri_alias;

        /**
         *点播地址 append 为多方会议媒体点播地址
         */
        public string append = string.Empty;

        public string associated_entity = string.Empty;

        /**
         *点播地址拼接
         */
        public string local_type = string.Empty;

        /**
         * 会议号
         */
        public string live_id = string.Empty;

        /**
         * 用户id
         */
        public string hide_id = string.Empty;

        public string local_display_name = string.Empty;

        /**
         * 群呼
         */
        public CalleeInfo[] group_call;
    }
    /// <summary>
    /// Unlike MakeCallInfo, it has no call id, alias or group fields, and adds a replace flag that
    /// defaults to false.
    /// </summary>
    public class AcceptCallInfo
    {
        public int call_index = 0;
        public int call_mode = 0;
        public string callee_uri = string.Empty;
        public string associated_entity = string.Empty;
        public string hide_id = string.Empty;
        public bool replace = false;

    }
    /// <summary>
    /// The callee array starts null, while append starts empty.
    /// </summary>
    public class AddOtherCalleeInfo
    {
        public int call_index = 0;
        public string append = string.Empty;
        public CalleeInfo[] call_added_uris;
    }
    /// <summary>
    /// Unlike AddOtherCalleeInfo, it lists callees as plain uri strings rather than CalleeInfo
    /// records.
    /// </summary>
    public class CancelAddCallee
    {
        public int call_index = 0;
        public string[] call_added_uris;
    }
}
