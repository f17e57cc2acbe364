namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Body of the App-SDK conference request; the code sets no field of it.
    /// </summary>
    public class SDKConferenceRequest
    {
    }

    /// <summary>
    /// Answer to the App-SDK conference request; the code reads no field of it.
    /// </summary>
    public class SDKConferenceResponse
    {
    }
}
