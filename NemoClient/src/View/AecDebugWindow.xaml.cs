using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using NemoClient.View.Common;
using NemoClient.ViewModel;
using VellaLix.Module.Log;
using VellaLix.Service;

namespace NemoClient.View
{
    /// <summary>
    /// Echo-cancellation debugging: turns the SDK's audio debug configuration file on or off
    /// (ConfigHandle; AppUIState deletes it at every start) and uploads the data recorded in calls
    /// (DataManager.AEDumperUploadPath) through restUploadAudioEnhancement. The upload progress is
    /// reported to AppUIState's upload popup (onLogUploadProgress / onLogUploadResult).
    /// </summary>
    public partial class AecDebugWindow : Window
    {
        private static readonly string AecConfigFile = Environment.ExpandEnvironmentVariables("%USERPROFILE%") + @"\aelog.config";

        public AecDebugWindow()
        {
            InitializeComponent();
            cbEnable.IsChecked = File.Exists(AecConfigFile);
            string path = DataManager.GetInstance().AEDumperUploadPath;
            bool hasData = !string.IsNullOrEmpty(path) && Directory.Exists(path);
            UploadBtn.IsEnabled = hasData;
            tbUploadPath.Text = hasData ? "Recorded data: " + path : "No recorded data yet.";
        }

        private void cbEnable_Click(object sender, RoutedEventArgs e)
        {
            if (cbEnable.IsChecked == true)
                ConfigHandle.CreateAecDebugConfigFile();
            else
                ConfigHandle.DeleteAecDebugConfigFile();
        }

        private void UploadBtn_Click(object sender, RoutedEventArgs e)
        {
            UploadBtn.IsEnabled = false;
            NemoServiceFactory.getNemoService().restUploadAudioEnhancement(
                DataManager.GetInstance().AEDumperUploadPath, LogType.LOG_TYPE_AE_DUMPER.ToString());
            this.Close();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
