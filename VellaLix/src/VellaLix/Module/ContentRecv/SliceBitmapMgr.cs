/*
 * Keeps the decoded slice tiles of the current frame layout in a grid of rows and columns. update
 * applies a frame's slices to their cells, first calling reinit whenever the width, height or
 * slice size differs from the last frame, which discards every tile. Cells that a frame does not
 * list keep their earlier tiles, so the first frame after a layout change must supply every cell
 * before checkValid passes. ContentReceiver reads the grid through getmMatrix, getmRow and
 * getmColumn.
 */
using System;
using System.Collections.Generic;
using log4net;
using System.IO;
using System.Windows.Media.Imaging;

namespace VellaLix.Module.ContentRecv
{
    class SliceBitmapMgr
    {
        private static ILog log = LogManager.GetLogger(typeof(SliceBitmapMgr).Name);
        private BitmapSource[,] mMatrix;
        /// <summary>
        /// Holds the stream each tile was decoded from. Decoding uses BitmapCacheOption.Default
        /// rather than loading everything up front, so each stream stays alive with its tile until
        /// that cell is replaced.
        /// </summary>
        private MemoryStream[,] mStreams;
        private int mWidth;
        private int mHeight;
        private int mSliceWidth;
        private int mSliceHeight;
        private int mRow;
        private int mColumn;

        /// <summary>
        /// update sets this as soon as it visits any slice entry, even one that then fails;
        /// mergeSlices skips drawing when it is false.
        /// </summary>
        public bool SliceUpdated { get; set;}
        public SliceBitmapMgr()
        {
            mRow = 0;
            mColumn = 0;
            mWidth = 0;
            mHeight = 0;
            mSliceWidth = 0;
            mSliceHeight = 0;
            mMatrix = null;
            SliceUpdated = false;
        }

        /// <summary>
        /// Returns the live grid, not a copy.
        /// </summary>
        public BitmapSource[,] getmMatrix()
        {
            return mMatrix;
        }

        public int getmSliceWidth()
        {
            return mSliceWidth;
        }

        public int getmSliceHeight()
        {
            return mSliceHeight;
        }

        public int getmColumn()
        {
            return mColumn;
        }

        public int getmRow()
        {
            return mRow;
        }
        
        /// <summary>
        /// Returns false on the first bad slice, but any cells already replaced earlier in the same
        /// call keep their new tiles.
        /// </summary>
        public bool update(ContentFrame frame)
        {
            bool succeeded = true;
            SliceUpdated = false;

            try
            {
                // The fields start at zero, so the first frame with any nonzero size always
                // triggers reinit.
                if ((mWidth != frame.metadata.width)
                        || (mHeight != frame.metadata.height)
                        || (mSliceWidth != frame.metadata.sliceWidth)
                           || (mSliceHeight != frame.metadata.sliceHeight))
                {
                    reinit(frame);
                }

                foreach (KeyValuePair<int, String> entry in frame.metadata.slices)
                {
                    SliceUpdated = true;
                    String name = entry.Value;
                    int i = entry.Key;
                    // Indices run from 0 to mRow*mColumn-1 in row-major order. If reinit rejected
                    // the layout there is no grid, and every slice fails here.
                    if (mMatrix == null || mStreams == null || i < 0 || i >= mRow * mColumn)
                    {
                        log.Warn("slice index out of range " + i);
                        succeeded = false;
                        break;
                    }
                    if (name != null)
                    {
                        // A name that is not in frame.data throws, and the catch turns that into
                        // false.
                        byte[] bits = frame.data[name];
                        if (bits != null)
                        {
                            // Example with mColumn 4: index 6 maps to row 1, column 2.
                            int row = i / mColumn;
                            int column = i % mColumn;
                            // The old stream is disposed only after the new tile for this cell
                            // has been decoded, so an undecodable tile leaves the old one usable.
                            MemoryStream stream = new MemoryStream(bits);
                            BitmapDecoder decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                            mMatrix[row, column] = decoder.Frames[0];
                            if(mStreams[row,column] != null)
                            {
                                mStreams[row,column].Dispose();
                                mStreams[row,column] = null;
                            }
                            mStreams[row, column] = stream;
                        }
                        else
                        {
                            succeeded = false;
                            break;
                        }
                    }
                    else
                    {
                        succeeded = false;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                log.Warn("fail to update slices " + e.Message);
                succeeded = false;
            }
            return succeeded;
        }

        /// <summary>
        /// True only when every layout value is positive and every cell holds a tile, which after a
        /// layout change needs one full frame.
        /// </summary>
        public bool checkValid()
        {
            if (mRow <= 0 || mColumn <= 0 || mWidth <= 0 || mHeight <= 0 || mSliceHeight <= 0 || mSliceWidth <= 0)
            {
                log.Warn("checkValid false row " + mRow + " mColumn " + mColumn + " mWidth " + mWidth
                        + " mHeight " + mHeight + " mSliceHeight " + mSliceHeight + " mSliceWidth " + mSliceWidth);
                return false;
            }
            if (mMatrix == null)
            {
                log.Warn("checkValid false mMatrix is null");
                return false;
            }
            for (int row = 0; row < mRow; row++)
            {
                for (int column = 0; column < mColumn; column++)
                {
                    if (mMatrix[row, column] == null)
                    {
                        log.Warn("checkValid false mMatrix[" + row + "][" + column + "]  is null");
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds an empty grid, sized by dividing the width by the slice width and the height by
        /// the slice height, rounding up.
        /// </summary>
        private void reinit(ContentFrame frame)
        {
            mWidth = frame.metadata.width;
            mHeight = frame.metadata.height;
            mSliceWidth = frame.metadata.sliceWidth;
            mSliceHeight = frame.metadata.sliceHeight;
            mMatrix = null;
            mStreams = null;

            long columns = 0;
            long rows = 0;
            if (mSliceWidth > 0)
            {
                // Example: width 1000 and slice width 300 give (1000 + 299) / 300 = 4 columns;
                // long arithmetic keeps the addition from overflowing int.
                columns = ((long)mWidth + mSliceWidth - 1) / mSliceWidth;
            }
            if (mSliceHeight > 0)
            {
                rows = ((long)mHeight + mSliceHeight - 1) / mSliceHeight;
            }
            // A count that is not positive, or a grid of more than int.MaxValue cells, leaves mRow
            // and mColumn at 0.
            if (columns <= 0 || rows <= 0 || columns * rows > int.MaxValue)
            {
                mColumn = 0;
                mRow = 0;
            }
            else
            {
                mColumn = (int)columns;
                mRow = (int)rows;
            }
            // Any dimension that is not positive leaves mMatrix and mStreams null, so update fails
            // and checkValid returns false until a usable layout arrives.
            if (mRow <= 0 || mColumn <= 0 || mWidth <= 0 || mHeight <= 0 || mSliceHeight <= 0 || mSliceWidth <= 0)
            {
                return;
            }
            mMatrix = new BitmapSource[mRow,mColumn];
            mStreams = new MemoryStream[mRow, mColumn];
        }
    }
}
