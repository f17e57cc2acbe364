/*
 * Gives the page a ContactPageViewModel it creates itself and mirrors that model's connection and
 * contact-list state in one status line, recomputed on every property change. A double-click on a
 * contact runs the model's CallCommand with the selected DeviceInfo, guarded by CanExecute.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using NemoClient.ViewModel;

namespace NemoClient.View
{
    /// <summary>
    /// The enterprise contact list, shown in ContactsPage's frame. Its DataContext is the
    /// ContactPageViewModel that ContactsPage drives; a contact is called with its "Call" button
    /// or by double-clicking it.
    /// </summary>
    public partial class EnterpriseContacts : Page
    {
        public EnterpriseContacts()
        {
            InitializeComponent();
            ContactPageViewModel viewModel = new ContactPageViewModel();
            this.DataContext = viewModel;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            // Runs once at construction so the status line is right before any property changes.
            ShowState(viewModel);
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property name triggers a full recompute, so the line never lags behind the
            // model.
            ShowState((ContactPageViewModel)DataContext);
        }

        private void ShowState(ContactPageViewModel viewModel)
        {
            // Checks run in order: no server connection wins over list state, then
            // GetContactListSta 2 shows failure, 0 shows updating, and any other value clears the
            // line.
            if (!viewModel.ServerConnected)
                tbState.Text = "Not connected to the server.";
            else if (viewModel.GetContactListSta == 2)
                tbState.Text = "The contact list could not be updated.";
            else if (viewModel.GetContactListSta == 0)
                tbState.Text = "Updating the contact list...";
            else
                tbState.Text = string.Empty;
        }

        private void lbContacts_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // SelectedItem is null when nothing is selected or when the item is not a DeviceInfo.
            // Such a double-click does nothing, and so does one the command refuses through
            // CanExecute.
            DeviceInfo device = lbContacts.SelectedItem as DeviceInfo;
            ContactPageViewModel viewModel = (ContactPageViewModel)DataContext;
            if (device != null && viewModel.CallCommand.CanExecute(device))
                viewModel.CallCommand.Execute(device);
        }
    }
}
