/*
 * A far-end camera control panel for a call. On construction and on updatePidDevCapability, it
 * picks the target participant id, capability bits and video-mute flag from AppUIState, then shows
 * or enables the zoom and direction buttons to match. Pressing a button records the key and starts
 * a 0.8 second timer. If the button is still held when the timer fires, the tick sends the
 * continuous move command. Releasing sends a per-direction stop command if the tick has not fired
 * yet; otherwise it sends a zoom or tilt stop. All press state is reset on release.
 */
using NemoClient.View.Utils;
using VellaLix.Service;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WinXYSDK;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// FeccOpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FeccOpWindow : Window
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(FeccOpWindow).Name);

        /// <summary>
        /// A value of -1 means no target participant was found; the timer tick refuses to send a
        /// command for it.
        /// </summary>
        private int pid;
        /// <summary>
        /// A capability bitmask read by ApplyFeccCapability: 0x10 enables zoom, 0x02 left/right,
        /// and 0x04 up/down.
        /// </summary>
        private uint feccOri;
        private int curKey = -1;                        // 1 - left; 2 - up; 3 - right; 4 - down; 5 - zoom in; 6 - zoom out;
        /// <summary>
        /// The press state: -1 is idle, 0 means a button is down but the timer has not fired, and 1
        /// means the timer fired and a continuous move command was sent.
        /// </summary>
        private int curFeccState = -1;
        private bool mIsVideoMute = false;
        /// <summary>
        /// Set for keys 5 and 6. After the timer has fired, it makes mouse-up send the zoom stop
        /// command.
        /// </summary>
        private bool mIsZoom = false;
        /// <summary>
        /// Set for keys 2 and 4. After the timer has fired, it makes mouse-up send the vertical
        /// tilt stop command.
        /// </summary>
        private bool mIsVer = false;
        /// <summary>
        /// Used together with feccTimer.IsEnabled to ignore a repeated button-down while a press is
        /// already pending.
        /// </summary>
        private bool isPressed = false;
        private DispatcherTimer feccTimer;
        public FeccOpWindow()
        {
            InitializeComponent();
            // The English layout makes the window and the tips row taller to fit the English tip
            // text.
            if (AppUtils.slanguage.Equals("EN"))
            {
                Height = 290;
                row_Tips.Height = new GridLength(110);
                Fecc_Tip_EN.Visibility = Visibility.Visible;
                Fecc_Tip_CN.Visibility = Visibility.Hidden;
            }
            else if (AppUtils.slanguage.Equals("CN") || AppUtils.slanguage.Equals("TW"))
            {
                Fecc_Tip_EN.Visibility = Visibility.Hidden;
                Fecc_Tip_CN.Visibility = Visibility.Visible;
            }
            AppUtils.registerCantMoveOutParentWindow(this);

            // This variable is captured by the tick handler and shared across ticks. If curKey is
            // outside 1–6, it keeps the command from the previous tick, or NONE on the first tick.
            FECCCommandMananged feccCmd = FECCCommandMananged.FECCCommand_NONE;
            feccTimer = new DispatcherTimer();
            feccTimer.Interval = TimeSpan.FromSeconds(0.8);
            feccTimer.Tick += delegate (object sender, EventArgs args)
            {
                if (pid == -1)
                {
                    log.Error("fecc timer tick has no pid!");
                    return;
                }
                log.Info("fecc timer tick pid : " + pid);
                curFeccState = 1;
                // Stopping the timer here makes it a one-shot delay: each press fires at most one
                // move command.
                feccTimer.Stop();
                switch (curKey)
                {
                    case 1: feccCmd = FECCCommandMananged.FECCCommand_Left; break;
                    case 2: feccCmd = FECCCommandMananged.FECCCommand_Up; break;
                    case 3: feccCmd = FECCCommandMananged.FECCCommand_Right; break;
                    case 4: feccCmd = FECCCommandMananged.FECCCommand_Down; break;
                    case 5: feccCmd = FECCCommandMananged.FECCCommand_ZoomIn; break;
                    case 6: feccCmd = FECCCommandMananged.FECCCommand_ZoomOut; break;
                }

                log.Info("fecc farEndHardwareControl --->" + feccCmd.ToString() + "     pid --->" + pid + "     curState--->" + curFeccState);
                NemoServiceFactory.getNemoService().farEndHardwareControl(pid, feccCmd, 10);
            };
           
            detectPidFeccOri();
        }

        /// <summary>
        /// The target is chosen in this order. Chairman mode uses the chairman's layout entry. A
        /// single participant uses the forced values when ForceID is 0, otherwise the first layout
        /// entry. Otherwise the forced id is used if it is non-negative, then the maximized cell.
        /// If none of these apply, the whole panel is disabled.
        /// </summary>
        private void detectPidFeccOri()
        {
            content.IsEnabled = true;
            if (AppUIState.getIntance().IsChairmanMode && AppUIState.getIntance().LayoutInfo != null) // chairman mode
            {
                // If no layout entry has the chairman's remote ID, pid becomes -1 and feccOri
                // becomes 0, so every move and zoom control ends up disabled.
                SDKLayoutInfoManaged layoutInfo = AppUIState.getIntance().LayoutInfo.layoutInfos.ToList().Find(item => item.remoteID == AppUIState.getIntance().ChairmanPID);
                if (layoutInfo != null)
                {
                    pid = (int)layoutInfo.participantId;
                    feccOri = layoutInfo.feccOri;
                    mIsVideoMute = layoutInfo.isVideoMute;
                }
                else
                {
                    pid = -1;
                    feccOri = 0;
                    mIsVideoMute = false;
                }
                
            }
            else if (AppUIState.getIntance().LayoutInfo != null && AppUIState.getIntance().LayoutInfo.participantsCount == 1)     // default one person mode
            {
                if (AppUIState.getIntance().ForceID == 0)
                {
                    pid = AppUIState.getIntance().ForceID;
                    feccOri = AppUIState.getIntance().ForceOri;
                    mIsVideoMute = AppUIState.getIntance().ForceLayoutIsVideoMute;
                }
                else if (AppUIState.getIntance().LayoutInfo.layoutInfos.Length > 0)
                {
                    

                    SDKLayoutInfoManaged layoutInfo = AppUIState.getIntance().LayoutInfo.layoutInfos[0];
                    if (layoutInfo != null)
                    {
                        pid = (int)layoutInfo.participantId;
                        feccOri = layoutInfo.feccOri;
                        mIsVideoMute = layoutInfo.isVideoMute;
                    }
                }
            }
            else if (AppUIState.getIntance().ForceID >= 0)
            {
                pid = AppUIState.getIntance().ForceID;
                feccOri = AppUIState.getIntance().ForceOri;
                mIsVideoMute = AppUIState.getIntance().ForceLayoutIsVideoMute;
            }
            else if (AppUIState.getIntance().MaxCell != 0)
            {
                pid = AppUIState.getIntance().MaxCell;
                feccOri = AppUIState.getIntance().MaxCellOri;
                mIsVideoMute = AppUIState.getIntance().MaxCellIsVideoMute;
			}
			else
			{
				// Only the panel is disabled here; pid and feccOri keep their previous values,
				// which are then applied below.
				content.IsEnabled = false;
			}

            ApplyFeccCapability(feccOri);
        }

        /// <summary>
        /// Re-runs target detection, for use when the layout or the target participant changes
        /// while the window is open.
        /// </summary>
        public void updatePidDevCapability()
        {
            detectPidFeccOri();
        }

        /// <summary>
        /// Everything is hidden or disabled first, then turned on bit by bit. For example, feccOri
        /// 0x12 (0x10 | 0x02) shows zoom and enables left/right, while up/down stay disabled.
        /// </summary>
        private void ApplyFeccCapability(uint feccOri)
        {
            btn_zoom_in.Visibility = btn_zoom_out.Visibility = Visibility.Hidden;
            left.IsEnabled = top.IsEnabled = right.IsEnabled = bottom.IsEnabled = false;
            if ((feccOri & 0x10) == 0x10)
            {
                btn_zoom_in.Visibility = btn_zoom_out.Visibility = Visibility.Visible;
            }
            
            // Video mute blocks pan and tilt but does not hide the zoom buttons.
            if ((feccOri & 0x02) == 0x02 && !mIsVideoMute)
            {
                left.IsEnabled = right.IsEnabled = true;
            }
            if ((feccOri & 0x04) == 0x04 && !mIsVideoMute)
            {
                top.IsEnabled = bottom.IsEnabled = true;
            }
        }
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseFECCWindow();
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            AppUIState.getIntance().CloseFECCWindow();
            AppUIState.getIntance().SetCallWindowEnableStatus(true);
        }

        #region Command

        private void CommonButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            feccTimer.Stop();
            FECCCommandMananged feccCmd = FECCCommandMananged.FECCCommand_NONE;
            isPressed = false;
            clearAllBg();
            // State 0 means the button was released before the 0.8 second tick, so the
            // direction-specific stop command for curKey is sent.
            if (curFeccState == 0) // released while pressing
            {
                switch (curKey)
                {
                    case 1: feccCmd = FECCCommandMananged.FECCCommand_Left_Stop; break;
                    case 2: feccCmd = FECCCommandMananged.FECCCommand_Up_Stop; break;
                    case 3: feccCmd = FECCCommandMananged.FECCCommand_Right_Stop; break;
                    case 4: feccCmd = FECCCommandMananged.FECCCommand_Down_Stop; break;
                    case 5: feccCmd = FECCCommandMananged.FECCCommand_ZoomIn_Stop; break;
                    case 6: feccCmd = FECCCommandMananged.FECCCommand_ZoomOut_Stop; break;
                }
            }
            else
            {
                // After the tick, left and right set neither flag, so feccCmd stays NONE and NONE
                // is what gets sent.
                if (mIsZoom)
                    feccCmd = FECCCommandMananged.FECCCommand_Zoom_Stop;
                if (mIsVer)
                    feccCmd = FECCCommandMananged.FECCCommand_TiltVer_Stop;
            }
            log.Info("fecc mouseleftbutton up ------    pid----->" + pid + "    curKey--->" + curKey + "    curFeccstate--->" + curFeccState + "    fecccmd--->" + feccCmd);
            mIsZoom = false;
            mIsVer = false;
            curKey = -1;
            curFeccState = -1;
            NemoServiceFactory.getNemoService().farEndHardwareControl(pid, feccCmd, 10);
        }

        private void CommonButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button btn = sender as Button;
            // A second button-down during a pending press is ignored, so the first key's timer is
            // not restarted.
            if (feccTimer.IsEnabled && isPressed)
            {
                return;
            }
            feccTimer.Start();
            isPressed = true;
            curFeccState = 0;
            clearAllBg();
            // Keys 5 and 6 (zoom) only set flags; there is no background highlight for them.
            switch (btn.Tag.ToString())
            {
                case "1":
                    curKey = 1;
                    bg_left.Visibility = Visibility.Visible;
                    break;
                case "2":
                    curKey = 2;
                    bg_top.Visibility = Visibility.Visible;
                    mIsVer = true;
                    break;
                case "3":
                    curKey = 3;
                    bg_right.Visibility = Visibility.Visible;
                    break;
                case "4":
                    curKey = 4;
                    bg_down.Visibility = Visibility.Visible;
                    mIsVer = true;
                    break;
                case "5":
                    curKey = 5;
                    mIsZoom = true;
                    break;
                case "6":
                    curKey = 6;
                    mIsZoom = true;
                    break;
            }
        }

        private void clearAllBg()
        {
            bg_down.Visibility = Visibility.Hidden;
            bg_left.Visibility = Visibility.Hidden;
            bg_right.Visibility = Visibility.Hidden;
            bg_top.Visibility = Visibility.Hidden;
        }
        #endregion

        /// <summary>
        /// The window position is stored globally in AppUIState on every move.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            AppUIState.getIntance().FECC_gobal_Left = this.Left;
            AppUIState.getIntance().FECC_gobal_Top = this.Top;
        }
    }
}
