/*
 * Holds a single shared copy of the network test's state (whether it finished, its result and any
 * exception) as observable properties. Every view bound to it sees the same values and is told
 * when they change.
 */
using GalaSoft.MvvmLight;
using WinXYSDK;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// State and result of the network test, filled from the SDK's net-tool callbacks for the
    /// network test window.
    /// </summary>
    public class NetTestData : ViewModelBase
    {
        private static NetTestData gInstance;
        private static readonly object lockObj = new object();

        private bool mNetTestCompleted = false;
        private BwTestResultManaged mNetTestResult = null;
        private BwTestExceptionManaged mNetTestException = null;

        private NetTestData()
        {
        }

        public static NetTestData GetInstance()
        {
            // This is double-checked: the lock is taken only while no instance exists, and the
            // second null check inside it stops two racing callers from each creating one.
            if (gInstance == null)
            {
                lock (lockObj)
                {
                    if (gInstance == null)
                        gInstance = new NetTestData();
                }
            }
            return gInstance;
        }

        public bool NetTestCompleted
        {
            get { return mNetTestCompleted; }
            // MvvmLight's Set raises PropertyChanged only when the new value differs from the
            // stored one.
            set { Set(ref mNetTestCompleted, value); }
        }

        public BwTestResultManaged NetTestResult
        {
            get { return mNetTestResult; }
            set { Set(ref mNetTestResult, value); }
        }

        public BwTestExceptionManaged NetTestException
        {
            get { return mNetTestException; }
            set { Set(ref mNetTestException, value); }
        }
    }
}
