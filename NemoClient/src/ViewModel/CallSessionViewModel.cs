/*
 * Drives part of the in-call screen: it builds the live-info page address, picks a dual-stream
 * mode and starts local media sharing, shows or hides sharing apps from the conference's
 * chairman-mode flags, rebuilds the share-source list, and settles the call state on disconnect.
 * It also switches the view between hold and active, and lays out the remote and local camera
 * video cells. The methods share mConfInfo and AppList for app visibility, and mStreamInfo,
 * mlayoutAreaList, mBUpdateList and the content flags for layout. They also share the AppUIState
 * and DataManager singletons. InitReflashMark must run before InitLayoutInfo so the old layout is
 * cleared first. ContentLayoutInfoAdjust may reorder mStreamInfo.layoutInfos, and
 * GetLayoutElemsPos then positions cells from that new order.
 */
#region System

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;


#endregion System

#region Log4Net

using log4net;

#endregion Log4Net

using NemoClient.View.Utils;
using System.Drawing;
using VellaLix.Service;
using System.Windows.Controls.Primitives;
using WinXYSDK;
using GalaSoft.MvvmLight;
using Microsoft.Win32;


namespace NemoClient.ViewModel
{
	public partial class CallSessionViewModel : ViewModelBase
	{

		/// <summary>
		/// Returns empty unless both the query and the URL template are non-empty. Otherwise the
		/// query fills argument {0} of the template and a suffix of random, locale and enterprise
		/// parameters is appended; the suffix starts with "&amp;", so the template must already
		/// carry a query string.
		/// </summary>
		private string GetNemoLiveUrl()
		{
			if (AppUIState.getIntance().LiveInfoQuery.Length > 0 &&
						AppUIState.getIntance().Html5Urls.liveInfoUrl.Length > 0)
			{
				// Next(1000, 9999) yields 1000 to 9998; a new Random is made on each call.
				int iRandomValue = new Random().Next(1000, 9999);
				String temp = string.Format("&random={0}&locale={1}&userInEnterprise={2}", iRandomValue, Thread.CurrentThread.CurrentCulture.ToString(), AppUIState.getIntance().UserInEnterprise);
				return string.Format(AppUIState.getIntance().Html5Urls.liveInfoUrl, AppUIState.getIntance().LiveInfoQuery) + temp;
			}
			else
			{
				return string.Empty;
			}
		}

		private void openBoard(object sender, RoutedEventArgs e)
		{
			// The popup is closed before the board window opens so the two do not overlap.
			pop_more.IsOpen = false;
			AppUIState.getIntance().OpenDTMFBoardWindow();
		}



		/// <summary>
		/// Asks the service for the file's media type and size and rejects files over the size
		/// limit. On success the mode is stored in AppUIState.DualStreamMode, which the following
		/// dualStreamStart call reads; on rejection the stored mode is left unchanged.
		/// </summary>
		private bool SetDualStreamMode(string fileName)
		{

			MediaFileInfoManaged mediaInfo = NemoServiceFactory.getNemoService().getMediaFileType(fileName);

			// Both sides must exceed the limit to reject: 3840x2160 fails, but 2560x1080 passes
			// because its height is not above 1080.
			if (mediaInfo.width > 1920 && mediaInfo.height > 1080)
			{
				log.Error("sharing media file resulution large than 1080p, height: " + mediaInfo.height + " width: " + mediaInfo.width);
				return false;
			}

			// WMV stays the mode for any media type not matched below.
			DualStreamModeManaged mode = DualStreamModeManaged.DUAL_STREAM_WMV;
			switch (mediaInfo.type)
			{
				case MediaFileTypeManaged.FILE_AUDIO_WMA:
					mode = DualStreamModeManaged.DUAL_STREAM_WMA;
					break;
				case MediaFileTypeManaged.FILE_VIDEO_WMV_WVC1_WMA:
					mode = DualStreamModeManaged.DUAL_STREAM_WMV;
					break;
				case MediaFileTypeManaged.FILE_VIDEO_MPEG4_AAC_AVC:
					mode = DualStreamModeManaged.DUAL_STREAM_MPEG4;
					break;
				case MediaFileTypeManaged.FILE_VIDEO_H264_AAC:
					mode = DualStreamModeManaged.DUAL_STREAM_H264;
					break;
			}
            
			AppUIState.getIntance().DualStreamMode = mode;
			return true;
		}

