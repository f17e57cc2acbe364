using System;
using System.Windows;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// Opened by AppUIState.OpenTimeErrorWindow when the server reports that the local clock is
    /// wrong; the main window was dimmed before and is restored when this closes.
    /// </summary>
    public partial class LocalTimeErrorWindow : Window
    {
        public LocalTimeErrorWindow()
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
