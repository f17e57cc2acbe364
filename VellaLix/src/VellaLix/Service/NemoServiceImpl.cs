/*
 * Builds and owns the calling stack for one client process: a REST client, a database, a log
 * uploader, a content receiver, whiteboard and annotation managers, an access manager, the
 * WinXYSDK call engine and the NativeMedia object, all wired together in the constructor. UI
 * requests arrive through the INemoService methods and are mostly forwarded to one of those parts.
 * Provision setters in RestAPI take effect in the SDK only after updateConfig pushes the provision
 * JSON. The SDK and native media call back into this same object, and most callbacks are relayed
 * to the UI observer, sometimes after native media or a manager has been updated first. State kept
 * here includes the current call index, the selected people camera ordinal and whether this side
 * opened the whiteboard, and shutdown releases every part in a fixed order.
 */
using VellaLix.Module.DataCenter;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using WinXYSDK;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;

using log4net;
using System.Diagnostics;
using VellaLix.Module.WebSocket;
using VellaLix.Module.ContentRecv;
using VellaLix.Module.Log;

namespace VellaLix.Service
{
    /// <summary>
    /// One instance is handed to the WinXYSDK constructor and to NativeMedia.Startup as their
    /// callback target, so SDK events and native media events both land in the callback regions of
    /// this class.
    /// </summary>
    internal class NemoServiceImpl : INemoService, IWinXYSDKCallbacks, INativeMediaCallbacks
    {
        /// <summary>
        /// Shared by every manager built in the constructor. It also holds the provision that
        /// updateConfig serialises, which is why provision changes go through it rather than
        /// straight to the SDK.
        /// </summary>
        private RestAPI mRestAPI;
        /// <summary>
        /// These fields start null and are all assigned in the constructor, so every public method
        /// assumes construction has finished without throwing.
        /// </summary>
        private AccessMgr mAccessMgr = null;
        private WinXYSDK.WinXYSDK mXYSDK = null;
        private LogUploader mLogMgr = null;
        private ContentReceiver mContentReceiver = null;
        private NativeMedia mNativeMedia = null;
        private IDatabaseMgr mDbMgr = null;
        /// <summary>
        /// Receives the callbacks relayed from the SDK and native media. The same observer is also
        /// passed to the database, RestAPI and each manager when they are built.
        /// </summary>
        private INemoServiceObserver mUIObserver;
        /// <summary>
        /// Static and shared by all instances; the logger is named after the class's type name.
        /// </summary>
        private static ILog mLogger = LogManager.GetLogger(typeof(NemoServiceImpl).Name);
        /// <summary>
        /// The PC_CLIENT default is always overwritten by the constructor's device type argument
        /// before any method can run.
        /// </summary>
        private WinDeviceType mWinDeviceType = WinDeviceType.PC_CLIENT;
        /// <summary>
        /// Empty until the constructor sets it. GetDisplayDevList and setDeviceConfig test this
        /// string rather than mWinDeviceType, and startCall copies it into every outgoing call
        /// request.
        /// </summary>
        private string mLocalCallUrlType = "";
        /// <summary>
        /// Stays -1 until startCall generates an index or the SDK reports a CALLING state. Methods
        /// that act on a call take their own callIndex argument instead of this field.
        /// </summary>
        private int mCallIndex = -1;
        /// <summary>
        /// Built in the constructor with the shared RestAPI and the UI observer. It is disconnected
        /// on logout and when the whiteboard stops, and shut down last.
        /// </summary>
        private WhiteboardMgr mWhiteboardMgr = null;
        private AnnotationMgr mAnnotationMgr = null;
        /// <summary>
        /// True from startWhiteboard until stopWhiteboard. Its current value is passed to the
        /// whiteboard manager on every whiteboard state change reported by the SDK.
        /// </summary>
        private bool mWhiteboardOpenBySelf = false;
        /// <summary>
        /// Starts as the built-in people camera ordinal. SelectVideoInput replaces it only for the
        /// people stream, and ChooseMediaDev compares chosen capture devices against it.
        /// </summary>
        private VideoCaptureOrdinalManaged mPeopleCameraOrdinal = VideoCaptureOrdinalManaged.VIDEO_CAPTURE_ORDINAL_PEOPLE_CMAERA;

        /// <summary>
        /// Construction order: environment flag, database, HTTP auth callback, RestAPI, the
        /// managers that depend on it, the SDK, native media startup, and finally the render pool
        /// and hardware options that are handed back to the SDK. Passing bDevEnv as true marks the
        /// process as not production.
        /// </summary>
        public NemoServiceImpl(INemoServiceObserver nemoObServer, string appDataPath, bool bDevEnv, WinDeviceType winClientType)
        {
            // The environment flag is process-wide static state, set before any connector is
            // created.
            GlobalDefs.IsProductionEnv = !(bDevEnv);
            mWinDeviceType = winClientType;
            // Every device type other than BRUCE, including APPSDK and PC_CLIENT, maps to "DESK".
            mLocalCallUrlType = winClientType == WinDeviceType.BRUCE ? "BRUCE" : "DESK";
            mUIObserver = nemoObServer;
            // The APPSDK type uses FakeDatabase instead of the app-data database.
            if (WinDeviceType.APPSDK == winClientType)
            {
                mDbMgr = new FakeDatabase(mUIObserver);
            }
            else
            {
                // Every device type other than APPSDK uses DatabaseMgr, which is given
                // appDataPath; FakeDatabase receives only the observer.
                mDbMgr = new DatabaseMgr(mUIObserver, appDataPath);
            }
            // Called before RestAPI or any manager exists, so the callback is in place before the
            // first HTTP client is created.
            HttpConnector.initServerAuthCallback();
            mRestAPI = new RestAPI(mUIObserver, mDbMgr, winClientType);
            mLogMgr = new LogUploader(mRestAPI, mUIObserver, appDataPath, winClientType);
            mContentReceiver = new ContentReceiver(mRestAPI, mUIObserver);
            mWhiteboardMgr = new WhiteboardMgr(mRestAPI, mUIObserver, winClientType);
            mAnnotationMgr = new AnnotationMgr(mRestAPI, mUIObserver, winClientType);

            // AccessMgr is built last among the managers because it takes the log uploader and the
            // database as well as RestAPI.
            mAccessMgr = new AccessMgr(mRestAPI, mLogMgr, mDbMgr, mUIObserver, winClientType);


            // Logs, recordings and the SDK folder all point at the current directory ("."), while
            // the media debug folder is appDataPath with a debug mask of 0.
            WinXYSDKParamManaged param = new WinXYSDKParamManaged();
            param.logpath = ".";
            param.logLevel = 3;
            switch(winClientType)
            {
                case WinDeviceType.BRUCE:
                    // sysType depends only on the device type: BRUCE 13, APPSDK 10, everything
                    // else 6.
                    param.sysType = 13;
                    break;
                case WinDeviceType.APPSDK:
                    param.sysType = 10;
                    break;
                default:
                    param.sysType = 6;
                    break;
            }
            // Machine type, device model and hardware version are always reported as "PC" and the
            // software version as "1", whatever the device type; only the OS version comes from
            // the running system.
            param.nemoMachineType = "PC";
            param.deviceModel = "PC";
            param.osVersion = Environment.OSVersion.VersionString;
            param.swVersion = "1";
            param.hwVersion = "PC";
            param.mpDebugFodler = appDataPath;
            param.mpDebugMask = 0u;
            param.recordingStorageFolder = ".";
            param.sdkFolder = ".";

            // The SDK reports through this object's callbacks, so every manager the callbacks use
            // (access, content, whiteboard, annotation, database) is created above, before the SDK
            // exists.
            mXYSDK = new WinXYSDK.WinXYSDK(param, this, SdkLog.log);
            // Content support is switched off and audio loopback and dual stream are switched on.
            // setDualStreamSupport can change the dual stream choice later; the other two are only
            // set here.
            mXYSDK.setContentSupport(false);
            mXYSDK.setAudioLpbSupported(true);
            mXYSDK.setDualStreamSupport(true);
            if(winClientType == WinDeviceType.BRUCE)
            {
                // Only BRUCE gets an AE logging folder, and it is the fixed path passed here
                // rather than anything under appDataPath.
                mXYSDK.setAELoggingFolder("d:\\");
            }
            // Runs the BRUCE or desktop audio feature set once with the older alignment flag;
            // setDeviceConfig later applies the configured choice.
            setAudioFeatures(false);

            // The availability flag read here is used twice: it is passed to Startup and, at the
            // end of the constructor, decides the hardware codec framework.
            mNativeMedia = WinXYSDK.NativeMedia.GetInstance();
            bool intelMediaSDKAvailable = mNativeMedia.IsIntelMediaSDKAvailable();
            // Render pool sizes are 13 by default, 18 for BRUCE and 20 for APPSDK.
            int renderPoolSize = 13;
            if (winClientType == WinDeviceType.BRUCE)
            {
                renderPoolSize = 18;
            }
            else if (winClientType == WinDeviceType.APPSDK)
            {
                renderPoolSize = 20;
            }
            IconDataManaged bitmapData = null;
            // The mute icon bitmap is loaded only for PC_CLIENT. GetBitmapDataById fills width and
            // height through the ref arguments and returns the buffer that is released with
            // FreeHGlobal after Startup.
            if (winClientType == WinDeviceType.PC_CLIENT)
            {
                bitmapData = new IconDataManaged();
                bitmapData.data = ResourceHelper.GetBitmapDataById(ref bitmapData.width, ref bitmapData.height, "imgMicMuteOnVideo");
            }
            // The render pool size must be fixed before Startup, because the pool returned by
            // GetRenderPool below is created here and handed to the SDK as its layout resources.
            mNativeMedia.Startup(this, true, renderPoolSize, intelMediaSDKAvailable, bitmapData);
            // The icon bitmap is only read during Startup, so its unmanaged buffer is freed right
            // after; it stays null for every device type except PC_CLIENT.
            if (bitmapData != null && bitmapData.data != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(bitmapData.data);
            }

            if (winClientType == WinDeviceType.PC_CLIENT)
            {
                try
                {
                    // The label resource is read from the WPF application. A missing resource is
                    // logged rather than stopping construction.
                    mNativeMedia.SetLocalPreviewLabel(VideoCaptureOrdinalManaged.VIDEO_CAPTURE_ORDINAL_PEOPLE_CMAERA, System.Windows.Application.Current.FindResource("localPreviewLable") as String);
                }
                catch (Exception e)
                {
                    mLogger.Error(e.StackTrace);
                }
            }

            // The layout starts in active-speaker mode. Each resource carries only a view handle,
            // so if GetRenderPool returns 18 handles, 18 resources reach setLayoutConfig in pool
            // order.
            LayoutModeManaged mode = LayoutModeManaged.LAYOUT_MODE_ACTIVE_SPEAKER;
            IntPtr[] renderUIs = mNativeMedia.GetRenderPool();
            UILayoutResourceManaged[] resources = new UILayoutResourceManaged[renderUIs.Length];
            for (int i = 0; i < renderUIs.Length; ++i)
            {
                UILayoutResourceManaged p = new UILayoutResourceManaged();
                p.viewId = renderUIs[i];
                resources[i] = p;
            }
            mXYSDK.setLayoutConfig(mode, resources);

            // The extra stream renderer exists only for BRUCE devices.
            if(winClientType == WinDeviceType.BRUCE)
            {
                mXYSDK.setExStreamUIResource(mNativeMedia.GetExStreamRender());
            }

            // A null pool skips the encoder setup entirely, while a non-null pool is passed as it
            // is, even if empty.
            IntPtr[] vaPool = mNativeMedia.GetVAProcessorPool();
            // The VA processor pool is handed to the encoder only when native media returns one.
            if(vaPool != null)
            {
                mXYSDK.setVAProcessor4Encoder(vaPool);
            }

            // Intel hardware codecs are selected only when native media reports the Intel Media
            // SDK as present.
            if (intelMediaSDKAvailable)
            {
                mXYSDK.setHWCodecFramework(WinXYSDK.HWCodecFrameworkManaged.HW_CODEC_FRAMEWORK_INTEL_MSDK);
            }
        }

