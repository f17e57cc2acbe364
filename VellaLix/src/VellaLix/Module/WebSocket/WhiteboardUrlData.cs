/*
 * Data contract for a whiteboard notice, with optional action and url strings.
 */
using System.Runtime.Serialization;

namespace VellaLix.Module.WebSocket
{
    [DataContract]
    class WhiteboardUrlData
    {
        [DataMember(IsRequired = false)]
        public string action { get; set; }

        [DataMember(IsRequired = false)]
        public string url { get; set; }
    }
}
