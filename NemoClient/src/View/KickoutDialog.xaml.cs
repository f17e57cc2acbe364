using System;
using System.Windows;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// Told after the push server reports that this account was taken over by another sign-in
    /// (LoginViewModel.onTickout); the login window is already showing behind it.
    /// </summary>
    public partial class KickoutDialog : Window
    {
        public KickoutDialog()
        {
            InitializeComponent();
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
