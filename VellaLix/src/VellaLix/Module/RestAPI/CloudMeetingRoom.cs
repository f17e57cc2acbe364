namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// A cloud meeting room of the user; id addresses it on the server.
    /// </summary>
    public class CloudMeetingRoom
    {
        public string id;
        public string meetingNumber;
    }
}
