/*
 * A confirmation popup for media sharing. Confirming stops and releases the current media file
 * through the nemo service, clears the shared file name, path and playlist, and refreshes the
 * share-media window if one is open. The other buttons just close the popup, and the title bar
 * drags it.
 */
using NemoClient.View.Common;
using NemoClient.ViewModel;
using VellaLix.Service;
using VellaLix.Utils.Common;
using System.Windows;
using System.Windows.Input;

namespace NemoClient.View.PopupWindows
{
    /// <summary>
    /// DeleteAll.xaml 的交互逻辑
    /// </summary>
    public partial class DeleteAll : Window
    {
        public DeleteAll()
        {
            InitializeComponent();
        }

        private void Break_Button_Click(object sender, RoutedEventArgs e)
        {
            // The file is stopped before it is released; then the UI state is cleared so the share
            // window shows no file.
            NemoServiceFactory.getNemoService().mediaFileStop();
            NemoServiceFactory.getNemoService().mediaFileRelease();

            AppUIState.getIntance().MediaSharingFileName = "";
            AppUIState.getIntance().MediaSharingFilePath = "";
            DataManager.GetInstance().MediaFilePlayList.Clear();
            // The null-conditional calls skip the refresh when no share-media window exists.
            AppUIState.getIntance().ShareMediaWindow?.SetTitleName();
            AppUIState.getIntance().ShareMediaWindow?.updateMediaNumbers();
            this.Close();
        }

        private void Continue_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            Close();
        }
    }
}