		/// <summary>
		/// Does nothing without conference info or outside chairman mode. The four content-sharing
		/// categories are hidden with "hide" when content is disabled and restored with ""
		/// otherwise, and the whiteboard is treated the same way by its own flag.
		/// </summary>
		private void UpdateConfMgrState()
		{
			bool isContentAllowed = false;
		    bool isWhiteBoardAllowed = false;

			if (mConfInfo == null)
			{
				return;
			}

			if (!mConfInfo.isChairmanMode)
			{
				return;
			}


			if (mConfInfo.contentIsDisabled)
			{
				
				// When AppList is null, the lifted comparison null > 0 is false, so the loop is
				// skipped.
				if (AppList?.Count > 0)
				{
					foreach (AppInfoManagedWrapped app in AppList)
					{
						if((app.category==ConfAppCategory.PLUGIN_FILESHARING)|| (app.category == ConfAppCategory.PLUGIN_SCREENSHARING) || (app.category == ConfAppCategory.PLUGIN_APPLICATIONSHARING)||(app.category== ConfAppCategory.PLUGIN_CAMERASHARING))
						{
							app.IsVisible = "hide";
						}
					}
				}
			}
			else
			{
				isContentAllowed = true;
				if (AppList?.Count > 0)
				{
					foreach (AppInfoManagedWrapped app in AppList)
					{
						if ((app.category == ConfAppCategory.PLUGIN_FILESHARING) || (app.category == ConfAppCategory.PLUGIN_SCREENSHARING) || (app.category == ConfAppCategory.PLUGIN_APPLICATIONSHARING) || (app.category == ConfAppCategory.PLUGIN_CAMERASHARING))
						{
							app.IsVisible = "";
						}
					}
				}
			}
		    if (mConfInfo.whiteboardIsDisabled)
		    {
		        if (AppList?.Count > 0)
		        {
		            foreach (AppInfoManagedWrapped app in AppList)
		            {
		                if (app.category == ConfAppCategory.PLUGIN_WHITEBOARD)
		                {
		                    app.IsVisible = "hide";
		                }
		            }
		           
		        }
            }
            else
		    {
		        isWhiteBoardAllowed = true;

                if (AppList?.Count > 0)
		        {
		            foreach (AppInfoManagedWrapped app in AppList)
		            {
		                if (app.category == ConfAppCategory.PLUGIN_WHITEBOARD)
		                {
		                    app.IsVisible = "";
		                }
		            }
		        }
            }
			// Both buttons are collapsed first so exactly one ends visible. For example, content
			// disabled but whiteboard allowed still shows the normal button; the forbidden one
			// shows only when both are disabled.
			ContentNormalBtnVisible = Visibility.Collapsed;
			ContentForbiddenBtnVisible = Visibility.Collapsed;

			if (isContentAllowed || isWhiteBoardAllowed)
			{
				ContentNormalBtnVisible = Visibility.Visible;
			}
			else
			{
				ContentForbiddenBtnVisible = Visibility.Visible;
			}
		}