        ~NemoServiceImpl()
        {
        }

        #region INemoService


        /// <summary>
        /// The methods in this region forward to either the SDK (audio processing, dumps, mute,
        /// layout, roster, statistics) or native media (cameras, speakers, devices, video
        /// elements). Only SelectVideoInput keeps any state here.
        /// </summary>
        public void setAudioInputConfig(AudioInputIndexManaged index, AudioInputConfigManaged config)
        {
            mXYSDK.setAudioInputConfig(index, config);
        }

        /// <summary>
        /// Called once from the constructor with false and then on every setDeviceConfig. The flag
        /// only swaps 256 for 32768; the base value, 78 or 206, depends on whether the device is
        /// BRUCE.
        /// </summary>
        public void setAudioFeatures(bool enableAEStreamAliNew)
        {
            uint features = 0u;
            if(mWinDeviceType == WinDeviceType.BRUCE)
            {
                // Worked values: BRUCE gives 78|256|512 = 846, or 78|32768|512 = 33358 with the
                // flag; other devices give 206|256|512 = 974, or 33486 with the flag. Both calls
                // pass 1 as the first argument.
                features = (uint)(78 | (enableAEStreamAliNew ? 32768 : 256) | 512);
            }
            else
            {
                features = (uint)(206 | (enableAEStreamAliNew ? 32768 : 256) | 512);
            }
            // The first argument is always 1 and the third always 0 here; EnabelExternalMediaInput
            // is the only other caller of the SDK's setAudioFeatures and may pass 0 as the first
            // argument.
            mXYSDK.setAudioFeatures(1u, features, 0u);
        }

        /// <summary>
        /// Private; only setDeviceConfig calls it, and only on non-BRUCE devices, so BRUCE never
        /// changes its mic array mode through this path.
        /// </summary>
        private void enableBestMicSelect(bool isEnable)
        {
            mLogger.Info("---UI--- isEnable: " + isEnable);
            MicArrayProcessManaged mode = MicArrayProcessManaged.MIC_ARRAY_DISABLE;
            // -1 is passed as the parameter whether the mic array is enabled or disabled.
            int param = -1;
            if (isEnable)
            {
                mode = MicArrayProcessManaged.MIC_ARRAY_BESTMIC_DETECTION;
            }
            mXYSDK.setMicArrayProcess(mode, param);

        }
        /// <summary>
        /// The public form passes the caller's mode and parameter unchanged, unlike
        /// enableBestMicSelect, which always sends -1.
        /// </summary>
        public void setMicArrayProcess(MicArrayProcessManaged processingMode, int param)
        {
            mXYSDK.setMicArrayProcess(processingMode, param);
        }

        /// <summary>
        /// The range, step, default and auto-support values are written into the caller's ref
        /// variables; the returned bool is native media's result and is passed through unchanged.
        /// </summary>
        public bool  cameraControl_GetRange(VideoCaptureOrdinalManaged ordinal, CameraControlProperty  camCtrlProperty,
                            ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto)
        {
            return mNativeMedia.CameraControl_GetRange(ordinal, camCtrlProperty, ref minVal, ref maxVal, ref step, ref defaultVal, ref supportAuto);
        }

        public bool cameraControl_GetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty camCtrlProperty, ref int val, ref bool isAuto)
        {
            return mNativeMedia.CameraControl_GetValue(ordinal, camCtrlProperty, ref val, ref isAuto);
        }

        public bool cameraControl_SetValue(VideoCaptureOrdinalManaged ordinal, CameraControlProperty camCtrlProperty, int val, bool isAuto)
        {
            return mNativeMedia.CameraControl_SetValue(ordinal, camCtrlProperty, val, isAuto);
        }

        /// <summary>
        /// The DRC gain is forwarded unchanged; no range is checked here.
        /// </summary>
        public void setAudioInDRCParam(int gain)
        {
            mXYSDK.setAudioInDRCParam(gain);
        }

        /// <summary>
        /// Mirror and flip are separate flags, so both can be set together.
        /// CameraControl_GetFlipping reads the same pair back through ref arguments.
        /// </summary>
        public bool CameraControl_SetFlipping(VideoCaptureOrdinalManaged ordinal, bool bMirror, bool bFlip)
        {
            return mNativeMedia.CameraControl_SetFlipping(ordinal, bMirror, bFlip);
        }

        public bool CameraControl_GetFlipping(VideoCaptureOrdinalManaged ordinal, ref bool bMirror, ref bool bFlip)
        {
            return mNativeMedia.CameraControl_GetFlipping(ordinal, ref bMirror, ref bFlip);
        }

        /// <summary>
        /// Video proc-amp properties follow the same range, get and set pattern as the
        /// camera-control properties above, but with VideoProcAmpProperty as the key.
        /// </summary>
        public bool cameraVideoProcAmp_GetRange(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty,
                           ref int minVal, ref int maxVal, ref int step, ref int defaultVal, ref bool supportAuto)
        {
            return mNativeMedia.CameraVideoProcAmp_GetRange(ordinal, procAmpProperty, ref minVal, ref maxVal, ref step, 
                                                            ref defaultVal, ref supportAuto);
        }

