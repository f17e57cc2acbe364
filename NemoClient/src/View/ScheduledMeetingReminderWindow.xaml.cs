using System;
using System.Windows;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// Reminder that a scheduled meeting is about to start (push notification, kept in
    /// AppUIState.ScheduledEvent). "View meetings" opens the main window's meeting list, from
    /// which the meeting is joined.
    /// </summary>
    public partial class ScheduledMeetingReminderWindow : Window
    {
        public ScheduledMeetingReminderWindow()
        {
            InitializeComponent();
        }

        private void ViewBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            AppUIState.getIntance().MainControlWindow.ShowMeetingList();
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
