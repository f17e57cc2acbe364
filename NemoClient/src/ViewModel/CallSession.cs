using WinXYSDK;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// One call as the SDK reports it: its index and call information.
    /// </summary>
    public class CallSession
    {
        public int mCallIndex;
        public CallInfoManaged mCallInfoManaged;
        /// <summary>
        /// True when the invitation came as a conference call.
        /// </summary>
        public bool mIsConfCall = false;

        public CallSession(CallInfoManaged callInfo, int callIndex)
        {
            mCallInfoManaged = callInfo;
            mCallIndex = callIndex;
        }
    }
}