        public bool cameraVideoProcAmp_GetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty, ref int val, ref bool isAuto)
        {
            return mNativeMedia.CameraVideoProcAmp_GetValue(ordinal, procAmpProperty, ref val, ref isAuto);
        }

        public bool cameraVideoProcAmp_SetValue(VideoCaptureOrdinalManaged ordinal, VideoProcAmpProperty procAmpProperty, int val, bool isAuto)
        {
            return mNativeMedia.CameraVideoProcAmp_SetValue(ordinal, procAmpProperty, val, isAuto);
        }

        /// <summary>
        /// The AE dumper calls go straight to the SDK; this class keeps no record of whether a
        /// dumper is enabled, so mark and disable are forwarded even without an earlier enable.
        /// </summary>
        public void enableAEDumper(string path, uint capacityInMB)
        {
            mXYSDK.enableAEDumper(path, capacityInMB);
        }

        public void disableAEDumper()
        {
            mXYSDK.disableAEDumper();
        }

        public void markAEDumper()
        {
            mXYSDK.markAEDumper();
        }

        /// <summary>
        /// The dump mask is forwarded unchanged and is separate from the mpDebugMask of 0 given to
        /// the SDK at construction.
        /// </summary>
        public void setMediaDumpMask(uint dumpMask)
        {
            mXYSDK.setMediaDumpMask(dumpMask);
        }

        /// <summary>
        /// Mutes or unmutes video sending for the given call index rather than mCallIndex. Unlike
        /// SetMicMute, it leaves the local preview icon alone.
        /// </summary>
        public void SetVideoMute(int callIndex, bool bMute)
        {
            mLogger.Info("---UI--- SetVideoMute bMute is : " + bMute);
            mXYSDK.mute(callIndex, MediaMuteTypeManaged.MEDIA_MUTE_TYPE_VIDEO_SEND, bMute);
        }

        /// <summary>
        /// Start and stop act on the given ordinal only; SelectVideoInput, not these calls, decides
        /// which ordinal feeds the people stream.
        /// </summary>
        public void StartCamera(VideoCaptureOrdinalManaged ordinal)
        {
            mNativeMedia.StartCamera(ordinal);
        }

        public void StopCamera(VideoCaptureOrdinalManaged ordinal)
        {
            mNativeMedia.StopCamera(ordinal);
        }

        public void SetLocalPreviewFlipping(VideoCaptureOrdinalManaged ordinal, bool flipping)
        {
            mNativeMedia.SetLocalPreviewFlipping(ordinal, flipping);
        }

        /// <summary>
        /// The content stream or any other stream type changes the native media selection but
        /// leaves mPeopleCameraOrdinal as it was.
        /// </summary>
        public void SelectVideoInput(VideoStreamTypeManaged streamType, VideoCaptureOrdinalManaged  videoInput)
        {
            mNativeMedia.SelectVideoInput(streamType, videoInput);
            // Only the people stream updates the stored ordinal that ChooseMediaDev compares
            // against.
            if(streamType == VideoStreamTypeManaged.VIDEO_STREAM_TYPE_PEOPLE)
            {
                mPeopleCameraOrdinal = videoInput;
            }
        }

        public void SetXYLinkVGA_DVIFormat(VideoCaptureOrdinalManaged videoInput, XYLinkVGAFormatManaged fmt)
        {
            mNativeMedia.SetXYLinkVGA_DVIFormat(videoInput, fmt);
        }

        
        /// <summary>
        /// Integer speaker volume and mute go to native media; the endpoint volume scaler below is
        /// a separate float control with its own getter and setter.
        /// </summary>
        public void SetSpeakerVolume(int volume)
        {
            mLogger.Debug("---UI--- SetSpeakerVolume value is : " + volume);
            mNativeMedia.SetSpeakerVolume(volume);
        }

        public void SetSpeakerMute(bool bMute)
        {
            mNativeMedia.SetSpeakerMute(bMute);
        }

        public void SetMicMute(int callIndex, bool bMute)
        {
            mLogger.Debug("---UI--- SetMicMute mute is : " + bMute);
            mXYSDK.mute(callIndex, MediaMuteTypeManaged.MEDIA_MUTE_TYPE_AUDIO_INPUT, bMute);
            // The preview icon always uses the built-in people camera ordinal, even if
            // SelectVideoInput has chosen another ordinal for the people stream.
            ShowLocalPreviewMuteIcon(VideoCaptureOrdinalManaged.VIDEO_CAPTURE_ORDINAL_PEOPLE_CMAERA, bMute);
        }

        public void ShowLocalPreviewMuteIcon(VideoCaptureOrdinalManaged ordinal, bool bShowMuteIcon)
        {
            mNativeMedia.ShowLocalPreviewMuteIcon(ordinal, bShowMuteIcon);
        }

        /// <summary>
        /// The position string is forwarded unchanged; setDeviceConfig calls this only when
        /// audio_spkpos is not an empty string.
        /// </summary>
        public void SetAudioSpeakerPosition(string position)
        {
            mLogger.Debug("---UI--- SetAudioSpeakerPosition position is : " + position);
            mNativeMedia.SetAudioSpeakerPosition(position);
        }

        public float GetSpeakerEndpointVolumeScaler()
        {
            return mNativeMedia.GetSpeakerEndpointVolumeScaler();
        }

        public void SetSpeakerEndpointVolumeScaler(float level)
        {
            mNativeMedia.SetSpeakerEndpointVolumeScaler(level);
        }

        public int GetSpeakerVolume()
        {
            return mNativeMedia.GetSpeakerVolume();
        }

        /// <summary>
        /// The device list comes straight from native media for the requested device type; nothing
        /// is cached or filtered here.
        /// </summary>
        public MediaDevInfoManaged[] GetMediaDevList(MediaDevTypeManaged t)
        {
            return mNativeMedia.GetDevList(t);
        }

        public DisplayDevInfoManaged[] GetDisplayDevList()
        {
            // The same list is returned on every device type; only the SDK screen-count config
            // differs between BRUCE and the others.
            DisplayDevInfoManaged[] devInfoList = mNativeMedia.GetDisplayDevList();
            // On BRUCE, the screen count sent to the SDK is capped at 2: three monitors send 2,
            // one sends 1. The full list is still returned to the caller.
            if(mLocalCallUrlType == "BRUCE" && devInfoList != null)
            {
                ScreenCountCofig screenCountCofig = new ScreenCountCofig();
                screenCountCofig.screenNum = devInfoList.Length > 2? 2:devInfoList.Length;
                string screenCountJson = JsonUtil.toJson(screenCountCofig);
                mLogger.Info("GetDisplayDevList: " + devInfoList.Length + ", screenCountJson: " + screenCountJson);
                mXYSDK.setConfig(screenCountJson);
            }
            return devInfoList;
        }

        public void SetPairDeviceUri(string uri)
        {
            if(uri != null)
            {
                // The uri is inserted as is, without JSON escaping. A null uri sends nothing.
                mXYSDK.setConfig("{\"deviceParingId\":\"" + uri + "\"}");
            }
        }

        public void SetJsonConfig(string json)
        {
            // Null or empty JSON is ignored rather than passed to the SDK.
            if(json != null && json.Length > 0)
            {
                mLogger.Info("SetJsonConfig: " + json);
                mXYSDK.setConfig(json);
            }
        }

        public void ChooseMediaDev(ChooseDevParamManaged chooseDevParams)
        {
            mLogger.Debug("---UI--- chooseDevParams devType: " + chooseDevParams.devType + ", symbolicLink: " + chooseDevParams.symbolicLink);
            // Native media switches device first, for every device type; the provision step below
            // runs only afterwards and only for the people camera.
            mNativeMedia.ChooseDev(chooseDevParams);
            // Provision is updated only when the chosen device is a video capture device for the
            // ordinal currently selected as the people camera. Other cameras never change the
            // capture limits.
            if (chooseDevParams.devType == MediaDevTypeManaged.MEDIA_DEVICE_TYPE_VIDEOCAPTURE
                && chooseDevParams.vidCapOrdinal == mPeopleCameraOrdinal)
            {
                // The provision comes from RestAPI, and its capture fields are changed before
                // updateConfig serialises RestAPI's provision for the SDK.
                Provision provision = restGetProvision();
                VideoCaptureCapabilityManaged cap = mNativeMedia.GetMaxCameraCapability(chooseDevParams.vidCapOrdinal);
                // If the camera reports no capability, the provision is left unchanged and no
                // config is pushed.
                if (cap != null)
                {
                    provision.maxFrameRatePvtxCapture = 60;
                    // Resolution is stored as "width_height"; for example, a 1920x1080 camera
                    // gives "1920_1080". The frame rate is fixed at 60 whatever the camera
                    // reports.
                    provision.maxResolutionPvtxCapture = cap.width.ToString() + "_" + cap.height.ToString();
                    // The changed provision only reaches the SDK through updateConfig.
                    updateConfig();
                }
            }
        }

        /// <summary>
        /// Returns a WPF element for a remote video source; the three methods below do the same for
        /// a local camera, the media file and the extra stream, whose renderer the constructor sets
        /// up only on BRUCE.
        /// </summary>
        public System.Windows.FrameworkElement getVideoElement(string videoSourceId)
        {
            return mNativeMedia.GetVideoElement(videoSourceId);
        }

        public FrameworkElement getVideoElement4Camera(VideoCaptureOrdinalManaged  ordinal)
        {
            return mNativeMedia.GetVideoElement4Camera(ordinal);
        }

        public FrameworkElement getVideoElement4MediaFile()
        {
            return mNativeMedia.GetVideoElement4MediaFile();
        }

        public FrameworkElement getVideoElement4ExStream()
        {
            return mNativeMedia.GetVideoElement4ExStream();
        }

        /// <summary>
        /// Forwarded to native media only; the SDK is not told here.
        /// </summary>
        public void EnableMicStatusEstimate(bool enable)
        {
            mNativeMedia.EnableMicStatusEstimate(enable);
        }

        /// <summary>
        /// The bool is native media's result for switching the default playback device to the given
        /// symbolic link.
        /// </summary>
        public bool SetDefaultAudioPlaybackDevice(string symbolicLink)
        {
            return mNativeMedia.SetDefaultAudioPlaybackDevice(symbolicLink);
        }

        /// <summary>
        /// Layout and roster requests go straight to the SDK. requestRoster passes a start index
        /// and a length, and subscribeRoster turns the list into an array first.
        /// </summary>
        public void setLayoutForceTarget(uint partId)
        {
            mXYSDK.setLayoutForceTarget(partId);
        }
        public void toggleCustomLayout(bool enabled, bool needRoster)
        {
            mXYSDK.toggleCustomLayout(enabled, needRoster);
        }
        public void customLayout(CustomLayoutInfoManaged layoutInfo)
        {
            mXYSDK.customLayout(layoutInfo);
        }
        public void requestRoster(int startIndex, int length)
        {
            mXYSDK.requestRoster(startIndex, length);
        }
        public void subscribeRoster(List<string> devices)
        {
            // A null list throws here before reaching the SDK.
            mXYSDK.subscribeRoster(devices.ToArray());
        }
        /// <summary>
        /// The caller supplies the statistics object handed to the SDK; getStatisticsInfo below
        /// instead parses a JSON string returned by the SDK.
        /// </summary>
        public void getStatistics(XYSDKStatisticsManaged sta)
        {
            mXYSDK.getStatistics(sta);
        }
        public StatisticsInfo getStatisticsInfo()
        {
            StatisticsInfo statInfo = null;
            String json = mXYSDK.getStatisticsInfo();
            if(json != null && json.Length > 0)
            {
                // An empty or null statistics string returns null instead of an object.
                statInfo = (StatisticsInfo)JsonUtil.toObject(json, typeof(StatisticsInfo));
            }
            return statInfo;
        }

        public void saveDump()
        {
            mXYSDK.saveDump();
        }

        #endregion

        #region RESTAPI
        /// <summary>
        /// Anonymous login takes only a display name, and anonymous call info takes a share code;
        /// both are forwarded to RestAPI as they are.
        /// </summary>
        public void restAnonymousLogin(string displayName)
        {
            mRestAPI.anonymousLogin(displayName);
        }
        public void restAnonymousCallInfo(string shareCode)
        {
            mRestAPI.anonymousCallInfo(shareCode);
        }
        /// <summary>
        /// The push connection is closed before the anonymous session is logged out.
        /// </summary>
        public void restAnonymousLogout()
        {
            mAccessMgr.disconnect();
            mRestAPI.anonymousLogout();
        }
        /// <summary>
        /// User and password go straight to RestAPI; this class keeps neither value.
        /// </summary>
        public void restLogin(string user, string password)
        {
            mRestAPI.Login(user, password);
        }
        public void restNemoRoomlogin(string sn, string model)
        {
            mRestAPI.NemoRoomlogin(sn, model);
            // The log uploader records the model as its device type after the login request is
            // sent.
            mLogMgr.mDeviceType = model;
        }
        /// <summary>
        /// Only the machine code is sent in the touch login request; the model is stored only on
        /// the log uploader.
        /// </summary>
        public void restNemoRoomTouchlogin(string machineCode, string model)
        {
            mRestAPI.NemoRoomTouchlogin(machineCode);
            mLogMgr.mDeviceType = model;
        }

        /// <summary>
        /// Machine code and activation code go to RestAPI as they are, with no local state changed.
        /// </summary>
        public void restNemoRoomTouchLicenseActive(String machineCode, String activationCode)
        {
            mRestAPI.NemoRoomTouchLicenseActive(machineCode, activationCode);
        }

        public void restNemoRoomlogout(string sn)
        {
        }
        /// <summary>
        /// Logout is sent first, then the access, whiteboard and annotation connections are closed.
        /// </summary>
        public void restLogout(string user)
        {
            mRestAPI.Logout(user);
            mAccessMgr.disconnect();
            mWhiteboardMgr.disconnect();
            mAnnotationMgr.disconnect();
        }

        /// <summary>
        /// Example: a config with only RemoteSDKConfig set pushes the provision once, applies
        /// best-mic selection on non-BRUCE devices and reapplies the audio features; a config whose
        /// strings are all empty still runs the last two steps.
        /// </summary>
        public void setDeviceConfig(DeviceConfigs deviceConfigs)
        {
            bool reconfig = false;
            // Empty strings mean "not configured". Media config that fails to parse (null) neither
            // changes the provision nor forces a reconfigure.
            if (deviceConfigs.config.mediaConfig != string.Empty)
            {
                MediaConfigs mediaConfig = (MediaConfigs)JsonUtil.toObject(deviceConfigs.config.mediaConfig, typeof(MediaConfigs));
                if (mediaConfig != null)
                {
                    reconfig = true;
                    // All five media values, receive and transmit frame rates, resolutions and
                    // encoder groups, are copied into RestAPI's provision in one call.
                    mRestAPI.setProvisionMediaConfig(mediaConfig.pvrxFrameRate, mediaConfig.pvtxFrameRate, mediaConfig.pvrxResolution, 
                                                     mediaConfig.pvtxResolution, mediaConfig.pvtxEncoderGroups);
                }
            }

            if(deviceConfigs.config.RemoteSDKConfig != string.Empty)
            {
                reconfig = true;
                mRestAPI.setProvisionRemoteSDKConfig(deviceConfigs.config.RemoteSDKConfig);
            }

            // One updateConfig covers both media and remote SDK changes, so the provision is
            // pushed at most once per call.
            if (reconfig)
                updateConfig();

            // An empty speaker position leaves the current position unchanged; any other value
            // goes through SetAudioSpeakerPosition, which also logs it.
            if (deviceConfigs.config.audio_spkpos != string.Empty)
                SetAudioSpeakerPosition(deviceConfigs.config.audio_spkpos);
            // Best-mic selection is applied on every non-BRUCE device, including when the flag is
            // false, which disables the mic array.
            if (mLocalCallUrlType != "BRUCE")
            {
                enableBestMicSelect(deviceConfigs.config.audio_bestmicselect);
            }
            
            // This runs on every call, so the configured alignment flag replaces the one set in
            // the constructor.
            setAudioFeatures(deviceConfigs.config.enableAEStreamAliNew);
        }

        /// <summary>
        /// Unlike restSetDisplayName, this changes the provision through setDisplayName and then
        /// pushes it to the SDK; restSetDisplayName calls RestAPI's SetDisplayName and pushes
        /// nothing.
        /// </summary>
        public void setDisplayName(string name)
        {
            mRestAPI.setDisplayName(name);
            updateConfig();
        }
        /// <summary>
        /// The SOCKS proxy settings become part of the provision and are pushed at once;
        /// validateSocksProxy checks a proxy without storing it.
        /// </summary>
        public void setSOCKS5ProxyParm(string ip, int port, string username, string pwd)
        {
            mRestAPI.setSOCKSProxyParam(ip, port, username, pwd);
            updateConfig();
        }
        public void enableFecc(bool enabled)
        {
            // FECC orientation is 22 when enabled and 0 when disabled; either way, the full
            // provision is pushed again.
            if (enabled)
            {
                mRestAPI.setFeccOri(22);
            }
            else
            {
                mRestAPI.setFeccOri(0);
            }
            updateConfig();
        }
        /// <summary>
        /// Pushes the whole provision JSON held by RestAPI to the SDK. Every provision setter in
        /// this class must be followed by this call to take effect.
        /// </summary>
        public void updateConfig()
        {
            mXYSDK.setConfig(mRestAPI.getProvisionConfigJson());
        }
        #endregion
        #region SDKCallbacks
        /// <summary>
        /// The orientation value is passed to the SDK unchanged.
        /// </summary>
        public void orientationChanged(int orientation)
        {
            mXYSDK.orientationChanged(orientation);
        }

        public void startCall(MakeCallInfo info)
        {
            // The new call index is stored here and stamped into the request, so later calls
            // through this service refer to the same call; onCallStateUpdated overwrites it when
            // the SDK reports CALLING.
            mCallIndex = mXYSDK.generateCallIndex();
            info.call_index = mCallIndex;
            // Local type is "BRUCE" for BRUCE devices and "DESK" for all others, fixed in the
            // constructor.
            info.local_type = mLocalCallUrlType;
            mXYSDK.startCall(JsonUtil.toJson(info));
        }

        /// <summary>
        /// Unlike startCall, no call index or local type is stamped here; the accept info is
        /// serialised exactly as the caller filled it.
        /// </summary>
        public void acceptCall(AcceptCallInfo info)
        {
            mXYSDK.acceptCall(JsonUtil.toJson(info));
        }

        /// <summary>
        /// Adding and cancelling a callee both send the serialised info to the SDK and keep nothing
        /// here.
        /// </summary>
        public void addOtherCallee(AddOtherCalleeInfo info)
        {
            mXYSDK.addOtherCallee(JsonUtil.toJson(info));
        }

        public void cancelAddCallee(CancelAddCallee info)
        {
            mXYSDK.cancelAddCallee(JsonUtil.toJson(info));
        }
        
        /// <summary>
        /// Ends the call with the given index and reason; mCallIndex is left as it is.
        /// </summary>
        public void hangup(int callIndex, string reason)
        {
            mXYSDK.endCall(callIndex, reason);
        }

        /// <summary>
        /// The call mode enum is cast to its integer value for the SDK.
        /// </summary>
        public void changeCallMode(int callIndex, CallModeManaged callMode)
        {
            mXYSDK.changeCallMode(callIndex, (int)callMode);
        }

        public void setForcedFocus(int callIndex, bool isFocus)
        {
            mXYSDK.setForcedFocus(callIndex, isFocus);
        }

        /// <summary>
        /// Recording start takes the remote URI and a local flag; stop takes only the index and
        /// URI.
        /// </summary>
        public void requestStartRecording(int  callIndex, string remoteUri, bool isLocal)
        {
            mXYSDK.requestStartRecording(callIndex, remoteUri, isLocal);
        }

        public void requestStopRecording(int callIndex, string remoteUri)
        {
            mXYSDK.requestStopRecording(callIndex, remoteUri);
        }

        public void dualStreamStart(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type)
        {
            // Loopback audio becomes the content source only for a locally handled stream of type
            // NONE on non-BRUCE devices.
            if(mode == DualStreamModeManaged.DUALSTREAM_MODE_LOCALHANDLE
                && type == DualStreamTypeManaged.DUALSTREAM_TYPE_NONE
                && mWinDeviceType != WinDeviceType.BRUCE)
            {
               mNativeMedia.SetLoopbackCaptureAsContent(true);
            }
            mXYSDK.dualStreamStart(callIndex, mode, type);
        }

        public void dualStreamStop(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type)
        {
            // Stop always turns loopback content off after the SDK stops, whatever the mode, type
            // or device.
            mXYSDK.dualStreamStop(callIndex, mode, type);
            mNativeMedia.SetLoopbackCaptureAsContent(false);
        }

        /// <summary>
        /// Overrides the dual stream support the constructor turned on.
        /// </summary>
        public void setDualStreamSupport(bool dualStreamSupport)
        {
            mXYSDK.setDualStreamSupport(dualStreamSupport);
        }

        /// <summary>
        /// The DTMF content and peer URI go to the SDK for the given call.
        /// </summary>
        public void dialDtmf(int callIndex, string peerUri, string content)
        {
            mXYSDK.dialDtmf(callIndex, peerUri, content);
        }

        /// <summary>
        /// Screen capture runs only in native media; the monitor, app-window and rectangle
        /// selections below tell it what to capture.
        /// </summary>
        public void startScreenCapture()
        {
            mNativeMedia.StartScreenCapture();
        }

        public void stopScreenCapture()
        {
            mNativeMedia.StopScreenCapture();
        }

        public MonitorInfoManaged[] getMonitorList()
        {
            return mNativeMedia.GetMonitorList();
        }
        public void selectMonitorToShare(string monitorName)
        {
            mNativeMedia.SelectMonitorToShare(monitorName);
        }
        public AppInfoManaged[] GetTopLevelAppList()
        {
            return mNativeMedia.GetTopLevelAppList();
        }
        /// <summary>
        /// Returns native media's result for selecting the window handle.
        /// </summary>
        public bool SelectAppWindowToShare(IntPtr hAppMain)
        {
            return mNativeMedia.SelectAppWindowToShare(hAppMain);
        }
        public void startWhiteboard(int callIndex, string data)
        {
            // The flag is set before the SDK start, so the state callback this start triggers sees
            // it as opened by this side.
            mWhiteboardOpenBySelf = true;
            mXYSDK.whiteboardStart(callIndex, data);
        }
        public void stopWhiteboard(int callIndex)
        {
            // Order: the SDK stops first, then the whiteboard connection closes, then the flag is
            // cleared.
            mXYSDK.whiteboardStop(callIndex);
            mWhiteboardMgr.disconnect();
            mWhiteboardOpenBySelf = false;
        }
        /// <summary>
        /// No self-opened flag is kept for annotation; updateAnnotation takes that flag from its
        /// caller instead.
        /// </summary>
        public void startAnnotation(int callIndex)
        {
            mXYSDK.annotationStart(callIndex);
        }
        public void stopAnnotation(int callIndex)
        {
            // Same order as stopWhiteboard: the SDK stops before the annotation connection is
            // closed.
            mXYSDK.annotationStop(callIndex);
            mAnnotationMgr.disconnect();
        }
        /// <summary>
        /// Asks the SDK to validate a proxy without storing it in the provision.
        /// </summary>
        public void validateSocksProxy(string  ip, int  port, string username, string password)
        {
            mXYSDK.validateSocksProxy(ip, port, username, password);
        }

        /// <summary>
        /// The extra stream manager is started with an IP and port; stopActiveExStream and
        /// stopExStreamManager are separate calls to the SDK.
        /// </summary>
        public void startExStreamManager(string ip, int port)
        {
            mXYSDK.startExStreamManager(ip, port);
        }

        public void stopExStreamManager()
        {
            mXYSDK.stopExStreamManager();
        }

        public void stopActiveExStream()
        {
            mXYSDK.stopActiveExStream();
        }
        #endregion

        #region RestAPICallBack
        ////////////////////////////////////////////////////////////////////
        //////////////////	REST API		////////////////////////////
        ////////////////////////////////////////////////////////////////////

        public void restGetIncomingCallUrlInfo(string callUrl, bool isConfReplace)
        {
            // Each method in this region forwards to RestAPI and returns void, except
            // restGetNemoRoomLiveUrl; RestAPI was built with the UI observer.
            mRestAPI.getIncomingCallUrlInfo(callUrl, isConfReplace);
        }

        public void restGetCallUrlInfo(string number)
        {
            mRestAPI.getCallUrlInfo(number);
        }
        public void restGetCloudMeetingConfig(string number)
        {
            mRestAPI.getCloudMeetingConfig(number);
        }

        public void restGetUserIdCallUrlInfo(string userId)
        {
            mRestAPI.getUserIdCallUrlInfo(userId);
        }

        public void restSDKGetCallUrlInfo(string number)
        {
            mRestAPI.sdkGetCallUrlInfo(number);
        }

        public void restValidateCalleePassword(string number, string password)
        {
            mRestAPI.validateCalleePassword(number, password);
        }

        public void restGetEnterpriseContacts()
        {
            mRestAPI.getEnterpriseContacts();
        }

        public void restSetDeviceConfig(string configJson)
        {
            mRestAPI.updateDeviceConfigToServer(configJson);
        }
        public void restCheckRecordAuth(string conferenceNo)
        {
            mRestAPI.checkRecordAuth(conferenceNo);
        }
        public void restCheckChargeStorage(string recordingUrl)
        {
            mRestAPI.checkChargeStorage(recordingUrl);
        }
        public void restSetDisplayName(string name)
        {
            mRestAPI.SetDisplayName(name);
        }

        public void restHandsup(string conferenceNo)
        {
            mRestAPI.handsUp(conferenceNo);
        }

        public void restHandsdown(string conferenceNo)
        {
            mRestAPI.handsDown(conferenceNo);
        }

        public void restEndSpeaking(string conferenceNo)
        {
            mRestAPI.endSpeaking(conferenceNo);
        }


        /// <summary>
        /// Old password, new password, phone and verification code are forwarded together to
        /// RestAPI's changePassword.
        /// </summary>
        public void restModifyPassword(string password, string newPassword, string phone, string verficationCode)
        {
            mRestAPI.changePassword(password, newPassword, phone, verficationCode);
        }

        public void restVerficationCode(string cellphone, bool isRegister)
        {
            mRestAPI.getVerficationCode(cellphone, isRegister);
        }
        public void restVerifyVerficationCode(string cellphone, string vertificationCode)
        {
            mRestAPI.vertifyVerficationCode(cellphone, vertificationCode);
        }
        public void restRegisterAccountCode(string cellphone, string displayName, string password, string email, string vertificationCode)
        {
            mRestAPI.registerAccount(cellphone, displayName, password, email, vertificationCode);
        }
        public void restBindEmail(string email)
        {
            mRestAPI.bindEmail(email);
        }

        public void restCheckRegisterFormat(int type, string validateStr)
        {
            mRestAPI.checkRegisterFormat(type, validateStr);
        }

        public void restModifyCloudMeeting(CloudMeetingRoom meeting)
        {
            mRestAPI.modifyCloudMeeting(meeting);
        }

        public void restCheckWssTime()
        {
            mRestAPI.checkWssTime();
        }

        /// <summary>
        /// The comment text is passed with a fixed false second argument that callers can't change.
        /// </summary>
        public void restUploadLog(string comments)
        {
            mLogMgr.uploadLog(comments, false);
        }
        /// <summary>
        /// The audio enhancement upload goes through the log uploader, not RestAPI.
        /// </summary>
        public void restUploadAudioEnhancement(string path, string comment)
        {
            mLogMgr.uploadAudioEnhancement(path, comment);
        }
        /// <summary>
        /// Only RestAPI gets the new address; the stored address changes only through
        /// dbUpdateServerAddress.
        /// </summary>
        public void setServerAddress(string address)
        {
            mRestAPI.setServerAddress(address);
        }
        public void setCustomerKey(string customerKey)
        {
            // The customer key is held both by RestAPI and in the GlobalDefs static.
            mRestAPI.setCustomerKey(customerKey);
            GlobalDefs.mCustomerKey = customerKey;
        }

        public void restGetLatestVersion(string platform)
        {
            mRestAPI.getLatestVersion(platform);
        }

        public void restGetCustomConfig()
        {
            mRestAPI.getCustomConfig();
        }

        public void RestSetCallHistory2Server(CallHistory callHistory)
        {
            mRestAPI.SetCallHistory2Server(callHistory);
        }

        /// <summary>
        /// The only REST method here that returns a value; the URL comes straight from RestAPI.
        /// </summary>
        public string restGetNemoRoomLiveUrl()
        {
            return mRestAPI.getNemoRoomLiveUrl();
        }

        #endregion
        #region DBCallbacks
        /// <summary>
        /// Thin wrappers over IDatabaseMgr. On APPSDK this is FakeDatabase, so stored values depend
        /// on the device type chosen at construction.
        /// </summary>
        public string dbGetServerAddress()
        {
            return mDbMgr.getServerAddress();
        }
        public void dbUpdateServerAddress(string address)
        {
            // The database call's second argument is always false here; dbUpdateProxyInfo,
            // dbUpdateAutoRecallInfo and dbUpdateServerRouteInfo do the same.
            mDbMgr.updateServerAddress(address, false);
        }

        public DBNemoRoomConfig dbGetNemoRoomConfig()
        {
            return mDbMgr.getNemoRoomConfig();
        }

        /// <summary>
        /// waitDone defaults to false and is forwarded as it is.
        /// </summary>
        public void dbUpdateNemoRoomConfig(DBNemoRoomConfig config, bool waitDone = false)
        {
            mDbMgr.updateNemoRoomConfig(config, waitDone);
        }

        public string dbGetCustomerConfig()
        {
            return mDbMgr.getCustomerConfig();
        }

        public void dbUpdateCustomerConfig(DBCustomerInfo info)
        {
            mDbMgr.updateCustomerConfig(info);
        }

        public void dbClearCameraPreset()
        {
            mDbMgr.clearCameraPreset();
        }

        /// <summary>
        /// index defaults to -1 and is forwarded unchanged together with the location.
        /// </summary>
        public void dbDelCameraPreSet(string location, int index = -1)
        {
            mDbMgr.delCameraPreSet(location, index);
        }

        public void dbUpdateCameraPreset(string location, int index, DBCameraPresetInfo config)
        {
            mDbMgr.updateCameraPreset(location, index, config);
        }

        public Dictionary<string, Dictionary<int, DBCameraPresetInfo>> dbGetCameraPresetDict()
        {
            return mDbMgr.getCameraPresetDict();
        }

        public void dbClearAllCameraSetting()
        {
            mDbMgr.clearAllCameraSetting();
        }

        public void dbDelCameraSetting(string KeyId)
        {
            mDbMgr.delCameraSetting(KeyId);
        }

        public void dbUpdateCameraSetting(DBCameraParamSettingInfo config)
        {
            mDbMgr.updateCameraSetting(config);
        }

        public List<DBCameraParamSettingInfo> dbGetAllCameraSetting()
        {
            return mDbMgr.getAllCameraSetting();
        }

        public void dbClearCameraAutoSwitchConfig()
        {
            mDbMgr.clearCameraAutoSwitchConfig();
        }

        public void dbDelCameraAutoSwitch(string location, int micChannel)
        {
            mDbMgr.delCameraAutoSwitch(location, micChannel);
        }

        public void dbUpdateCameraAutoSwitch(string location, int micChannel, DBCameraAutoSwitchInfo info)
        {
            mDbMgr.updateCameraAutoSwitch(location, micChannel, info);
        }

        public Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> dbGetCameraAutoSwitchDict()
        {
            return mDbMgr.getCameraAutoSwitchDict();
        }

        /// <summary>
        /// Returns nothing to the caller, like dbGetLoginUser, dbGetScheduleInfoList and
        /// dbGetCallRecordInfoList.
        /// </summary>
        public void dbGetLoginUserList()
        {
            mDbMgr.getLoginUserList();
        }


        public void dbUpdateLoginUser(DBLoginUserInfo userInfo)
        {
            mDbMgr.updateLoginUser(userInfo);
        }

        public void dbDeleteLoginUser(string userID)
        {
            mDbMgr.deleteLoginUser(userID);
        }

        public void dbClearAllLoginUser()
        {
            mDbMgr.clearAllLoginUser();
        }

        public void dbGetLoginUser(string userID)
        {
            mDbMgr.getLoginUser(userID);
        }


        public void dbGetScheduleInfoList(string yearWeek)
        {
            mDbMgr.getScheduleInfoList(yearWeek);
        }
        public bool dbHasScheduleById(string id)
        {
            return mDbMgr.hasScheduleById(id);
        }

        public void dbUpdateScheduleInfo(DBScheduleInfo info)
        {
            mDbMgr.updateScheduleInfo(info);
        }

        public void dbDeleteScheduleInfo(string id)
        {
            mDbMgr.deleteScheduleInfo(id);
        }

        public void dbGetCallRecordInfoList(string userID)
        {
            mDbMgr.getCallRecordInfoList(userID);
        }

        public void dbUpdateCallRecordInfo(DBCallRecordInfo callInfo)
        {
            mDbMgr.updateCallRecordInfo(callInfo);
        }

        public void dbDeleteCallRecordInfo(string recordID)
        {
            mDbMgr.deleteCallRecordInfo(recordID);
        }

        public void dbClearCallRecordInfoByUser(string userID)
        {
            mDbMgr.clearCallRecordInfoByUser(userID);
        }

        public void dbClearAllCallRecordInfo(bool waitDone = false)
        {
            mDbMgr.clearAllCallRecordInfo(waitDone);
        }

        public void dbUpdateAppSettings(DBAppSettingsInfo appSettingsInfo)
        {
            mDbMgr.updateAppSettingsInfo(appSettingsInfo);
        }

        public DBAppSettingsInfo dbGetAppSettings(string userID)
        {
            return mDbMgr.getAppSettingsInfo(userID);
        }


        public void dbUpdateContactsVersion(EnterpriseContactVersion info)
        {
            mDbMgr.updateContactsVersion(info);
        }

        public void dbUpdateEntContactInfo(DBEnterpriseContactInfo info)
        {
            mDbMgr.updateEntConInfo(info);
        }

        /// <summary>
        /// The same updateEntConInfo name is used for a single contact and for a list; the overload
        /// is chosen by argument type.
        /// </summary>
        public void dbUpdateEntContactInfoWitchList(List<DBEnterpriseContactInfo> contactList)
        {
            mDbMgr.updateEntConInfo(contactList);
        }

        public List<DBEnterpriseContactInfo> dbGetEntContactInfo(string deviceType)
        {
            return mDbMgr.getEntConInfo(deviceType);
        }

        public Dictionary<string, List<DBEnterpriseContactInfo>> dbGetEntContactInfoWithTypes(string[] deviceTypes)
        {
            return mDbMgr.getEntConInfo(deviceTypes);
        }

        public void dbClearEntContactInfo()
        {
            mDbMgr.clearAllEntConInfo();
        }

        public void dbDeleteEntContactInfo(string Id)
        {
            mDbMgr.deleteEntConInfo(Id);
        }

        /// <summary>
        /// The list form calls the deleteEntConInfo overload that takes a list of ids.
        /// </summary>
        public void dbDeleteEntContactInfoWithIds(List<string> Ids)
        {
            mDbMgr.deleteEntConInfo(Ids);
        }

        public string dbGetProxyInfo()
        {
            return mDbMgr.getProxyInfo();
        }

        public void dbUpdateProxyInfo(string proxyInfo)
        {
            mDbMgr.updateProxyInfo(proxyInfo, false);
        }

        public List<string> dbGetEntGroupConInfo(string groupId)
        {
            return mDbMgr.getEntGroupConInfo(groupId);
        }

        public void dbUpdateEntGroupConInfo(string groupId, List<string> userIds)
        {
            mDbMgr.updateEntGroupConInfo(groupId, userIds);
        }

        public void dbDeleteEntGroupConInfo(string groupId, List<string> userIds)
        {
            mDbMgr.deleteEntGroupConInfo(groupId, userIds);
        }

        public void dbClearAllEntGroupConInfo()
        {
            mDbMgr.clearAllEntGroupConInfo();
        }

        public void dbUpdateAutoRecallInfo(DBAutoRecallInfo info)
        {
            mDbMgr.updateAutoRecallInfo(info, false);
        }

        public DBAutoRecallInfo dbGetAutoRecallInfo()
        {
            return mDbMgr.getAutoRecallInfo();
        }

        public void dbUpdateServerRouteInfo(DBServerRouteConfig info)
        {
            mDbMgr.updateServerRouteInfo(info, false);
        }

        public DBServerRouteConfig dbGetServerRouteInfo()
        {
            return mDbMgr.getServerRouteInfo();
        }

        #endregion
        /// <summary>
        /// Shutdown order: network clients and log, then database and HTTP, then native media
        /// before the SDK, and the whiteboard and annotation managers last.
        /// </summary>
        public void shutdown()
        {
            mAccessMgr.shutdown();

            mContentReceiver.shutdown();

            mLogMgr.shutdown();

            mDbMgr.shutdown();
            // HttpConnector is called as a static type, so this shutdown is not tied to this
            // instance.
            HttpConnector.shutdown();

            // Native media is shut down before the SDK, even though the SDK was created first in
            // the constructor.
            mNativeMedia.Shutdown();

            mXYSDK.shutdown();

            mWhiteboardMgr.shutdown();
            mAnnotationMgr.shutdown();
        }


        #region SDK API
        /// <summary>
        /// SDK login and logout forward to RestAPI's sdk methods, separate from the regular user
        /// login above.
        /// </summary>
        public void restSDKLogin(string extId, string username, string password)
        {
            mRestAPI.sdkLogin(extId, username, password);
        }

        public void restSDKLogout()
        {
            mRestAPI.sdkLogout();
        }

        public void restSDKGetUser(string extId, string displayName, string extUserId)
        {
            mRestAPI.sdkGetUser(extId, displayName, extUserId);
        }

        public void restSDKGetConference(string extId, SDKConferenceRequest request)
        {
            mRestAPI.sdkGetConference(extId, request);
        }

        /// <summary>
        /// Selects the region to share by rectangle, an alternative to choosing a monitor by name.
        /// </summary>
        public void setSeleteScreenRect(System.Drawing.Rectangle rect)
        {
            mNativeMedia.SelectMonitorByRect(rect);
        }

        #endregion

        #region Called by others
        /// <summary>
        /// Also used internally by ChooseMediaDev to update the capture limits.
        /// </summary>
        public Provision restGetProvision()
        {
            return mRestAPI.getProvision();
        }

        /// <summary>
        /// Far-end camera commands go to the SDK with participant id and angle; enableFecc
        /// separately changes the provision.
        /// </summary>
        public void farEndHardwareControl(int participantId, FECCCommandMananged command, int angle)
        {
            mXYSDK.farEndHardwareControl(participantId, command, angle);
        }

        /// <summary>
        /// The media-file calls only forward to the SDK; native media rendering starts in
        /// onMediaFileEvent when the SDK reports OPENED.
        /// </summary>
        public void mediaFilePrepare(string fileName, float volume)
        {
            mXYSDK.mediaFilePrepare(fileName, volume);
        }
        public void mediaFileStart()
        {
            mXYSDK.mediaFileStart();
        }
        public void mediaFilePause()
        {
            mXYSDK.mediaFilePause();
        }
        public void mediaFileStop()
        {
            mXYSDK.mediaFileStop();
        }
        public void mediaFileSeek(long postion)
        {
            mXYSDK.mediaFileSeek(postion);
        }
        public void mediaFileAdjustVolume(float volume)
        {
            mXYSDK.mediaFileAdjustVolume(volume);
        }
        public void mediaFileRelease()
        {
            mXYSDK.mediaFileRelease();
        }
        public void setMediaFileShareOnlyMode()
        {
            mXYSDK.setMediaFileShareOnlyMode();
        }

        public MediaFileInfoManaged getMediaFileType(string fileName)
        {
            // The SDK fills in the info object that this method creates.
            MediaFileInfoManaged info = new MediaFileInfoManaged();
            mXYSDK.getMediaFileType(fileName, info);
            return info;
        }

        /// <summary>
        /// One proxy is applied to the access, HTTP, whiteboard and annotation connections;
        /// RestAPI's media proxy is set separately in setMediaProxy.
        /// </summary>
        public void setWebProxy(string host, int port, int recvBufferSize = 1024)
        {
            // recvBufferSize defaults to 1024 and is not passed to HttpConnector, which takes only
            // host and port.
            mLogger.Info("setWebProxy host " + host + " port " + port + " recvBuffSize " + recvBufferSize);
            mAccessMgr.setWebProxy(host, port, recvBufferSize);
            HttpConnector.SetProxy(host, port);
            mWhiteboardMgr.setWebProxy(host, port, recvBufferSize);
            mAnnotationMgr.setWebProxy(host, port, recvBufferSize);
        }
        public void setMediaProxy(string host, int port)
        {
            mRestAPI.setMediaProxy(host, port);
        }

        /// <summary>
        /// Only RestAPI receives the parameter; no updateConfig is issued here.
        /// </summary>
        public void setAppVideoParam(AppVideoParam param)
        {
            mRestAPI.setAppVideoParam(param);
        }

        public void EnabelExternalMediaInput(bool externalPeopleVideo, bool externalPeopleAudio, bool externalContentVideo, bool externalContentAudio)
        {
            // 974 is the same value setAudioFeatures builds for non-BRUCE devices without the
            // alignment flag.
            uint features = 974u;

            uint featureMask = 1u;
            // With any external audio source, the mask becomes 0 and the 128 bit is cleared, so
            // 974 becomes 846 before it reaches the SDK.
            if(externalContentAudio | externalPeopleAudio)
            {
                featureMask = 0u;
                features &= ~128u;
            }
           
            // With no external audio source, mask 1 and 974 go to the SDK unchanged, even on
            // BRUCE, where setAudioFeatures would use 846.
            mXYSDK.setAudioFeatures(featureMask, features, 0);
            // The SDK audio features are set before native media switches its inputs to external
            // data.
            mNativeMedia.EnabelExternalMediaInput(externalPeopleVideo, externalPeopleAudio, externalContentVideo, externalContentAudio);
        }

        /// <summary>
        /// Video and audio data go to native media and its bool result is returned; the SDK is not
        /// called.
        /// </summary>
        public bool InputExternalVideoData(ExternalVideoData videoData)
        {
            return mNativeMedia.InputExternalVideoData(videoData);
        }

        public bool InputExternalAudioData(ExternalAudioData audioData)
        {
            return mNativeMedia.InputExternalAudioData(audioData);
        }

        public void accessServerConnect()
        {
            // The push-server URI is read from RestAPI at each call, and onCallStateUpdated
            // reconnects the same way after a signal timeout.
            mAccessMgr.connect(mRestAPI.getPushServerUri());
        }
        public void accessServerDisconnect()
        {
            mAccessMgr.disconnect();
        }

        public void logMgrUpdateLogServer()
        {
            // The log server address comes from RestAPI each time this is called.
            mLogMgr.updateLogServer(mRestAPI.getLogServer());
        }

        public void notifyCallMsgReceived(string sigMsg)
        {
            // Incoming signalling is handed to the SDK; outgoing signalling leaves through
            // onCallMsgSendRequest and the access manager.
            mXYSDK.notifyCallMsgReceived(sigMsg);
        }

        public void notifyNetworkChanged(string ipAddr, NetworkTypeManaged networkType, string netKey)
        {
            // An empty or null address sends a blank network (empty strings, type 0) without
            // pushing config. A real address pushes the provision first, so the SDK has current
            // settings before it reacts to the new network.
            if (ipAddr == null || ipAddr.Length == 0)
            {
                mXYSDK.notifyNetworkChanged("", 0, "");
            }
            else
            {
                updateConfig();
                mXYSDK.notifyNetworkChanged(ipAddr, (int)networkType, netKey);
            }
        }
        public void StartPlayRing(string wavfile, int loopTimes)
        {
            // The WAV file and loop count are forwarded to native media unchanged.
            mNativeMedia.StartPlayRing(wavfile, loopTimes);
        }


        public void StopPlayRing()
        {
            mNativeMedia.StopPlayRing();
        }

        public void reportVersionInfo(RegisterVersionInfo info)
        {
            // Version info is registered through the access manager.
            mAccessMgr.register(info);
        }

        /// <summary>
        /// Whiteboard strokes go to the whiteboard manager: startDrawing sets colour and width,
        /// continueDrawing adds points until isComplete, and clearWhiteboard removes every line.
        /// </summary>
        public void startDrawing(string color, int width, List<Point> pointList)
        {
            mWhiteboardMgr.startDrawing(color, width, pointList);
        }
        public void continueDrawing(List<Point> pointList, bool isComplete)
        {
            mWhiteboardMgr.continueDrawing(pointList, isComplete);
        }
        public void clearWhiteboard()
        {
            mWhiteboardMgr.clearAllLines();
        }

        public void updateAnnotation(AnnotationStateInfoManaged info, bool isOpenBySelf)
        {
            // The annotation manager gets the opened-by-self flag from the caller; the SDK
            // callback onAnnotationStateChanged notifies only the UI.
            mAnnotationMgr.onAnnotationStateChanged(info, isOpenBySelf);
        }

        public void startAnnotationDrawing(string color, int width, List<Point> pointList)
        {
            mAnnotationMgr.startDrawing(color, width, pointList);
        }
        public void continueAnnotationDrawing(List<Point> pointList, bool isComplete)
        {
            mAnnotationMgr.continueDrawing(pointList, isComplete);
        }
        public void clearAnnotation()
        {
            mAnnotationMgr.clearAllLines();
        }

        #endregion

        #region IWinXYSDKCallbacks

        public void onCallMsgSendRequest(SigMsgInfoManaged info)
        {
            // Outgoing signalling goes through the push-server connection held by the access
            // manager.
            mAccessMgr.sendSignalMessage(info.message);
        }

        /// <summary>
        /// Call exceptions are passed to the UI unchanged.
        /// </summary>
        public void onCallException(CallExceptionInfoManaged info)
        {
            mUIObserver.onCallException(info);
        }

        public void onCallStateUpdated(CallStateChangedInfoManaged info)
        {
            // Only the CALLING state updates the stored call index. Any other state leaves it
            // unchanged, so it keeps the last calling index after the call ends.
            if (info.state == CallStateManaged.CALL_STATE_CALLING)
            {
                mCallIndex = info.callIndex;
            }
            else if(info.state == CallStateManaged.CALL_STATE_CALLFAILED
                && info.reason == "SIGNAL_TIMEOUT")
            {
                // A CALLFAILED whose reason is exactly "SIGNAL_TIMEOUT" reconnects to the current
                // push-server URI; any other failure reason only reaches the UI.
                mAccessMgr.connect(mRestAPI.getPushServerUri());
            }
            // The UI is told after the reconnect has been started.
            mUIObserver.onCallStateUpdated(info);
        }

        /// <summary>
        /// The recording, IM, invitation, conference, live and roster callbacks below are relayed
        /// to the UI observer unchanged.
        /// </summary>
        public void onRecordingStateChanged(RecordStateChangedManaged info)
        {
            mUIObserver.onRecordingStateChanged(info);
        }

        public void onRecordingStateNotification(RecordStateNotifyManaged info)
        {
            mUIObserver.onRecordingStateNotification(info);
        }

        public void onIMNotification(IMNotificationManaged info)
        {
            mUIObserver.onIMNotification(info);
        }

        public void onCallInvitation(IncomingCallInfoManaged info)
        {
            mUIObserver.onCallInvitation(info);
        }

        public void onVideoInputException(VideoExceptionInfoManaged info)
        {
            mUIObserver.onVideoInputException(info);
        }

        public void onConfCall(IncomingCallInfoManaged info)
        {
            mUIObserver.onConfCall(info);
        }

        public void onLiveStatusNotification(int callIndex, bool isStart, string uri)
        {
            mUIObserver.onLiveStatusNotification(callIndex, isStart, uri);
        }

        public void onConfereeStateChanged(ConfereeStateInfoManaged info)
        {
            mUIObserver.onConfereeStateChanged(info);
        }

        public void onCallEventReport(CallEventReportInfoManaged info)
        {
            mUIObserver.onCallEventReport(info);
        }

        public void onCallReplace(CallReplaceInfoManaged info)
        {
            mUIObserver.onCallReplace(info);
        }


        /// <summary>
        /// Picture sharing goes to the UI first, then to the content receiver.
        /// </summary>
        public void onPictureSharingStateChanged(ContentStateInfoManaged info)
        {
            mUIObserver.onPictureSharingStateChanged(info);
            mContentReceiver.onPictureSharingStateChanged(info);
        }

        public void onWhiteboardStateChanged(WhiteboardStateInfoManaged info)
        {
            mUIObserver.onWhiteboardStateChanged(info);
            // The UI is notified before the whiteboard manager, which receives whether this side
            // opened the board.
            mWhiteboardMgr.onWhiteboardStateChanged(info, mWhiteboardOpenBySelf);
        }

        /// <summary>
        /// Annotation state goes only to the UI; the annotation manager is updated through
        /// updateAnnotation instead.
        /// </summary>
        public void onAnnotationStateChanged(AnnotationStateInfoManaged info)
        {
            mUIObserver.onAnnotationStateChanged(info);
        }

        /// <summary>
        /// The error code string is relayed to the UI as it is.
        /// </summary>
        public void onSocksProxyValidateCompleted(string errorCode)
        {
            mUIObserver.onSocksProxyValidateCompleted(errorCode);
        }

        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            mUIObserver.onConfMgmtStateChanged(info);
        }

        public void onVideoSourceRequested(VideoStreamRequestInfoManaged info)
        {
            // Capture is registered before the UI hears of the request; on release, it is removed
            // before the UI is told.
            mNativeMedia.AddVideoCapRequest(info.sourceId, info.isContent, info.width, info.height, (int)info.framerate);
            mUIObserver.onVideoSourceRequested(info);
        }

        public void onVideoSourceReleased(SourceIDInfoManaged info)
        {
            // Release removes the same source id and content flag the request added, and the UI is
            // told after the removal.
            mNativeMedia.RemoveVideoCapRequest(info.sourceId, info.isContent);
            mUIObserver.onVideoSourceReleased(info);
        }

        public void onAudioSourceRequested(SourceIDInfoManaged info)
        {
            // Audio capture follows the video pattern, without size or frame rate: native media
            // first, then the UI.
            mNativeMedia.AddAudioCaptureStream(info.sourceId, info.isContent);
            mUIObserver.onAudioSourceRequested(info);
        }

        public void onAudioSourceReleased(SourceIDInfoManaged info)
        {
            mNativeMedia.RemoveAudioCaptureStream(info.sourceId, info.isContent);
            mUIObserver.onAudioSourceReleased(info);
        }

        public void onAudioSinkRequested(SourceIDInfoManaged info)
        {
            // Audio sinks go only to native media; the UI is not notified.
            mNativeMedia.AddAudioRenderStream(info.sourceId, info.isContent);
        }

        public void onAudioSinkReleased(SourceIDInfoManaged info)
        {
            // Like sink requests, sink releases go only to native media.
            mNativeMedia.RemoveAduioRenderStream(info.sourceId, info.isContent);
        }

        public void onCDRReport(CDREventInfoManaged info)
        {
            // CDR and event reports go to the server through RestAPI rather than to the UI.
            mRestAPI.sendCDRReport(info);
        }

        public void onEventReport(EventReportInfoManaged info)
        {
            mRestAPI.sendEventReport(info);
        }
        
        public void onVideoStreamChanged(LayoutChangedInfoManaged info)
        {
            // A null layout updates neither native media nor the UI.
            if (info == null)
                return;

            List<VideoStreamInfoManaged> videoStreamList = new List<VideoStreamInfoManaged>();
            // For example, with three layouts of which two are PLAYING, native media receives a
            // two-element array while the UI gets all three.
            for (int i = 0; i < info.layoutInfos.Length; ++i)
            {
				// Only layouts in the PLAYING state are passed to native media. Others are dropped
				// from the stream list, but the UI still receives the full info.
				if (info.layoutInfos[i].layoutVideoState == LayoutVideoStateManaged.LAYOUT_VIDEO_STATE_PLAYING)
                {
                    VideoStreamInfoManaged vsInfo = new VideoStreamInfoManaged();
                    vsInfo.sourceID = info.layoutInfos[i].dataSourceID;
                    vsInfo.bAudioMuted = info.layoutInfos[i].isAudioMute;
                    // The view handle is the viewId field, the same field the constructor filled
                    // from GetRenderPool when calling setLayoutConfig.
                    vsInfo.viewHandle = info.layoutInfos[i].layoutUIResources.viewId;
                    if(mWinDeviceType == WinDeviceType.PC_CLIENT)
                    {
                        // On PC_CLIENT, the remote name arrives as Base64 of UTF-8 bytes; a value
                        // that is not valid Base64 throws FormatException here. Other device types
                        // get an empty display name.
                        byte[] remoteName = System.Convert.FromBase64String(info.layoutInfos[i].remoteName);
                        // For example, a remoteName of "Um9vbQ==" decodes to the bytes of "Room"
                        // and becomes that display name.
                        vsInfo.displayName = new System.Text.UTF8Encoding(false).GetString(remoteName);
                    }
                    else
                    {
                        vsInfo.displayName = "";
                    }
                    videoStreamList.Add(vsInfo);
                }
            }

            // Native media is updated before the UI, so views already hold their streams when the
            // UI reacts.
            mNativeMedia.UpdateVideoStreams(videoStreamList.ToArray());
            

            mUIObserver.onVideoStreamChanged(info);
        }

        /// <summary>
        /// Hold, network level and roster changes are passed to the UI unchanged.
        /// </summary>
        public void onHoldMedia(int callIndex, bool onHold)
        {
            mUIObserver.onHoldMedia(callIndex, onHold);
        }

        public void onNetworkIndicatorLevel(int level)
        {
            mUIObserver.onNetworkIndicatorLevel(level);
        }

        public void onRosterChanged(RosterInfoManaged rosterInfo)
        {
            mUIObserver.onRosterChanged(rosterInfo);
        }

        public void onFileReady()
        {
        }

        public void onRecordExpired()
        {
        }

        public void onFaceDetected()
        {
        }

        public void onMotionDetected()
        {
        }

        public void onHowlingDetected()
        {
        }

        /// <summary>
        /// Mic clipping is the only detection callback in this group that is relayed; the others
        /// before it have empty bodies.
        /// </summary>
        public void onMicClippingDetected()
        {
            mUIObserver.onMicClippingDetected();
        }

        /// <summary>
        /// Mic volume requests from the SDK are applied directly to the endpoint, in dB.
        /// </summary>
        public void onSetMicVolumeRequest(MicVolumeInfoManaged info)
        {
            mNativeMedia.SetMicEndpointVolume(info.volumeDB);
        }

        /// <summary>
        /// Best-mic changes reach the UI; best-mic selection itself is enabled or disabled through
        /// setDeviceConfig.
        /// </summary>
        public void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info)
        {
            mUIObserver.onMicArrayBestMicChanged(info);
        }
        public void onUdpBlockReport()
        {
            mUIObserver.onUdpBlockReport();
        }

        /// <summary>
        /// Motor, tilt and zoom callbacks are relayed to the UI; no camera is moved here.
        /// </summary>
        public void onStartMotor(CameraOperateManaged info)
        {
            mUIObserver.onStartMotor(info);
        }

        public void onStopMotor()
        {
            mUIObserver.onStopMotor();
        }

        public void onStopTiltCamera()
        {
            mUIObserver.onStopTiltCamera();
        }

        public void onStopZoom()
        {
            mUIObserver.onStopZoom();
         }
         
        public void onUploadFile()
        {
        }

        public void onEVBiasChange()
        {
        }

        public void onEVBiasReset()
        {
        }

        public void onVideoStatusChange()
        {
        }

        public void onRelayInfoChanged()
        {
        }

        public void onMediaException()
        {
        }

        public void onDummyKeyFrameRequest()
        {
        }

        /// <summary>
        /// Events other than OPENED, FAILED and COMPLETED change nothing in native media but still
        /// reach the UI after the log line.
        /// </summary>
        public void onMediaFileEvent(MediaFileEventArgMananged arg)
        {
            mLogger.Info("onMediaFileEvent: event type " + arg.eventType + " error code " + arg.errorCode + " progress " + arg.position + " hasAudio " + arg.hasAudio + " hasVideo " + arg.hasVideo
                + " width " + arg.videoWidth + " height " + arg.videoHeight + " aw " + arg.aspectRatioW + " ah " + arg.aspectRatioH + " duration " + arg.duration);
            // Opening starts media-file rendering; failure and completion both stop it. Native
            // media is updated before the UI is notified.
            switch (arg.eventType)
            {
                case MediaFileEventTypeMananged.MEDIA_FILE_EVENT_OPENED:
                    mNativeMedia.StartMediafileRendering();
                    break;
                case MediaFileEventTypeMananged.MEDIA_FILE_EVENT_FAILED:
                case MediaFileEventTypeMananged.MEDIA_FILE_EVENT_COMPLETED:
                    mNativeMedia.StopMediafileRendering();
                    break;
                default:
                    break;
            }
            mUIObserver.onMediaFileEvent(arg);
        }

        /// <summary>
        /// Dual stream state, mode and reason are relayed as they are; loopback content is switched
        /// only by dualStreamStart and dualStreamStop.
        /// </summary>
        public void onDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, DualStreamReasonManaged reason)
        {
            mUIObserver.onDualStreamStateChanged(callIndex, state, mode, reason);
        }
        #endregion  
        #region EX stream
        /// <summary>
        /// Extra stream state and video arrival or removal are relayed to the UI; the renderer
        /// itself is set up in the constructor on BRUCE.
        /// </summary>
        public void onExStreamStateChanged(ExStreamStateManaged info)
        {
            mUIObserver.onExStreamStateChanged(info);
        }

        public void onExStreamVideoReceived(ExStreamVideoInfoManaged info)
        {
            mUIObserver.onExStreamVideoReceived(info);
        }

        public void onExStreamVideoRemoved(ExStreamVideoInfoManaged info)
        {
            mUIObserver.onExStreamVideoRemoved(info);
        }

        #endregion
        #region INativeMediaCallbacks

        public void onAudioVolumeChanged(MediaDevTypeManaged type, bool changedBySelf)
        {
            // Volume changes made by this side are not echoed to the UI, but the SDK is still told
            // about both playback and capture device volumes.
            if (!changedBySelf)
            {
                mUIObserver.onAudioVolumeChanged(type, changedBySelf);
            }
            // Any device type other than the two audio types still reaches the UI when the change
            // was not self-made, but sends nothing to the SDK.
            AudioDeviceTypeManaged audioDeviceType;
            if (type == MediaDevTypeManaged.MEDIA_DEVICE_TYPE_AUDIOPLAY)
            {
                audioDeviceType = AudioDeviceTypeManaged.AUDIO_RENDER;
                // A null volume event is not forwarded.
                AudioDeviceEventManaged evt = mNativeMedia.GetAudioDeviceVolume(audioDeviceType);
                if(evt != null)
                    mXYSDK.notifyAudioDeviceEvent(audioDeviceType, evt);
            }

            if (type == MediaDevTypeManaged.MEDIA_DEVICE_TYPE_AUDIORECORDER)
            {
                audioDeviceType = AudioDeviceTypeManaged.AUDIO_CAPTURE;
                AudioDeviceEventManaged evt = mNativeMedia.GetAudioDeviceVolume(audioDeviceType);
                if (evt != null)
                    mXYSDK.notifyAudioDeviceEvent(audioDeviceType, evt);
            }
        }
        /// <summary>
        /// Device changes are only relayed to the UI; native media is not asked to rechoose a
        /// device here.
        /// </summary>
        public void onMediaDeviceChanged(MediaDevEventParamManaged evtParam)
        {
            mUIObserver.onMediaDeviceChanged(evtParam);
        }

        public void onCameraCardHasContent(bool hasContent)
        {
            mUIObserver.onCameraCardHasContent(hasContent);
        }

        public void onMediaDeviceError(MediaDevErrorParamManaged errParam)
        {
        }

        /// <summary>
        /// After an audio device reset, the new device parameters are passed to the SDK.
        /// </summary>
        public void onAudioDeviceReset(AudioDeviceTypeManaged type, AudioDeviceParamManaged param)
        {
            mXYSDK.setAudioDeviceParam(type, param);
        }

        /// <summary>
        /// Mic connection status and video capture events are relayed to the UI unchanged.
        /// </summary>
        public void onMicConnectionStatusChanged(MicConnectionStatusManaged statusParam)
        {
            mUIObserver.onMicConnectionStatusChanged(statusParam);
        }

        public void onVideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param)
        {
            mUIObserver.onVideoCaptureEvent(evt, param);
        }
        #endregion
        /// <summary>
        /// The window-capture closed and occluded flags are relayed to the UI as they arrive.
        /// </summary>
        public void OnAppWindowCaptureState(bool isClosed, bool isOccluded)
        {
            mUIObserver.OnAppWindowCaptureState(isClosed, isOccluded);
        }
    }
}
