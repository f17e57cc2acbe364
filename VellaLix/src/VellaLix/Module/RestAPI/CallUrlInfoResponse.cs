namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// What the server resolves a number or call URL to.
    /// </summary>
    public class CallUrlInfoResponse
    {
        /// <summary>The address to call (SIP callee URI).</summary>
        public string callUrl;
        public string number;
        public string callNumber;
        public string dialNumber;
        public string displayName;
        /// <summary>"CONFERENCE", "NEMO", "H323", "BRUCE", "TVBOX" or "APP".</summary>
        public string numberType;
        public string avatar;
        public long deviceId;
        public string[] alias;
        /// <summary>True for a meeting room that is protected by a password.</summary>
        public bool passwordRequired;

        public override string ToString()
        {
            return "callUrl=" + callUrl + ", number=" + number + ", callNumber=" + callNumber + ", dialNumber=" + dialNumber
                + ", displayName=" + displayName + ", numberType=" + numberType + ", avatar=" + avatar + ", deviceId=" + deviceId
                + ", alias=" + (alias == null ? "" : string.Join(",", alias)) + ", passwordRequired=" + passwordRequired;
        }
    }
}
