using System;
using System.Windows;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// Shown by LoginViewModel when the server answers that the password must be reset. "Reset
    /// password" opens the login window's reset-password steps.
    /// </summary>
    public partial class PasswordExpireWindow : Window
    {
        public PasswordExpireWindow()
        {
            InitializeComponent();
        }

        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            AppUIState.getIntance().LoginWindow.SetRegisterStatus(true);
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
