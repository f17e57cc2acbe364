using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VellaLix.Service;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// Shown while a camera is sent as content: the content camera's local picture and a button
    /// that stops the dual stream. AppUIState closes the window and stops the camera when the stop
    /// is reported.
    /// </summary>
    public partial class CameraShareWindow : Window
    {
        public CameraShareWindow()
        {
            InitializeComponent();
            tbCamera.Text = AppUIState.getIntance().SharingLocalCameraLink;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement preview = NemoServiceFactory.getNemoService().getVideoElement4Camera(VideoCaptureOrdinalManaged.CAPTURE_CONTENT);
            if (preview != null)
            {
                if (preview.Parent is Border)
                {
                    ((Border)preview.Parent).Child = null;
                }
                previewBorder.Child = preview;
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            btnStop.IsEnabled = false;
            NemoServiceFactory.getNemoService().dualStreamStop(AppUIState.getIntance().CallIndex,
                AppUIState.getIntance().DualStreamMode, DualStreamTypeManaged.DS_TYPE_DUAL);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        // Closed while the stream runs (PrePlayDualStream switching shares): stopped as the Stop button does.
        private void Window_Closed(object sender, EventArgs e)
        {
            if (AppUIState.getIntance().DualStreamState == DualStreamStateManaged.STATE_STARTED)
                btnStop_Click(sender, null);
        }
    }
}
