using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace NemoClient.View
{
    /// <summary>
    /// A toast: a short message over a window that closes itself after a time-out.
    /// </summary>
    public partial class PopupNotify : Window
    {
        /// <summary>
        /// Called when the toast closes because its time ran out (not when it is closed early).
        /// </summary>
        public delegate void OnTimeOutCallBack();

        private DispatcherTimer mTimer;
        private OnTimeOutCallBack mCallBack;
        private Window mParentWin;
        private bool mDisabledParent = false;

        public PopupNotify()
        {
            InitializeComponent();
            Closed += PopupNotify_Closed;
        }

        /// <summary>
        /// Shows content centred over parentWin (or the screen when the parent is not on screen),
        /// winWidth wide, in fontSize, with the given opacity, for timeout milliseconds; then
        /// closes and calls cb. With disableParentWin the parent cannot be used while the toast
        /// is up.
        /// </summary>
        public void SetParameter(string content, Window parentWin, int winWidth, int timeout,
            OnTimeOutCallBack cb, int fontSize, double opacity, bool disableParentWin)
        {
            tbContent.Text = content;
            tbContent.FontSize = fontSize;
            Width = winWidth;
            bdContent.Opacity = opacity;
            mCallBack = cb;
            mParentWin = parentWin;

            bool parentShown = parentWin != null && parentWin.IsVisible && parentWin.WindowState != WindowState.Minimized
                && new WindowInteropHelper(parentWin).Handle != IntPtr.Zero;
            if (parentShown)
            {
                Owner = parentWin;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (disableParentWin && parentWin.IsEnabled)
                {
                    parentWin.IsEnabled = false;
                    mDisabledParent = true;
                }
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            mTimer = new DispatcherTimer();
            mTimer.Interval = TimeSpan.FromMilliseconds(timeout > 0 ? timeout : 1);
            mTimer.Tick += (sender, e) =>
            {
                mTimer.Stop();
                OnTimeOutCallBack callBack = mCallBack;
                mCallBack = null;
                Close();
                if (callBack != null)
                    callBack();
            };
            Show();
            mTimer.Start();
        }

        private void PopupNotify_Closed(object sender, EventArgs e)
        {
            if (mTimer != null)
                mTimer.Stop();
            if (mDisabledParent && mParentWin != null)
            {
                mParentWin.IsEnabled = true;
                mDisabledParent = false;
            }
        }
    }
}
