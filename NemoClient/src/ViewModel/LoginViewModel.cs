/*
 * Backs the login window: it holds the bound fields for sign-in, the list of remembered accounts,
 * registration and password reset, and turns commands into calls on the service from
 * NemoServiceFactory. A sign-in runs through LoginExecute, which checks the input, sets LoginState
 * to logging and sends a REST login. onLoginResult then either records the account at the top of
 * the list and in the database, or maps the error code to a state and a window or error text. The
 * account list is rebuilt from database rows by onGetLoginUserListResult and rewritten in full by
 * DeleteHistory. The LoginState setter drives a one-shot five-second timer that returns an unknown
 * failure to INIT, and a 60-second dispatcher countdown gates resending a verification code.
 */
namespace NemoClient.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using NemoClient.View;
    using NemoClient.View.Utils;
    using VellaLix.Module.RestAPI;
    using VellaLix.Service;
    using VellaLix.Service.Types;
    using VellaLix.Utils.Common;

    public class LoginViewModel : ViewModelBase
    {
        /// <summary>
        /// Milliseconds for the one-shot failure-reset timer: 5 * 1000 = 5000, so an unknown
        /// failure stays visible for five seconds before LoginState goes back to INIT.
        /// </summary>
        private const int FAILURE_CLEAN_INTERVAL = 5 * 1000;
        /// <summary>
        /// Cap on remembered accounts. onGetLoginUserListResult keeps sorted rows at positions 0 to
        /// 31 and deletes rows at position 32 and later from the database.
        /// </summary>
        private const int MAX_USER_HISTORY_COUNT = 32;
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(LoginViewModel).Name);
        private RelayCommand<MouseEventArgs> titleBar_MouseMove;

        public RelayCommand<MouseEventArgs> TitleBar_MouseMove
        {
            get
            {
                // The command is built on first read and cached, so every binding gets the same
                // instance.
                return titleBar_MouseMove ?? (titleBar_MouseMove = new RelayCommand<MouseEventArgs>((e) =>
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                    }
                }));
            }
        }

        /// <summary>
        /// Regex for ratemgr login user name
        /// </summary>
        private Regex userNameRex = new Regex(@"^\s*(\+\d+)\-(\d+)\s*$");

        #region LOGIN BINDING
        private string validCodeText = string.Empty;
        private string userName = string.Empty;
        private string password = string.Empty;
        private bool storePassword = false;
        private bool autoLogin = false;
        /// <summary>
        /// Remembered accounts, newest first after onGetLoginUserListResult or updateUserList. The
        /// list is bound for display, and other methods change it in place.
        /// </summary>
        private ObservableCollection<UserLoginInfo> usersInfo = new ObservableCollection<UserLoginInfo>();
        /// <summary>
        /// Starts as a new empty entry. The only other writes go through the CurrentUsersInfo
        /// setter, which refuses null, so the field never holds null.
        /// </summary>
        private UserLoginInfo currentUsersInfo = new UserLoginInfo();
        /// <summary>
        /// Starts at INIT. Later changes go through the LoginState setter so that the failure-reset
        /// timer follows the state.
        /// </summary>
        private ELoginState mLoginState = ELoginState.E_LOGIN_INIT;
        /// <summary>
        /// Default logo and terms text are read from application resources when the object is
        /// built. The constructor may replace them for a brand key. FindResource throws if a key is
        /// missing.
        /// </summary>
        private BitmapImage mBusinessLogo = (BitmapImage)Application.Current.FindResource("imgLoginLogo");
        private string mVendorSeiviceAggment = (string)Application.Current.FindResource("torreraProtol");
        private string mLoginErrorText = string.Empty;
        /// <summary>
        /// The anonymous display name defaults to the operating-system user name of the current
        /// session.
        /// </summary>
        public string mAnonymousName = Environment.UserName;
        public string mAnonymousNumber = string.Empty;
        private string mPrivateServerAddress = "";
        /// <summary>
        /// Top margins for the anonymous button. The constructor picks the 42-unit margin for the
        /// "private" build and the 52-unit margin for every other build.
        /// </summary>
        private Thickness mPriBtnMargin = new Thickness(0, 42, 0, 0);
        private Thickness mPubBtnMargin = new Thickness(0, 52, 0, 0);
        /// <summary>
        /// Holds a timer only while a failure reset is pending. stopFailureCleanTimer sets it back
        /// to null.
        /// </summary>
        private System.Timers.Timer failureCleanTimer = null;

        public LoginViewModel()
        {
            // Fills CountryCodeList from resources and selects the first entry. This must run
            // before any registration command reads SelectedCountryCode.
            InitCountryCodeList();
            // For example, getVersionSpec() returning "private" gives Thickness(0,42,0,0), and
            // anything else gives Thickness(0,52,0,0).
            mAnoBtnMargin = NemoClient.View.Utils.AppUtils.getVersionSpec().Equals("private") ? mPriBtnMargin : mPubBtnMargin;
            // The brand key picks the logo and terms text. The PriteTo brand also hides account
            // registration. Any other key keeps the defaults from the field initializers.
            if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().RENREDEXCustomizedName))
            {
                BusinessLogo = (BitmapImage)Application.Current.FindResource("imgRENREDEXLogoBig");
            }
            else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().LorleliaCustomizedName))
            {
                BusinessLogo = (BitmapImage)Application.Current.FindResource("imgLorleliaLogoBig");
                VendorSeiviceAggment = (string)Application.Current.FindResource("CUSTOM_LORLELIA_PROTOCOL");
            }
            else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().ValsaZaCustomizedName))
            {
                BusinessLogo = (BitmapImage)Application.Current.FindResource("imgValsaZaLogoBig");
                VendorSeiviceAggment = (string)Application.Current.FindResource("CUSTOM_VALSAZA_PROTOCOL");
            }
            else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().MitaRoCustomizedName))
            {
                BusinessLogo = (BitmapImage)Application.Current.FindResource("imgMitaRoLogoBig");
                VendorSeiviceAggment = (string)Application.Current.FindResource("CUSTOM_MITARO_PROTOCOL");
            }
            else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().PriteToCustomizedName))
            {
                BusinessLogo = (BitmapImage)Application.Current.FindResource("imgPriteToLogoBig");
                VendorSeiviceAggment = (string)Application.Current.FindResource("CUSTOM_FENROBEX_PROTOCOL");
                // Only this brand hides the registration entry. Every other branch leaves
                // RegisterAccountVisible at its Visible default.
                RegisterAccountVisible = Visibility.Collapsed;
            }

            if (AppUIState.getIntance().PasswordEnhancementMode)
            {
                // Field initializers run before the constructor body, so this overrides the
                // default hint that mRegisterPasswordHint received from "inputPasswordHint".
                mRegisterPasswordHint = (string)Application.Current.FindResource("inputPasswordEnhancementHint1");
            }
        }

        /// <summary>
        /// Gets or sets images of login Logo
        /// </summary>
        public BitmapImage BusinessLogo 
        {
            get
            {
                return this.mBusinessLogo; 
            }
            set
            {
                // A null value is ignored, so the previous logo stays and no change is raised.
                if (value != null)
                {
                    this.mBusinessLogo = value;
                    RaisePropertyChanged("BusinessLogo");
                }
            }
        }

        /// <summary>
        /// Gets or sets mVendorSeiviceAggment
        /// </summary>
        public string VendorSeiviceAggment
        {
            get
            {
                return this.mVendorSeiviceAggment;
            }
            set
            {
                if (value != null)
                {
                    this.mVendorSeiviceAggment = value;
                    RaisePropertyChanged("VendorSeiviceAggment");
                }
            }
        }

        /// <summary>
        /// Gets UI display business name
        /// </summary>
        public string BusinessName
        {
            // Read from DataManager on every get. No change notice is raised here, so the bound
            // text updates only when the binding is re-read.
            get { return DataManager.GetInstance().BusinessName; }
        }

        /// <summary>
        /// 尝试自动登录
        /// </summary>
        public void triggerAutoLogin()
        {
            // All six conditions must hold. An account flagged for auto-login is still skipped
            // when its stored password is empty, when the last login was anonymous, or when
            // LatestVersionUrl is non-empty (for example, a pending update URL).
            if (CurrentUsersInfo.AutoLogin
                && CurrentUsersInfo.StorePassword
                && CurrentUsersInfo.Password.Length > 0
                && CurrentUsersInfo.Name.Length > 0
                && !AppUIState.getIntance().mAnonymousLogin
                && !(AppUIState.getIntance().LatestVersionUrl.Length > 0))
            {
                log.Info("auto login for user " + CurrentUsersInfo.Name);
                // Goes through the same path as the Login button, including the private-build
                // server address check and the 16-character password limit.
                this.LoginExecute();
            }
        }

        /// <summary>
        /// Gets or sets anonymous number
        /// </summary>
        public string AnonymousNumber
        {
            get { return mAnonymousNumber; }
            // Unlike the other string setters, this one accepts null and raises a change even when
            // the value is the same.
            set
            {
                mAnonymousNumber = value;
                RaisePropertyChanged("AnonymousNumber");
            }
        }

        /// <summary>
        /// Gets or sets anonymous name
        /// </summary>
        public string AnonymousName
        {
            get { return mAnonymousName; }
            set
            {
                // Null and unchanged values are ignored. A binding therefore cannot set the name
                // to null, and retyping the same text raises no change.
                if (value != null && !value.Equals(mAnonymousName))
                {
                    mAnonymousName = value;
                    RaisePropertyChanged("AnonymousName");
                }
            }
        }

        /// <summary>
        /// Gets or sets login Username
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set
            {
                if (value != null && !value.Equals(userName))
                {
                    userName = value;
                    RaisePropertyChanged("UserName");
                }
            }
        }

        /// <summary>
        /// Gets or sets login validate code text
        /// </summary>
        public string ValidCodeText
        {
            get { return validCodeText; }
            set
            {
                if (value != null && !value.Equals(validCodeText))
                {
                    validCodeText = value;
                    RaisePropertyChanged("ValidCodeText");
                }
            }
        }

        /// <summary>
        /// Gets or sets loginPassword
        /// </summary>
        public string Password
        {
            get
            {
                return password;
            }

            set
            {
                if (value != null && !value.Equals(password))
                {
                    password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }

        public string PrivateServerAddress
        {
            get { return mPrivateServerAddress; }
            set
            {
                // There is no null or equality check. LoginExecute treats a null or whitespace
                // address as empty on a "private" build.
                mPrivateServerAddress = value;
                RaisePropertyChanged("PrivateServerAddress");
            }
        }

        /// <summary>
        /// Gets or sets login store password check status
        /// </summary>
        public bool StorePassword
        {
            get
            {
                return storePassword;
            }

            set
            {
                // When StorePassword is switched off, AutoLogin is forced off. Together with the
                // AutoLogin setter this keeps the rule "auto-login implies stored password". Each
                // setter acts only on a real change, so the two calls do not loop.
                if (value != storePassword)
                {
                    storePassword = value;
                    RaisePropertyChanged("StorePassword");
                    if (!storePassword)
                    {
                        AutoLogin = false;
                    }
                }
            }
        }

        private bool mIsAutoLogin;
        /// <summary>
        /// gets or sets login auito login 
        /// </summary>
        public bool IsAutoLogin
        {
            get { return mIsAutoLogin; }
            set
            {
                if (value != mIsAutoLogin)
                {
                    // Changes flow one way: setting IsAutoLogin also sets AutoLogin, but setting
                    // AutoLogin directly leaves IsAutoLogin unchanged.
                    mIsAutoLogin = value;
                    RaisePropertyChanged("IsAutoLogin");
                    AutoLogin = value;
                }
            }
        }



        private Thickness mAnoBtnMargin;
        /// <summary>
        /// gets or sets anonymous button distance
        /// </summary>
        public Thickness AnoBtnMargin
        {
            get { return mAnoBtnMargin; }
            set
            {
                mAnoBtnMargin = value;
                RaisePropertyChanged("AnoBtnMargin");
            }
        }

        private bool mServerAddressDisplay;
        public bool ServerAddressDisplay
        {
            get { return mServerAddressDisplay; }
            set
            {
                mServerAddressDisplay = value;
                RaisePropertyChanged("ServerAddressDisplay");
            }
        }


        /// <summary>
        /// Gets or sets login error text
        /// </summary>
        public string LoginErrorText
        {
            get { return mLoginErrorText; }
            set
            {
                // Null is ignored, and repeating the same text raises no change. A second failure
                // with the same message therefore does not re-notify the view.
                if (value != null && !value.Equals(mLoginErrorText))
                {
                    mLoginErrorText = value;
                    RaisePropertyChanged("LoginErrorText");
                }
            }
        }

        /// <summary>
        /// Gets or sets login auto login check status
        /// </summary>
        public bool AutoLogin
        {
            get
            {
                return autoLogin;
            }

            set
            {
                if (value != autoLogin)
                {
                    autoLogin = value;
                    RaisePropertyChanged("AutoLogin");
                    // Example: AutoLogin false→true sets StorePassword true. That setter sees a
                    // change to true and leaves AutoLogin alone, so both flags end up true.
                    if (autoLogin)
                    {
                        StorePassword = true;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets login user info from DB
        /// </summary>
        public ObservableCollection<UserLoginInfo> UsersInfo
        {
            get
            {
                return usersInfo;
            }

            set
            {
                // updateUserList assigns the same instance back here, which raises UsersInfo even
                // though the collection object is unchanged.
                usersInfo = value;
                RaisePropertyChanged("UsersInfo");
            }
        }

        /// <summary>
        /// Gets or sets current UserLoginInfo
        /// </summary>
        public UserLoginInfo CurrentUsersInfo
        {
            get
            {
                return currentUsersInfo;
            }

            set
            {
                // Null is ignored. A valid entry is also published as AppUIState's LoginUserInfo,
                // and its name, flags and password are copied into the edit fields.
                if (value != null)
                {
                    currentUsersInfo = value;
                    AppUIState.getIntance().LoginUserInfo = value;
                    RaisePropertyChanged("CurrentUsersInfo");
                    UserName = currentUsersInfo.Name;
                    // AutoLogin is copied before StorePassword. For an entry with AutoLogin true
                    // and StorePassword false: AutoLogin true forces StorePassword true, then
                    // StorePassword false forces AutoLogin false, so both end up false.
                    AutoLogin = currentUsersInfo.AutoLogin;
                    StorePassword = currentUsersInfo.StorePassword;
                    // The stored password is shown only when the entry keeps it. Otherwise the
                    // password box is cleared so a previous account's password does not remain.
                    if (StorePassword)
                    {
                        Password = currentUsersInfo.Password;
                    }
                    else
                    {
                        Password = "";
                    }
                }
            }
        }

        public void onDropClosed()
        {
            // If the typed name differs from the selected entry, assigning the entry to itself
            // runs the setter again. The setter has no equality check, so this restores the
            // entry's name, flags and password.
            if (!this.UserName.Equals(this.CurrentUsersInfo.Name))
            {
                this.CurrentUsersInfo = this.CurrentUsersInfo;
            }
        }

        /// <summary>
        /// Gets or sets curretn login state
        /// </summary>
        public ELoginState LoginState
        {
            get
            {
                return mLoginState;
            }

            set
            {
                // Only a real change acts. An unknown failure starts the reset timer, while
                // logging or INIT stops it. The other failure states leave a pending timer
                // running, and its callback later sets INIT.
                if (value != mLoginState)
                {
                    mLoginState = value;
                    RaisePropertyChanged("LoginState");
                    if (mLoginState == ELoginState.E_LOGIN_FAIL_UNKNOWN)
                    {
                        startFailureCleanTimer();
                    }
                    else if (mLoginState == ELoginState.E_LOGIN_LOGING || mLoginState == ELoginState.E_LOGIN_INIT)
                    {
                        stopFailureCleanTimer();
                    }

                }
            }
        }

        #endregion LOGIN BINDING



        #region LOGIN COMMAND

        /// <summary>
        /// Signs in with the account built during registration and a password from the caller,
        /// through the normal LoginExecute checks.
        /// </summary>
        public void LoginByRegister(string passwd)
        {
            UserName = mRegisterAccount;
            Password = passwd;
            LoginExecute();
        }

        /// <summary>
        /// Same as the overload above, but uses the password typed on the registration form.
        /// </summary>
        public void LoginByRegister()
        {
            UserName = mRegisterAccount;
            Password = mRegisterPassword;
            LoginExecute();
        }

        /// <summary>
        /// Starts a sign-in. On a "private" build an empty server address stops here with a popup;
        /// any other address is saved and applied first. A user name that is empty, or a password
        /// longer than 16 characters, fails locally without any request. Otherwise a REST login
        /// starts and the result arrives later through onLoginResult.
        /// </summary>
        private void LoginExecute() // login
        {
            if (NemoClient.View.Utils.AppUtils.getVersionSpec().Equals("private"))
            {
                string serverAddress = PrivateServerAddress;

                // The check is on PrivateServerAddress, which serverAddress copied, so a
                // whitespace-only address is refused. The return also skips saving LoginPassword
                // at the end.
                if (string.IsNullOrWhiteSpace(PrivateServerAddress))
                {
                    new NemoClient.View.PopupNotify().SetParameter("服务器地址不能为空！", AppUIState.getIntance().LoginWindow, 250,
                                                           6000,
                                                           null, 14, 0.8, false);
                    return;
                }
                // The address is saved to the database and then applied to the service, both
                // before the login request uses it.
                NemoServiceFactory.getNemoService().dbUpdateServerAddress(serverAddress);
                NemoServiceFactory.getNemoService().setServerAddress(serverAddress);
            }
            string username = UserName;

            log.Info("Login with " + username);
            // Example: a 17-character password, or an empty user name, sets USER_PASSWORD and
            // shows the error dialog without any request. An empty password passes this check.
            if (Password.Length > 16 || !(UserName.Length > 0))
            {
                log.Warn("password length is error");
                LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                // ShowDialog blocks until the user closes the error window.
                new UserPasswordErrorWindow().ShowDialog();
            }
            else
            {
                log.Warn("---loginExecute normal---");
                // Moving to LOGING also stops any pending failure-reset timer, so an earlier
                // failure cannot reset this attempt to INIT.
                LoginState = ELoginState.E_LOGIN_LOGING;
                AppUIState.getIntance().mAnonymousLogin = false;
                NemoServiceFactory.getNemoService().restLogin(username, Password);
            }
            // Stored on both branches, including a local failure, so LoginPassword always matches
            // the last attempt that got past the server address check.
            AppUIState.getIntance().LoginPassword = Password;
        }

        private bool CanLogin() // login 
        {
            return true;
        }

        public ICommand Login
        {
            get
            { //Login
                // A new command is built on every read. CanLogin always returns true, so the
                // command never disables the button.
                return new RelayCommand(LoginExecute, CanLogin); 
            }
        }

        public void reLogin()
        { 
            // Retries with whatever UserName and Password currently hold, going through every
            // check in LoginExecute again.
            this.LoginExecute();
        }

        public void GetCallRecordInfoList()
        { 
            // Asks the service for the call records stored under the current UserName.
            // onLoginResult calls this only after a successful login.
            NemoServiceFactory.getNemoService().dbGetCallRecordInfoList(UserName); 
        }

        /// <summary>
        /// Handle login result
        /// </summary>
        /// <param name="err">cussion login result</param>
        /// <returns>is succeess or not</returns>
        public bool onLoginResult(RestAPIResults err)
        {
            if (RestAPIResults.NoError == err)
            {
                LoginState = ELoginState.E_LOGIN_SUCCUSS;
                // The saved entry is built from the edit fields rather than from CurrentUsersInfo,
                // so flags the user changed before signing in are what get remembered.
                UserLoginInfo userInfo = new UserLoginInfo();
                userInfo.Name = UserName;
                userInfo.StorePassword = StorePassword;
                userInfo.AutoLogin = AutoLogin;
                userInfo.Password = Password;

                //更新登录时间
                userInfo.LoginDate = DateTime.Now.Ticks;

                AppUIState.getIntance().LoginUserInfo = userInfo;
                // Moves this account to the top of the list and writes it to the database. This
                // must run before Password is cleared below, because the list entry and the stored
                // row take the password from userInfo.
                updateUserList(userInfo);
                if (!userInfo.StorePassword)
                {
                    // When the password is not kept, the box is cleared after login. AppUIState's
                    // LoginPassword still holds it from LoginExecute.
                    Password = string.Empty;
                }
                GetCallRecordInfoList();
                // Loads the stored record for the signed-in user name from the database service.
                NemoServiceFactory.getNemoService().dbGetLoginUser(userInfo.Name);

                return true;
            }
            else
            {
                // Three codes (expired password, wrong password, not registered) set USER_PASSWORD
                // and show a modal window. Four codes set NOT_ENTERPRISE and pass resource text to
                // UserLoginErrorHintWindow.
                if (RestAPIResults.E_400_2030_PasswordExpired == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                    new PasswordExpireWindow().ShowDialog();
                }
                else if (RestAPIResults.E_403_UserPasswordError == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                    new UserPasswordErrorWindow().ShowDialog();
                }
                else if (RestAPIResults.E_403_2036_NotRegistered == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                    new UserPasswordErrorWindow().ShowDialog();
                }
                else if (RestAPIResults.E_403_2018_NotEnterpriseUser == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                    string strResourceName = (string)System.Windows.Application.Current.FindResource("loginFailureBy2018");
                    UserLoginErrorHintWindow loginFailureWindow = new UserLoginErrorHintWindow(strResourceName);
                }
                else if (RestAPIResults.E_403_4103_PswErrorOver5Times == err)
                { 
                    LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                    string strResourceName = (string)System.Windows.Application.Current.FindResource("loginFailureBy4103");
                    UserLoginErrorHintWindow loginFailureWindow = new UserLoginErrorHintWindow(strResourceName);
                }
                else if (RestAPIResults.E_403_4104_PasswordError == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                    string strResourceName = (string)System.Windows.Application.Current.FindResource("loginFailureBy4104");
                    UserLoginErrorHintWindow loginFailureWindow = new UserLoginErrorHintWindow(strResourceName);
                }
                else if (RestAPIResults.E_403_2009_TooManyCountCode == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                    string strResourceName = (string)System.Windows.Application.Current.FindResource("loginFailureBy2009");
                    UserLoginErrorHintWindow loginFailureWindow = new UserLoginErrorHintWindow(strResourceName);
                }
                else if (RestAPIResults.E_410_VersionTooLow == err)
                {
                    // Setting UNKNOWN starts the five-second reset timer, unless the state was
                    // already UNKNOWN. The error text goes into LoginErrorText for the view to
                    // show.
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    LoginErrorText = (string)System.Windows.Application.Current.FindResource("versionTooLowTip"); 
                }
                else
                {
                    // Any code not matched above, timeouts included, gets the
                    // "loginFailureByTimeout" text and the same five-second reset.
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    LoginErrorText = (string)System.Windows.Application.Current.FindResource("loginFailureByTimeout");
                }

                // Every failure branch returns false, and only NoError returns true.
                return false;
            }
        }

        /// <summary>
        /// Handle validcode error
        /// </summary> 
        public void ValidCodeError()
        {
            // show valid code error
            LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
            // The state is set before the text, so a verification-code error also starts the
            // five-second reset to INIT.
            LoginErrorText = (string)System.Windows.Application.Current.FindResource("LOGIN_VALID_CODE_ERROR");
        }

        /// <summary>
        /// Handle annoymous login error
        /// </summary>
        public void AnonCallFailed(bool isLoginFailed)
        {
            // The error text differs by case: a failed anonymous login shows "anonLoginFailHint"
            // and a failed anonymous call shows "anonCallFailHint". Both set UNKNOWN, which starts
            // the reset timer.
            LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
            if (isLoginFailed)
                LoginErrorText = (string)System.Windows.Application.Current.FindResource("anonLoginFailHint");
            else
                LoginErrorText = (string)System.Windows.Application.Current.FindResource("anonCallFailHint");
        }

        /// <summary>
        /// Handle anther login kickout
        /// </summary>
        public void onTickout()
        {
            // INIT stops any pending failure-reset timer before the kick-out dialog is shown.
            LoginState = ELoginState.E_LOGIN_INIT;
            NemoClient.View.KickoutDialog kickout = new NemoClient.View.KickoutDialog();
            // ShowDialog blocks until the kick-out dialog is closed, and only then does Activate
            // run.
            kickout.ShowDialog();
            kickout.Activate();
        }

        public void InitLogin(UserLoginInfo info)
        {
            // Resets the form for a fresh attempt: clears the verification code and returns to
            // INIT, which stops the failure timer.
            ValidCodeText = "";
            LoginState = ELoginState.E_LOGIN_INIT;
            StorePassword = info.StorePassword;
            // AutoLogin is copied only when the password is kept. When StorePassword is false its
            // setter has already turned AutoLogin off. Example: StorePassword false, AutoLogin
            // true gives both false and an empty password.
            if (StorePassword)
                AutoLogin = info.AutoLogin;
            if (info.Password.Length > 0 && StorePassword)
            {
                // A kept password is trimmed before it fills the box, so surrounding spaces in the
                // stored value are dropped.
                Password = info.Password.Trim();
            }
            else
            {
                Password = "";
            }
        }

        #endregion LOGIN COMMAND

        /// <summary>
        /// update users infomation to user list
        /// </summary>
        /// <param name="current">the latest user</param>
        public void updateUserList(UserLoginInfo current)
        {
            // tmpUsersInfo is the same collection as UsersInfo, so each RemoveAt edits the bound
            // list directly. The loop runs backward so a removal does not shift entries still to
            // be visited.
            ObservableCollection<UserLoginInfo> tmpUsersInfo = UsersInfo;
            for (int i = UsersInfo.Count - 1; i >= 0; --i)
            {
                if (UsersInfo.ElementAt(i).Name.Equals(current.Name))
                {
                    tmpUsersInfo.RemoveAt(i);
                }
                else
                {
                    // Also drops an entry that contains '+' and '-' when its text after the first
                    // hyphen equals the new name.
                    int hyphenIndex = UsersInfo.ElementAt(i).Name.IndexOf("-");
                    // Example: list ["+86-123", "abc", "123"], new name "123". i=2 "123" matches
                    // exactly and is removed, i=1 "abc" stays, and i=0 has '+' and '-' with "123"
                    // after the hyphen, so it is removed. After the insert the list is ["123",
                    // "abc"].
                    if ((UsersInfo.ElementAt(i).Name.IndexOf("+") != -1)
                        && (hyphenIndex != -1)
                        && UsersInfo.ElementAt(i).Name.Substring(hyphenIndex + 1).Equals(current.Name))
                    {
                        tmpUsersInfo.RemoveAt(i);
                    }
                }
            }
            UsersInfo = tmpUsersInfo;
            // The new login goes to index 0, so the list stays newest first without sorting.
            UsersInfo.Insert(0, current);

            UserName = current.Name;

            // update database as well
            DBLoginUserInfo dbinfo = new DBLoginUserInfo();
            // The database row mirrors the entry. Its date is the login ticks that
            // onGetLoginUserListResult later sorts by.
            dbinfo.userID = current.Name;
            dbinfo.storePassword = current.StorePassword;
            dbinfo.autoLogin = current.AutoLogin;
            dbinfo.date = current.LoginDate; //插入或者更新时间
            if (current.StorePassword)
            {
                // The password is stored only when the user keeps it, wrapped by
                // PasswordProtection.protect. Otherwise an empty string overwrites any earlier
                // stored value.
                dbinfo.password = PasswordProtection.protect(current.Password);
            }
            else
            {
                dbinfo.password = string.Empty;
            }
            NemoServiceFactory.getNemoService().dbUpdateLoginUser(dbinfo);
        }

        /// <summary>
        /// handle login user data
        /// </summary>
        /// <param name="userList">user list from DB</param>
        public void onGetLoginUserListResult(List<DBLoginUserInfo> userList)
        {
            // The list is rebuilt from scratch. Entries not present in userList disappear.
            UsersInfo.Clear();

            // Sorting a copy leaves the caller's list in its original order.
            var sortedUsers = new List<DBLoginUserInfo>(userList);

            sortedUsers.Sort((x, y) =>
            {
                // y is compared with x, so the order is descending. Dates 5, 9, 7 become 9, 7, 5,
                // and the newest login lands at index 0.
                return y.date.CompareTo(x.date);
            });

            for (int i = 0; i < sortedUsers.Count; i++)
            {
                DBLoginUserInfo dbinfo = sortedUsers.ElementAt(i);
                // The cap counts sorted positions, not entries added. A row skipped as a duplicate
                // still uses one of the 32 places, and with 40 rows, rows 32 to 39 are deleted.
                if (i < MAX_USER_HISTORY_COUNT)
                {
                    try
                    {
                        string userIDTmp = dbinfo.userID.Trim();
                        string namePure = string.Empty;

                        // Example: "+86-12345" (spaces around it allowed) gives group 2 = "12345",
                        // so only the part after the hyphen is shown. "alice" does not match and
                        // is kept whole.
                        Match m = userNameRex.Match(userIDTmp);
                        if (m.Success)
                            namePure = m.Groups[2].Value;
                        else
                            namePure = userIDTmp;

                        // for define if this user has exist in UsersInfo
                        bool bUserInfoExist = false;
                        // Rows are processed newest first, so when "+86-123" and "123" both reduce
                        // to "123", only the newer row becomes an entry and the older one is
                        // skipped without being deleted.
                        foreach (UserLoginInfo userInfo in this.UsersInfo)
                        {
                            if (userInfo.Name.Equals(namePure))
                            {
                                bUserInfoExist = true;
                                break;
                            }
                        }

                        if (bUserInfoExist)
                        {
                            continue;
                        }

                        string pass = string.Empty;
                        if (dbinfo.storePassword)
                        {
                            // The stored text is trimmed and then unwrapped with
                            // PasswordProtection.unprotect. When the flag is false the entry gets
                            // an empty password, whatever the row holds.
                            pass = PasswordProtection.unprotect(dbinfo.password.Trim());
                        }
                        UserLoginInfo info = new UserLoginInfo(
                           namePure, pass, dbinfo.storePassword, dbinfo.autoLogin, "", dbinfo.date);
                        UsersInfo.Add(info);
                    }
                    catch (Exception e)
                    {
                        // A failure on one row, such as a failed unprotect, is logged and that row
                        // is skipped. The loop goes on with the next row.
                        log.Warn("fail to parser user info " + e.Message);
                    }
                }
                else
                {
                    log.Info("remove user history for " + dbinfo.userID);
                    // Deletion uses the raw userID from the database, not the shortened display
                    // name.
                    NemoServiceFactory.getNemoService().dbDeleteLoginUser(dbinfo.userID);
                }
            }
            if (UsersInfo.Count > 0)
            {
                // Selects the newest entry through the CurrentUsersInfo setter, which fills the
                // name, flags and password fields. An empty result selects a new blank entry.
                CurrentUsersInfo = UsersInfo.ElementAt(0);
            }
            else
            {
                CurrentUsersInfo = new UserLoginInfo();
            }
        }

        /// <summary>
        ///  delete user history
        /// </summary>
        /// <param name="index">rm index</param>
        public void DeleteHistory(int index)
        {
            log.Warn("DeleteHistory to delete " + index);
            // An index outside the list is logged and ignored, and the database is not touched.
            if (index < 0 || index >= usersInfo.Count)
            {
                log.Warn("DeleteHistory index out of size " + index);
                return;
            }

            // Whether the removed entry is the selected one must be known before RemoveAt, because
            // IndexOf cannot find it afterwards.
            bool bWasDropCurrentUserInfo = (index == UsersInfo.IndexOf(CurrentUsersInfo));
            UsersInfo.RemoveAt(index);

            if (bWasDropCurrentUserInfo)
            {
                if (UsersInfo.Count == 0)
                {
                    CurrentUsersInfo = new UserLoginInfo();
                }
                else if (UsersInfo.Count > index)
                {
                    CurrentUsersInfo = UsersInfo.ElementAt(index);
                }
                else if (index > 0)
                {
                    CurrentUsersInfo = UsersInfo.ElementAt(index - 1);
                }
                else
                {
                    CurrentUsersInfo = UsersInfo.ElementAt(0);
                }
            }

            // The whole login table is cleared and rewritten from the list. This keeps the
            // database in line with the list, including order and the removal above.
            NemoServiceFactory.getNemoService().dbClearAllLoginUser();

            foreach (UserLoginInfo userInfo in UsersInfo)
            {
                DBLoginUserInfo info = new DBLoginUserInfo();
                info.userID = userInfo.Name;
                info.autoLogin = userInfo.AutoLogin;
                info.storePassword = userInfo.StorePassword;
                // Each entry keeps its original login date, so the newest-first order survives the
                // rewrite and the next load.
                info.date = userInfo.LoginDate;

                if (userInfo.StorePassword)
                {
                    info.password = PasswordProtection.protect(userInfo.Password);
                }
                else
                {
                    info.password = string.Empty;
                }

                NemoServiceFactory.getNemoService().dbUpdateLoginUser(info);
            }
        }

        private void startFailureCleanTimer()
        {
            // Only one reset timer can exist. While one is pending, a further call does not
            // restart the five seconds.
            if (failureCleanTimer == null)
            {
                failureCleanTimer = new System.Timers.Timer();
                failureCleanTimer.Elapsed += new ElapsedEventHandler(OnTimedFailureCleanEvent);
                failureCleanTimer.Interval = FAILURE_CLEAN_INTERVAL;
                // A one-shot timer: Elapsed fires once, five seconds after start.
                failureCleanTimer.AutoReset = false;
                failureCleanTimer.Enabled = true;
                failureCleanTimer.Start();
            }
        }

        private void OnTimedFailureCleanEvent(Object source, ElapsedEventArgs e)
        {
            // Elapsed runs on a pool thread, so the reset is made on the UI thread, and only while
            // this timer is still the current one (a new attempt stops and drops it). Setting INIT
            // goes through the setter, which calls stopFailureCleanTimer and clears the field.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (source == failureCleanTimer)
                {
                    LoginState = ELoginState.E_LOGIN_INIT;
                }
            }));
        }

        private void stopFailureCleanTimer()
        {
            if (failureCleanTimer != null)
            {
                // Stop and Close release the timer. Clearing the field makes a pending Elapsed
                // callback from this timer fail its identity check, and lets the next start create
                // a new timer.
                failureCleanTimer.Stop();
                failureCleanTimer.Close();
                failureCleanTimer = null;
            }
        }

        #region RegisterAndResetPassword

        /// <summary>
        /// Registration is shown by default. The constructor collapses it for one brand key.
        /// </summary>
        private Visibility mRegisterAccountVisible = Visibility.Visible;
        public Visibility RegisterAccountVisible
        {
            get { return mRegisterAccountVisible; }
            set
            {
                mRegisterAccountVisible = value;
                RaisePropertyChanged("RegisterAccountVisible");
            }
        }

        private string mRegisterCellphone = string.Empty;
        public string RegisterCellphone
        {
            get { return mRegisterCellphone; }
            set
            {
                if (value != null && !value.Equals(mRegisterCellphone))
                {
                    mRegisterCellphone = value;
                    RaisePropertyChanged("RegisterCellphone");
                }
            }
        }

        private string mForgotPassword = string.Empty;
        public string ForgotPassword
        {
            get { return mForgotPassword; }
            set
            {
                if (value != null && !value.Equals(mForgotPassword))
                {
                    mForgotPassword = value;
                    RaisePropertyChanged("ForgotPassword");
                }
            }
        }

        private string mRegisterName = string.Empty;
        public string RegisterName
        {
            get { return mRegisterName; }
            set
            {
                if (value != null && !value.Equals(mRegisterName))
                {
                    mRegisterName = value;
                    RaisePropertyChanged("RegisterName");
                }
            }
        }

        private string mRegisterPassword = string.Empty;
        public string RegisterPassword
        {
            get { return mRegisterPassword; }
            set
            {
                if (value != null && !value.Equals(mRegisterPassword))
                {
                    mRegisterPassword = value;
                    RaisePropertyChanged("RegisterPassword");
                }
            }
        }

        private string mRegisterPasswordHint = (string)Application.Current.FindResource("inputPasswordHint");
        public string RegisterPasswordHint
        {
            get { return mRegisterPasswordHint; }
            set
            {
                if (value != null && !value.Equals(mRegisterPasswordHint))
                {
                    mRegisterPasswordHint = value;
                    RaisePropertyChanged("RegisterPasswordHint");
                }
            }
        }

        private string mRegisterAccount = string.Empty;
        public string RegisterAccount
        {
            get { return mRegisterAccount; }
            set
            {
                if (value != null && !value.Equals(mRegisterAccount))
                {
                    mRegisterAccount = value;
                    // The hint is rebuilt on every change of account. Example: account
                    // "+1-5550100" gives the TextVerifyCodeHint1 text, then "+1-5550100", then the
                    // TextVerifyCodeHint2 text.
                    RegisterVerificationCodeHint = (string)Application.Current.FindResource("TextVerifyCodeHint1") + value + (string)Application.Current.FindResource("TextVerifyCodeHint2");
                    RaisePropertyChanged("RegisterAccount");
                }
            }
        }

        private string mRegisterEmail = string.Empty;
        public string RegisterEmailInfo
        {
            get { return mRegisterEmail; }
            set
            {
                if (value != null && !value.Equals(mRegisterEmail))
                {
                    mRegisterEmail = value;
                    RaisePropertyChanged("RegisterEmailInfo");
                }
            }
        }

        private string mRegisterVerificationCode = string.Empty;
        public string RegisterVerificationCode
        {
            get { return mRegisterVerificationCode; }
            set
            {
                if (value != null && !value.Equals(mRegisterVerificationCode))
                {
                    mRegisterVerificationCode = value;
                    RaisePropertyChanged("RegisterVerificationCode");
                }
            }
        }

        private string mRegisterVerificationCodeHint = string.Empty;
        public string RegisterVerificationCodeHint
        {
            get { return mRegisterVerificationCodeHint; }
            set
            {
                if (value != null && !value.Equals(mRegisterVerificationCodeHint))
                {
                    mRegisterVerificationCodeHint = value;
                    RaisePropertyChanged("RegisterVerificationCodeHint");
                }
            }
        }

        /// <summary>
        /// True switches the registration commands to the password-reset path: RegisterExecute
        /// requests a reset code, and VerityCodeExecute sends the new password.
        /// </summary>
        public bool IsForgotStat = false;

        /// <summary>
        /// Countdown text shown next to the resend button. StartResendTimer resets it to "(60s)"
        /// and the last tick clears it.
        /// </summary>
        private string mResendVerificationCodeTime = "(60s)";
        public string ResendVerificationCodeTime
        {
            get { return mResendVerificationCodeTime; }
            set
            {
                if (value != null && !value.Equals(mResendVerificationCodeTime))
                {
                    mResendVerificationCodeTime = value;
                    RaisePropertyChanged("ResendVerificationCodeTime");
                }
            }
        }

        private bool mResendVerificationCodeBtnEnable;
        public bool ResendVerificationCodeBtnEnable
        {
            get { return this.mResendVerificationCodeBtnEnable; }
            set
            {
                if (value != this.mResendVerificationCodeBtnEnable)
                {
                    this.mResendVerificationCodeBtnEnable = value;
                    RaisePropertyChanged("ResendVerificationCodeBtnEnable");
                }
            }
        }

        private ObservableCollection<CountryCode> mCountryCodeList = new ObservableCollection<CountryCode>();
        public ObservableCollection<CountryCode> CountryCodeList
        {
            get
            {
                return mCountryCodeList;
            }
            set
            {
                if (value != null)
                {
                    mCountryCodeList = value;
                    RaisePropertyChanged("CountryCodeList");
                }
            }
        }

        private CountryCode mSelectedCountryCode = new CountryCode();
        public CountryCode SelectedCountryCode
        {
            get
            {
                return mSelectedCountryCode;
            }
            set
            {
                if (value != null)
                {
                    mSelectedCountryCode = value;
                    RaisePropertyChanged("SelectedCountryCode");
                }
            }
        }

        private void InitCountryCodeList()
        {
            string[] countryCodes = (string[])Application.Current.FindResource("CountryCodes");
            foreach (string ccode in countryCodes)
            {
                // An entry without a comma throws at fields[1].
                string[] fields = ccode.Split(',');
                // Only the first two comma-separated fields are used. Example: "a,b,c" builds
                // CountryCode("a", "b") and drops "c".
                CountryCodeList.Add(new CountryCode(fields[0], fields[1]));
            }

            // The first resource entry becomes the default selection. An empty resource array
            // makes ElementAt(0) throw during construction.
            SelectedCountryCode = CountryCodeList.ElementAt(0);
        }

        private DispatcherTimer mResendVertifyCodeTimer = null;
        private int mCountdown = 60;
        public void StartResendTimer()
        {
            // Any running countdown is stopped first, so only one timer ticks and a second request
            // restarts the count from 60.
            if (mResendVertifyCodeTimer != null)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;
            }
            this.ResendVerificationCodeBtnEnable = false;
            this.mCountdown = 60;
            this.ResendVerificationCodeTime = "(60s)";
            // DispatcherTimer ticks run on the dispatcher thread, so the bound properties are set
            // on the UI thread. The interval is one second.
            mResendVertifyCodeTimer = new DispatcherTimer();
            mResendVertifyCodeTimer.Interval = TimeSpan.FromSeconds(1);
            mResendVertifyCodeTimer.Tick += new EventHandler(ReGetVerificationCodeTimerEvent);
            mResendVertifyCodeTimer.Start();
        }

        private void ReGetVerificationCodeTimerEvent(object sender, EventArgs e)
        { 
            // The text is shown first and the counter decremented after. The first tick shows
            // "(60s)" and leaves 59, and tick k shows "(61-k s)". Tick 60 shows "(1s)" and leaves
            // 0.
            ResendVerificationCodeTime = "(" + (mCountdown--).ToString() + "s)";

            // When the counter reaches 0, after sixty ticks, the timer stops, the text clears and
            // the resend button is enabled again.
            if (mCountdown <= 0)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;
                ResendVerificationCodeTime = "";
                ResendVerificationCodeBtnEnable = true;
            }
        }
         

        private void RegisterExecute() // register phone number
        {

             log.Info("===register===: mRegisterCellphone: " + mRegisterCellphone);
             // Only a non-empty run of digits passes. Example: "13800" passes, while "138 00" or
             // "+13800" is ignored without any message.
             if (Regex.IsMatch(mRegisterCellphone, @"^[0-9]\d*$") && mRegisterCellphone.Length > 0)
            {
                // The account is built as "<country code>-<digits>". Assigning it also rebuilds
                // the verification hint through the RegisterAccount setter.
                RegisterAccount = mSelectedCountryCode.Code + "-" + mRegisterCellphone;

                // The second argument is false on the password-reset path and true on the
                // registration path.
                if (IsForgotStat)
                    NemoServiceFactory.getNemoService().restVerficationCode(mRegisterAccount, false);
                else
                    NemoServiceFactory.getNemoService().restVerficationCode(mRegisterAccount, true);
            }
        }
       

        private bool CanRegister() // register phone number
        {
            return true;
        }

        /// <summary>
        /// A new command is built on every read, and CanRegister always returns true, so the button
        /// is never disabled by the command.
        /// </summary>
        public ICommand Register
        {
            get
            { //Register
                return new RelayCommand(RegisterExecute, CanRegister);
            }
        }

        private void VerityCodeExecute() // verity code
        {
            log.Info("===VerityCodeExecute===: IsForgotStat: " + IsForgotStat);
            if (IsForgotStat)
            {
                // A reset needs a non-empty code and a new password of 6 to 16 characters.
                // Example: a 5-character password sends nothing and shows no message. The
                // old-password argument is passed empty.
                if (mRegisterVerificationCode.Length > 0 && mForgotPassword.Length >= 6 && mForgotPassword.Length <= 16)
                {
                    NemoServiceFactory.getNemoService().restModifyPassword("", mForgotPassword, mRegisterAccount, mRegisterVerificationCode);

                }
            }
            else
            {
                // The registration path only checks that a code was entered before asking the
                // service to verify it against the account.
                if (mRegisterVerificationCode.Length > 0)
                {
                    NemoServiceFactory.getNemoService().restVerifyVerficationCode(mRegisterAccount, mRegisterVerificationCode);
                }
            }
        }

        private bool CanVerityCode() // verity code
        {
            return true;
        }

        public ICommand VerityCode
        {
            get
            { //VerityCode
                return new RelayCommand(VerityCodeExecute, CanVerityCode);
            }
        }

        public void RegisterAccountFuc() // register
        {
            // Sends every registration field in one call. RegisterUserInfoExecute only submits the
            // email format check, and this method is the separate step that submits the account.
            NemoServiceFactory.getNemoService().restRegisterAccountCode(mRegisterAccount, mRegisterName, mRegisterPassword, mRegisterEmail, mRegisterVerificationCode);
        }

        private void RegisterUserInfoExecute() // register
        {
            log.Info("===RegisterUserInfoExecute===: mRegisterName: " + mRegisterName + ", Email:" + mRegisterEmail);
            // Rejects a name containing any of ; : , = - ( ) @ # * \ [ ] { } or a tab or line
            // break. Example: "Ann-Lee" is refused, and nothing is sent.
            bool hasForbiddenChar = Regex.IsMatch(mRegisterName, @"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+");
            if (mRegisterName.Length > 0 && mRegisterPassword.Length > 0 && mRegisterEmail.Length > 0 && !hasForbiddenChar)
            {
                byte[] byt = System.Text.Encoding.Default.GetBytes(mRegisterEmail);
                string strEmailBase = Convert.ToBase64String(byt);
                NemoServiceFactory.getNemoService().restCheckRegisterFormat(0, strEmailBase);
                
            }
        }

        private bool CanRegisterUserInfo() // register
        {
            return true;
        }

        public ICommand RegisterUserInfo
        {
            get
            { //RegisterUserInfo
                return new RelayCommand(RegisterUserInfoExecute, CanRegisterUserInfo);
            }
        }

        public void RegisterInfoClear()
        {
            // RegisterAccount is cleared before RegisterVerificationCodeHint. Clearing the account
            // rebuilds the hint from the resource texts, and the later line then empties it, so
            // the order matters.
            this.RegisterAccount = string.Empty;
            this.RegisterCellphone = string.Empty;
            this.RegisterName = string.Empty;
            this.RegisterPassword = string.Empty;
            this.RegisterEmailInfo = string.Empty;
            this.RegisterVerificationCode = string.Empty;
            this.RegisterVerificationCodeHint = string.Empty;
            // Each setter raises a change only when the value was not already empty.
            this.ForgotPassword = string.Empty;
        }

        #endregion RegisterAndResetPassword
    }

}