		/// <summary>
		/// Applies the same visibility rules as UpdateConfMgrState, with the same early returns for
		/// missing conference info or non-chairman mode.
		/// </summary>
		public void dealWithScreenList(ObservableCollection<ScreenInfo> screenList)
		{
			if (mConfInfo == null)
			{
				return;
			}

			if (!mConfInfo.isChairmanMode)
			{
				return;
			}

			bool isContentAllowed = false;
		    bool isWhiteBoardAllowed = false;
            if (mConfInfo.contentIsDisabled)
			{

				if (AppList?.Count > 0)
				{
					foreach (AppInfoManagedWrapped app in AppList)
					{
						if ((app.category == ConfAppCategory.PLUGIN_FILESHARING) || (app.category == ConfAppCategory.PLUGIN_SCREENSHARING) || (app.category == ConfAppCategory.PLUGIN_APPLICATIONSHARING) || (app.category == ConfAppCategory.PLUGIN_CAMERASHARING))
						{
							app.IsVisible = "hide";
						}
					}
				}
			}
			else
			{
				isContentAllowed = true;
				if (AppList?.Count > 0)
				{
					foreach (AppInfoManagedWrapped app in AppList)
					{
						if ((app.category == ConfAppCategory.PLUGIN_FILESHARING) || (app.category == ConfAppCategory.PLUGIN_SCREENSHARING) || (app.category == ConfAppCategory.PLUGIN_APPLICATIONSHARING) || (app.category == ConfAppCategory.PLUGIN_CAMERASHARING))
						{
							app.IsVisible = "";
						}
					}
				}
			}
			if (mConfInfo.whiteboardIsDisabled)
			{
				if (AppList?.Count > 0)
				{
					foreach (AppInfoManagedWrapped app in AppList)
					{
						if (app.category == ConfAppCategory.PLUGIN_WHITEBOARD)
						{
							app.IsVisible = "hide";
						}
					}

				}
			}
			else
			{
				isWhiteBoardAllowed = true;

				if (AppList?.Count > 0)
				{
					foreach (AppInfoManagedWrapped app in AppList)
					{
						if (app.category == ConfAppCategory.PLUGIN_WHITEBOARD)
						{
							app.IsVisible = "";
						}
					}
				}
			}
			ContentNormalBtnVisible = Visibility.Collapsed;
			ContentForbiddenBtnVisible = Visibility.Collapsed;

			if (isContentAllowed|| isWhiteBoardAllowed)
			{
				ContentNormalBtnVisible = Visibility.Visible;
			}
			else
			{
				ContentForbiddenBtnVisible = Visibility.Visible;
			}
		}


		/// <summary>
		/// Rebuilds ScreenList from scratch: one entry per monitor, then fixed media-file and video
		/// entries, then a whiteboard entry only when both the config and the show flag allow it.
		/// For example, two monitors give four entries, or five with the whiteboard; the whiteboard
		/// entry leaves IsOriginal unset.
		/// </summary>
		public void onUpdateScreenList(Dictionary<string, Rectangle> scs)
		{
			ScreenList.Clear();

			foreach (KeyValuePair<string, Rectangle> pair in scs)
			{
				ScreenInfo info = new ScreenInfo();
				info.Tag = eContentSendType.SCREEN_SHARING;
				info.name = pair.Key;
				info.rect = pair.Value;
				info.IsOriginal = "1";
				ScreenList.Add(info);

			}

			// FindResource throws if the key is absent from the application resources, so the list
			// is left part-built.
			ScreenList.Add(new ScreenInfo { name = (string)Application.Current.FindResource("MEDIA_SHARING_FILE"), Tag = eContentSendType.MEDIA_SHARING, IsOriginal = "1" });

			ScreenList.Add(new ScreenInfo { name = (string)Application.Current.FindResource("OTHER_SHARING_VIDEO"), Tag = eContentSendType.VIDEO_SHARING, IsOriginal = "1" });

			if (DataManager.GetInstance().ClientConfigs.enableWhiteboard&& DataManager.GetInstance().ShowWhiteboard)
			{
				ScreenInfo whiteboardInfo = new ScreenInfo();
				whiteboardInfo.Tag = eContentSendType.WHITE_BOARD;
				whiteboardInfo.name = (string)Application.Current.FindResource("WHITE_BOARD");
				ScreenList.Add(whiteboardInfo);
			}
		}

