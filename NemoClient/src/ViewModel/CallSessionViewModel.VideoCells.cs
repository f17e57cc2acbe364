/*
 * Builds and refreshes the video cells of the call layout grid: slot 0 holds the local camera, and
 * remote participant k sits in slot k+1. Each cell is a Border cached in mBorderList under a name
 * such as "videoCell3" or "cameraCellName". AnalyzeLayoutChangedInfo reorders an incoming layout
 * so participants keep their old slots and clears cells left over when the layout shrinks.
 * DrawRemoteVideoLayoutElem and DrawCameraVideoLayout fill each cell with live video or a
 * placeholder showing name and state. A double-click on a cell toggles a single maximized cell,
 * tracked in mMaxELemNum, and a received content cell keeps the annotation window aligned to its
 * screen rectangle.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Linq;
using NemoClient.Locator;
using System.Windows.Threading;
using VellaLix.Service;
using System.Text;
using WinXYSDK;
using System.Windows.Input;
using NemoClient.View.Utils;
using log4net; // via NuGET  
using log4net.Core;


namespace NemoClient.ViewModel
{
    /// <summary>
    /// 处理会话任务视频相关
    /// </summary>
	public partial class CallSessionViewModel : ViewModelBase
    {
        #region DrawRemoteVideoLayoutElem

        /// <summary>
        /// Fills remote slot i from mStreamInfo.layoutInfos[i] and places it in layout area i + 1.
        /// The cell is either live video or a placeholder Grid. The Border is reused when one is
        /// already cached as "videoCell" + i, so repeated calls only swap the child and update the
        /// area.
        /// </summary>
        private void DrawRemoteVideoLayoutElem(int i)
        {
            //共享时有底部排序栏
            if ((mIsContentSendLayout && i >= 3) || i >= 8)
            {
                // Caps the index: while sending content only i of 0..2 is drawn, otherwise 0..7.
                log.Info("---layout---: DrawRemoteVideoLayoutElem out of range i: " + i);
                return;
            }

            //Content 时候处理排序
            log.Info("-------layout------: drawremotelayout[" + i + "]");
            // While receiving content, i of 7 or more is skipped, and in CONTENT_ONLY mode only
            // slot 0 is drawn.
            if (mIsContentRecv)
            {
                if (i >= 7)
                {
                    log.Info("---layout---: content recv DrawRemoteVideoLayoutElem out of range i: " + i);
                    return;
                }

                if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.CONTENT_ONLY && i >= 1)
                {
                    log.Info("---layout---: content recv DrawRemoteVideoLayoutElem out of range i: " + i);
                    return;
                }
            }
            
            //将remoteName base64解密
            string decodeRemoteName = string.Empty;
            // A null or empty name leaves decodeRemoteName empty. The name must be valid Base64,
            // because a FormatException from FromBase64String is not caught in this method.
            if (mStreamInfo.layoutInfos[i].remoteName != null && mStreamInfo.layoutInfos[i].remoteName.Length > 0)
            {
                byte[] bytes = System.Convert.FromBase64String(mStreamInfo.layoutInfos[i].remoteName);
                UTF8Encoding utf8 = new UTF8Encoding(false);
                decodeRemoteName = utf8.GetString(bytes);
            }

            String elemName = "videoCell" + i;

            Border videoCell = GetBorderFromList(elemName);
            Boolean bNewVideoCell = false;
            // A new Border is only marked here. Registering it and attaching its handler happen at
            // the end, after the child is chosen, and only if the method has not returned early.
            if (videoCell == null)
            {
                bNewVideoCell = true;
                videoCell = new Border();
                videoCell.Child = null;
            }

            // The condition reduces to (mIsContentRecv || mIsContentSendLayout ||
            // IsLayoutIsGalleryMode). With neither content flag set, an active speaker is
            // highlighted only in gallery mode, and content cells are never highlighted.
            if (mStreamInfo.layoutInfos[i].isActiveSpeaker && !mStreamInfo.layoutInfos[i].isContent && 
                (!(!mIsContentRecv && !mIsContentSendLayout) || (!mIsContentRecv && !mIsContentSendLayout && DataManager.GetInstance().IsLayoutIsGalleryMode)))//语音激励存在与演讲模式或非演讲模式
            {
                videoCell.BorderBrush = Application.Current.FindResource("conductMeetingBG") as Brush;
                videoCell.BorderThickness = new Thickness(1);
            }
            else
            {
                // Only resets a thickness that is not already zero, so an unhighlighted cell is
                // not assigned a new Thickness on every redraw.
                if (videoCell.BorderThickness.Left != 0)
                {
                    videoCell.BorderThickness = new Thickness(0);
                }
            }

            if (mStreamInfo.layoutInfos[i].layoutVideoState == LayoutVideoStateManaged.STREAMS_SENDING)
            {//远端有视频
                // A content stream with an empty dataSourceID has no video element. Its picture
                // comes instead from a binding to ContentImage on the inherited DataContext, shown
                // on black.
                if (mStreamInfo.layoutInfos[i].dataSourceID == string.Empty && mStreamInfo.layoutInfos[i].isContent)
                {//远端发送AirView画面
                    Image image = new Image();

                    Binding binding = new Binding();
                    binding.Mode = BindingMode.TwoWay;
                    binding.Path = new PropertyPath("ContentImage");
                    image.SetBinding(Image.SourceProperty, binding);
                    videoCell.Child = image;
                    videoCell.Background = System.Windows.Media.Brushes.Black;
                }
                else
                {
                    // getVideoElement returns the render element for the stream identified by
                    // dataSourceID.
                    FrameworkElement remoteVideoShowWnd = NemoServiceFactory.getNemoService().getVideoElement(mStreamInfo.layoutInfos[i].dataSourceID);
                    if (null != remoteVideoShowWnd)
                    {
                        // A WPF element can have only one parent, so it is detached from any other
                        // Border first. Setting it as Child while it still belongs to another cell
                        // would throw.
                        try
                        {
                            //先从原来的Border中移除
                            if (remoteVideoShowWnd.Parent != null && remoteVideoShowWnd.Parent is Border
                                && remoteVideoShowWnd.Parent != videoCell)
                            {
                                Border srcBorder = remoteVideoShowWnd.Parent as Border;
                                srcBorder.Child = null;
                            }

                            if (videoCell.Child != remoteVideoShowWnd)
                            {
                                videoCell.Child = remoteVideoShowWnd;
                            }

                            //onvideolayout CB传过来的Content子图
                            if (mStreamInfo.layoutInfos[i].isContent)
                            {
                                mContentRecvViewBorder = videoCell;
                                videoCell.SizeChanged -= ContentBdVideoCell_SizeChanged;
                                videoCell.SizeChanged += ContentBdVideoCell_SizeChanged;

                                this.srcWin.LocationChanged -= CallSessionWindow_LocationChanged;
                                this.srcWin.LocationChanged += CallSessionWindow_LocationChanged;
                                OnContentRecvViewChanged();
                            }
                        }
                        catch (Exception e)
                        {
                            log.Error("DrawRemoteVideoLayoutElem, e: " + e);
                        }

                    }
                    else
                    {
                        log.Info("---jdoe layout---: remote elem is null");
                        // With no video element the method returns before the registration step,
                        // so a new cell is never added and an existing cell keeps its old area.
                        return;
                    }

                }
            }
            else
            {

                // No live video: the placeholder is a background image overlaid with a centered
                // stack of avatar, name and state text.
                Grid layoutGrid = new Grid();
                layoutGrid.VerticalAlignment = VerticalAlignment.Stretch;
                layoutGrid.HorizontalAlignment = HorizontalAlignment.Stretch;

                Image image = new Image();

                //AirView Background
                if (mStreamInfo.layoutInfos[i].isContent && mStreamInfo.layoutInfos[i].layoutVideoState == LayoutVideoStateManaged.MEDIA_SHARING_AUDIO_ONLY)
                {
                    image.Source = Application.Current.FindResource("imgMediaBG") as BitmapImage;
                    layoutGrid.Children.Add(image);
                }
                else
                {
                    image.Source = Application.Current.FindResource("imgLayoutItemBG") as BitmapImage;
                    layoutGrid.Children.Add(image);

                    // The mic-mute icon is drawn 34 wide in the top-left corner, 10 in from each
                    // edge.
                    if(mStreamInfo.layoutInfos[i].isAudioMute )
                    {
                        Image muteImge = new Image();
                        muteImge.Source = Application.Current.FindResource("imgMicMuteOnVideo") as BitmapImage;
                        muteImge.Width = 34;
                        muteImge.Margin = new Thickness(10,10,0,0);
                        muteImge.VerticalAlignment = VerticalAlignment.Top;
                        muteImge.HorizontalAlignment = HorizontalAlignment.Left;
                        layoutGrid.Children.Add(muteImge);
                    }


                }

                StackPanel texSP = new StackPanel();
                Color TextColor = Color.FromArgb(255, 255, 255, 255);
                if (mStreamInfo.layoutInfos[i].isContent && mStreamInfo.layoutInfos[i].layoutVideoState == LayoutVideoStateManaged.MEDIA_SHARING_AUDIO_ONLY)
                {
                    //AirView Audio Only
                    String usrStateAirView = decodeRemoteName + (string)Application.Current.FindResource("MEDIA_SHARING_AUDIO_ONLY");
                    TextBlock usrTextAirView = new TextBlock();
                    usrTextAirView.FontSize = 16;
                    usrTextAirView.Opacity = 0.8;
                    usrTextAirView.Foreground = new SolidColorBrush(TextColor);
                    usrTextAirView.HorizontalAlignment = HorizontalAlignment.Center;
                    usrTextAirView.Text = usrStateAirView;
                    texSP.Children.Add(usrTextAirView);

                    //添加是否静音语音激励标识
                    Image audioFluctuationImage = new Image();
                    // The negative top margin pulls the indicator 20 up so it overlaps the label
                    // above it.
                    audioFluctuationImage.Margin = new Thickness(0, -20, 0, 0);
                    audioFluctuationImage.Stretch = Stretch.None;
                    audioFluctuationImage.Source = Application.Current.FindResource("imgAudioFluctuation") as BitmapImage;
                    texSP.Children.Add(audioFluctuationImage);
                }
                else
                {
                    // rSpan of area i + 1 decides what fits: above 8 an avatar circle is added,
                    // and at 2 or less the name block is pushed down 20.
                    if (mlayoutAreaList[i + 1].rSpan > 8) // 窗口大小大于483以后，头像显示
                    {
                        ImageBrush img = null;
                        img = new ImageBrush(Application.Current.FindResource("imageDefaulContact") as ImageSource);

                        Ellipse myAvatarEllipse = new Ellipse(); // Create a circle.
                        myAvatarEllipse.Height = mAvatar_Height_Width; // Set the height of the circle.
                        myAvatarEllipse.Width = mAvatar_Height_Width; // Set the width of the circle.
                        myAvatarEllipse.Fill = img;
                        texSP.Children.Add(myAvatarEllipse);
                    }

                    //视频最小化处理
                    StackPanel NameStateSP = new StackPanel();
                    NameStateSP.Orientation = Orientation.Vertical;
                    if (mlayoutAreaList[i + 1].rSpan <= 2)
                        NameStateSP.Margin = new Thickness(0, 20, 0, 0);

                    TextBlock usrText = new TextBlock();
                    usrText.FontSize = 16;
                    usrText.Foreground = new SolidColorBrush(TextColor);
                    usrText.HorizontalAlignment = HorizontalAlignment.Center;
                    usrText.Text = decodeRemoteName;
                    NameStateSP.Children.Add(usrText);

                    TextBlock usrState = new TextBlock();
                    usrState.Margin = new Thickness(0, 10, 0, 0);
                    usrState.FontSize = 12;
                    usrState.Foreground = new SolidColorBrush(TextColor);
                    usrState.HorizontalAlignment = HorizontalAlignment.Center;
                    // The state line is text derived from the video state and the mute reason.
                    usrState.Text = GetUnusualVideoStateString(mStreamInfo.layoutInfos[i].layoutVideoState, mStreamInfo.layoutInfos[i].videoMuteReason);
                    NameStateSP.Children.Add(usrState);

                    texSP.Children.Add(NameStateSP);
                }

                texSP.Orientation = Orientation.Vertical;
                texSP.VerticalAlignment = VerticalAlignment.Center;
                texSP.HorizontalAlignment = HorizontalAlignment.Center;

                layoutGrid.Children.Add(texSP);
                videoCell.Child = layoutGrid;
            }


            // Registration is guarded because AddLayoutImageItem and UpdateUIElementArea may
            // throw. A failure is only logged, and the child set above stays in place.
            try
            {
                if (bNewVideoCell)
                {
                    // The name "borderIndex" + (i + 1) is what LayoutBorderMouseUp parses back
                    // into a slot number. For i = 2 the name is "borderIndex3", so the slot is 3.
                    videoCell.Name = "borderIndex" + (i + 1);
                    // Passing true for handledEventsToo lets a double-click reach the handler even
                    // when the hosted video element marks MouseDown as handled.
                    videoCell.AddHandler(Border.MouseDownEvent, new MouseButtonEventHandler(LayoutBorderMouseUp), true);
                    AddLayoutImageItem(videoCell, elemName, mlayoutAreaList[i + 1]);
                }
                else
                {
                    UpdateUIElementArea(videoCell, mlayoutAreaList[i + 1]); // 更新大小 
                }
            }
            catch (Exception e)
            {
                log.Info("---layout---: i: " + i + ", e: " + e);
            }
            

        }
        #endregion



        /// <summary>
        /// Reorders info.layoutInfos in place so each participant found in the previous layout
        /// mStreamInfo moves back to the index it held there, then clears remote cells past the new
        /// count. mStreamInfo itself is not changed here.
        /// </summary>
        private void AnalyzeLayoutChangedInfo(LayoutChangedInfoManaged info)
        {
            InitReflashMark();

            // Any missing array on either side aborts the method, but only after InitReflashMark
            // has already run.
            if (info == null || info.layoutInfos == null || mStreamInfo == null || mStreamInfo.layoutInfos == null)
            {
                log.Info("AnalyzeLayoutChangedInfo new/old layoutStreamInfo is null ");
                return;
            }

            int oldLayoutStreamInfoLen = mStreamInfo.layoutInfos.Length; // 上一次布局信息参会者个数
            int newLayoutStreamInfoLen = info.layoutInfos.Length; // 本次布局信息参会者个数
            // In gallery mode without received content, matching starts at index 0. Otherwise
            // index 0 is left where it is and matching starts at 1.
            int notActiveSpeakLayoutPosition = DataManager.GetInstance().IsLayoutIsGalleryMode && !mIsContentRecv ? 0 : 1;//如果是演讲者模式且不是content
            int sameParticipantCount = 0;

            //更新新布局信息中与原来第i个参会者一致的参会者的位置
            for (int i = notActiveSpeakLayoutPosition; (i < MAX_ELEM_NUM - 1) && (i < newLayoutStreamInfoLen); )
            {
                Boolean bFound = false;
                for (int j = notActiveSpeakLayoutPosition; (j < MAX_ELEM_NUM - 1) && (j < oldLayoutStreamInfoLen); j++)
                {
                    //same participant
                    if ((info.layoutInfos[i].participantId == mStreamInfo.layoutInfos[j].participantId) &&
                        (info.layoutInfos[i].isContent == mStreamInfo.layoutInfos[j].isContent) &&
                        i != j)
                    {
                        // An old index past the end of the new array maps to the last new index.
                        // For example, with old index 4 and a new length of 3, the entry goes to
                        // index 2.
                        Int32 index = j >= newLayoutStreamInfoLen ? newLayoutStreamInfoLen - 1 : j;
                        if (index != i)
                        {
                            SDKLayoutInfoManaged temp = info.layoutInfos[i];
                            info.layoutInfos[i] = info.layoutInfos[index];
                            info.layoutInfos[index] = temp;
                            bFound = true;
                            break;
                        }
                    }
                }
                //is not same
                if (!bFound)
                {
                    i++;
                    continue;
                }
                sameParticipantCount++;
                //is all same
                if (sameParticipantCount >= newLayoutStreamInfoLen)
                    break;
            }

            

            mBCleanAll = false;
            //清除索引号大于 newLayoutStreamInfoLen 的 remote element
            if (newLayoutStreamInfoLen < oldLayoutStreamInfoLen)
            {
                for (int i = newLayoutStreamInfoLen; i < oldLayoutStreamInfoLen; i++)
                {
                    ClearRemoteElem(i, newLayoutStreamInfoLen);
                }

            }

        }

        /// <summary>
        /// True only when mBorderList has an entry under elemName and that entry is a Border. Any
        /// other element type under the name counts as absent.
        /// </summary>
        private bool FindLayoutImageItem(string elemName)
        {
            FrameworkElement element = null;
            try
            {
                mBorderList.TryGetValue(elemName, out element);
                Border border = element as Border;
                if (null != border)
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                log.Debug("---layout---: FindLayoutImageItem elemName: " + elemName + "exception: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns the cached Border for borderName, or null when the name is missing or maps to a
        /// non-Border element. Exceptions are logged and also give null.
        /// </summary>
        private Border GetBorderFromList(string borderName)
        {
            FrameworkElement element = null;
            try
            {
                mBorderList.TryGetValue(borderName, out element);
                Border border = element as Border;
                if (null != border)
                {
                    return border;
                }
                return null;
            }
            catch (Exception e)
            {
                log.Debug("---layout---: GetBorderFromList borderName: " + borderName + "exception: " + e.ToString());
                return null;
            }
        }

        /// <summary>
        /// 切换视频窗口显示
        /// </summary>
        private void DrawCameraVideoLayout(Boolean UpdateVideoIconNow = false)
        {
            // Draws or refreshes the local camera cell in slot 0, which uses area
            // mlayoutAreaList[0].
            String elemName = "cameraCellName";

            // The local cell is hidden while receiving content in CONTENT_ONLY mode, or in either
            // two-picture mode unless exactly two layout slots exist.
            if (mIsContentRecv && (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.CONTENT_ONLY ||
                ((DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_PIP ||
                DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_SYMMETRIC) &&
                mLayoutNumber != 2)))
            {
                log.Info("===Content recv=== mode: " + DataManager.GetInstance().ContentRecvLayoutMode.ToString());
                return;
            }

           

            // With no areas computed yet, the grid is set up for 16:9 and slot 0 gets the full
            // area 0,0,24,24.
            if (mlayoutAreaList.Count <= 0)
            {
                UpdateVideoGridLayout(16.0f / 9.0f);

                mlayoutAreaList.Add(new LayoutElemArea(0, 0, 24, 24));

            }


            Border cameraBorder = GetBorderFromList(elemName);

            // The cell is rebuilt only when it is not registered yet or when the mute state
            // differs from the one last drawn, which mVideoMuteStateBak records. Otherwise only
            // its area is updated, for example after a window resize.
            if (!FindLayoutImageItem(elemName) || mVideoMuteStateBak != mVideoMuteState)
            {
                mVideoMuteStateBak = mVideoMuteState;

                Boolean bNewCameraBorder = false;
                if (cameraBorder == null)
                {
                    bNewCameraBorder = true;
                    cameraBorder = new Border();
                    cameraBorder.Child = null;
                }

                //子会场摄像头是会议灰，主席会场是本地
                if (!mVideoMuteState)
                {

                    log.Info("---video elemt--- DrawCameraVideoLayout");
                    // While the camera is on, the local capture element for LOCAL_CAMERA_ORDINAL
                    // becomes the child. It is only reassigned if it differs from the current
                    // child.
                    FrameworkElement cameraWnd = NemoServiceFactory.getNemoService().getVideoElement4Camera(VideoCaptureOrdinalManaged.LOCAL_CAMERA_ORDINAL);
                    if (cameraBorder.Child != cameraWnd)
                    {
                        cameraBorder.Child = cameraWnd;
                    }
                }

                if (bNewCameraBorder)
                {
                    cameraBorder.Name = "borderIndex0";
                    // Slot 0 is named "borderIndex0", so a double-click on it maximizes or
                    // restores the local view as index 0.
                    cameraBorder.AddHandler(Border.MouseDownEvent, new MouseButtonEventHandler(LayoutBorderMouseUp), true);

                    AddLayoutImageItem(cameraBorder, elemName, mlayoutAreaList[0]);
                }
                else
                {
                    UpdateUIElementArea(cameraBorder, mlayoutAreaList[0]);
                }


            }
            else if (null != cameraBorder)
            {
                // 窗口大小变化时
                UpdateUIElementArea(cameraBorder, mlayoutAreaList[0]);
            }

            // While the camera is muted, a new placeholder Grid replaces the child on every call,
            // not only when the mute state changes.
            if (mVideoMuteState && null != cameraBorder)
            {// 关闭摄像头显示头像信息
                Grid layoutGrid = new Grid();
                layoutGrid.VerticalAlignment = VerticalAlignment.Stretch;
                layoutGrid.HorizontalAlignment = HorizontalAlignment.Stretch;

                Image image = new Image();
                image.Source = Application.Current.FindResource("imgLayoutItemBG") as BitmapImage;
                layoutGrid.Children.Add(image);

                // 如果存在意义不明的图层，先删除
                DeleteLayoutStackPanelItem("audioIconName");

                DeleteLayoutStackPanelItem("cameraInfoName");

                StackPanel texSP = new StackPanel();
                if (mlayoutAreaList[0].rSpan > 8) // 窗口大小大于483以后，头像显示
                {
                    ImageBrush img = null;
                    img = new ImageBrush(Application.Current.FindResource("imageDefaulContact") as ImageSource);
                    // The default contact image is only the initial source. The user's round image
                    // from DataManager replaces it right away.
                    img.ImageSource = DataManager.GetInstance().RoundImage;
                    Ellipse myLocalAvatarEllipse = new Ellipse(); // Create a circle.
                    myLocalAvatarEllipse.Height = mAvatar_Height_Width; // Set the height of the circle.
                    myLocalAvatarEllipse.Width = mAvatar_Height_Width; // Set the width of the circle.
                    myLocalAvatarEllipse.Fill = img;
                    texSP.Children.Add(myLocalAvatarEllipse);
                }
                StackPanel NameStateSP = new StackPanel();
                NameStateSP.Orientation = Orientation.Vertical;
                NameStateSP.Margin = new Thickness(0, 20, 0, 0);

                Color TextColor = Color.FromArgb(255, 255, 255, 255);

                TextBlock usrText = new TextBlock();
                usrText.FontSize = 16;
                usrText.Foreground = new SolidColorBrush(TextColor);
                usrText.HorizontalAlignment = HorizontalAlignment.Center;
                // The local placeholder shows the user's display name above the muted-state text.
                usrText.Text = AppUIState.getIntance().DisplayName;
                NameStateSP.Children.Add(usrText);

                TextBlock usrState = new TextBlock();
                usrState.Margin = new Thickness(0, 10, 0, 0);
                usrState.FontSize = 12;
                usrState.Foreground = new SolidColorBrush(TextColor);
                usrState.HorizontalAlignment = HorizontalAlignment.Center;
                usrState.Text = Application.Current.FindResource("layoutStateMute") as string;
                NameStateSP.Children.Add(usrState);

                texSP.Children.Add(NameStateSP);

                texSP.Orientation = Orientation.Vertical;
                texSP.VerticalAlignment = VerticalAlignment.Center;
                texSP.HorizontalAlignment = HorizontalAlignment.Center;

                layoutGrid.Children.Add(texSP);
                cameraBorder.Child = layoutGrid;
            }
        }

        /// <summary>
        /// Removes spName from both videoGrid and mBorderList, but only when its entry is a
        /// StackPanel. Any other entry type under that name is left untouched.
        /// </summary>
        private void DeleteLayoutStackPanelItem(String spName)
        {
            FrameworkElement element = null;
            mBorderList.TryGetValue(spName, out element);
            StackPanel stackPanal = element as StackPanel;
            if (null != stackPanal)
            {
                videoGrid.Children.Remove(stackPanal);
                mBorderList.Remove(spName);
            }
        }

        private void LayoutBorderMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click counts. The slot number is the text after the 11-character
            // prefix "borderIndex", so "borderIndex0" gives the local slot 0 and "borderIndex4"
            // gives remote slot 4.
            if (e.ClickCount == 2)
            {
                Border sourceBorder = sender as Border;
                int index = int.Parse(sourceBorder.Name.Substring(11));
                handleDoubleClickLayoutElem(index);
            }
        }

        /// <summary>
        /// Toggles maximization. mMaxELemNum is -1 when nothing is maximized, and otherwise holds
        /// the slot last maximized. A double-click on any cell while one is maximized restores the
        /// normal layout, whatever the index.
        /// </summary>
        private void handleDoubleClickLayoutElem(int index)
        {
            // Far-end camera control is turned off and any forced target is reset first. Each
            // branch below turns it back on only when its own conditions are met.
            ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;
            AppUIState.getIntance().ForceID = -1;
            AppUIState.getIntance().ForceOri = 0;//默认方向
            AppUIState.getIntance().ForceLayoutIsVideoMute = false;
            if (mMaxELemNum >= 0)
            {
                // Restore path: the force target is cleared, mMaxELemNum returns to -1, and the
                // stored LayoutInfo is replayed through onVideoLayoutChanged to redraw the full
                // layout.
                NemoServiceFactory.getNemoService().setLayoutForceTarget(0);
                mCustomLayoutMgr.mForceId = -1;
                if(AppUIState.getIntance().FECCWindow!=null)
                {
                    AppUIState.getIntance().FECCWindow.updatePidDevCapability();
                }

                mMaxELemNum = -1;
                onVideoLayoutChanged(AppUIState.getIntance().LayoutInfo);
                // In chairman mode the chairman's entry decides control. Otherwise a lone remote
                // entry decides, and failing both the active layout entry decides. In each case a
                // non-zero feccOri enables control.
                if (AppUIState.getIntance().IsChairmanMode && AppUIState.getIntance().LayoutInfo.layoutInfos.Length != 0)
                {
                    string chairmanPid = AppUIState.getIntance().ChairmanPID;
                    var contains = AppUIState.getIntance().LayoutInfo.layoutInfos.ToList().Find(item => item.remoteID == chairmanPid);

                    if (contains != null && contains.feccOri != 0)
                    {
                        ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;
                    }
                }
                else if (AppUIState.getIntance().LayoutInfo.layoutInfos.Length == 1)
                {
                    foreach (SDKLayoutInfoManaged info in AppUIState.getIntance().LayoutInfo.layoutInfos)
                    {
                        if (info.feccOri != 0)
                        {
                            ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;
                        }
                    }
                }
                else if (DataManager.GetInstance().ActiveLayoutInfo != null && DataManager.GetInstance().ActiveLayoutInfo.feccOri != 0)
                {
                    ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;
                }
                UpdateLabelPosition(mFullScreenState);

                //update请求流信息
                mCustomLayoutMgr.UpdateRequiredStream();
            }
            else
            {
                // Maximize path: slot 0 forces the local view, with ForceID set to 0.
                if (index == 0)
                {
                    AppUIState.getIntance().ForceID = 0;
                    AppUIState.getIntance().ForceOri = 0;
                }

                if (index > 0)
                {
                    // For a remote slot the participant at layoutInfos[index - 1] becomes the
                    // forced target, and the required streams are requested again before the cell
                    // is redrawn.
                    mCustomLayoutMgr.mForceId = (int)mStreamInfo.layoutInfos[index - 1].participantId;
                    mCustomLayoutMgr.UpdateRequiredStream();

                    AppUIState.getIntance().ForceID = mCustomLayoutMgr.mForceId;
                    AppUIState.getIntance().ForceOri = mStreamInfo.layoutInfos[index-1].feccOri;
                    AppUIState.getIntance().ForceLayoutIsVideoMute = mStreamInfo.layoutInfos[index-1].isVideoMute;

                    // Remote IDs containing DESK, APP or SOFT get no camera control. A TVBOX entry
                    // keeps control only if its entry in LayoutInfo has a non-zero feccOri.
                    if (mStreamInfo.layoutInfos[index - 1].remoteID.Contains("DESK") ||
                        mStreamInfo.layoutInfos[index - 1].remoteID.Contains("APP") ||
                        mStreamInfo.layoutInfos[index - 1].remoteID.Contains("SOFT"))
                    {
                        ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;
                    }
                    else
                    {
                        ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;
                        if (mStreamInfo.layoutInfos[index-1].remoteID.Contains("TVBOX") && AppUIState.getIntance().LayoutInfo != null)
                        {
                            var contains = AppUIState.getIntance().LayoutInfo.layoutInfos.ToList().Find(item => item.remoteID == mStreamInfo.layoutInfos[index-1].remoteID);
                            if (contains != null && contains.feccOri == 0)
                            {
                                ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;
                            }
                             
                        }
                    }

                    // Moves the chosen participant to layoutInfos[0], because DrawMaxLayoutElem
                    // always draws the remote cell from index 0. Example: index 3 swaps entries 2
                    // and 0. For index 1 the entry is already at 0.
                    if (index > 1)
                    {
                        SDKLayoutInfoManaged temp = mStreamInfo.layoutInfos[index - 1];
                        mStreamInfo.layoutInfos[index - 1] = mStreamInfo.layoutInfos[0];
                        mStreamInfo.layoutInfos[0] = temp;
                    }
                }

                if (AppUIState.getIntance().FECCWindow != null)
                {
                    AppUIState.getIntance().FECCWindow.updatePidDevCapability();
                }
                
                mMaxELemNum = index;
                DrawMaxLayoutElem();
                UpdateLabelPosition(mFullScreenState);
            }
        }

        /// <summary>
        /// Draws the single maximized cell over the full area 0,0,24,24, then calls ClearRemoteElem
        /// for each index from begin to mLayoutNumber - 1. It reads mMaxELemNum, so that field must
        /// be set before the call.
        /// </summary>
        private void DrawMaxLayoutElem()
        {
            UpdateVideoGridLayout(16.0f / 9.0f);


            int begin = 0;
            // mMaxELemNum 0 means the local camera fills the area. Any other value means remote
            // entry 0 fills area slot 1, and the local camera cell is removed.
            if (mMaxELemNum == 0)// 最大化本地视频
            {
                mlayoutAreaList[0] = new LayoutElemArea(0, 0, 24, 24);
                DrawCameraVideoLayout(false);
            }
            else // 最大化远端视频 到cell-1
            {
                DeleteLayoutImageItem("cameraCellName");

                begin = 1;
                // This assumes mlayoutAreaList already has a slot 1 after UpdateVideoGridLayout.
                // DrawRemoteVideoLayoutElem(0) reads its area from there.
                mlayoutAreaList[1] = new LayoutElemArea(0, 0, 24, 24);
                DrawRemoteVideoLayoutElem(0);
            }

            //清除其他的video elem
            for (int i = begin; i < mLayoutNumber; i++)
            {
                ClearRemoteElem(i, begin);
            }
        }

        
        /// <summary>
        /// ---CallSessionWindow_LocationChanged---
        /// </summary>
        private void CallSessionWindow_LocationChanged(object sender, EventArgs e)
        {
            // A window move changes the content cell's screen position, so the annotation window
            // is realigned.
            OnContentRecvViewChanged();
        }

        /// <summary>
        /// ---content ContentBdVideoCell_SizeChanged---
        /// </summary>
        private void ContentBdVideoCell_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A content cell resize changes its rectangle, so the annotation window is resized to
            // match.
            OnContentRecvViewChanged();
        }

        private void OnContentRecvViewChanged()
        {
            // The annotation window is only repositioned while it is visible. It is fetched from
            // AppUIState on every call.
            if (AppUIState.getIntance().AnnotationWindow.Visibility == Visibility.Visible)
            {
                AppUIState.getIntance().AnnotationWindow.SetWindowSize(GetContentWindowRect());
            }
        }

        /// <summary>
        /// Returns the content cell's screen rectangle in device-independent units, or an empty
        /// 0,0,0,0 rectangle when no content cell is recorded or the conversion throws.
        /// </summary>
        public System.Windows.Rect GetContentWindowRect()
        {
            Rect rectContentWindow = new Rect(0, 0, 0,0);
            try
            {
                if (null != mContentRecvViewBorder)
                {
                    // PointToScreen yields device pixels, and TransformFromDevice converts them to
                    // the same units as ActualWidth and ActualHeight. At 150% scaling, (300,150)
                    // becomes (200,100).
                    Point p = mContentRecvViewBorder.PointToScreen(new Point(0, 0));
                    PresentationSource source = PresentationSource.FromVisual(srcWin);
                    p = source.CompositionTarget.TransformFromDevice.Transform(p);
                    rectContentWindow.X = p.X;
                    rectContentWindow.Y= p.Y;


                    rectContentWindow.Width = mContentRecvViewBorder.ActualWidth;
                    rectContentWindow.Height = mContentRecvViewBorder.ActualHeight;
                }
            }
            catch (Exception e)
            {
                // Errors such as a cell or window not yet connected to a presentation source are
                // logged, and the rectangle stays empty.
                log.Error(e.Message);
                log.Error(e.StackTrace);

            }
            return rectContentWindow;
        }
        
    }
}
