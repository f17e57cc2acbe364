/*
 * Polls a content server over HTTP for shared-picture frames and turns each one into a single
 * merged bitmap for the callbacks. State changes, HTTP results and failures are all posted to
 * mHandler as actions; a non-None state builds the request URL and schedules downloadContent. Each
 * response is unzipped into a ContentFrame and its slices are decoded into SliceBitmapMgr's grid.
 * The next download is then scheduled, and the tiles are drawn into a frozen WriteableBitmap.
 * mOriginSeq carries the last good frame's seq into the next request and goes back to -1 after any
 * failure.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Media.Imaging;
using WinXYSDK;
using ICSharpCode.SharpZipLib.Zip;
using VellaLix.Module.RestAPI;
using VellaLix.Utils;
using VellaLix.Utils.http;
using VellaLix.Utils.Common;
using System.Windows;

namespace VellaLix.Module.ContentRecv
{
    class ContentReceiver
    {
        private static ILog log = LogManager.GetLogger(typeof(ContentReceiver).Name);
        public const string TYPE_FRAMES = "frames";
        private const string GET_CONTENT_PATH = "/content_server/v1/getcontent";
        private const string CONTENT_RX_PROCESSOR_BACKGROUND_THREAD = "ContentRxProcessor";
        private const string QUERY_PLATFORM = "&platform=win";
        private const string METADATA_FILE_NAME = "metadata.txt";
        private const string JPG_FILE_POSTFIX = ".jpg";
        private const long DEFAULT_ORIGIN_SEQ = -1;
        /// <summary>
        /// Retry delay after a frame fails to unzip, validate or decode; it is much shorter than
        /// the 300 ms used after an HTTP failure.
        /// </summary>
        private const long HEART_BEAT_INTERVAL = 10; //ms

        private IContentReceiverCallbacks mCallbacks;
        private Handler mHandler;
        private String mKey;
        private String mResourceId;
        private String mUrl;
        private StringBuilder mCompletedUrl;
        /// <summary>
        /// Only ContentWhiteBoard lets responses be processed and downloads be rescheduled; any
        /// other non-None state still runs the one download that startCRX posts, but its result is
        /// dropped.
        /// </summary>
        private volatile ContentStateManaged mState;
        /// <summary>
        /// Neither stopCRX nor startCRX resets it, so tiles carry over into a new session with the
        /// same layout until they are replaced.
        /// </summary>
        private SliceBitmapMgr mSliceBitmapMgr;
        /// <summary>
        /// Seq of the last frame shown successfully, appended to every request; -1 means there is
        /// none.
        /// </summary>
        private long mOriginSeq = DEFAULT_ORIGIN_SEQ;
        /// <summary>
        /// parseContentFrameMetadata clears this when the envelope type is not "frames"; it is set
        /// again whenever a new non-None state starts.
        /// </summary>
        private bool mValidContentType;
        private RestAPI.RestAPI mRestAPI;

        public ContentReceiver(RestAPI.RestAPI resetAPI, IContentReceiverCallbacks callbacks)
        {
            mRestAPI = resetAPI;
            mCallbacks = callbacks;
            mHandler = new Handler(CONTENT_RX_PROCESSOR_BACKGROUND_THREAD);
            mState = ContentStateManaged.ContentNone;
            mKey = String.Empty;
            mResourceId = String.Empty;
            mUrl = String.Empty;
            mCompletedUrl = new StringBuilder();
            mSliceBitmapMgr = new SliceBitmapMgr();
            mValidContentType = true;
            stopWatch.Start();

        }

        ~ContentReceiver()
        {
        }

        public void shutdown()
        {
            if (mHandler != null)
            {
                mHandler.shutdown();
                mHandler = null;
            }
            if(stopWatch != null)
            {
                stopWatch.Stop();
                stopWatch = null;
            }
        }

        public void onPictureSharingStateChanged(ContentStateInfoManaged info)
        {

            if (info != null)
            {
                mHandler.postAction(() => {
                    handleCRXState(info);
                });
            }
        }

        private void handleCRXState(Object arg)
        {
            ContentStateInfoManaged info = arg as ContentStateInfoManaged;
            log.Info("handleCRXState " + info);
            if (info == null)
            {
                log.Warn("ContentRecvInfo is null");
                return;
            }

            String key = info.contentKey;
            // A non-empty key replaces the current key and restarts the sequence at -1, and this
            // holds even when the state below is unchanged and the method returns early.
            if (key.Length > 0)
            {
                mKey = key;
                mOriginSeq = DEFAULT_ORIGIN_SEQ;
            }

            ContentStateManaged state = info.contentState;
            if (mState == state)
            {
                log.Info("ContentRecvInfo state is not changed!");
                return;
            } 
            mState = state;

            // ContentNone stops polling; every other state restarts polling with the values in
            // info and clears any earlier unsupported-type flag.
            if (state == ContentStateManaged.ContentNone)
            {
                stopCRX();
            }
            else
            {
                startCRX(info);
                mValidContentType = true;
            }
        }

        private void stopCRX()
        {
            log.Info("stopCRX");
            // A new delegate for the same method and instance equals the posted one under
            // Delegate.Equals, which is what removeAction is given.
            mCompletedUrl.Length = 0;
            mHandler.removeAction(new Action(downloadContent));
        }

        /// <summary>
        /// Stopwatch time at which the current download was scheduled, not when it ran, so time
        /// spent waiting in the queue counts toward the 300 ms spacing.
        /// </summary>
        private long downloadBeginTime = 0;
        private Stopwatch stopWatch = new Stopwatch();
        private const long DOWNLOAD_INITED_DEALY = 300; //ms
        private const long DOWNLOAD_DEFAULT_DELAY = 300; //ms
        private void startCRX(ContentStateInfoManaged info)
        {
            log.Info("startCRX " + info);
            // An empty key keeps the previous one, as in handleCRXState.
            if (info.contentKey.Length > 0)
            {
                mKey = info.contentKey;
            }
            mResourceId = info.contentResourceId;
            mUrl = info.restUrl;

            String userId = String.Empty;
            // Any failure while reading the logged-in user's id, such as a null link in the chain,
            // leaves userId empty, and user_id is then left out of the URL.
            try
            {
                userId = String.Format("{0}",mRestAPI.loginData.userProfile.id);
            }
            catch (Exception)
            {
                userId = String.Empty;
            }

            // The URL is built once per start and ends with "&origin_seq=", so downloadContent
            // appends the current mOriginSeq on each request, starting with -1.
            mCompletedUrl.Length = 0;
            mCompletedUrl.Append(mUrl);
            mCompletedUrl.Append(GET_CONTENT_PATH);
            mCompletedUrl.Append("?res_id=");
            mCompletedUrl.Append(mResourceId);
            if (userId.Length > 0)
            {
                mCompletedUrl.Append("&user_id=");
                mCompletedUrl.Append(userId);
            }

            mCompletedUrl.Append(QUERY_PLATFORM);
            mCompletedUrl.Append("&origin_seq=");
            mOriginSeq = DEFAULT_ORIGIN_SEQ;
            downloadBeginTime = stopWatch.ElapsedMilliseconds;
            mHandler.removeAction(new Action(downloadContent));
            mHandler.postAction(new Action(downloadContent));
        }

        private void onHttpDone(HttpResponse resp)
        {
            // mHandler is null once shutdown ran while this request was in flight.
            if (resp.isSuccess())
            {
                mHandler?.postAction(() =>
                {
                    handleContentData(resp.Data);
                });
            }
            else
            {
                onDownloadFailure();
            }
        }

        private void onHttpException(Exception e)
        {
            onDownloadFailure();
        }

        private void downloadContent()
        {
            try
            {
               // mOriginSeq is read when this action runs, not when it was scheduled; mKey is sent
               // along with the request.
               HttpConnector.postExecuteForContentRecv(new HttpGet(ResourceHelper.CreateUri(mCompletedUrl.ToString() + mOriginSeq)), mKey, onHttpDone, onHttpException);

            }
            catch (Exception e)
            {
                log.Warn("downloadContent fails with " + e.Message);
                onDownloadFailure();
            }

        }

        private void onDownloadFailure()
        {
            mHandler?.postAction(new Action(handleDownloadFailure));
        }

        private void handleDownloadFailure()
        {
            // Going back to -1 drops the last good seq. A retry follows after 300 ms only while
            // the state is still ContentWhiteBoard; otherwise polling ends here.
            mOriginSeq = DEFAULT_ORIGIN_SEQ;
            if (mState == ContentStateManaged.ContentWhiteBoard)
            {
                triggerNextDownload(DOWNLOAD_INITED_DEALY);
            }
            else
            {
                log.Info("handleDownloadFailure on idle state, ignore");
            }
        }


        private void handleContentData(Byte[] data)
        {
            // A response that arrives after the state has changed is dropped and schedules
            // nothing, which ends this polling chain.
            if (mState != ContentStateManaged.ContentWhiteBoard)
            {
                log.Info("handleContentData frame data is not valid");
                return;
            }
            ContentFrame frame = unzip(data);
            // Setting mState straight to ContentNone, without calling stopCRX, stops scheduling; a
            // later, different state from handleCRXState starts polling again.
            if (!mValidContentType)
            {
                log.Info("unsupported content Type");
                mState = ContentStateManaged.ContentNone;
                return;
            }

            // A missing, repeated or unparsable entry gives a null or invalid frame; the sequence
            // restarts at -1 and the next poll comes after 10 ms.
            if (frame == null || !frame.checkValid())
            {
                 log.Info("handleContentData frame info is not valid");
                 mOriginSeq = DEFAULT_ORIGIN_SEQ;
                 triggerNextDownload(HEART_BEAT_INTERVAL);
                return;
            }

            // A failure to decode a slice, or an empty cell found afterwards, ends up here with
            // the same reset and the same 10 ms retry.
            if (!processContentData(frame))
            {
                log.Info("handleContentData fail to process content slices");
                mOriginSeq = DEFAULT_ORIGIN_SEQ;
                triggerNextDownload(HEART_BEAT_INTERVAL);
                return;
            }
            onDataProcessCompleted(frame);
            // The seq is stored after the next download has been posted; downloadContent reads it
            // only when it runs.
            mOriginSeq = frame.metadata.seq;
        }

        /// <summary>
        /// Reads each zip entry fully into memory. metadata.txt becomes the frame metadata, each
        /// name ending in .jpg is stored under its full entry name, and other entries are ignored.
        /// Any exception, including a repeated .jpg name, returns null.
        /// </summary>
        private ContentFrame unzip(Byte[] data)
        {
            ContentFrame frame = null;
            ZipFile zipFile = null;
			try
			{
                frame = new ContentFrame();

                frame.data = new Dictionary<string, byte[]>();
                using (MemoryStream fs = new MemoryStream(data))
                {
                   zipFile = new ZipFile(fs);
                   foreach (ZipEntry entry in zipFile)
                   {
                      String name = entry.Name;
                      System.IO.Stream zipStream = zipFile.GetInputStream(entry);
                      using(MemoryStream memStream = new MemoryStream())
                      {
                         zipStream.CopyTo(memStream);
                         if(name.Equals(METADATA_FILE_NAME))
                         {
                            ContentFrameMetadata metadata = parseContentFrameMetadata(memStream.ToArray());
                            InternalContentFrameMetadata internalMetadata = null;
                            if (metadata != null)
                            {
                                internalMetadata = new InternalContentFrameMetadata(metadata);
                            }
                            frame.metadata = internalMetadata;
                         }else if(name.EndsWith(JPG_FILE_POSTFIX))
                         {
                              frame.data.Add(name, memStream.ToArray());
                         }
                      }
                   }
                }
            }
			catch (Exception ex)
			{
                log.Warn("fail to unzip " + ex.Message);
                frame = null;
            }
            finally
            {
                if (zipFile != null)
                {
                    try
                    {
                        // Owning the stream makes Close release the backing memory stream too; an
                        // error while closing is only logged, so it cannot replace the returned
                        // frame.
                        zipFile.IsStreamOwner = true;
                        zipFile.Close();
                    }
                    catch (Exception ex)
                    {
                        log.Warn("fail to close zip file " + ex.Message);
                    }
                }
            }
            return frame;
        }
        
        /// <summary>
        /// The JSON is parsed twice: first the envelope as Metadata, then its content string as
        /// ContentFrameMetadata. A null envelope, missing content or any exception returns null.
        /// </summary>
        private ContentFrameMetadata parseContentFrameMetadata(Byte[] data)
        {
            Metadata compositeInfo = null;
            ContentFrameMetadata frameInfo = null;
            try
            {
                compositeInfo = (Metadata)JsonUtil.toObject(Encoding.UTF8.GetString(data), typeof(Metadata));
                if (compositeInfo == null)
                {
                    return null;
                }
                if (!compositeInfo.type.Equals(TYPE_FRAMES))
                {
                    log.Info("invalid content type " + compositeInfo.type);
                    mValidContentType = false;
                    return null;
                }

                if (compositeInfo.content != null)
                {
                    frameInfo = (ContentFrameMetadata)JsonUtil.toObject(compositeInfo.content, typeof(ContentFrameMetadata));
                }
            }
            catch (Exception e)
            {
                log.Warn("parseContentFrameMetadata fail with " + e.Message);
                compositeInfo = null;
            }

            return frameInfo;
        }

        private  bool processContentData(ContentFrame frame)
        {
            // checkValid runs only if update succeeded, so a merged frame never has an empty cell.
            return mSliceBitmapMgr.update(frame) && mSliceBitmapMgr.checkValid();
        }
        
        /// <summary>
        /// Does nothing outside ContentWhiteBoard; a zero delay posts the download at once, and any
        /// other delay posts it delayed.
        /// </summary>
        private void triggerNextDownload(long delay)
         {
             if (mState != ContentStateManaged.ContentWhiteBoard)
             {
                 return;
             } 
             downloadBeginTime = stopWatch.ElapsedMilliseconds;
             if (delay == 0) 
             {
                 mHandler.postAction(new Action(downloadContent));
             }
             else
             {
                 mHandler.postActionDelay(new Action(downloadContent), delay);
             }
         }

         private void onDataProcessCompleted(ContentFrame frame)
          {
             long stopTime = stopWatch.ElapsedMilliseconds;
             long delay = 0;
             // Example: a download scheduled at 1000 ms and finished at 1120 ms costs 120 ms, so
             // the next one waits 180 ms; a cost of 450 ms gives a delay of 0.
             if (stopTime > downloadBeginTime)
             {
                 long costTime = stopTime - downloadBeginTime;
                //if cost time is < heart_beat, sleep to ensure the heart beat guard protection
                 if (costTime < DOWNLOAD_DEFAULT_DELAY)
                 {
                     delay = DOWNLOAD_DEFAULT_DELAY - costTime;
                 }
             }
             triggerNextDownload(delay);

             BitmapSource bs = mergeSlices(frame);
             if (bs != null)
             {
                mCallbacks.onContentFrameReady(bs);
             }
        }

        /// <summary>
        /// Returns null when the last update touched no slice, when the grid is missing, or when
        /// its row or column count exceeds the array.
        /// </summary>
        private BitmapSource mergeSlices(ContentFrame frame)
        {
            if(!mSliceBitmapMgr.SliceUpdated)
            {
                return null;
            }
            BitmapSource[,] tiles = mSliceBitmapMgr.getmMatrix();
            WriteableBitmap target = null;
            if (tiles != null)
            {
                int col = mSliceBitmapMgr.getmColumn();
                int row = mSliceBitmapMgr.getmRow();
                if (row <= 0 || col <= 0 || row > tiles.GetLength(0) || col > tiles.GetLength(1))
                {
                    return null;
                }

                try
                {
                    // The target takes its pixel format and palette from the first tile and its
                    // size from the metadata, at 96 DPI.
                    target = new WriteableBitmap(frame.metadata.width, frame.metadata.height, 96.0, 96.0, tiles[0,0].Format, tiles[0,0].Palette);
                     //draw each slice to the canvas

                    for(int i = 0; i < row; i++)
                    {
                        for(int j = 0;  j < col; j++)
                        {
                            // Example: width 1000, height 500 and 300 by 300 slices give a 2 by 4
                            // grid; tile (1, 3) starts at x 900, y 300 and is clipped to 100 by
                            // 200 pixels.
                            int x = j * frame.metadata.sliceWidth;
                            int y = i * frame.metadata.sliceHeight;
                            int width = Math.Min(tiles[i, j].PixelWidth, target.PixelWidth - x);
                            int height = Math.Min(tiles[i, j].PixelHeight, target.PixelHeight - y);
                            if (width <= 0 || height <= 0)
                            {
                                continue;
                            }
                            // Stride is 400 for a 100-pixel-wide 32-bit tile; checked arithmetic
                            // turns an overflow into an exception that fails the merge.
                            int stride = checked(width * (tiles[i, j].Format.BitsPerPixel >> 3));
                            int length = checked(stride * height);
                            // The scratch buffer only grows, and it is reused for every later tile
                            // and frame.
                            if (mPixelBuffer == null || mPixelBuffer.Length < length)
                            {
                                mPixelBuffer = new Byte[length];
                            }

                            tiles[i, j].CopyPixels(new Int32Rect(0, 0, width, height), mPixelBuffer, stride, 0);
                            target.WritePixels(new Int32Rect(x, y, width, height), mPixelBuffer, stride, 0);

                        }
                    }
                    // Freezing makes the bitmap read-only, so it can be handed to the callback and
                    // used from other threads.
                    target.Freeze();
                }
                catch (Exception e)
                {
                    log.Warn("fail to merge slices " + e.Message);
                    target = null;
                }
            }

            return target;
        }

         private Byte[] mPixelBuffer = null;

    }
}
