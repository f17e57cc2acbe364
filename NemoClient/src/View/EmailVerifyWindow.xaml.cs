using System;
using System.Windows;
using System.Windows.Input;
using VellaLix.Service;

namespace NemoClient.View
{
    /// <summary>
    /// Shown by the settings page after the server accepted an e-mail binding: the server sent a
    /// verification mail to the address. "Resend" binds the same address again through
    /// restBindEmail; the settings page shows this window anew when that succeeds. The push server
    /// reports the finished verification (MainWindow.onAccessServerValidateMailSuccessed), which
    /// closes it.
    /// </summary>
    public partial class EmailVerifyWindow : Window
    {
        private string mEmail;

        public EmailVerifyWindow(bool isModify)
        {
            InitializeComponent();
            mEmail = AppUIState.getIntance().UserProfile.email;
            tbTitle.Text = isModify ? "Change e-mail" : "Verify e-mail";
            tbHint.Text = "A verification mail has been sent to:";
            tbEmail.Text = mEmail;
        }

        private void ResendBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(mEmail))
                NemoServiceFactory.getNemoService().restBindEmail(mEmail);
            this.Close();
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
