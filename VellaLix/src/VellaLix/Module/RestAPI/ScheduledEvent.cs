namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Payload of a scheduled-meeting push notification; the code reads no field of it.
    /// </summary>
    public class ScheduleMeetingContent
    {
    }

    /// <summary>
    /// A scheduled event (meeting) pushed by the server.
    /// </summary>
    public class ScheduledEvent
    {
        public string password;
    }
}
