using System;
using System.Windows;
using System.Windows.Input;
using log4net;
using NemoClient.View.Utils;
using VellaLix.Service;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// Modal dialog opened from the share picker for "other video": the user picks a camera,
    /// which is started as the content capture and sent as the dual stream. ShowDialog returns
    /// true when the share was started, false when cancelled.
    /// </summary>
    public partial class SharingCameraSettingWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(SharingCameraSettingWindow).Name);

        public SharingCameraSettingWindow()
        {
            InitializeComponent();

            MediaDevInfoManaged[] cameras = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_TYPE_CAMERA);
            if (cameras != null)
            {
                foreach (MediaDevInfoManaged camera in cameras)
                {
                    cameraList.Items.Add(camera.symbolicLink);
                }
            }
            // The camera shared last time is offered first.
            cameraList.SelectedItem = AppUIState.getIntance().SharingLocalCameraLink;
            if (cameraList.SelectedIndex < 0 && cameraList.Items.Count > 0)
            {
                cameraList.SelectedIndex = 0;
            }
            btnShare.IsEnabled = cameraList.Items.Count > 0;
        }

        private void btnShare_Click(object sender, RoutedEventArgs e)
        {
            string link = cameraList.SelectedItem as string;
            if (string.IsNullOrEmpty(link))
            {
                return;
            }
            AppUIState uiState = AppUIState.getIntance();
            INemoService service = NemoServiceFactory.getNemoService();

            uiState.SharingLocalCameraLink = link;
            ChooseDevParamManaged param = new ChooseDevParamManaged();
            param.devType = MediaDevTypeManaged.MEDIA_DEV_TYPE_CAMERA;
            param.symbolicLink = link;
            param.vidCapOrdinal = VideoCaptureOrdinalManaged.CAPTURE_CONTENT;
            service.ChooseMediaDev(param);

            DualStreamModeManaged mode = uiState.EnableContentAudio ? DualStreamModeManaged.eModeManagedShareContentAndAudio : DualStreamModeManaged.eModeManagedShareContent;

            // A screen or media share that is running is stopped first; AppUIState then restarts
            // the dual stream for the camera when that stop is reported.
            bool canStart = uiState.PrePlayDualStream(UIDualStreamSharingType.Camera);
            uiState.UIDualStreamSharingType = UIDualStreamSharingType.Camera;
            uiState.DualStreamMode = mode;
            service.StartCamera(VideoCaptureOrdinalManaged.CAPTURE_CONTENT);
            if (canStart)
            {
                service.dualStreamStart(uiState.CallIndex, mode, DualStreamTypeManaged.DS_TYPE_DUAL);
            }
            log.Info("camera sharing requested: " + link);

            DialogResult = true;
        }

        private void cameraList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            btnShare_Click(sender, e);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The dialog cannot be shown twice, so AppUIState drops it once it has closed.
            AppUIState.getIntance().CloseSharingCameraSettingWindow();
        }
    }
}