		/// <summary>
		/// CallIndex is set to -1 before the state is checked, so it resets on every path. A call
		/// that was calling or connected becomes a failure state with a localized ErrorString and
		/// the method returns false; any other state becomes eCallInit and returns true.
		/// </summary>
		public bool reset(string disconnectReason)
		{
			AppUIState.getIntance().CallIndex = -1;
			log.Info("reset disconnect reason: " + disconnectReason + " State: " + State);

			if ((State == CallSessionState.eCalling) || (State == CallSessionState.eCallConnected))
			{
				String failReason = string.Empty;
				try
				{
					// FindResource throws ResourceReferenceKeyNotFoundException for an unknown
					// key, so the catch falls back to the DefaultErrorTip text.
					failReason = (String)Application.Current.FindResource(disconnectReason);
				}
				catch (ResourceReferenceKeyNotFoundException e)
				{
					log.Error("reset Resource: " + disconnectReason + " Not Found, Use Default" + e);
					failReason = (String)Application.Current.FindResource("DefaultErrorTip");
				}

				ErrorString = failReason;
				// The listed balance, session-limit and time-limit reasons select
				// eCallLongInfoFailure; for example "CONF_SESSION_EXCEED" does, while any other or
				// null reason gives eCallFailure. Matching is exact and case-sensitive.
				if ((disconnectReason != null) && (
					(disconnectReason.Equals("PSTN_CONF_CALL")) ||
					(disconnectReason.Equals("PSTN_EN_CONF_LOW_BALANCE")) ||
					(disconnectReason.Equals("PSTN_OFFICE_NEMO_LOW_BALANCE")) ||
					(disconnectReason.Equals("PSTN_OFFICE_NEMO_UNSUPPORT_DISTRICT")) ||
					(disconnectReason.Equals("PSTN_EN_NEMO_LOW_BALANCE")) ||
					(disconnectReason.Equals("OFFICE_NEMO_SESSION_EXCEED")) ||
					(disconnectReason.Equals("CONF_SESSION_EXCEED")) ||
					(disconnectReason.Equals("NORMAL_CONF_SESSION_EXCEED")) ||
					(disconnectReason.Equals("LARGE_CONF_SESSION_EXCEED")) ||
					(disconnectReason.Equals("EN_NEMO_SESSION_EXCEED_LOW_BALANCE")) ||
					(disconnectReason.Equals("EN_CONF_SESSION_EXCEED_LOW_BALANCE")) ||
					(disconnectReason.Equals("NORMAL_OFFICE_NEMO_SESSION_EXCEED")) ||
					(disconnectReason.Equals("CONF_SESSION_EXCEED_LIMIT_TIME")) ||
					(disconnectReason.Equals("NORMAL_EN_NEMO_SESSION_EXCEED")) ||
					(disconnectReason.Equals("NEN_NORMAL_CONF_SESSION_EXCEED"))
					))
				{
					State = CallSessionState.eCallLongInfoFailure;
				}
				else
				{
					State = CallSessionState.eCallFailure;
				}

				return false;
			}

			State = CallSessionState.eCallInit;
			return true;
		}

