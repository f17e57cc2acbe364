/*
 * Gives the JSON shape of a frame's metadata. parseContentFrameMetadata deserializes it from the
 * inner content string, with the slices as a list of cellId and fileName pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VellaLix.Module.ContentRecv
{
    class ContentFrameMetadata
    {
        public ContentFrameMetadata()
        {

        }

        /// <summary>
        /// Turns the dictionary keyed by cellId back into a list, in the dictionary's enumeration
        /// order; a null slices dictionary throws.
        /// </summary>
        public ContentFrameMetadata(InternalContentFrameMetadata inter)
        {
            seq = inter.seq;
            width = inter.width;
            height = inter.height;
            sliceWidth = inter.sliceWidth;
            sliceHeight = inter.sliceHeight;
            slices = new List<ContentSliceInfo>(inter.slices.Count);
            foreach (KeyValuePair<int, string> entry in inter.slices)
            {
                ContentSliceInfo info = new ContentSliceInfo();
                info.cellId = entry.Key;
                info.fileName = entry.Value;
                slices.Add(info);
            }
        }
        public long  seq { get; set; }
        public int width{ get; set; }
        public int height { get; set; }
        public int sliceWidth { get; set; }
        public int sliceHeight { get; set; }
        public List<ContentSliceInfo> slices;
    }
}
