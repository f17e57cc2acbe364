using System;
using System.Windows;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// Guide for enterprise users, opened modally over the dimmed main window
    /// (AppUIState.OpenEnterpriseGuideWindow); closing restores the main window.
    /// </summary>
    public partial class EnterpriseGuideWindow : Window
    {
        public EnterpriseGuideWindow()
        {
            InitializeComponent();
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
