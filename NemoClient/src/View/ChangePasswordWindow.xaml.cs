using System;
using System.Windows;
using System.Windows.Input;
using VellaLix.Service;

namespace NemoClient.View
{
    /// <summary>
    /// Changes the signed-in user's password through restModifyPassword (current and new
    /// password, the user's phone as the account, no code). The window closes once the request is sent, so the main window
    /// is active again when AppUIState passes it the result (MainWindow.onRestChangedPasswordResult).
    /// </summary>
    public partial class ChangePasswordWindow : Window
    {
        public ChangePasswordWindow()
        {
            InitializeComponent();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            string oldPassword = pbOldPassword.Password;
            string newPassword = pbNewPassword.Password;
            if (oldPassword.Length <= 0)
            {
                tbErrorHint.Text = "Please enter the current password.";
            }
            else if (newPassword.Length < 6 || newPassword.Length > 16)
            {
                tbErrorHint.Text = "The new password must have 6 to 16 characters.";
            }
            else if (!newPassword.Equals(pbConfirmPassword.Password))
            {
                tbErrorHint.Text = "The two new passwords differ.";
            }
            else
            {
                tbErrorHint.Text = string.Empty;
                // The password address carries no security key: the account names the user.
                NemoServiceFactory.getNemoService().restModifyPassword(oldPassword, newPassword, AppUIState.getIntance().UserProfile.cellPhone, string.Empty);
                this.Close();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The main window was dimmed only when this was opened over it.
            if (AppUIState.getIntance().mIsMainwindowOpen)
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
