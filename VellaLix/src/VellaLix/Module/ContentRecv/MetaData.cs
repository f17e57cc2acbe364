/*
 * Outer JSON envelope of metadata.txt: type must equal "frames", and content holds a second JSON
 * string that describes the frame.
 */
using System;
using System.Runtime.Serialization;

namespace VellaLix.Module.ContentRecv
{
    [DataContract]
    class Metadata
    {
        public Metadata()
        {
        }

        [DataMember]
        public String type { get; set; }

        [DataMember]
        public String content { get; set; }

        [DataMember]
        public String additional { get; set; }
    }
}