		/// <summary>
		/// Lets the user choose one or more media files and turns them into the play list, with the
		/// first file marked "playing" and stored as the current sharing file. It then sets the
		/// dual-stream mode from that first file and starts a user dual stream, or shows a hint
		/// when the file is too large.
		/// </summary>
		private void OpenMediaFile()
		{
			OpenFileDialog fd = new OpenFileDialog();
			fd.Multiselect = true;
			fd.Filter = "Media Files(*.wmv,*.mp4,*.mpeg,*.avi,*.mov,*.rmvb,*.mkv,*.3gp,*.mp3,*.wav,*.wma)|*.wmv;*.mp4;*.mpeg;*.avi;*.mov;*.rmvb;*.mkv;*.3gp;*.mp3;*.wav;*.wma" + "|All Files(*.*)|*.*";
			fd.FilterIndex = 1;

			bool? result = fd.ShowDialog();
			if (result == true)
			{
				// The border change, the pre-play call, the closing of the receive window and the
				// sharing type are set before the size check, so they stay in place even when the
				// file is rejected.
				ContentSendBorderBrush = Brush_transparent;

				AppUIState.getIntance().PrePlayDualStream(UIDualStreamSharingType.MediaLocal);

				var mediaFileLists = new ObservableCollection<DataManager.MediaFileInfo>();
				// SafeFileNames and FileNames are parallel arrays of equal length, so index i
				// names the same file in both.
				for (int i = 0; i < fd.SafeFileNames.Length; i++)
				{
					DataManager.MediaFileInfo mediaFile = new DataManager.MediaFileInfo();
					mediaFile.mSafeFileName = fd.SafeFileNames[i];
					mediaFile.mFilePath = fd.FileNames[i];
					mediaFile.CurPlaying = "";
					if (i == 0)
					{
						mediaFile.CurPlaying = "playing";
					}
					mediaFileLists.Add(mediaFile);
				}
				DataManager.GetInstance().MediaFilePlayList = mediaFileLists;
				// A true dialog result means at least one file was chosen, so index 0 exists.
				AppUIState.getIntance().MediaSharingFileName = mediaFileLists[0].mSafeFileName;
				AppUIState.getIntance().MediaSharingFilePath = mediaFileLists[0].mFilePath;

				AppUIState.getIntance().CloseContentRecvWindow();
				AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.MediaLocal;
				// fd.FileName is the first of FileNames, the same file stored at index 0 above.
				if (SetDualStreamMode(fd.FileName) == true)
				{
					NemoServiceFactory.getNemoService().dualStreamStart(
					AppUIState.getIntance().CallIndex,
					AppUIState.getIntance().DualStreamMode,
					DualStreamTypeManaged.DUAL_STREAM_USER);


					mIsSharing = true;

				}
				else
				{
					HintMessageShow("MEDIA_SHARING_VIDEO_OUTOFRANGE", MsgIncallShowState.MsgIncallShow);
				}

			}
		}

		/// <summary>
		/// One-shot restart: the flag is cleared before the start call, so one setting of
		/// mWaitRestartDualStream triggers at most one restart. The restart uses the object stream
		/// type and the mode stored earlier; the return value tells whether a restart was issued.
		/// </summary>
		public bool CheckRestartDualStream()
		{
			if (mWaitRestartDualStream)
			{
				mWaitRestartDualStream = false;
				NemoServiceFactory.getNemoService().dualStreamStart(
				AppUIState.getIntance().CallIndex,
				AppUIState.getIntance().DualStreamMode,
				DualStreamTypeManaged.DUAL_STREAM_OBJECT);

				return true;
			}
			else
				return false;
		}

		public void onHoldMedia(int callIndex, bool onHold)
		{
			mIsOnholdState = onHold;
			// The whiteboard window is closed on both hold and resume.
			if (AppUIState.getIntance().mWhiteboardWindow != null)
			{
				AppUIState.getIntance().CloseWhiteboardWindow();
			}

			// On hold the call content is hidden, the FECC window is closed when enabled, and the
			// layout is cleared. On resume the required streams are requested again and the layout
			// is redrawn from the stored LayoutInfo.
			if (onHold)
			{
				CallSessionContent.Visibility = Visibility.Hidden;
				OnholdGrid.Visibility = Visibility.Visible;

				if (AppUIState.getIntance().FECCWindow.IsEnabled)
				{
					AppUIState.getIntance().FECCWindow.Close();
				}
				ClearLayout();
			}
			else
			{
				CallSessionContent.Visibility = Visibility.Visible;
				OnholdGrid.Visibility = Visibility.Hidden;

				mCustomLayoutMgr.UpdateRequiredStream();
				onVideoLayoutChanged(AppUIState.getIntance().LayoutInfo);
			}
		}

