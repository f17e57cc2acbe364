using System.Windows;
using System.Windows.Input;
using NemoClient.ViewModel;

namespace NemoClient.View
{
    /// <summary>
    /// Incoming-call prompt: shows who calls (AppUIState.SelectedDevice, filled from the caller's
    /// URL info, and the portrait in DataManager.IncomingDeviceImage) and answers or declines the
    /// call held in DataManager.IncomingCallSession through AppUIState (AnswerCall,
    /// RejectCall).
    /// </summary>
    public partial class IncomingCallWindow : Window
    {
        public IncomingCallWindow()
        {
            InitializeComponent();
            DataContext = DataManager.GetInstance();

            DeviceInfo caller = AppUIState.getIntance().SelectedDevice;
            CallSession session = DataManager.GetInstance().IncomingCallSession;
            if (caller != null)
            {
                tbCallerName.Text = caller.DisplayName;
                tbCallerNumber.Text = caller.Number;
            }
            else if (session != null && session.mCallInfoManaged != null)
            {
                tbCallerName.Text = session.mCallInfoManaged.remoteName;
                tbCallerNumber.Text = session.mCallInfoManaged.remoteTel;
            }
            if (session != null && session.mIsConfCall)
            {
                tbCallKind.Text = "invites you to a meeting";
            }
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            AppUIState uiState = AppUIState.getIntance();
            CallSession session = DataManager.GetInstance().IncomingCallSession;
            uiState.StopPlayRing();
            uiState.CloseIncomingCallWindow();
            if (session != null)
            {
                uiState.AnswerCall(session);
            }
        }

        private void btnReject_Click(object sender, RoutedEventArgs e)
        {
            // Closes this prompt and rejects the call through AppUIState.RejectCall.
            AppUIState.getIntance().StopPlayRing();
            DataManager.GetInstance().DropIncomingCallExecute();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
