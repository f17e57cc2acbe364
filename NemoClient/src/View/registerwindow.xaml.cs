/*
 * Window for phone-number registration and for resetting a forgotten password, shown as panels
 * RegisterStep1 to RegisterStep4. All entered values live in the DataManager singleton, which is
 * the DataContext. The onRest* callbacks take a RestAPIResults value and move between panels or
 * show error hints. The button handlers only check input locally and toggle hint visibility.
 * SetForgotStatus should run before the flow starts, because the change-password callback branches
 * on the flag it stores. Closing clears the registration fields and notifies AppUIState.
 */
using log4net;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using VellaLix.Module.RestAPI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NemoClient.View
{
    /// <summary>
    /// RegisterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterWindow : Window
    {
        public RegisterWindow(Boolean isForgot = false)
        {
            InitializeComponent();
            // DataManager outlives this window, so bound values stay until Window_Closed clears
            // them.
            this.DataContext = DataManager.GetInstance();
        }

        /// <summary>
        /// Only the true case changes the UI, switching the title and swapping the register verify
        /// button for the forgot-password input and button. Passing false just stores the flag.
        /// </summary>
        public void SetForgotStatus(Boolean isForgot = false)
        {
            DataManager.GetInstance().IsForgotStat = isForgot;
            if (isForgot)
            {
                tbRegisterTitle.Text = (string)Application.Current.FindResource("forgotPasswdTitle");
                this.Title = (string)Application.Current.FindResource("forgotPasswdTitle");
                ForgotPasswordVerifyBtn.Visibility = Visibility.Visible;
                ForgotPasswordInput.Visibility = Visibility.Visible;
                RegisterVerifyBtn.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// On success, forgot mode is finished and the window closes, while register mode moves
        /// from step 2 to step 3. Any error shows the verification-code hint.
        /// </summary>
        public void onRestChangedPasswordResult(RestAPIResults result)
        {
            if (result == RestAPIResults.NoError)
            {
                if (DataManager.GetInstance().IsForgotStat)
                    this.Close();
                else
                {
                    this.RegisterStep2.Visibility = Visibility.Collapsed;
                    this.RegisterStep3.Visibility = Visibility.Visible;
                }
            }
            else
            {
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// On success, moves from step 1 to step 2 and starts the resend timer kept in DataManager.
        /// </summary>
        public void onRestGetVerificationCodeResult(RestAPIResults result)
        {
            if (result == RestAPIResults.NoError)
            {
                this.RegisterStep1.Visibility = Visibility.Collapsed;
                this.RegisterStep2.Visibility = Visibility.Visible;
                DataManager.GetInstance().StartResendTimer();
            }
            else
            {
                // Each known error code picks its own resource text, and both max-request codes
                // (2035 and 4101) share one message. Any other code leaves the hint's existing
                // text unchanged but still makes it visible.
                if (result == RestAPIResults.E_403_2030_PhoneNumberError)
                    tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBCellphoneInputErrorHint");
                else if (result == RestAPIResults.E_403_2032_AlreadyRegistered)
                    tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorAlreadyExistedHint");
                else if (result == RestAPIResults.E_403_2033_PhoneNumberNull)
                    tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorNumberNullHint");
                else if (result == RestAPIResults.E_403_2035_MaxRequestTimes || result == RestAPIResults.E_403_4101_MaxRequestTimes)
                    tbCellphoneInputErrorHint.Text = (string)Application.Current.FindResource("TBVerificationCodeErrorMaxTimesHint");

                tbCellphoneInputErrorHint.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Success moves from step 2 to step 3. Failure keeps step 2 and shows the code hint.
        /// </summary>
        public void onRestVerifyVerificationCodeResult(RestAPIResults result)
        {
            if (result == RestAPIResults.NoError)
            {
                this.RegisterStep2.Visibility = Visibility.Collapsed;
                this.RegisterStep3.Visibility = Visibility.Visible;
            }
            else
            {
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Only success is handled: step 3 gives way to step 4. On an error the panels stay as they
        /// are.
        /// </summary>
        public void onRestRegisterResult(RestAPIResults result)
        {
            if (result == RestAPIResults.NoError)
            {
                this.RegisterStep3.Visibility = Visibility.Collapsed;
                this.RegisterStep4.Visibility = Visibility.Visible;
            }
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clearing the shared fields makes the next register or forgot-password window start
            // empty.
            DataManager.GetInstance().RegisterAccount = string.Empty;
            DataManager.GetInstance().RegisterCellphone = string.Empty;
            DataManager.GetInstance().RegisterName = string.Empty;
            DataManager.GetInstance().RegisterPassword = string.Empty;
            DataManager.GetInstance().RegisterVerificationCode = string.Empty;
            DataManager.GetInstance().RegisterVerificationCodeHint = string.Empty;
            DataManager.GetInstance().ForgotPassword = string.Empty;

            AppUIState.getIntance().CloseRegisterWindow();
        }

        private void Step1NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // The pattern accepts one or more digits and nothing else: "12345" passes, while "",
            // "123 45" and "+12345" fail.
            bool succeed = System.Text.RegularExpressions.Regex.IsMatch(tbRegisterCellphone.Text, @"^[0-9]\d*$");
            if (!succeed)
            {
                tbCellphoneInputErrorHint.Visibility = Visibility.Visible;
                return;
            }
            else
                tbCellphoneInputErrorHint.Visibility = Visibility.Collapsed;
        }

        private void Step2NextBtn_Click(object sender, RoutedEventArgs e)
        {
            bool succeed = System.Text.RegularExpressions.Regex.IsMatch(tbRegisterVerificationCode.Text, @"^[0-9]\d*$");
            // Empty text or any non-digit character shows the code hint. Otherwise the hint is
            // hidden.
            if (tbRegisterVerificationCode.Text.Length <= 0 || !succeed)
            {
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
                return;
            }
            else
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Going back only swaps the panels; the entered number and code stay in DataManager.
        /// </summary>
        private void Step2PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            RegisterStep1.Visibility = Visibility.Visible;
            RegisterStep2.Visibility = Visibility.Collapsed;
        }

        private void Step3NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // The name fails if it contains any of ; : , = - ( ) @ # * \ [ ] { }, a tab, CR or LF,
            // so "a-b" fails and "ab" passes.
            bool hasIllegalChar = System.Text.RegularExpressions.Regex.IsMatch(tbRegisterName.Text, @"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+");
            // The name is checked before the password, so only one of the two hints is visible at
            // a time.
            if (hasIllegalChar || tbRegisterName.Text.Length <= 0)
            {
                tbRegisterNameErrorHint.Visibility = Visibility.Visible;
                tbRegisterPasswordErrorHint.Visibility = Visibility.Collapsed;
                return;
            }
            else if (tbRegisterPassword.Text.Length < 6 || tbRegisterPassword.Text.Length > 16)
            {
                tbRegisterNameErrorHint.Visibility = Visibility.Collapsed;
                tbRegisterPasswordErrorHint.Visibility = Visibility.Visible;
                return;
            }
            else
            {
                tbRegisterNameErrorHint.Visibility = Visibility.Collapsed;
                tbRegisterPasswordErrorHint.Visibility = Visibility.Collapsed;
            }
        }

        private void Step4NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only emptiness is checked; there is no format test on the email.
            if (tbRegisterEmail.Text.Length <= 0)
            {
                tbRegisterEmailErrorHint.Visibility = Visibility.Visible;
                return;
            }
            else
            {
                tbRegisterEmailErrorHint.Visibility = Visibility.Collapsed;
                // Closing triggers Window_Closed, which clears the shared registration fields.
                this.Close();
            }
        }

        private void ResetPasswordBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same digits-only rule as step 2. The code is checked before the new password, so the
            // password hint only appears once the code is valid.
            bool succeed = System.Text.RegularExpressions.Regex.IsMatch(tbRegisterVerificationCode.Text, @"^[0-9]\d*$");
            if (tbRegisterVerificationCode.Text.Length <= 0 || !succeed)
            {
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
                return;
            }
            else if (tbForgotPassword.Text.Length <= 0)
            {
                tbResetPasswdInputErrorHint.Visibility = Visibility.Visible;
                return;
            }
            else
            {
                tbResetPasswdInputErrorHint.Visibility = Visibility.Collapsed;
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Collapsed;
            }
        }
    }
}
