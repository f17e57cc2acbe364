/*
 * Backs the general settings page: it fills controls from shared application state and the service
 * database, writes user changes back to both, and handles service callbacks for e-mail binding.
 * Binding an e-mail is a chain: modifyEmail_Click or verifyEmail_Click checks the text,
 * base64-encodes it and requests a format check; onRestCheckRegisterFormatResult then requests the
 * bind; onRestBindEmailResult stores the address and opens the verification window, and success is
 * reported through onAccessServerValidateMailSuccessed. Changing the server address or confirming
 * the logout or proxy dialogs raises LogoutClicked for the page's owner. A hidden route list
 * appears after every fifth click on the server label and maps the chosen row to a site code sent
 * to the service.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using VellaLix.Service.Types;
using NemoClient.ViewModel;
using NemoClient.View.Utils;
using VellaLix.Module.RestAPI;
using VellaLix.Utils.Common;
using VellaLix.Service;
using NemoClient.Locator;

namespace NemoClient.View
{
    /// <summary>
    /// SettingsGeneralPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsGeneralPage : Page
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger((typeof(SettingsGeneralPage)).Name);

        /// <summary>
        /// Raised with no arguments when the server address changes or the logout or proxy dialog
        /// is confirmed; the handler comes from whoever subscribes to the page.
        /// </summary>
        public delegate void delLogoutClicked();
        public event delLogoutClicked LogoutClicked;

        /// <summary>
        /// Holds the profile last passed to onUserProfileChanged and supplies the base of the
        /// default display name; it is separate from mUserProfile.
        /// </summary>
        private UserProfile userProfile = new UserProfile();
        private UserLoginInfo mLoginUserInfo = new UserLoginInfo();
        /// <summary>
        /// Replaced from AppUIState in InitAppSettingsInfo; this is the copy the e-mail handlers
        /// edit and write back to AppUIState.
        /// </summary>
        private UserProfile mUserProfile = new UserProfile();
        /// <summary>
        /// Set by the e-mail click handlers before the format check and read in
        /// onRestBindEmailResult, where it is passed to EmailVerifyWindow: true after
        /// modifyEmail_Click, false after verifyEmail_Click.
        /// </summary>
        private bool mIsModifyEmail = false;
        /// <summary>
        /// Counts clicks on the server label; reset to 0 on each Loaded, and each multiple of 5 can
        /// reveal the route list.
        /// </summary>
        private int mServerTextBlockMouseUpCount = 0;

        /// <summary>
        /// The three name lists and mRouteSiteCode are parallel arrays: name i labels site code i,
        /// so all four must keep the same length and order.
        /// </summary>
        private string[] mRouteListCh = {"默认线路", "公共线路1：中国", "公共线路2：欧洲", "公共线路3：中东", "公共线路4：东南亚", "公共线路5：北美"};
        private string[] mRouteListTw = {"默認路綫", "公共路綫1: 中國", "公共路綫2: 歐洲", "公共路綫3: 中東", "公共路綫4 :東南亞", "公共路綫5 :北美"};
        private string[] mRouteListEn = { "Default Route", "Route 1: China" , "Route 2: Europe", "Route 3: Middle East", "Route 4: Southeast Asia", "Route 5: North America"};

        /// <summary>
        /// Row 0 has an empty code; ServerTextBlockMouseUp matches stored codes against this array
        /// and RouteChangedEventHandle sends the code at the selected index.
        /// </summary>
        private string[] mRouteSiteCode = {"", "86", "49", "971", "65", "1"};
        

        public SettingsGeneralPage()
        {
            InitializeComponent();
            this.DataContext = DataManager.GetInstance();

            if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().MitaRoCustomizedName) ||
                AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().ValsaZaCustomizedName))
            {
                ModifyPasswdBtn.Visibility = Visibility.Collapsed;
            }
            if (AppUtils.getVersionSpec().Equals("private")) {
              btn_reset_default.Visibility = Visibility.Collapsed;
            }
            Loaded += OnLoaded;
        }

        /// <summary>
        /// The constructor does not fill these controls; this method copies current values in. The
        /// e-mail state picks one of three button sets: none shows Set, an unvalidated address
        /// shows Verify, a validated one shows Modify.
        /// </summary>
        public void InitAppSettingsInfo()
        {
            cbAutoAnswer.IsChecked = (DataManager.GetInstance().ClientConfigs.enableAutoAnswer);
            cbCallNoDisturbance.IsChecked = (DataManager.GetInstance().ClientConfigs.enableNotDisturbIncall);
            mLoginUserInfo = AppUIState.getIntance().LoginUserInfo;
            cbShareAudio.IsChecked = AppUIState.getIntance().EnableContentAudio;

            cbAutoLogin.IsChecked = mLoginUserInfo.AutoLogin;
            tbServerAddress.Text = NemoServiceFactory.getNemoService().dbGetServerAddress();

            DisplayNameTB.Text = AppUIState.getIntance().DisplayName;
            DisplayNameInputErrorHint.Visibility = Visibility.Collapsed;

            mUserProfile = AppUIState.getIntance().UserProfile;
            tbEmail.Text = mUserProfile.email;
            // A null or empty e-mail both count as not set.
            if (mUserProfile.email != null && mUserProfile.email.Length > 0)
            {
                if (!mUserProfile.validate)
                {
                    verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotVerified");
                    emailModifyBtn.Visibility = Visibility.Collapsed;
                    emailSetBtn.Visibility = Visibility.Collapsed;
                    emailVerifyBtn.Visibility = Visibility.Visible;
                }
                else
                {
                    verifiedStatusTB.Text = (string)Application.Current.FindResource("generalVerified");
                    emailModifyBtn.Visibility = Visibility.Visible;
                    emailSetBtn.Visibility = Visibility.Collapsed;
                    emailVerifyBtn.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotSet");
                emailSetBtn.Visibility = Visibility.Visible;
                emailVerifyBtn.Visibility = Visibility.Collapsed;
                emailModifyBtn.Visibility = Visibility.Collapsed;
            }
        }

        // restcheckregister
        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            // Only a NoError format check goes on to the bind request; the buttons switch to the
            // not-verified state at once, before the bind result arrives.
            if (result == RestAPIResults.NoError)
            {
                NemoServiceFactory.getNemoService().restBindEmail(tbEmail.Text);
                verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotVerified");
                emailModifyBtn.Visibility = Visibility.Collapsed;
                emailSetBtn.Visibility = Visibility.Collapsed;
                emailVerifyBtn.Visibility = Visibility.Visible;
            }
            else
            {
                emailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailInputErrorHint");
            }
        }

        // restbindemail
        public void onRestBindEmailResult(RestAPIResults result)
        {
            // On success the typed address is saved into the profile and the main window is dimmed
            // to 0.7 behind the verification window; an existing-e-mail result shows its own hint,
            // and any other failure leaves the page unchanged.
            if (result == RestAPIResults.NoError)
            {
                mUserProfile.email = tbEmail.Text;
                AppUIState.getIntance().UserProfile = mUserProfile;
                AppUIState.getIntance().SetMainWindowShadow(0.7);
                EmailVerifyWindow verifyWin = new EmailVerifyWindow(mIsModifyEmail);
                verifyWin.Owner = AppUIState.getIntance().MainControlWindow;
                verifyWin.Show();
            }
            else if (result == RestAPIResults.E_40X_600001_EmailExist)
                emailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailExistErrorHint");
        }
        public void onAccessServerValidateMailSuccessed()
        {
            mUserProfile.validate = true;
            AppUIState.getIntance().UserProfile = mUserProfile;

            verifiedStatusTB.Text = (string)Application.Current.FindResource("generalVerified");
            emailModifyBtn.Visibility = Visibility.Visible;
            emailVerifyBtn.Visibility = Visibility.Collapsed;
            emailSetBtn.Visibility = Visibility.Collapsed;
        }
        public void onUserProfileChanged(UserProfile profile)
        {
            userProfile = profile;
            // For anonymous logins the profile is stored but no display name is set or sent.
            if(!AppUIState.getIntance().mAnonymousLogin)
                setDeskDisplayName();
        }

        private void setDeskDisplayName()
        {
            // An empty display name gets a default: the profile's displayName followed by the
            // defaultDisplayName resource, so a profile named "Room A" yields "Room A" plus that
            // suffix.
            if (AppUIState.getIntance().DisplayName == string.Empty)
                AppUIState.getIntance().DisplayName = userProfile.displayName + (string)Application.Current.FindResource("defaultDisplayName");

            DisplayNameTB.Text = AppUIState.getIntance().DisplayName;
            // The name is sent both through the REST call and the service's local setter.
            NemoServiceFactory.getNemoService().restSetDisplayName(AppUIState.getIntance().DisplayName);
            NemoServiceFactory.getNemoService().setDisplayName(AppUIState.getIntance().DisplayName);
        }

        private void DisplayNameTB_LostFocus(object sender, RoutedEventArgs e)
        {
            // Runs only when the text differs from the stored name, so losing focus without an
            // edit sends nothing.
            if (!DisplayNameTB.Text.Equals(AppUIState.getIntance().DisplayName))
            {
                string newName = DisplayNameTB.Text;
                // Rejects any of ; : , = - ( ) @ # * \ [ ] { } or a carriage return, newline or
                // tab; "Room-1" fails on the hyphen, the hint shows and the stored name stays
                // unchanged.
                bool hasIllegalChar = System.Text.RegularExpressions.Regex.IsMatch(newName, "[\\;\\:\\,\\=\\-\\(\\)\\@\\#*\\\\\\r\\n\\t\\]\\[\\}\\{]+");
                if (hasIllegalChar)
                    DisplayNameInputErrorHint.Visibility = Visibility.Visible;
                else
                {
                    DisplayNameInputErrorHint.Visibility = Visibility.Collapsed;
                    AppUIState.getIntance().DisplayName = newName;
                    setDeskDisplayName();
                }
            }

        }

        private void cloudServer_Click(object sender, RoutedEventArgs e)
        {
            string newAddr = tbServerAddress.Text;
            // An address equal to the stored one returns at once, with no logout.
            if (newAddr == NemoServiceFactory.getNemoService().dbGetServerAddress())
                return;

            // An empty box falls back to GlobalDefs.ServerHost.
            if (newAddr == null || newAddr == string.Empty)
                newAddr = GlobalDefs.ServerHost;

            // The address is stored in the database before the service switches to it; the owner
            // is then asked to log out and the login window is reinitialized.
            NemoServiceFactory.getNemoService().dbUpdateServerAddress(newAddr);
            NemoServiceFactory.getNemoService().setServerAddress(newAddr);

            if (LogoutClicked != null)
                LogoutClicked();

            AppUIState.getIntance().LoginWindow.InitLoginWindow();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Each load hides the route list and restarts the count, so five fresh clicks are
            // needed on every visit.
            mServerTextBlockMouseUpCount = 0;
            RouteStack.Visibility = Visibility.Collapsed;
        }

        private void ServerTextBlockMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            mServerTextBlockMouseUpCount ++;
            // Fires on the 5th, 10th and later multiples while the list is hidden; once shown,
            // further clicks do nothing until the next Loaded.
            if (mServerTextBlockMouseUpCount % 5 == 0 && RouteStack.Visibility != Visibility.Visible)
            {
                DBServerRouteConfig routeInfo = NemoServiceFactory.getNemoService().dbGetServerRouteInfo();
                
                // Items are cleared first so repeated reveals do not append a second copy of the
                // names.
                ServerRouteList.Items.Clear();
                // CN picks the simplified list, EN the English one, and any other language value
                // the traditional list.
                string[] routeNames = AppUtils.slanguage == "CN" ? mRouteListCh : (AppUtils.slanguage == "EN" ? mRouteListEn : mRouteListTw);

                int selectIndex = 0;
                for (int i = 0; i < routeNames.Length; i++)
                {
                    ServerRouteList.Items.Add(routeNames[i]);
                    
                    // Selects the row whose code matches the code stored under the logged-in
                    // user's name, so a stored code equal to mRouteSiteCode[3] selects row 3; with
                    // no match selectIndex stays 0.
                    if ( routeInfo.mUserSelectedSiteCode != null && AppUIState.getIntance().LoginUserInfo != null && routeInfo.mUserSelectedSiteCode.ContainsKey(AppUIState.getIntance().LoginUserInfo.Name)
                        && routeInfo.mUserSelectedSiteCode[AppUIState.getIntance().LoginUserInfo.Name] == mRouteSiteCode[i])
                    {
                        selectIndex = i;
                    }
                }
                ServerRouteList.SelectedIndex = selectIndex;
                RouteStack.Visibility = Visibility.Visible;
            }
        }

        private void RouteChangedEventHandle(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes with no valid row, such as index -1, are ignored.
            if (ServerRouteList.SelectedIndex >= 0 && ServerRouteList.SelectedIndex<ServerRouteList.Items.Count)
            {
                DBServerRouteConfig routeInfo = NemoServiceFactory.getNemoService().dbGetServerRouteInfo();
                // Without a site code map or a logged-in user nothing is saved or sent.
                if (routeInfo.mUserSelectedSiteCode != null && AppUIState.getIntance().LoginUserInfo != null)
                {
                    routeInfo.mUserSelectedSiteCode[AppUIState.getIntance().LoginUserInfo.Name] = mRouteSiteCode[ServerRouteList.SelectedIndex];
                }
                else
                {
                    return;
                }
                NemoServiceFactory.getNemoService().dbUpdateServerRouteInfo(routeInfo);
                // The chosen code is also sent to the service as a forceSite JSON setting; row 0
                // sends an empty string.
                NemoServiceFactory.getNemoService().SetJsonConfig("{\"forceSite\":\"" + mRouteSiteCode[ServerRouteList.SelectedIndex] + "\"}");
            }
        }

        private void RestoreBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only fills the text box; the address is applied when cloudServer_Click runs.
            tbServerAddress.Text = GlobalDefs.ServerHost;
        }

        private void cbShareAudio_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().EnableContentAudio = (bool)cbShareAudio.IsChecked;
        }

        private void cbAutoLogin_Click(object sender, RoutedEventArgs e)
        {
            // Turning auto-login on also turns on password storing; turning it off leaves
            // StorePassword as it was.
            mLoginUserInfo.AutoLogin = (bool)cbAutoLogin.IsChecked;
            if (mLoginUserInfo.AutoLogin)
            {
                mLoginUserInfo.StorePassword = true;
                ViewModelLocator.Instance.LoginVM.IsAutoLogin = true;
            }
            else
            {
                ViewModelLocator.Instance.LoginVM.IsAutoLogin = false;
            }
            AppUIState.getIntance().LoginUserInfo = mLoginUserInfo;

            // The database row is rebuilt from the updated login info; the password is stored
            // through PasswordProtection.protect only when StorePassword is set, and as an empty
            // string otherwise.
            DBLoginUserInfo dbLoginUserInfo = new DBLoginUserInfo();
            dbLoginUserInfo.userID = mLoginUserInfo.Name;
            dbLoginUserInfo.storePassword = mLoginUserInfo.StorePassword;
            dbLoginUserInfo.autoLogin = mLoginUserInfo.AutoLogin;
            dbLoginUserInfo.date = mLoginUserInfo.LoginDate;
            if (mLoginUserInfo.StorePassword)
            {
                dbLoginUserInfo.password = PasswordProtection.protect(AppUIState.getIntance().LoginPassword);
            }
            else
            {
                dbLoginUserInfo.password = string.Empty;
            }
            NemoServiceFactory.getNemoService().dbUpdateLoginUser(dbLoginUserInfo);
        }

        private void PasswordModifyBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().OpenPasswordModifyWindow(true);
        }

        private void SwitchAccountBtn_Click(object sender, RoutedEventArgs e)
        {
            // The main window is dimmed to 0.7 before the dialog shows; confirming it reaches
            // LogoutDlgYesClicked, which raises LogoutClicked.
            AppUIState.getIntance().SetMainWindowShadow(0.7);
            LogoutWindow logoutWin = new LogoutWindow();
            logoutWin.YesClicked += new LogoutWindow.delYesClicked(LogoutDlgYesClicked);
            logoutWin.Owner = AppUIState.getIntance().MainControlWindow;
            logoutWin.Show();
        }

        private void LogoutDlgYesClicked()
        {
            if (LogoutClicked != null)
                LogoutClicked();
        }

        private void ProxyBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetMainWindowShadow(0.7);
            ProxySetWindow proxyDlg = AppUIState.getIntance().ProxySetWindow;
            // The ProxySetWindow instance is shared, so the handler an earlier click attached is
            // removed first and LogoutDlgYesClicked stays attached once.
            proxyDlg.YesClicked -= new ProxySetWindow.delYesClicked(LogoutDlgYesClicked);
            proxyDlg.YesClicked += new ProxySetWindow.delYesClicked(LogoutDlgYesClicked);
            AppUIState.getIntance().OpenProxySetWindow();
        }

        private void NetTestBtn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().SetMainWindowShadow(0.7);
            NetTestWindow netTestDlg = new NetTestWindow();
            netTestDlg.Owner = AppUIState.getIntance().MainControlWindow;
            netTestDlg.Show();
        }
        
        private void modifyEmail_Click(object sender, RoutedEventArgs e)
        {
            string email = tbEmail.Text;
            // The only check is that the text is non-empty and contains @; it passes "a@b" and
            // fails "ab".
            if (email.Length <= 0 || email.IndexOf("@") == -1)
            {
                emailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailInputErrorHint");
            }
            else
            {
                emailInputErrorHint.Text = "";
                // An address equal to the current profile e-mail sends no request.
                if (mUserProfile.email == null || !mUserProfile.email.Equals(email))
                {
                    // The address is converted with the system default encoding before base64
                    // encoding, and the result goes to the format check.
                    byte[] bytes = System.Text.Encoding.Default.GetBytes(email);
                    string base64 = Convert.ToBase64String(bytes);

                    mIsModifyEmail = true;
                    NemoServiceFactory.getNemoService().restCheckRegisterFormat(0, base64);
                }
            }
        }

        /// <summary>
        /// Unlike modifyEmail_Click, this sends the check even for the address already stored, and
        /// marks the flow as verification.
        /// </summary>
        private void verifyEmail_Click(object sender, RoutedEventArgs e)
        {
            string email = tbEmail.Text;
            if (email.Length <= 0 || email.IndexOf("@") == -1)
            {
                emailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailInputErrorHint");
            }
            else
            {
                emailInputErrorHint.Text = "";
                byte[] bytes = System.Text.Encoding.Default.GetBytes(email);
                string base64 = Convert.ToBase64String(bytes);

                mIsModifyEmail = false;
                NemoServiceFactory.getNemoService().restCheckRegisterFormat(0, base64);
            }
        }

        private void cbAutoAnswer_Click(object sender, RoutedEventArgs e)
        {	
		    bool isAutoAnswer = (bool)cbAutoAnswer.IsChecked;
            // Auto-answer is sent as "1" or "0", so a checked box gives {"autoAnswer":"1"}; the
            // local config is updated before the request.
            string jsonConfig = "{\"autoAnswer\":\"" + (isAutoAnswer ? "1" : "0") + "\"}";
            DataManager.GetInstance().ClientConfigs.enableAutoAnswer = isAutoAnswer;
            NemoServiceFactory.getNemoService().restSetDeviceConfig(jsonConfig);
        }
        private void cbCallNoDisturbance_Click(object sender, RoutedEventArgs e)
        {
            bool isEnableNoDisturbance = (bool)cbCallNoDisturbance.IsChecked;
            // No-disturb is sent as "true" or "false", e.g. {"noDisturbIncall":"true"} when
            // checked, unlike the "1"/"0" form above.
            string jsonConfig = "{\"noDisturbIncall\":\"" + (isEnableNoDisturbance ? "true" : "false") + "\"}";
            DataManager.GetInstance().ClientConfigs.enableNotDisturbIncall = isEnableNoDisturbance;
            NemoServiceFactory.getNemoService().restSetDeviceConfig(jsonConfig);
        }
    }
}
