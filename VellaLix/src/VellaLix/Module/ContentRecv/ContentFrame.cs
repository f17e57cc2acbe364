/*
 * Holds one downloaded frame, which ContentReceiver.unzip fills: its metadata and the JPEG slice
 * bytes, keyed by zip entry name.
 */
using System;
using System.Collections.Generic;

namespace VellaLix.Module.ContentRecv
{
    class ContentFrame
    {
        public ContentFrame()
        {

        }

        /// <summary>
        /// The metadata is copied into new objects, but the byte arrays are copied by reference, so
        /// both frames share the slice contents.
        /// </summary>
        public ContentFrame(ContentFrame other)
        {
            metadata = new InternalContentFrameMetadata(other.metadata);
            data = new Dictionary<String, byte[]>(other.data.Count);
            foreach (KeyValuePair<String, byte[]> entry in other.data)
            {
                this.data.Add(entry.Key, entry.Value);
            }
         }

        public InternalContentFrameMetadata metadata { get; set; }
        public Dictionary<String, byte[]> data;

        /// <summary>
        /// Every file name listed in metadata.slices must be a key of data; a missing key makes the
        /// indexer throw instead of returning false.
        /// </summary>
        public bool checkValid()
        {
            if (metadata == null || metadata.slices == null)
            {
                return false;
            }
            foreach (KeyValuePair<int, String> pair in metadata.slices)
            {
                byte[] result = data[pair.Value];
                if (result == null)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
