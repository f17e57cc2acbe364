using System;
using System.Windows;

namespace NemoClient.View
{
    /// <summary>
    /// Tells the user that the dual stream could not be started (AppUIState opens it when the
    /// share state becomes STATE_FAILED).
    /// </summary>
    public partial class ContentSendFailHintWindow : Window
    {
        public ContentSendFailHintWindow()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseContentSendFailHintWindow();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseContentSendFailHintWindow();
        }
    }
}
