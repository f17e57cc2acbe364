/*
 * Frame metadata in working form, with the slices keyed by cell index, so that SliceBitmapMgr and
 * ContentFrame.checkValid can walk through the pairs of cell and file name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VellaLix.Module.ContentRecv
{
    class InternalContentFrameMetadata
    {
        public InternalContentFrameMetadata()
        {

        }

        /// <summary>
        /// Copies the slices into a new dictionary; the strings are immutable, so the copy shares
        /// nothing mutable with the original.
        /// </summary>
        public InternalContentFrameMetadata(InternalContentFrameMetadata other)
        {
            seq = other.seq;
            width = other.width;
            height = other.height;
            sliceWidth = other.sliceWidth;
            sliceHeight = other.sliceHeight;
            slices = new Dictionary<int, string>(other.slices.Count);
            foreach (KeyValuePair<int, string> entry in other.slices)
            {
                this.slices.Add(entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated cellId. Inside unzip that exception makes the whole
        /// frame null, and handleContentData then retries after HEART_BEAT_INTERVAL with origin_seq
        /// reset to -1.
        /// </summary>
        public InternalContentFrameMetadata(ContentFrameMetadata metadata)
        {
            seq = metadata.seq;
            width = metadata.width;
            height = metadata.height;
            sliceWidth = metadata.sliceWidth;
            sliceHeight = metadata.sliceHeight;
            slices = new Dictionary<int, string>(metadata.slices.Count);
            foreach (ContentSliceInfo entry in metadata.slices)
            {
                slices.Add(entry.cellId, entry.fileName);
            }
        }
        public long seq { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public int sliceWidth { get; set; }
        public int sliceHeight { get; set; }
        public Dictionary<int, String> slices  { get; set; }
    }
}
