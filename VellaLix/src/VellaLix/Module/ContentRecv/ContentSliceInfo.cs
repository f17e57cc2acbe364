/*
 * One slice entry: the grid cell index and the name of its JPEG entry.
 */
using System;

namespace VellaLix.Module.ContentRecv
{
    class ContentSliceInfo
    {
        public ContentSliceInfo()
        {

        }
        public int cellId { get; set; }
        public String fileName { get; set; }
    }
}