		/// <summary>
		/// Maps a device type to a default avatar resource; EDTAPP and any unlisted type both get
		/// the contact image.
		/// </summary>
		public void SetDefaultRemoteHeaderImage(EDeviceType type = EDeviceType.EDTAPP)
		{
			switch (type)
			{
				case EDeviceType.EDTNemo:
					RemoteHeaderImage = (BitmapImage)App.Current.FindResource("imgDefaultNEBig");
					break;

				case EDeviceType.EDTCloudMeetingRoom:
					RemoteHeaderImage = (BitmapImage)App.Current.FindResource("imgDefaultCloudBig");
					break;

				case EDeviceType.EDTGroup:
					RemoteHeaderImage = (BitmapImage)App.Current.FindResource("imgDefaultGroupBig");
					break;

				case EDeviceType.EDTH323:
					RemoteHeaderImage = (BitmapImage)App.Current.FindResource("imgDefaultH323Big");
					break;

				case EDeviceType.EDTBRUCE:
					RemoteHeaderImage = (BitmapImage)App.Current.FindResource("imgDefaultMEBig");
					break;

				case EDeviceType.EDTTVBOX:
					RemoteHeaderImage = (BitmapImage)App.Current.FindResource("imgDefaultCEBig");
					break;

				case EDeviceType.EDTAPP:
					RemoteHeaderImage = (BitmapImage)App.Current.FindResource("imgDefaultContactBig");
					break;

				default:
                    this.RemoteHeaderImage = (BitmapImage)App.Current.FindResource("imgDefaultContactBig");
					break;

			}
		}

		/// <summary>
		/// The string form of the same mapping; the comparisons are case-sensitive, so "nemo" falls
		/// to the contact image.
		/// </summary>
		public void SetDefaultRemoteHeaderImage(string numberType = "APP")
		{
			if (("NEMO").Equals(numberType))
			{
				RemoteHeaderImage = (BitmapImage)App.Current.FindResource("imgDefaultNEBig");
			}
			else if (("CONFERENCE").Equals(numberType))
			{
				RemoteHeaderImage = (BitmapImage)App.Current.FindResource("imgDefaultCloudBig");

			}
			else if (("H323").Equals(numberType))
			{
				RemoteHeaderImage = (BitmapImage)App.Current.FindResource("imgDefaultH323Big");

			}
			else if (("BRUCE").Equals(numberType))
			{
				RemoteHeaderImage = (BitmapImage)App.Current.FindResource("imgDefaultMEBig");

			}
			else if (("TVBOX").Equals(numberType))
			{
				RemoteHeaderImage = (BitmapImage)App.Current.FindResource("imgDefaultCEBig");
 
			}
			else if (("APP").Equals(numberType))
			{
				RemoteHeaderImage = (BitmapImage)App.Current.FindResource("imgDefaultContactBig");
			}
			
			else
			{
                RemoteHeaderImage = (BitmapImage)App.Current.FindResource("imgDefaultContactBig");
			}
		}

		public void onContentFrameReady(BitmapSource bs)
		{
			ContentImage = bs;
		}

		/// <summary>
		/// Setting ContentImage to null removes the last shown content frame.
		/// </summary>
		public void ClearContentFrame()
		{
			ContentImage = null;
		}
		/// <summary>
		/// Marks a full clear and flags every one of the MAX_ELEM_NUM slots for redraw;
		/// InitLayoutInfo reads mBCleanAll, and slot 0 decides the camera redraw.
		/// </summary>
		private void InitReflashMark()
		{
			mBCleanAll = true;
            for (int i = 0; i < MAX_ELEM_NUM; i++)
            {
				mBUpdateList[i] = true;
            }
                

		}

