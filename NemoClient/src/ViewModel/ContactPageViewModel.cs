using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// The enterprise contacts: kept in the local database, brought up to date from the server's
    /// contact changes, shown sorted by name, and callable.
    /// </summary>
    public class ContactPageViewModel : ViewModelBase
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(ContactPageViewModel).Name);

        // Contact kinds as stored in the database's deviceType column; they are the server's
        // numberType names, so DeviceInfo reads the kind back from them.
        private const string TypeUser = "APP";
        private const string TypeNemo = "NEMO";
        private const string TypeGroup = "GROUP";
        private const string TypeH323 = "H323";
        private static readonly string[] ContactTypes = { TypeUser, TypeNemo, TypeGroup, TypeH323 };

        // syncType of a reply that carries the whole list rather than changes.
        private const int SyncTypeFull = 1;

        private readonly ObservableCollection<DeviceInfo> mDevices = new ObservableCollection<DeviceInfo>();
        private readonly ObservableCollection<DeviceInfo> mDisplayDevices = new ObservableCollection<DeviceInfo>();
        private UserProfile mUserProfile = null;
        private string mEnterpriseId = string.Empty;
        private int mGetContactListSta = 0;
        private bool mNoCallFunction = false;
        private bool mServerConnected = true;
        private RelayCommand<DeviceInfo> mCallCommand;

        /// <summary>
        /// Every contact known, as loaded from the database.
        /// </summary>
        public ObservableCollection<DeviceInfo> Devices
        {
            get { return mDevices; }
        }

        /// <summary>
        /// The contacts as shown: sorted by name.
        /// </summary>
        public ObservableCollection<DeviceInfo> DisplayDevices
        {
            get { return mDisplayDevices; }
        }

        /// <summary>
        /// State of the contact list request: 0 while it is under way, 1 when the server
        /// answered, 2 when it failed.
        /// </summary>
        public int GetContactListSta
        {
            get { return mGetContactListSta; }
            set { Set(ref mGetContactListSta, value); }
        }

        /// <summary>
        /// True when this user may not place calls.
        /// </summary>
        public bool NoCallFunction
        {
            get { return mNoCallFunction; }
            set
            {
                if (Set(ref mNoCallFunction, value))
                    CallCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Whether the push connection to the server is up; calls need it.
        /// </summary>
        public bool ServerConnected
        {
            get { return mServerConnected; }
            set
            {
                if (Set(ref mServerConnected, value))
                    CallCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Calls the contact given as parameter.
        /// </summary>
        public RelayCommand<DeviceInfo> CallCommand
        {
            get
            {
                if (mCallCommand == null)
                    mCallCommand = new RelayCommand<DeviceInfo>(CallExecute,
                        device => device != null && !string.IsNullOrEmpty(device.Number) && !NoCallFunction && ServerConnected);
                return mCallCommand;
            }
        }

        private void CallExecute(DeviceInfo device)
        {
            log.Info("call contact " + device.Number);
            AppUIState uiState = AppUIState.getIntance();
            uiState.SelectedDevice = device;
            uiState.CallType = UIDialType.AudioVideo;
            uiState.IsScheduledMeeetingControl = false;
            uiState.CallSessionMode = UICallSessionMode.CallOnly;
            uiState.PrepareToMakeCall(device.Number, false);
        }

        public void onUserProfileChanged(UserProfile userProfile)
        {
            mUserProfile = userProfile;
        }

        /// <summary>
        /// What a called number resolved to: the call goes on as any call placed from the client.
        /// </summary>
        public void onCallUrlInfo(CallUrlInfoResponse urlInfo, UIDialType dialType, RestAPIResults err)
        {
            DataManager.GetInstance().onCallUrlInfo(urlInfo, dialType, err);
        }

        /// <summary>
        /// Stores the server's contact changes in the database: a full list replaces the stored
        /// contacts, changes add and remove single ones; the list version is kept for the next
        /// request. Returns true when the database changed, so the list must be read again.
        /// </summary>
        public bool updateContactInfo(EntContResponse enterpriseContacts, RestAPIResults err)
        {
            if (err != RestAPIResults.NoError || enterpriseContacts == null || enterpriseContacts.enterprises == null)
            {
                log.Warn("enterprise contacts not updated, result: " + err);
                GetContactListSta = 2;
                return false;
            }
            GetContactListSta = 1;

            INemoService service = NemoServiceFactory.getNemoService();
            bool changed = false;
            foreach (contactProfile profile in enterpriseContacts.enterprises)
            {
                if (profile == null)
                    continue;

                if (profile.syncType == SyncTypeFull)
                {
                    service.dbClearEntContactInfo();
                    changed = true;
                }

                List<DBEnterpriseContactInfo> added = ToDbContacts(profile.add);
                if (added.Count > 0)
                {
                    service.dbUpdateEntContactInfoWitchList(added);
                    changed = true;
                }

                List<string> removed = new List<string>();
                if (profile.remove != null)
                {
                    if (profile.remove.users != null) removed.AddRange(profile.remove.users);
                    if (profile.remove.nemos != null) removed.AddRange(profile.remove.nemos);
                    if (profile.remove.groups != null) removed.AddRange(profile.remove.groups);
                }
                if (removed.Count > 0)
                {
                    service.dbDeleteEntContactInfoWithIds(removed);
                    changed = true;
                }

                mEnterpriseId = profile.id ?? string.Empty;
                SaveContactVersion(profile.vs);
            }
            return changed;
        }

        /// <summary>
        /// Reads the stored contacts into Devices and shows them.
        /// </summary>
        public void getContactFromDatabase()
        {
            Dictionary<string, List<DBEnterpriseContactInfo>> stored = NemoServiceFactory.getNemoService().dbGetEntContactInfoWithTypes(ContactTypes);
            Devices.Clear();
            if (stored != null)
            {
                foreach (KeyValuePair<string, List<DBEnterpriseContactInfo>> kind in stored)
                {
                    foreach (DBEnterpriseContactInfo contact in kind.Value)
                        Devices.Add(new DeviceInfo(contact.id, contact.name, contact.number, contact.url, contact.deviceType, "", false));
                }
            }
            updateDisplayFromDevices();
        }

        /// <summary>
        /// Shows the contacts in Devices, sorted by name.
        /// </summary>
        public void updateDisplayFromDevices()
        {
            DisplayDevices.Clear();
            foreach (DeviceInfo device in Devices.OrderBy(d => d.DisplayName ?? string.Empty, System.StringComparer.CurrentCultureIgnoreCase))
                DisplayDevices.Add(device);
        }

        /// <summary>
        /// Makes the next request ask for the whole list.
        /// </summary>
        public void updataDBContactVersion2Zero()
        {
            SaveContactVersion(0);
        }

        private void SaveContactVersion(int vs)
        {
            EnterpriseContactVersion version = new EnterpriseContactVersion();
            version.userID = mUserProfile != null ? mUserProfile.id.ToString() : string.Empty;
            version.enterpriseId = mEnterpriseId;
            version.vs = vs;
            NemoServiceFactory.getNemoService().dbUpdateContactsVersion(version);
        }

        private static List<DBEnterpriseContactInfo> ToDbContacts(AddProfile add)
        {
            List<DBEnterpriseContactInfo> contacts = new List<DBEnterpriseContactInfo>();
            if (add == null)
                return contacts;
            if (add.users != null)
            {
                foreach (UserItem user in add.users)
                {
                    string number = string.IsNullOrEmpty(user.cCode) ? user.phone : user.cCode + "-" + user.phone;
                    contacts.Add(new DBEnterpriseContactInfo(user.id, user.systemId, number, user.name, user.avatar, TypeUser));
                }
            }
            if (add.nemos != null)
            {
                foreach (NemoItem nemo in add.nemos)
                    contacts.Add(new DBEnterpriseContactInfo(nemo.id, nemo.systemId, nemo.number, nemo.name, nemo.avatar, TypeNemo));
            }
            if (add.groups != null)
            {
                foreach (GroupItem group in add.groups)
                    contacts.Add(new DBEnterpriseContactInfo(group.id, "", group.conferenceNumber, group.name, "", TypeGroup));
            }
            if (add.h323s != null)
            {
                foreach (H323Item h323 in add.h323s)
                    contacts.Add(new DBEnterpriseContactInfo(h323.id, "", h323.identifier, h323.displayName, h323.avatar, TypeH323));
            }
            return contacts;
        }
    }
}
