/*
 * Plain holders for connection-test data: a test target with a sequence number, a report of
 * per-address results under a sequence and type, and a wrapper that pairs such a report with a
 * retry count.
 */
namespace VellaLix.Module.RestAPI
{
    public class ConnectTestCallBackData
    {
        public connectionTestInfo testTarget;
        public int sequence;
    }

    public class ConnectTestResultReport
    {
        public int sequence;
        public int type;
        public testResult[] test;

        public class testResult
        {
            public string addr;
            public string result;
            public string reason;
        }
    }

    public class ConnectTestReportCallBackData
    {
        public ConnectTestResultReport reportResult;
        public int retry;
    }
}
