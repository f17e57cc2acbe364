/*
 * A progress window built in code: callers report percentages through setProgress and end with
 * setFinished. Both touch WPF controls and start a DispatcherTimer, so they run on the window's UI
 * thread. IsClosed is set by the Closed event and checked first in both methods. A report that
 * arrives after the user or the timer closed the window then does nothing, because a closed Window
 * cannot be shown again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace NemoClient.Controls
{
    /// <summary>
    /// A small window showing the progress of an upload (the echo-canceller debug dump). It shows
    /// itself at the first progress report and closes itself shortly after the upload finishes.
    /// </summary>
    public class PopupUpload : Window
    {
        private readonly ProgressBar mProgressBar;
        private readonly TextBlock mText;

        /// <summary>
        /// Private setter: only the Closed handler in the constructor sets it, and it never goes
        /// back to false, so the instance is of no more use once closed.
        /// </summary>
        public bool IsClosed { get; private set; }

        public PopupUpload()
        {
            Title = "Upload";
            Width = 320;
            Height = 110;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowInTaskbar = false;
            Topmost = true;

            StackPanel panel = new StackPanel { Margin = new Thickness(16) };
            mText = new TextBlock { Text = "Uploading... 0%", Margin = new Thickness(0, 0, 0, 8) };
            mProgressBar = new ProgressBar { Minimum = 0, Maximum = 100, Height = 16 };
            panel.Children.Add(mText);
            panel.Children.Add(mProgressBar);
            Content = panel;

            Closed += (sender, e) => IsClosed = true;
        }

        public void setProgress(int progress)
        {
            if (IsClosed)
                return;
            // Clamped to the bar's range, so -5 shows "0%" and 130 shows "100%" in both the bar
            // and the text.
            progress = Math.Max(0, Math.Min(100, progress));
            mProgressBar.Value = progress;
            mText.Text = "Uploading... " + progress + "%";
            // The first report shows the window; later reports only update it.
            if (!IsVisible)
                Show();
        }

        public void setFinished()
        {
            if (IsClosed)
                return;
            mProgressBar.Value = 100;
            mText.Text = "Upload finished";
            if (!IsVisible)
                Show();

            // Each call starts its own two-second timer. The Tick handler stops it so it fires
            // once, and checks IsClosed again because the user may have closed the window during
            // those two seconds.
            DispatcherTimer closeTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            closeTimer.Tick += (sender, e) =>
            {
                closeTimer.Stop();
                if (!IsClosed)
                    Close();
            };
            closeTimer.Start();
        }
    }
}
