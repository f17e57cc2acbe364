/*
 * Drives the login window: it picks branding and which panels show from the AppUIState
 * customization key, keeps the PasswordBox and the LoginViewModel password in step, and runs three
 * flows. These are normal login with an optional image check code, anonymous meeting join, and a
 * multi-step register or forgot-password form. Panels are switched only by toggling Visibility on
 * grid_splash, gridMain, gridNormalLogin, gridAnonymousLogin, gridRegister and RegisterStep1 to
 * RegisterStep3. Shared state lives in the AppUIState and DataManager singletons and in the
 * LoginViewModel DataContext. unLoginAnonymousCall and OnLoaded must fill the anonymous fields,
 * above all mAnonFulllStr, before AnonymousCallNotify reads them. Server results for the register
 * and reset steps come back through the public on...Result callbacks, which move the form forward
 * or show error hints.
 */
#region

using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Text.RegularExpressions;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using NemoClient.Common.Auth;
using NemoClient.Controls;
using NemoClient.Locator;
using NemoClient.View.Utils;
using NemoClient.ViewModel;

using NemoClient.View.Common;

using VellaLix.Module.RestAPI;
using VellaLix.Service;
using log4net;
using System.Windows.Controls.Primitives;

#endregion

namespace NemoClient.View
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Logger named by the type's short name, so entries read as coming from LoginWindow.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(LoginWindow).Name);

        private string RegisterWebsiteLorlelia = "http://new.confportal.example/home/register.html";
        private string FindpswWebsiteLorlelia = "http://c.confportal.example/findpwd.html";
        /// <summary>
        /// Opened by TorreraProtocol_MouseLeftButtonUp in place of the default agreement page when
        /// the customization key is Lorlelia.
        /// </summary>
        private string ServiceAgreementLorlelia = "http://www.confportal.example/videoagreement.html";
        /// <summary>
        /// Current image check code. Every regeneration replaces both this object and
        /// ValidCodeImage, so the picture and the expected text always belong to the same instance
        /// when NormalLogin_Click compares them.
        /// </summary>
        ValidCode mValidCode;

        /// <summary>
        /// Query parameters of the last URL handed to unLoginAnonymousCall, keyed by parameter
        /// name; a missing key reads as null.
        /// </summary>
        private NameValueCollection nvc = null;

        /// <summary>
        /// Builds the window and applies customization and password-enhancement layout before
        /// anything is shown; template parts are handled later in OnLoaded.
        /// </summary>
        public LoginWindow()
        {
            // Must come first: the DataContext cast and every named element used below exist only
            // after this call, and the cast throws if the DataContext is not a LoginViewModel.
            InitializeComponent();

            // The password box has no bindable password: a remembered user's password is copied in.
            LoginViewModel loginVM = (LoginViewModel)DataContext;
            passwordBox.Password = loginVM.Password;
            // The inequality check stops a loop: setting passwordBox.Password fires
            // passwordBox_PasswordChanged, which writes the view model Password back and raises
            // PropertyChanged again; with equal values nothing is assigned a second time.
            loginVM.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Password" && passwordBox.Password != loginVM.Password)
                    passwordBox.Password = loginVM.Password;
            };

            AppUIState.getIntance().CheckServerAddress();

            // Template parts such as the combo box's inner text box only exist once the template
            // is applied, so that work waits for Loaded.
            this.Loaded += OnLoaded;

            tbTitle.Text = "";

            // With the TorreRa key, or any key none of the branches match, the XAML defaults stay.
            // Every matched key sets a resource title; all but PriteTo skip the splash and show
            // gridMain directly, while PriteTo keeps the splash and swaps in its large logo.
            if (!AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().TorreRaCustomizedName))
            {
                if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().RENREDEXCustomizedName))
                {
                    Title = (string)Application.Current.FindResource("CUSTOM_RENREDEX_TITLE");
                    grid_splash.Visibility = System.Windows.Visibility.Collapsed;
                    gridMain.Visibility = System.Windows.Visibility.Visible;

                }
                else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().LorleliaCustomizedName))
                {
                    Title = (string)Application.Current.FindResource("CUSTOM_LORLELIA_TITLE");
                    grid_splash.Visibility = System.Windows.Visibility.Collapsed;
                    gridMain.Visibility = System.Windows.Visibility.Visible;

                }
                else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().ValsaZaCustomizedName))
                {
                    Title = (string)Application.Current.FindResource("CUSTOM_VALSAZA_TITLE");
                    // Hidden rather than Collapsed, so the agreement row keeps its space and the
                    // layout does not shift.
                    ServiceAgreementSP.Visibility = System.Windows.Visibility.Hidden;
                    grid_splash.Visibility = System.Windows.Visibility.Collapsed;
                    gridMain.Visibility = System.Windows.Visibility.Visible;

                }
                else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().MitaRoCustomizedName))
                {
                    Title = (string)Application.Current.FindResource("CUSTOM_MITARO_TITLE");
                    grid_splash.Visibility = System.Windows.Visibility.Collapsed;
                    gridMain.Visibility = System.Windows.Visibility.Visible;
                }
                else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().PriteToCustomizedName))
                {
                    // The resource key is looked up exactly as spelled, so it must match the
                    // resource dictionary entry character for character.
                    Title = (string)Application.Current.FindResource("CUSTOM_FENROBEX_TITILE");
                    grid_splash.Visibility = System.Windows.Visibility.Visible;
                    gridMain.Visibility = System.Windows.Visibility.Collapsed;
                    Img_splash_logo.Source = (BitmapImage)Application.Current.FindResource("imgPriteToLogoBig");
                }
            }

            // Enhancement mode shows the check-code row and the password hints; the 10-unit top
            // margin moves the login button below the extra row.
            if (AppUIState.getIntance().PasswordEnhancementMode)
            {
                ValidCodeGrid.Visibility = System.Windows.Visibility.Visible;
                NormalLoginButton.Margin = new Thickness(0, 10, 0, 0);

                tbRegisterPasswordEnhansmentHint.Visibility = System.Windows.Visibility.Visible;
                tbResetPasswordEnhansmentHint.Visibility = System.Windows.Visibility.Visible;
            }

            // A four-letter alphabetic code is made and drawn even when the check-code row stays
            // hidden, so mValidCode is never null when NormalLogin_Click reads CheckCode.
            mValidCode = new ValidCode(4, ValidCode.CodeType.Alphas);
            ValidCodeImage.Source = BitmapFrame.Create(mValidCode.CreateCheckCodeImage());
        }

        /// <summary>
        /// Runs once the window has its template. If anonymous login was already requested before
        /// load, it shows the main grid, copies the mute flags into the checkboxes and runs the
        /// anonymous notify and join steps.
        /// </summary>
        protected void OnLoaded(object sender, RoutedEventArgs e)
        {
            // FindName returns null when the template has no part of that name, hence the check.
            // Turning the input method off keeps the editable account box to direct key input.
            TextBox ownedTextbox = (TextBox)comboUserHistory.Template.FindName("PART_EditableTextBox", comboUserHistory);
            if (ownedTextbox != null)
            {
                ownedTextbox.SetValue(InputMethod.IsInputMethodEnabledProperty, false);
            }

            if (AppUIState.getIntance().mAnonymousLogin == true)
            {
                grid_splash.Visibility = System.Windows.Visibility.Collapsed;
                gridMain.Visibility = System.Windows.Visibility.Visible;

                // The checkboxes are read back by AnonymousCall_Click, so they must hold the
                // DataManager mute flags before any straight join starts.
                cbMicControl.IsChecked = NemoClient.ViewModel.DataManager.GetInstance().InCallMicMute;
                cbCameraControl.IsChecked = NemoClient.ViewModel.DataManager.GetInstance().InCallVideoMute;
                AnonymousCallNotify();
                if (AppUIState.getIntance().StraightJoinAnonMeeting == true)
                {
                    // Nulls are fine here because AnonymousCall_Click never reads sender or e.
                    AnonymousCall_Click(null, null);
                }
            }
        }

        /// <summary>
        /// Handles a launch URL for joining a meeting without an account. Example: for a URL whose
        /// query is number=9001&amp;displayName=Guest, number becomes 9001, the anonymous fields
        /// are set, AnonymousName becomes Guest and the join runs at once. Without a number only
        /// topic and quitWhenCallFinish are stored and the window is not switched.
        /// </summary>
        public void unLoginAnonymousCall(string url)
        {
            string baseUrl;
            try
            {
                // A parse failure is logged and the method returns before any AppUIState or
                // DataManager field is touched.
                nvc = NemoClient.View.Utils.AppUtils.ParseUrl(url, out baseUrl);
            }
            catch (Exception)
            {
                log.Error(string.Format("Scheme---------- parseUrl error - url : {0}", url));
                return;
            }
            Uri uri = new Uri(url);
            String number = "";
            String pwd = "";
            String DisplayName = "";
            String accessServer = "";

            Boolean autoAudioMute = false;
            Boolean autoVideoMute = false;

            // 1 number
            if (!String.IsNullOrEmpty(nvc["number"]))
            {
                number = nvc["number"];
            }

            //  2 topic
            if (!String.IsNullOrEmpty(nvc["topic"]))
            {
                // Decoding only when the value looks URL-encoded leaves a plain topic exactly as
                // given.
                AppUIState.getIntance().Topic = AppUtils.IsUrlEncode(nvc["topic"]) ? AppUtils.UrlDecode2String(nvc["topic"]) : nvc["topic"];
            }

            // 3 pwd
            if (!String.IsNullOrEmpty(nvc["pwd"]))
            {
                pwd = nvc["pwd"];
            }

            // 4 DisplayName
            if (!String.IsNullOrEmpty(nvc["displayName"]))
            {
                DisplayName = nvc["displayName"];
            }

            // 5 access server
            if (!String.IsNullOrEmpty(nvc["accessServer"]))
            {
                accessServer = nvc["accessServer"];
            }

            // 6 audio mute
            if (!String.IsNullOrEmpty("autoAudioMute"))
            {
                try
                {
                    // Convert.ToBoolean returns false for a null string and accepts "true" or
                    // "false" in any case. Any other text, for example "1", throws
                    // FormatException, which the catch turns into false.
                    autoAudioMute = Convert.ToBoolean(nvc["autoAudioMute"]);
                }
                catch (Exception exp)
                {
                    log.Error("EXCEPTION schemeCall ---> autoAudioMute " + exp.Message);
                    autoAudioMute = false;
                }
            }

            // 7 video mute
            if (!String.IsNullOrEmpty("auoVideoMute"))
            {
                try
                {
                    autoVideoMute = Convert.ToBoolean(nvc["autoVideoMute"]);
                }
                catch (Exception exp)
                {
                    log.Error("EXCEPTION schemeCall ---> autoVideoMute " + exp.Message);
                    autoVideoMute = false;
                }
            }

            // 8 quicklyQuit
            if (!String.IsNullOrEmpty(nvc["quitWhenCallFinish"]))
            {
                // Only "true" in any letter case gives true; any other non-empty value, "1"
                // included, sets false, and an absent parameter leaves the earlier setting as it
                // was.
                AppUIState.getIntance().mQuitWhenCallFinish = nvc["quitWhenCallFinish"].Equals("true", StringComparison.OrdinalIgnoreCase) ? true : false;
            }

            //点对点
            string autoMute = StringHandle.AnalysisCommon(uri.Query, "autoMute=");
            // These two flags are cut from the raw query string by StringHandle.AnalysisCommon,
            // not taken from nvc, and are compared with "true" case-sensitively below.
            string cameraMute = StringHandle.AnalysisCommon(uri.Query, "closeCamera=");

            string callNumber = string.Empty;
            // Everything that marks the window as anonymous happens inside this block, so a URL
            // without a number never starts a join.
            if (!string.IsNullOrEmpty(number))
            {
                // The number is URL-encoded as GB2312 bytes: plain digits such as 9001 stay
                // unchanged, while other characters become %XX pairs. This encoded form is what is
                // stored and later dialled.
                callNumber = System.Web.HttpUtility.UrlEncode(number, System.Text.Encoding.GetEncoding("GB2312"));
                NemoClient.ViewModel.DataManager.GetInstance().callNumber = callNumber;
                NemoClient.ViewModel.DataManager.GetInstance().InCallVideoMute = cameraMute.Equals("true") ? true : false;
                NemoClient.ViewModel.DataManager.GetInstance().InCallMicMute = autoMute.Equals("true") ? true : false;

                // A password that is not Base64 ends the whole call here, before the anonymous
                // flags are set. The DataManager number and mute fields written just above keep
                // their new values.
                if (!string.IsNullOrEmpty(pwd))
                {
                    if (!AppUtils.IsBase64Formatted(pwd) )
                    {
                        log.Error("Scheme call------------ password is not Base64 format");
                        return;
                    }

                    AppUIState.getIntance().SchemeCallHasPwd = true;
                    // The decoded bytes are read as UTF-8 without a byte-order mark, and the
                    // resulting text is stored in SchemeCallPwd for the call that follows.
                    UTF8Encoding utf8Encoding = new UTF8Encoding(false); // with no BOM
                    Byte[] pwdArray = Convert.FromBase64String(pwd);
                    AppUIState.getIntance().SchemeCallPwd = utf8Encoding.GetString(pwdArray);
                }

                AppUIState.getIntance().mQuitWhenCallFinish = AppUIState.getIntance().mQuitWhenCallFinish;
                // These writes come after the autoMute and closeCamera ones above, so the
                // autoAudioMute and autoVideoMute parameters decide the final mute state.
                NemoClient.ViewModel.DataManager.GetInstance().InCallMicMute = autoAudioMute;
                NemoClient.ViewModel.DataManager.GetInstance().InCallVideoMute = autoVideoMute;

                // AnonymousCallNotify later scans this full URL for addr=, code= and displayName=,
                // so it must be stored before that call.
                AppUIState.getIntance().mAnonFulllStr = url;
                AppUIState.getIntance().mAnonCodeStr = callNumber;
                AppUIState.getIntance().mAnonymousLogin = true;
                AppUIState.getIntance().mAnonymousCall = true;

                ViewModelLocator.Instance.LoginVM.AnonymousNumber = callNumber;

                // Both branches set a straight join; they differ only in the name source, the URL
                // value or else the Windows user name.
                if (!String.IsNullOrEmpty(DisplayName))
                {
                    AppUIState.getIntance().StraightJoinAnonMeeting = true;
                    ViewModelLocator.Instance.LoginVM.AnonymousName = DisplayName;
                    log.Info("Scheme call------------ anonymous ---have displayname");
                }
                else
                {
                    // 匿名呼叫，没有传DisplayName,默认以系统用户名做为DisplayName
                    AppUIState.getIntance().StraightJoinAnonMeeting = true;
                    ViewModelLocator.Instance.LoginVM.AnonymousName = Environment.UserName;
                    log.Info("Scheme call------------ anonymous ---have no displayname");
                }

                // Repeats the OnLoaded work because the window may already be loaded when a URL
                // arrives, and the Loaded handler would then not run for it.
                TextBox ownedTextbox = (TextBox)comboUserHistory.Template.FindName("PART_EditableTextBox", comboUserHistory);
                if (ownedTextbox != null)
                {
                    ownedTextbox.SetValue(InputMethod.IsInputMethodEnabledProperty, false);
                }
                
                if (AppUIState.getIntance().mAnonymousLogin == true)
                {
                    grid_splash.Visibility = System.Windows.Visibility.Collapsed;
                    gridMain.Visibility = System.Windows.Visibility.Visible;

                    cbMicControl.IsChecked = NemoClient.ViewModel.DataManager.GetInstance().InCallMicMute;
                    cbCameraControl.IsChecked = NemoClient.ViewModel.DataManager.GetInstance().InCallVideoMute;
                    AnonymousCallNotify();
                    // Read after AnonymousCallNotify returns, because that call may already have
                    // started the join and cleared the flag.
                    if (AppUIState.getIntance().StraightJoinAnonMeeting == true)
                    {
                        AnonymousCall_Click(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the window Visible first, since the close and hide handlers leave it Hidden. This
        /// method hides Window.Show, so only calls made through a LoginWindow reference reach it; a
        /// call through a plain Window reference goes straight to the base method.
        /// </summary>
        public void Show()
        {
            this.Visibility = System.Windows.Visibility.Visible;
            base.Show();
        }

        /// <summary>
        /// Draws a fresh check code after every login result, so the next attempt must type the new
        /// image rather than reuse the old text.
        /// </summary>
        public void onLoginResult()
        {
            ValidCodeImage_MouseLeftButtonUp(null, null);

        }

        /// <summary>
        /// Builds a new four-letter code and image; since it ignores sender and e, other methods
        /// call it with nulls.
        /// </summary>
        private void ValidCodeImage_MouseLeftButtonUp(object sender, EventArgs e)
        {
            mValidCode = new ValidCode(4, ValidCode.CodeType.Alphas);
            ValidCodeImage.Source = BitmapFrame.Create(mValidCode.CreateCheckCodeImage());
        }

        /// <summary>
        /// Applies the stored anonymous URL to the panel. It switches the server address if addr=
        /// is given, fills the meeting number from code=, moves the typed values into the view
        /// model and shows the anonymous panel. A Base64 displayName= starts the join directly.
        /// mAnonFulllStr must be non-null, because IndexOf is called on it.
        /// </summary>
        public void AnonymousCallNotify()
        {
            log.Info("---dev01---: AnonymousCallNotify");
            String addr = StringHandle.AnalysisCommon(AppUIState.getIntance().mAnonFulllStr, "addr=");
            // The address must be Base64 text of UTF-8 bytes; it is saved with
            // dbUpdateServerAddress and then made current with setServerAddress. An empty or
            // non-Base64 value is skipped without a log entry.
            if (addr != null && addr.Length > 0 && AppUtils.IsBase64Formatted(addr))
            {
                byte[] addrBytes = Convert.FromBase64String(addr);
                UTF8Encoding utf8 = new UTF8Encoding(false); // with no BOM    
                string serverAddress = utf8.GetString(addrBytes);
                NemoServiceFactory.getNemoService().dbUpdateServerAddress(serverAddress);
                NemoServiceFactory.getNemoService().setServerAddress(serverAddress);
            }

            // Without code= the number box keeps whatever it already held, and that text is what
            // goes to AnonymousNumber next.
            if (AppUIState.getIntance().mAnonFulllStr.IndexOf("code=") > -1)
            {
                CallNumberTB.Text = StringHandle.AnalysisCommon(AppUIState.getIntance().mAnonFulllStr, "code=");
            }

            (this.DataContext as LoginViewModel).AnonymousNumber = CallNumberTB.Text;
            (this.DataContext as LoginViewModel).AnonymousName = DisplayNameTB.Text;
            gridAnonymousLogin.Visibility = System.Windows.Visibility.Visible;
            gridNormalLogin.Visibility = System.Windows.Visibility.Collapsed;

            //nvc我们自己加入的一个displayName判断
            string anonDisplayName = StringHandle.AnalysisCommon(AppUIState.getIntance().mAnonFulllStr, "displayName=");
            // The same displayName= key is used by launch URLs. A plain value such as Guest is not
            // valid Base64, so FromBase64String throws, the catch only logs it,
            // StraightJoinAnonMeeting stays as it was, and the caller's straight join runs
            // instead.
            if (anonDisplayName != null && anonDisplayName.Length > 0)
            {
                try
                {
                    byte[] bytes = System.Convert.FromBase64String(anonDisplayName);     //string逆   
                    UTF8Encoding utf8 = new UTF8Encoding(false); // with no BOM     
                    DisplayNameTB.Text = utf8.GetString(bytes);
                    (this.DataContext as LoginViewModel).AnonymousName = DisplayNameTB.Text;
                    log.Info("AnonymousCallNotify name: " + anonDisplayName + ", base64:" + DisplayNameTB.Text + "===");
                    // Joined here, so a caller's straight join does not send the login again.
                    AppUIState.getIntance().StraightJoinAnonMeeting = false;
                    AnonymousCall_Click(null, null);
                }
                catch (Exception exp)
                {
                    log.Info("AnonymousCallNotify exception: " + exp.ToString());
                }
            }
        }

        /// <summary>
        /// Reads the stored server address into the view model and decides which extra login links
        /// show. The version spec check comes last: a private build shows the server address field
        /// and hides both links, ValsaZa hides them, and any other build shows them, with margins
        /// of 20 or 52 for the login button.
        /// </summary>
        public void InitLoginWindow()
        {
            LoginViewModel viewModel = (LoginViewModel)this.DataContext;
            viewModel.PrivateServerAddress = NemoServiceFactory.getNemoService().dbGetServerAddress();
            // All three conditions must hold for the links to show: the stored address equals
            // GlobalDefs.ServerHost and the key is neither MitaRo nor ValsaZa.
            if ((GlobalDefs.ServerHost.Equals(NemoServiceFactory.getNemoService().dbGetServerAddress()))&&
                (!AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().MitaRoCustomizedName))&&
                (!AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().ValsaZaCustomizedName)))
            {
                tbForgetPassword.Visibility = System.Windows.Visibility.Visible;
                tbRegisterAccount.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                tbForgetPassword.Visibility = System.Windows.Visibility.Collapsed;
                tbRegisterAccount.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (NemoClient.View.Utils.AppUtils.getVersionSpec().Equals("private"))
            {
                viewModel.ServerAddressDisplay = true;
                NormalLoginButton.Margin = new Thickness(0, 20, 0, 0);
                tbForgetPassword.Visibility = System.Windows.Visibility.Collapsed;
                tbRegisterAccount.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().ValsaZaCustomizedName))
            {
                viewModel.ServerAddressDisplay = false;
                NormalLoginButton.Margin = new Thickness(0, 20, 0, 0);
                tbForgetPassword.Visibility = System.Windows.Visibility.Collapsed;
                tbRegisterAccount.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                viewModel.ServerAddressDisplay = false;
                NormalLoginButton.Margin = new Thickness(0, 52, 0, 0);
                tbForgetPassword.Visibility = System.Windows.Visibility.Visible;
                tbRegisterAccount.Visibility = System.Windows.Visibility.Visible;
            }
        }
        #region Title DragMove

        /// <summary>
        /// Hides the window and drops its taskbar entry in the same way the close button does.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            ShowInTaskbar = false;
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Dragging works only while the left button is held in the top 80 units. A press at Y=120,
        /// for example inside the history list, does not move the window.
        /// </summary>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (e.GetPosition(this).Y < 80d)//屏蔽滚动条带动窗口的不良现象
                    DragMove();
            }
        }
        #endregion

        /// <summary>
        /// The close button only hides the window, so the same instance and its state remain for a
        /// later Show.
        /// </summary>
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            ShowInTaskbar = false;
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// The button's DataContext is the history item in its row. IndexOf returns the first equal
        /// item, or -1 if none is found, and that index goes unchanged to DeleteHistory.
        /// </summary>
        private void listItem_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            int index = comboUserHistory.Items.IndexOf(button.DataContext);
            (DataContext as LoginViewModel).DeleteHistory(index);
        }

        // login window call back
        private void comboUserHistory_SelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
        }
        private void cbCountryCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// The about window is owned by this one, so it stays above it and closes with it, but it
        /// does not block input here.
        /// </summary>
        private void tbAbout_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            tbMenu.IsChecked = false;
            AboutWindow aboutWindow = new AboutWindow();
            aboutWindow.Owner = this;
            aboutWindow.Show();
        }

        /// <summary>
        /// Shown modally: the login window waits until the server settings dialog is closed.
        /// </summary>
        private void tbServer_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            tbMenu.IsChecked = false;
            ServerSetWindow serverSetWindow = new ServerSetWindow();
            serverSetWindow.Owner = this;
            serverSetWindow.ShowDialog();
        }

        private void tbProxy_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            AppUIState.getIntance().OpenProxySetWindow();
        }

        /// <summary>
        /// Ignored while a login is in progress, so the form cannot change under a running request.
        /// </summary>
        private void register_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((DataContext as LoginViewModel).LoginState == ELoginState.E_LOGIN_LOGING)
                return;
            tbMenu.IsChecked = false;
            grid_splash.Visibility = System.Windows.Visibility.Collapsed;
            gridMain.Visibility = System.Windows.Visibility.Visible;

            // false selects the register variant of the shared register grid.
            SetRegisterStatus(false);            
        }

        private void forgetPassword_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((DataContext as LoginViewModel).LoginState == ELoginState.E_LOGIN_LOGING)
                return;
            tbMenu.IsChecked = false;
            grid_splash.Visibility = System.Windows.Visibility.Collapsed;
            gridMain.Visibility = System.Windows.Visibility.Visible;

            // true selects the forgot-password variant of the shared register grid.
            SetRegisterStatus(true);
        }            
       
        private void comboUserHistory_DropDownClosed(object sender, System.EventArgs e)
        {
            (DataContext as LoginViewModel).onDropClosed();
        }

        /// <summary>
        /// The other half of the password sync: typing pushes the box value into the view model,
        /// and the constructor's guard stops the echo.
        /// </summary>
        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            (DataContext as LoginViewModel).Password = passwordBox.Password;
        }

        /// <summary>
        /// The check code is enforced only for the RENREDEX customization. Both sides are
        /// uppercased, so typing abcd matches a code shown as ABCD. A mismatch draws a new code and
        /// reports the error without logging in; otherwise leftover anonymous data is cleared so
        /// reLogin runs as a normal account login.
        /// </summary>
        private void NormalLogin_Click(object sender, System.EventArgs e)
        {
            log.Info("---dev01---:　NormalLogin_Click ValidCodeTB: " + ValidCodeTB.Text + ", mValidCode:" + mValidCode.CheckCode);
            if ((AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().RENREDEXCustomizedName)) && (ValidCodeTB.Text.ToUpper() != mValidCode.CheckCode.ToUpper()))
            {
                ValidCodeImage_MouseLeftButtonUp(null, null);

                (this.DataContext as LoginViewModel).ValidCodeError();

                return;
            }
            else
            {
                AppUIState.getIntance().mAnonFulllStr = string.Empty;
                AppUIState.getIntance().mAnonCodeStr = string.Empty;
                (this.DataContext as LoginViewModel).AnonymousNumber = string.Empty;
                (this.DataContext as LoginViewModel).AnonymousName = string.Empty;
                (this.DataContext as LoginViewModel).reLogin();
            }
        }

        /// <summary>
        /// Opens the anonymous panel with focus on the number box; blocked while a login is
        /// running.
        /// </summary>
        private void AnonymousLogin_MouseLeftButtonUp(object sender, System.EventArgs e)
        {
            if ((DataContext as LoginViewModel).LoginState == ELoginState.E_LOGIN_LOGING)
                return;
            CallNumberTB.Focus();
            tbTitle.Text = (string)Application.Current.FindResource("anonymousCall"); //anonymousCall

            gridAnonymousLogin.Visibility = System.Windows.Visibility.Visible;
            gridNormalLogin.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Checks the typed number and name, stores the mute choices and anonymous flags, sends the
        /// anonymous login with the display name and hides the window. Any failed check sets an
        /// error state and text and returns with nothing sent.
        /// </summary>
        private void AnonymousCall_Click(object sender, System.EventArgs e)
        {
            log.Info("AnonymousCall_Click begin ");
            string callNumber = CallNumberTB.Text;
            string displayName = DisplayNameTB.Text;

            if (displayName.Length <= 0 || callNumber.Length <= 0)
            {
                log.Info("AnonymousCall_Click, displayname or callNumber is null ");
                (this.DataContext as LoginViewModel).LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                // When both fields are empty, the missing number message is the one shown.
                if (callNumber.Length <= 0)
                    (this.DataContext as LoginViewModel).LoginErrorText = (string)Application.Current.FindResource("anonCallNumberIsNull");
                else
                    (this.DataContext as LoginViewModel).LoginErrorText = (string)Application.Current.FindResource("anonCallNameIsNull");
                return;
            }

            // A field fails if it holds any of ; : , = - ( ) @ # * \ [ ] { } or a carriage return,
            // line feed or tab. For example Room-1 is rejected because of the hyphen, while Room 1
            // passes.
            bool hasIllegalChar = Regex.IsMatch(displayName, @"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+");
            hasIllegalChar |= Regex.IsMatch(callNumber, @"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+");
            if (hasIllegalChar)
            {
                log.Info("AnonymousCall_Click, displayname or callNumber is not valid ");
                (this.DataContext as LoginViewModel).LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                (this.DataContext as LoginViewModel).LoginErrorText = (string)Application.Current.FindResource("displayIllegalCharHint");
                return;
            }

            // Casting IsChecked to bool throws if a checkbox is in the indeterminate (null) state.
            DataManager.GetInstance().InCallVideoMute = (bool)cbCameraControl.IsChecked;
            DataManager.GetInstance().InCallMicMute = (bool)cbMicControl.IsChecked;

            AppUIState.getIntance().mAnonymousLogin = true;
            AppUIState.getIntance().mAnonymousCall = true;
            // The number travels through AppUIState; only the display name is passed to
            // restAnonymousLogin.
            AppUIState.getIntance().mAnonCodeStr = callNumber;

            NemoServiceFactory.getNemoService().restAnonymousLogin(displayName);
            Hide();
        }

        /// <summary>
        /// EventArgs overload: goes back from the anonymous panel to the normal login panel. The
        /// RoutedEventArgs overload of the same name goes back to the splash screen instead.
        /// </summary>
        private void AnonymousCancel_CLick(object sender, System.EventArgs e)
        {
            tbTitle.Text = "";
            comboUserHistory.Focus();
            gridAnonymousLogin.Visibility = System.Windows.Visibility.Collapsed;
            gridNormalLogin.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// 设置登录窗口注册状态相关显示
        /// </summary>
        /// <param name="isForgot">是否为忘记密码</param>
        public void SetRegisterStatus(bool isForgot = false)
        {
            (this.DataContext as LoginViewModel).IsForgotStat = isForgot;
            // A zero-height row hides the login error line while the register grid is shown;
            // Step1PrevBtn_Click restores it to 35.
            rowLoginErrorHintGrid.Height = new GridLength(0);
            gridNormalLogin.Visibility = System.Windows.Visibility.Collapsed;
            gridRegister.Visibility = System.Windows.Visibility.Visible;

            // Forgot-password shows the reset input and its verify button and hides the service
            // agreement; registration does the reverse.
            if (isForgot == true)
            {
                tbTitle.Text = (string)Application.Current.FindResource("forgotPasswdTitle");
                ServiceAgreementSP.Visibility = System.Windows.Visibility.Collapsed;
                ForgotPasswordVerifyBtn.Visibility = System.Windows.Visibility.Visible;
                ForgotPasswordInput.Visibility = System.Windows.Visibility.Visible;
                RegisterVerifyBtn.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                tbTitle.Text = (string)Application.Current.FindResource("registerTitle");
                ServiceAgreementSP.Visibility = System.Windows.Visibility.Visible;
                ForgotPasswordVerifyBtn.Visibility = System.Windows.Visibility.Collapsed;
                ForgotPasswordInput.Visibility = System.Windows.Visibility.Collapsed;
                RegisterVerifyBtn.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// 重置密码结果回调
        /// </summary>
        /// <param name="result"></param>
        public void onRestChangedPasswordResult(RestAPIResults result)
        {
            // Success logs in with the stored new password, then returns to the login view.
            // Step1PrevBtn_Click clears the register data in the view model, so LoginByRegister
            // must take what it needs before that call.
            if (result == RestAPIResults.NoError)  // succ
            {
                // 自动登录
                (this.DataContext as LoginViewModel).LoginByRegister(AppUIState.getIntance().LoginPassword);
                Step1PrevBtn_Click(null, null);
            }
            else
            {
                // A wrong phone code shows only the code hint; any other failure hides that hint
                // and shows the reset-password hint.
                if (result == RestAPIResults.E_403_2034_VertifyCodeError)
                {
                    // 错误的手机验证码
                    tbVerificationCodeInputErrorHint.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    tbVerificationCodeInputErrorHint.Visibility = System.Windows.Visibility.Collapsed;
                    tbResetPasswdInputErrorHint.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// 获取验证码回调
        /// </summary>
        /// <param name="result"></param>
        public void onRestGetVerificationCodeResult(RestAPIResults result)
        {
            // result为Succ时表示获取验证码请求成功
            if (result == RestAPIResults.NoError)
            {
                RegisterStep1.Visibility = System.Windows.Visibility.Collapsed;
                RegisterStep2.Visibility = System.Windows.Visibility.Visible;
                (this.DataContext as LoginViewModel).StartResendTimer();
            }
            else
            {
                // result为除了Succ以外的值，表示失败
                if (result == RestAPIResults.E_403_2030_PhoneNumberError)
                {
                    // 手机号码格式错误
                    tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBCellphoneInputErrorHint");
                }
                else if (result == RestAPIResults.E_403_2032_AlreadyRegistered)
                {
                    // 帐号已经被注册
                    tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorAlreadyExistedHint"); 
                }
                else if (result == RestAPIResults.E_403_2033_PhoneNumberNull)
                {
                    // 服务器判断手机号码为空
                    tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorNumberNullHint");
                }
                else if (result == RestAPIResults.E_403_2036_NotRegistered)
                {
                    tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorNotRegisteredHint");
                }
                else if ((result == RestAPIResults.E_403_2035_MaxRequestTimes) ||
                    (result == RestAPIResults.E_403_4101_MaxRequestTimes))
                {
                    tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorMaxTimesHint");
                }

                tbCellphoneInputErrorHint.Visibility = System.Windows.Visibility.Visible;    // 显示错误提示
            }
        }

        /// <summary>
        /// 验证码验证结果回调
        /// </summary>
        /// <param name="result"></param>
        public void onRestVerifyVerificationCodeResult(RestAPIResults result)
        {
            // Step 3 opens only after the server accepts the code; otherwise the form stays on
            // step 2 with the code hint shown.
            if (result == RestAPIResults.NoError)
            {
                RegisterStep2.Visibility = System.Windows.Visibility.Collapsed;
                RegisterStep3.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                tbVerificationCodeInputErrorHint.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// 注册结果回调
        /// </summary>
        /// <param name="result"></param>
        public void onRestRegisterResult(RestAPIResults result)
        {
            // Success logs in with the new account's data and resets the form through
            // Step1PrevBtn_Click, in the same order as after a password reset.
            if (result == RestAPIResults.NoError)  // succ
            {
                // 自动登录
                (this.DataContext as LoginViewModel).LoginByRegister();
                Step1PrevBtn_Click(null, null);
            }
            else
            {
                if (result == RestAPIResults.E_403_2001_InvalidAccountPsw)       // 密码解密失败
                {
                    tbRegisterPasswordErrorHint.Visibility = System.Windows.Visibility.Visible;
                }
                else if (result == RestAPIResults.E_40X_600001_EmailExist)        // 邮箱已经被注册
                {
                    tbEmailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailExistErrorHint");
                    tbEmailInputErrorHint.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    tbEmailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailInputErrorHint");
                    tbEmailInputErrorHint.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 验证注册内容回调
        /// </summary>
        /// <param name="result"></param>
        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            // A passed format check goes on to the real registration call; every failure is
            // reported through the email hint.
            if (result == RestAPIResults.NoError)
            {
                (this.DataContext as LoginViewModel).RegisterAccountFuc();
            }
            else
            {
                
                tbEmailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailInputErrorHint");
                tbEmailInputErrorHint.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Checks locally only and does not change steps. The pattern needs one or more digits with
        /// an ASCII first digit, so an empty box or 138 0 shows the hint and 13800 hides it.
        /// </summary>
        private void Step1NextBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool isMatched = Regex.IsMatch(tbRegisterCellphone.Text, @"^[0-9]\d*$");
            if ((!isMatched))    
            {
                tbCellphoneInputErrorHint.Visibility = System.Windows.Visibility.Visible;
            }
            else
                tbCellphoneInputErrorHint.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Resets the whole register flow: back to step 1, the error row restored, the normal login
        /// panel shown, every register hint hidden and the view model's register data cleared.
        /// </summary>
        private void Step1PrevBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.tbTitle.Text = string.Empty;
            RegisterStep1.Visibility = System.Windows.Visibility.Visible;
            RegisterStep2.Visibility = System.Windows.Visibility.Collapsed;
            RegisterStep3.Visibility = System.Windows.Visibility.Collapsed;
            rowLoginErrorHintGrid.Height = new GridLength(35);
            gridNormalLogin.Visibility = System.Windows.Visibility.Visible;
            gridRegister.Visibility = System.Windows.Visibility.Collapsed;

            tbCellphoneInputErrorHint.Visibility = System.Windows.Visibility.Collapsed;
            tbVerificationCodeInputErrorHint.Visibility = System.Windows.Visibility.Collapsed;
            tbResetPasswdInputErrorHint.Visibility = System.Windows.Visibility.Collapsed;
            tbRegisterNameErrorHint.Visibility = System.Windows.Visibility.Collapsed;
            tbRegisterPasswordErrorHint.Visibility = System.Windows.Visibility.Collapsed;
            tbEmailInputErrorHint.Visibility = System.Windows.Visibility.Collapsed;

            (this.DataContext as LoginViewModel).RegisterInfoClear();
        }

        /// <summary>
        /// Shows the hint when the verification code is empty or not all digits, and hides it
        /// otherwise.
        /// </summary>
        private void Step2NextBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool isMatched = Regex.IsMatch(tbRegisterVerificationCode.Text, @"^[0-9]\d*$");
            if ((tbRegisterVerificationCode.Text.Length <= 0) || (isMatched == false))
            {
                tbVerificationCodeInputErrorHint.Visibility = System.Windows.Visibility.Visible;
            }
            else
                tbVerificationCodeInputErrorHint.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void Step2PrevBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            RegisterStep1.Visibility = System.Windows.Visibility.Visible;
            RegisterStep2.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Checks the fields in order and stops at the first failing one, so only one new hint is
        /// shown. A name fails if it is empty or holds a reserved character; the password must be 6
        /// to 16 characters, so 12345 fails and 123456 passes; the email must not be empty.
        /// </summary>
        private void Step3CompleteBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Regex.IsMatch(tbRegisterName.Text, @"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+") || (tbRegisterName.Text.Length <=0))
            {
                tbRegisterNameErrorHint.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                tbRegisterNameErrorHint.Visibility = System.Windows.Visibility.Collapsed;
                if ((tbRegisterPassword.Text.Length < 6) || (tbRegisterPassword.Text.Length > 16))
                {
                    tbRegisterPasswordErrorHint.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    tbRegisterPasswordErrorHint.Visibility = System.Windows.Visibility.Collapsed;
                    if (tbRegisterEmail.Text.Length <= 0)
                    {
                        tbEmailInputErrorHint.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                        tbEmailInputErrorHint.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        private void Step3PrevBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            RegisterStep2.Visibility = System.Windows.Visibility.Visible;
            RegisterStep3.Visibility = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// The code is checked before the new password, and both hints are hidden only when both
        /// pass; a failure leaves the other hint as it was.
        /// </summary>
        private void ResetPasswordBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool isMatched = Regex.IsMatch(tbRegisterVerificationCode.Text, @"^[0-9]\d*$");
            if ((tbRegisterVerificationCode.Text.Length <= 0) || (isMatched == false))
            {
                tbVerificationCodeInputErrorHint.Visibility = System.Windows.Visibility.Visible;
            }
            else if ((tbForgotPassword.Text.Length < 6) || (tbForgotPassword.Text.Length > 16))
            {
                tbResetPasswdInputErrorHint.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                tbResetPasswdInputErrorHint.Visibility = System.Windows.Visibility.Collapsed;
                tbVerificationCodeInputErrorHint.Visibility = System.Windows.Visibility.Collapsed;                             
            }
        }

        /// <summary>
        /// Opens the agreement page in the shell's default handler: the Lorlelia page for that key,
        /// a fixed page for any other key. A failure to start is logged as a warning and otherwise
        /// ignored.
        /// </summary>
        private void TorreraProtocol_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (AppUIState.getIntance().CustomerizedKey.Equals(AppUIState.getIntance().LorleliaCustomizedName))
                    Process.Start(ServiceAgreementLorlelia);
                else
                    Process.Start("http://www.vendorsite.example/forum/tos");
            }
            catch (Exception exp)
            {
                log.Warn("fail to open forgetPassword url " + exp.Message);
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Splash button: shows the main grid on its anonymous join panel.
        /// </summary>
        private void HandleJoinInMeeting(object sender, RoutedEventArgs e)
        {
            grid_splash.Visibility = System.Windows.Visibility.Collapsed;
            gridMain.Visibility = System.Windows.Visibility.Visible;

            gridNormalLogin.Visibility = System.Windows.Visibility.Collapsed;
            gridAnonymousLogin.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Splash button: shows the main grid on its account login panel.
        /// </summary>
        private void HandleLoginView(object sender, RoutedEventArgs e)
        {
            grid_splash.Visibility = System.Windows.Visibility.Collapsed;
            gridMain.Visibility = System.Windows.Visibility.Visible;

            gridNormalLogin.Visibility = System.Windows.Visibility.Visible;
            gridAnonymousLogin.Visibility = System.Windows.Visibility.Collapsed;
        }


        /// <summary>
        /// Lets the window be dragged by pressing on the image.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }


        /// <summary>
        /// RoutedEventArgs overload: returns to the splash screen and hides both inner login
        /// panels.
        /// </summary>
        private void AnonymousCancel_CLick(object sender, RoutedEventArgs e)
        {
            grid_splash.Visibility = System.Windows.Visibility.Visible;
            gridMain.Visibility = System.Windows.Visibility.Collapsed;
            gridAnonymousLogin.Visibility = System.Windows.Visibility.Collapsed;
            gridNormalLogin.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Cancel on the normal login panel also returns to the splash screen with both inner
        /// panels hidden.
        /// </summary>
        private void NormalLoginButtonCancel(object sender, RoutedEventArgs e)
        {
            grid_splash.Visibility = System.Windows.Visibility.Visible;
            gridMain.Visibility = System.Windows.Visibility.Collapsed;
            gridAnonymousLogin.Visibility = System.Windows.Visibility.Collapsed;
            gridNormalLogin.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