		/// <summary>
		/// Rebuilds the layout in order: optional full clear, cell count, local-parallel trim,
		/// content cap, positions, remote cells, camera cell, then clearing of trimmed cells.
		/// </summary>
		private void InitLayoutInfo()
		{
			if (mBCleanAll)
			{
				InitClearLayout();
			}

			mLayoutNumber = GetLayoutNumber(mStreamInfo);

			bool bIsLocalParallel = false;
			// 此处处理双内网并行模式, 清除多余部分布局展示区域
			if (DataManager.GetInstance().IsLocalParallelSession && mLayoutNumber > 2 && !mIsContentSendLayout && (mCustomLayoutMgr.GetainVenuesRosterElemId() != -1))
			{
				bIsLocalParallel = true;
				mLayoutNumber = mIsContentRecv ? 3 : 2;
			}

			ContentLayoutInfoAdjust();

			GetLayoutElemsPos();

			DrawRemoteVideoLayout();

			// && binds tighter than ||, so the camera is redrawn when slot 0 is flagged, when
			// receiving content in two-picture PIP, or when not receiving content in a non-gallery
			// two-cell layout.
			if (mBUpdateList[0] || mIsContentRecv && (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_PIP) ||
				(!mIsContentRecv && !DataManager.GetInstance().IsLayoutIsGalleryMode && mLayoutNumber == 2))
			{
				DrawCameraVideoLayout(false);
			}
			if (bIsLocalParallel)
			{
				// Clears the trimmed cells. For example, 5 layoutInfos give 6 cells; with content
				// received the count is 3, so cells 3 to 5 are cleared. Their labels are kept
				// because each index is below 6.
				for (int i = GetLayoutNumber(mStreamInfo), l = mLayoutNumber; l < i; l++)
				{
					ClearRemoteElem(l, i);
				}
			}
		}

		public void InitClearLayout()
		{
			ClearLayout();
			mlayoutAreaList.Clear();
		}

		/// <summary>
		/// Counts the remote entries plus one; missing info counts as 1, and 3 layoutInfos give 4.
		/// </summary>
		private int GetLayoutNumber(LayoutChangedInfoManaged info)
		{
			if (info == null || info.layoutInfos == null)
			{
                log.Info("GetMultPicMode info is null or info.layoutInfos is null");
				return 1;
			}

			return info.layoutInfos.Length + 1;
		}

		/// <summary>
		/// Recalculates only when the ratio changes, compared as an exact float value.
		/// </summary>
		private void UpdateVideoGridLayout(float ratio)
		{
			if (mRatioTemplate != ratio)
			{
				SetLayoutRatio(ratio);
				ReCalcVideoGridRatio();
			}
		}

		/// <summary>
		/// Fits videoGrid to the largest box of mRatioTemplate inside the available area, which is
		/// narrowed by NEMO_LIVE_COLUMN_WIDTH in live mode while the full-screen button is visible.
		/// For example, a 1600x800 area is 2.0 wide; with a 16:9 template (about 1.778) the width
		/// becomes about 1422 and the height stays 800.
		/// </summary>
		private void ReCalcVideoGridRatio()
		{
			double videolayout_height = layoutVideoGrid.ActualHeight;
			double videolayout_width = srcWin.ActualWidth;
            if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive && fullScreenBtn.IsVisible)
                videolayout_width = srcWin.ActualWidth - NEMO_LIVE_COLUMN_WIDTH;


            float layout_ratio = (float)(videolayout_width) / (float)(videolayout_height);
            float videolayout_recommened_width = (float)videolayout_width;
			float videolayout_recommened_height = (float)videolayout_height;
			if (layout_ratio > mRatioTemplate)
				videolayout_recommened_width = (float)videolayout_height * mRatioTemplate;
			else
				videolayout_recommened_height = (float)videolayout_width / mRatioTemplate;

			videoGrid.Width = videolayout_recommened_width;
			videoGrid.Height = videolayout_recommened_height;
		}

		private void SetLayoutRatio(float ratio)
		{
			mRatioTemplate = ratio;
		}

