/*
 * Runs a network bandwidth test and shows its outcome by polling, not by callback. Each start,
 * from loading or Retest, clears the shown results and starts the timer. Timer_Tick then checks
 * NetTestData every 500 ms and stops at the first tick that finds the test completed. A missing
 * result is shown as a failure; otherwise the send and receive measurements are shown.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using NemoClient.ViewModel;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// Runs the bandwidth test of the SDK's net tool (AppUIState.NetTestStart). The results
    /// arrive in NetTestData through AppUIState's net tool callbacks; this window reads them
    /// until the test is complete. Closing stops the test and restores the dimmed main window.
    /// </summary>
    public partial class NetTestWindow : Window
    {
        private DispatcherTimer mTimer = new DispatcherTimer();

        public NetTestWindow()
        {
            InitializeComponent();
            mTimer.Interval = TimeSpan.FromMilliseconds(500);
            mTimer.Tick += Timer_Tick;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            StartTest();
        }

        private void StartTest()
        {
            tbState.Text = "Testing the network...";
            tbSend.Text = string.Empty;
            tbRecv.Text = string.Empty;
            // Retest stays disabled until a tick sees completion, so a new test cannot be started
            // from here while one runs.
            RetestBtn.IsEnabled = false;
            AppUIState.getIntance().NetTestStart();
            mTimer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (!NetTestData.GetInstance().NetTestCompleted)
                return;

            mTimer.Stop();
            RetestBtn.IsEnabled = true;
            BwTestResultManaged result = NetTestData.GetInstance().NetTestResult;
            // The timer is already stopped above, so this failure text is set once and not
            // overwritten by later ticks.
            if (result == null)
            {
                tbState.Text = "The network test failed.";
                return;
            }
            tbState.Text = "The network test is complete.";
            tbSend.Text = DescribeDetails(result.sendDetail);
            tbRecv.Text = DescribeDetails(result.recvDetail);
        }

        /// <summary>
        /// The last entry of a direction holds the final measurement of the test.
        /// </summary>
        private static string DescribeDetails(BwTestDetailManaged[] details)
        {
            // A direction with no entries shows "no data" instead of indexing an empty or null
            // array.
            if (details == null || details.Length == 0)
                return "no data";
            BwTestDetailManaged d = details[details.Length - 1];
            // Bandwidth is divided by 1024 before it is shown as kbit/s, so 2048000 is shown as
            // 2000.
            return string.Format("bandwidth {0} kbit/s, loss rate {1}, jitter {2} ms, round trip {3} ms",
                d.bandwidth / 1024, d.lostRate, d.jitter, d.rtt);
        }

        private void RetestBtn_Click(object sender, RoutedEventArgs e)
        {
            StartTest();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            mTimer.Stop();
            // Only a test still running is stopped; a completed one needs no stop call.
            if (!NetTestData.GetInstance().NetTestCompleted)
                AppUIState.getIntance().NetTestStop();
            AppUIState.getIntance().SetMainWindowShadow(1);
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
