using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Newtonsoft.Json;
using VellaLix.Service;
using VellaLix.Service.Types;

namespace NemoClient.View
{
    /// <summary>
    /// The statistics the service returns (getStatisticsInfo), shown in full as they come, read
    /// again every second while the window is visible. AppUIState keeps one instance and shows it
    /// again, so closing only hides it.
    /// </summary>
    public partial class WindowStatistics : Window
    {
        private DispatcherTimer mRefreshTimer = new DispatcherTimer();

        public WindowStatistics()
        {
            InitializeComponent();
            mRefreshTimer.Interval = TimeSpan.FromSeconds(1);
            mRefreshTimer.Tick += (s, e) => Refresh();
        }

        private void Refresh()
        {
            StatisticsInfo info = NemoServiceFactory.getNemoService().getStatisticsInfo();
            tbStatistics.Text = info == null ? "No statistics available" : JsonConvert.SerializeObject(info, Formatting.Indented);
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                Refresh();
                mRefreshTimer.Start();
            }
            else
            {
                mRefreshTimer.Stop();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
