/*
 * Lets the user switch the call's camera, microphone and speaker, and set the speaker volume. Each
 * combo box lists the symbolic links the service returns for one device type and preselects the
 * link saved in AppSettingsInfo. A choice the user makes is written back into AppSettingsInfo,
 * applied with ChooseMediaDev on the main capture, and the whole settings record is saved. The
 * mLoading flag is the shared guard: it is raised around every programmatic change to a list or
 * the slider, so the change handlers do not treat that change as a user's choice.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using log4net;
using VellaLix.Service;
using VellaLix.Service.Types;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// In-call device settings: camera, microphone and speaker are chosen from the service's
    /// device lists and switched with ChooseMediaDev; the choice is kept in the user's app
    /// settings. The lists are read again when AppUIState reports a device change.
    /// </summary>
    public partial class SettingWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(SettingWindow).Name);

        // Set while the lists are filled, so that filling them chooses no device.
        private bool mLoading = false;

        public SettingWindow()
        {
            InitializeComponent();
            DBAppSettingsInfo settings = AppUIState.getIntance().AppSettingsInfo;
            LoadDevices(cameraCombo, MediaDevTypeManaged.MEDIA_DEV_TYPE_CAMERA, settings.videoInID);
            LoadDevices(micCombo, MediaDevTypeManaged.MEDIA_DEV_TYPE_AUDIO_IN, settings.audioInID);
            LoadDevices(speakerCombo, MediaDevTypeManaged.MEDIA_DEV_TYPE_AUDIO_OUT, settings.audioOutID);
            // Raised around the volume read so that setting the slider does not send the same
            // volume back through SetSpeakerVolume.
            mLoading = true;
            volumeSlider.Value = NemoServiceFactory.getNemoService().GetSpeakerVolume();
            mLoading = false;
        }

        private void LoadDevices(ComboBox combo, MediaDevTypeManaged type, string selectedLink)
        {
            mLoading = true;
            // Clearing and refilling raise SelectionChanged; because of mLoading, those handlers
            // return without choosing a device.
            combo.Items.Clear();
            MediaDevInfoManaged[] devices = NemoServiceFactory.getNemoService().GetMediaDevList(type);
            if (devices != null)
            {
                foreach (MediaDevInfoManaged device in devices)
                {
                    combo.Items.Add(device.symbolicLink);
                }
            }
            // If the saved link is not among the devices now listed, no entry ends up selected and
            // no device is switched.
            combo.SelectedItem = selectedLink;
            mLoading = false;
        }

        /// <summary>
        /// A device was added, removed or became the system default: its list is read again.
        /// </summary>
        public void onMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
        {
            log.Info("onMediaDeviceChanged " + type + ", " + evt);
            DBAppSettingsInfo settings = AppUIState.getIntance().AppSettingsInfo;
            // Each list is rebuilt from the saved link, not the current selection. A device type
            // other than these three is ignored, and evt is only logged.
            switch (type)
            {
                case MediaDevTypeManaged.MEDIA_DEV_TYPE_CAMERA:
                    LoadDevices(cameraCombo, type, settings.videoInID);
                    break;
                case MediaDevTypeManaged.MEDIA_DEV_TYPE_AUDIO_IN:
                    LoadDevices(micCombo, type, settings.audioInID);
                    break;
                case MediaDevTypeManaged.MEDIA_DEV_TYPE_AUDIO_OUT:
                    LoadDevices(speakerCombo, type, settings.audioOutID);
                    break;
            }
        }

        private void ChooseDevice(MediaDevTypeManaged type, string link)
        {
            ChooseDevParamManaged param = new ChooseDevParamManaged();
            param.devType = type;
            param.symbolicLink = link;
            // This is always the main capture; SharingCameraSettingWindow uses the content capture
            // for a shared camera.
            param.vidCapOrdinal = VideoCaptureOrdinalManaged.CAPTURE_MAIN;
            NemoServiceFactory.getNemoService().ChooseMediaDev(param);
            // Saves the whole AppSettingsInfo record, so the caller must store the new link in it
            // before calling.
            NemoServiceFactory.getNemoService().dbUpdateAppSettings(AppUIState.getIntance().AppSettingsInfo);
        }

        private void cameraCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string link = cameraCombo.SelectedItem as string;
            if (mLoading || link == null)
                return;
            // Stored before ChooseDevice so that the record it saves already holds this camera.
            AppUIState.getIntance().AppSettingsInfo.videoInID = link;
            ChooseDevice(MediaDevTypeManaged.MEDIA_DEV_TYPE_CAMERA, link);
        }

        private void micCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string link = micCombo.SelectedItem as string;
            if (mLoading || link == null)
                return;
            AppUIState.getIntance().AppSettingsInfo.audioInID = link;
            ChooseDevice(MediaDevTypeManaged.MEDIA_DEV_TYPE_AUDIO_IN, link);
        }

        private void speakerCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string link = speakerCombo.SelectedItem as string;
            if (mLoading || link == null)
                return;
            AppUIState.getIntance().AppSettingsInfo.audioOutID = link;
            ChooseDevice(MediaDevTypeManaged.MEDIA_DEV_TYPE_AUDIO_OUT, link);
        }

        private void volumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // IsInitialized is false while InitializeComponent is still applying the slider's
            // initial value, so that early event sets no volume. The new value is truncated, so
            // 57.8 becomes 57.
            if (!mLoading && IsInitialized)
            {
                NemoServiceFactory.getNemoService().SetSpeakerVolume((int)e.NewValue);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseSettingWindow();
        }

        /// <summary>
        /// The call window was disabled while this window is open (ToolBarUC) and is enabled again.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // The close button and every other way of closing both pass through
            // CloseSettingWindow; only this handler enables the call window again.
            AppUIState.getIntance().CloseSettingWindow();
            AppUIState.getIntance().SetCallWindowEnableStatus(true);
        }
    }
}
