using System;
using System.Windows;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// Login failure hint. LoginViewModel only constructs it with the message text, so the
    /// constructor shows it modally.
    /// </summary>
    public partial class UserLoginErrorHintWindow : Window
    {
        public UserLoginErrorHintWindow(string message)
        {
            InitializeComponent();
            tbMessage.Text = message;
            this.ShowDialog();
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
