using System;
using System.Windows;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// Asks before switching account. "Yes" raises YesClicked; the settings page answers it by
    /// signing out. Closing restores the main window that was dimmed when this opened.
    /// </summary>
    public partial class LogoutWindow : Window
    {
        public delegate void delYesClicked();
        public event delYesClicked YesClicked;

        public LogoutWindow()
        {
            InitializeComponent();
        }

        private void YesBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            if (YesClicked != null)
                YesClicked();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().SetMainWindowShadow(1);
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
