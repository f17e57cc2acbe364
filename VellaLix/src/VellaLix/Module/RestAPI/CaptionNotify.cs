namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// A subtitle pushed during a call.
    /// </summary>
    public class CaptionNotify
    {
        /// <summary>e.g. "push"</summary>
        public string action;
        public string content;
        /// <summary>"top" or "bottom"</summary>
        public string location;
        /// <summary>greater than 0 to scroll</summary>
        public int scroll;
    }

    /// <summary>
    /// The microphone DRC gain pushed by the server.
    /// </summary>
    public class InDRCNotify
    {
        public int gain;
    }
}
