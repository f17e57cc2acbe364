using System;
using System.Windows;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// Picker for what to share. AppUIState sets the DataContext to the view model of the window
    /// it was opened from (CallSessionViewModel or ContentRecvViewModel) and names that window in
    /// ParentWin ("call" or "content"); the list, the selection and the share command are the
    /// view model's, which starts the share and closes this window.
    /// </summary>
    public partial class ShareContentWindow : Window
    {
        public ShareContentWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// "call" when opened from the call window, "content" from the content receive window.
        /// </summary>
        public string ParentWin { get; set; } = string.Empty;

        private void appListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click on an item shares it, as the Share button does.
            if (appListBox.SelectedItem != null && btnShare.Command != null && btnShare.Command.CanExecute(null))
            {
                btnShare.Command.Execute(null);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseShareContentWindow();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseShareContentWindow();
        }
    }
}
