namespace NemoClient.ViewModel
{
    /// <summary>
    /// The JSON message of an in-call IM notification; ccs lists the customer-service agents the
    /// call waits for.
    /// </summary>
    public class IMNotifyInfo
    {
        public object[] ccs;
    }
}
