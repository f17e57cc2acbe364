using System;
using System.Windows;
using System.Windows.Input;
using NemoClient.ViewModel;

namespace NemoClient.View
{
    /// <summary>
    /// Opened when the password expires within the next days (PasswordEnhancementMode). Shows the
    /// days left (DataManager.PasswordExpiredDays); "Change now" opens the change-password window
    /// over the main window.
    /// </summary>
    public partial class PasswordExpiredCountDownWindow : Window
    {
        public PasswordExpiredCountDownWindow()
        {
            InitializeComponent();
            tbMessage.Text = string.Format("Your password expires in {0} day(s). Please change it soon.",
                DataManager.GetInstance().PasswordExpiredDays);
        }

        private void ChangeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            AppUIState.getIntance().OpenPasswordModifyWindow(true);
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