		private void ContentLayoutInfoAdjust()
		{
            // With no content sent or received, the receive mode is reset to content high priority
            // and nothing is trimmed.
            if (!mIsContentSendLayout && !mIsContentRecv)
            {
                DataManager.GetInstance().ContentRecvLayoutMode = UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY;
                return;
			}


            // i is the maximum number of cells kept: 4 while sending, 7 for gallery or
            // active-speaker priority, 1 for content only, and 2 for PIP or any other mode.
            int i = 0;
			// 存在共享，需要按共享布局进行显示
			if (mIsContentSendLayout)
			{
				i = 4;
			}
			else
			{
				UILayoutContentRecvMode mode = DataManager.GetInstance().ContentRecvLayoutMode;

                if (mode == UILayoutContentRecvMode.MULTI_PIC_GALLERY || mode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY)
				{
					i = 7;
					// Swaps the first active speaker found beyond index 1 into index 1, which
					// changes the order GetLayoutElemsPos sees. For example, a speaker at index 4
					// swaps with index 1, while a speaker at index 0 or 1 leaves the order
					// unchanged.
					for (int j = 0; j < mStreamInfo.layoutInfos.Length; j++)
					{
						if (mStreamInfo.layoutInfos[j].isActiveSpeaker && j > 1)
						{
							SDKLayoutInfoManaged position = mStreamInfo.layoutInfos[j];
							mStreamInfo.layoutInfos[j] = mStreamInfo.layoutInfos[1];
							mStreamInfo.layoutInfos[1] = position;
							break;
						}
					}
				}
				else if (mode == UILayoutContentRecvMode.TWO_PIC_PIP)
				{
					i = 2;
				}
				else if (mode == UILayoutContentRecvMode.CONTENT_ONLY)
				{
					i = 1;
				}
				else
				{
					i = 2;
				}
			}

			// For example, content only (i = 1) with 4 layoutInfos gives 5 cells, so cells 1 to 4
			// are cleared, their labels are reset, and the camera cell is removed.
			if (i < GetLayoutNumber(mStreamInfo))
			{
				for (int k = i; k < GetLayoutNumber(mStreamInfo); k++)
				{
					ClearRemoteElem(k, i);
				}

				DeleteLayoutImageItem("cameraCellName");
			}
		}

		/// <summary>
		/// Removes a cell's video image and its audio and info panels by indexed name. Its labels
		/// are reset only when the index is past the new list length, so cells still in use keep
		/// their labels.
		/// </summary>
		private void ClearRemoteElem(int i, int newVideListLength)
		{
			DeleteLayoutImageItem("videoCell" + i);

			DeleteLayoutStackPanelItem("audioIconName" + i);

			DeleteLayoutStackPanelItem("remoteInfoName" + i);

			if (i >= newVideListLength)
			{
				ResetVideoLabItem("VideoLabDisplayName" + i);

				ResetVideoLabItem("VideoLabAudioMute" + i);
			}
		}

		private void ClearLayout()
		{
			// i starts as the area count or the stream entry count, but mMaxELemNum overrides it:
			// 0 gives 0 and any positive value gives 1. With i at 0, every area's labels are
			// reset; with i at 1, area 0 keeps its labels.
			int i = mlayoutAreaList.Count;
			if (mStreamInfo != null && mStreamInfo.layoutInfos != null)
			{
				i = mStreamInfo.layoutInfos.Length;
			}

			if (mMaxELemNum == 0)
			{
				i = 0;
			}
			else if (mMaxELemNum > 0)
			{
				i = 1;
			}

			// Loops over every recorded area, not over the stream entries, and then removes the
			// local camera items.
			for (int j = 0; j < mlayoutAreaList.Count; j++)
			{
				ClearRemoteElem(j, i);
			}

			DeleteLayoutImageItem("cameraCellName");

			DeleteLayoutStackPanelItem("audioIconName");


			DeleteLayoutStackPanelItem("cameraInfoName");

			ResetVideoLabItem("LocalCameraVideoLabAudioMute");
		}

		/// <summary>
		/// An unknown label name does nothing; a found label is shrunk to zero size and centred.
		/// </summary>
		private void ResetVideoLabItem(string labName)
		{
			VideoLabel lab = null;
			mVideoLabList.TryGetValue(labName, out lab);
			if (lab != null)
			{
				lab.SetPosition(0, 0, 0, 0, HorizontalAlignment.Center, VerticalAlignment.Center);
			}
		}

    }
}
