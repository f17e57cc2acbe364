/*
 * Polls the service for call statistics once a second and writes them as text into the network,
 * people and content blocks, plus an update time. The timer is set up with the window.
 * Window_Loaded does a first read at once and then starts the timer, and Window_Closed stops it.
 * Both the close button and Window_Closed report the closing to AppUIState.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using VellaLix.Service;
using VellaLix.Service.Types;

namespace NemoClient.View
{
    /// <summary>
    /// Statistics of the running call as the service returns them (getStatisticsInfo), read
    /// again every second: network, and the audio and video streams of people and content.
    /// </summary>
    public partial class CallStatisticWindow : Window
    {
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so Refresh can set the text blocks directly.
        /// </summary>
        private DispatcherTimer mRefreshTimer = new DispatcherTimer();

        public CallStatisticWindow()
        {
            InitializeComponent();
            mRefreshTimer.Interval = TimeSpan.FromSeconds(1);
            mRefreshTimer.Tick += (s, e) => Refresh();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Refresh();
            mRefreshTimer.Start();
        }

        private void Refresh()
        {
            StatisticsInfo info = NemoServiceFactory.getNemoService().getStatisticsInfo();
            // When the service returns null, the earlier figures stay on screen and only the
            // update line changes.
            if (info == null)
            {
                tbUpdated.Text = "No statistics available";
                return;
            }

            StatisticsInfo.NetworkInfo net = info.networkInfo;
            // Receive figures are the rx fields and send figures the tx fields. The spaces after
            // "Send:" pad it to the width of "Receive: " so both lines start their figures at the
            // same column.
            tbNetwork.Text = net == null ? "-" : string.Format(
                "RTT {0} ms\nReceive: bandwidth {1} kbps, jitter {2} ms, loss {3}%\nSend:    bandwidth {4} kbps, jitter {5} ms, loss {6}%",
                net.rtt, net.rxDetectBw, net.rxJitter, net.rxLost, net.txDetectBw, net.txJitter, net.txLost);
            tbPeople.Text = FormatMedia(info.people);
            tbContent.Text = FormatMedia(info.content);
            tbUpdated.Text = "Updated " + DateTime.Now.ToString("HH:mm:ss");
        }

        /// <summary>
        /// Writes one line per stream, in the order video send, video receive, audio send, audio
        /// receive, and skips any null list. Alignment specs make columns: {0,-8} left-aligns the
        /// codec in 8 characters and {2,3} right-aligns the frame rate in 3. Example: codec "H264",
        /// 30 fps and 512 kbps give "Video send     H264     ...  30 fps    512 kbps".
        /// </summary>
        private static string FormatMedia(StatisticsInfo.MediaInfo media)
        {
            if (media == null)
            {
                return "-";
            }
            StringBuilder sb = new StringBuilder();
            if (media.videoTxInfo != null)
                foreach (StatisticsInfo.VideoTxInfo v in media.videoTxInfo)
                    sb.AppendLine(string.Format("Video send     {0,-8} {1,-10} {2,3} fps {3,6} kbps", v.codecType, v.resolution, v.frameRate, v.actBw));
            if (media.videoRxInfo != null)
                foreach (StatisticsInfo.VideoRxInfo v in media.videoRxInfo)
                    sb.AppendLine(string.Format("Video receive  {0,-8} {1,-10} {2,3} fps {3,6} kbps  {4}", v.codecType, v.resolution, v.frameRate, v.actBw, v.disName));
            if (media.audioTxInfo != null)
                foreach (StatisticsInfo.AudioInfo a in media.audioTxInfo)
                    sb.AppendLine(string.Format("Audio send     {0,-8} {1,6} kbps  {2}", a.codecType, a.actBw, a.disName));
            if (media.audioRxInfo != null)
                foreach (StatisticsInfo.AudioInfo a in media.audioRxInfo)
                    sb.AppendLine(string.Format("Audio receive  {0,-8} {1,6} kbps  {2}", a.codecType, a.actBw, a.disName));
            // "-" when every list was null or empty. Otherwise TrimEnd drops the line break that
            // AppendLine left after the last row.
            return sb.Length == 0 ? "-" : sb.ToString().TrimEnd();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The button does not close the window itself; AppUIState does that.
            AppUIState.getIntance().CloseCallStatisticWindow();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stopping the timer keeps Refresh from running after the window is gone. AppUIState
            // is told here too, because the window can also close without the button.
            mRefreshTimer.Stop();
            AppUIState.getIntance().CloseCallStatisticWindow();
        }
    }
}
