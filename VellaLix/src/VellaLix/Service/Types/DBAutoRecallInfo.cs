/*
 * Keeps the state used to decide whether a call should be dialed again: an opened flag, retry
 * count, number, last call state and disconnect reason. Reset clears the per-call fields but
 * leaves mIsOpened and mIsShowUI unchanged, then saves the record through the service held by
 * NemoServiceFactory. CanRunReCall combines the fields into one check.
 */
using WinXYSDK;

namespace VellaLix.Service.Types
{
    public class DBAutoRecallInfo
    {
        public bool mIsOpened = false;
        public bool mIsShowUI = false;
        public int mRetryCount = 0;
        public string mVcNumber = string.Empty;
        public long mLastIncallTime = 0;
        public CallStateManaged mCallState = CallStateManaged.NONE;
        public string mDisconnectReason = string.Empty;
        public bool mRecoveryingCall = false;

        public void Reset()
        {
            mRetryCount = 0;
            mVcNumber = string.Empty;
            mLastIncallTime = 0;
            mCallState = CallStateManaged.NONE;
            mDisconnectReason = string.Empty;
            mRecoveryingCall = false;
            // Throws a NullReferenceException if createNemoService has not run, because
            // getNemoService then returns null.
            NemoServiceFactory.getNemoService().dbUpdateAutoRecallInfo(this);
        }

        public static bool IsReCallReason(string reason)
        {
           return reason == "LOCAL_NET_DISCONNECT";
        }

        /// <summary>
        /// Example: not recovering, opened, mRetryCount 4, number set, state TERMINATED with reason
        /// LOCAL_NET_DISCONNECT gives true; with mRetryCount 5, or TERMINATED with another reason,
        /// it gives false.
        /// </summary>
        public bool CanRunReCall()
        {
            return !mRecoveryingCall
                && mIsOpened
                && mRetryCount < 5
                && mVcNumber.Length > 0
                && (mCallState == CallStateManaged.DISCONNECTED ||
                    (mCallState == CallStateManaged.TERMINATED && IsReCallReason(mDisconnectReason)));
        }
    }
}
