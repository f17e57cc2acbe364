/*
 * Hosts the enterprise contacts view inside a frame and passes server events to that view's
 * ContactPageViewModel, which it reaches by casting the DataContext of one EnterpriseContacts
 * instance created with the page. The constructor and Init both run the join button path: swap the
 * two buttons' visibility, navigate the frame to the contacts view, then, on the application
 * dispatcher, show cached devices or load from the database and ask the service for a fresh
 * enterprise contact list. The reply comes back through onEnterContactsEvent, which also runs on
 * the dispatcher and, if it ends with no devices, zeroes the stored contact version.
 */
using System.Windows.Controls;
using NemoClient.ViewModel;
using System.Windows;
using VellaLix.Module.RestAPI;
using VellaLix.Utils.Common;
using VellaLix.Service;
using NemoClient.View.Utils;
using System;

namespace NemoClient.View
{
    /// <summary>
    /// ContactsPage.xaml 的交互逻辑
    /// </summary>
    public partial class ContactsPage : Page
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger((typeof(ContactsPage)).Name);
        /// <summary>
        /// One instance is reused for every navigation, so its view model keeps its Devices between
        /// visits; every cast below assumes its DataContext is a ContactPageViewModel.
        /// </summary>
        private EnterpriseContacts mEnterpriseContacts = new EnterpriseContacts();
        private object mShownPage = null;
    
        public ContactsPage()
        {
            InitializeComponent();
            this.DataContext = DataManager.GetInstance();
            JoinConferenceBtn_Click(null, null);
        }
        public void Init()
        {
            JoinConferenceBtn_Click(null, null);
        }
        /// <summary>
        /// The no-call flag is copied into the view model before the profile is handed on, so the
        /// view model already holds the current flag when it handles the profile.
        /// </summary>
        public void onUserProfileChanged(UserProfile userProfile)
        {
            ((ContactPageViewModel)mEnterpriseContacts.DataContext).NoCallFunction = AppUIState.getIntance().mNoCallFunction;
            ((ContactPageViewModel)mEnterpriseContacts.DataContext).onUserProfileChanged(userProfile);
        }

        public void onCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults err)
        {
            ((ContactPageViewModel)mEnterpriseContacts.DataContext).onCallUrlInfo(urlInfo, AppUIState.getIntance().CallType, err);
        }
        public void onEnterContactsEvent(EntContResponse enterpriseContacts, RestAPIResults err)
        {
            AppUIState.getIntance().AppDispatcher.BeginInvoke(new System.Action(delegate
            {
                // A true result from updateContactInfo, or an empty Devices list, reloads from the
                // database; otherwise the devices already held are redisplayed.
                if (((ContactPageViewModel)mEnterpriseContacts.DataContext).updateContactInfo(enterpriseContacts, err) ||
                ((ContactPageViewModel)mEnterpriseContacts.DataContext).Devices.Count == 0)
                {
                    ((ContactPageViewModel)mEnterpriseContacts.DataContext).getContactFromDatabase();
                }
                else
                {
                    ((ContactPageViewModel)mEnterpriseContacts.DataContext).updateDisplayFromDevices();
                }
                // Checked again after the reload; if still empty, the stored contact version is
                // set to zero, which the log ties to forcing a full contact list update.
                if(((ContactPageViewModel)mEnterpriseContacts.DataContext).Devices.Count == 0)
                {
                    log.Warn("reset dbconnact version to 0, then force update contact list.");
                    ((ContactPageViewModel)mEnterpriseContacts.DataContext).updataDBContactVersion2Zero();
                }

            }
            ));

        }
        public void setServerConnected(bool bConnected)
        {
            ((ContactPageViewModel)mEnterpriseContacts.DataContext).ServerConnected = bConnected;
        }

        private void reset_status()
        {
            JoinConferenceBtn.Visibility = Visibility.Visible;
            JoinConferenceOnBtn.Visibility = Visibility.Hidden;
        }

        private void JoinConferenceBtn_Click(object sender, RoutedEventArgs e)
        {
            reset_status();
            JoinConferenceBtn.Visibility = Visibility.Collapsed;
            JoinConferenceOnBtn.Visibility = Visibility.Visible;
            mShownPage = mEnterpriseContacts;
            PageFrame.NavigationService.Navigate(mEnterpriseContacts);

            AppUIState.getIntance().AppDispatcher.BeginInvoke(new System.Action(delegate
            {
                ((ContactPageViewModel)mEnterpriseContacts.DataContext).GetContactListSta = 0;
                if (((ContactPageViewModel)mEnterpriseContacts.DataContext).Devices.Count > 0)
                {
                    ((ContactPageViewModel)mEnterpriseContacts.DataContext).updateDisplayFromDevices();
                }
                else
                {
                    ((ContactPageViewModel)mEnterpriseContacts.DataContext).getContactFromDatabase();
                }

                // The request is sent after the local display step, so cached or database contacts
                // show first and onEnterContactsEvent refreshes them when the reply arrives.
                NemoServiceFactory.getNemoService().restGetEnterpriseContacts();

            })
            );
        }
    }
}
