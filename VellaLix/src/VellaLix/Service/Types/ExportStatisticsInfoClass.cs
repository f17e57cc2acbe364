/*
 * Nested types describing call statistics: audio and video receive and send entries with codec,
 * bandwidth, frame rate and resolution, grouped into MediaInfo, plus network round-trip time,
 * jitter, loss and detected bandwidth. StatisticsInfo holds one media group for people and one for
 * content alongside the network figures. ScreenCountCofig stores a screen count.
 */
namespace VellaLix.Service.Types
{
    public class StatisticsInfo
    {
        public class VideoRxInfo
        {
            public string codecType;
            public string disName;
            public int actBw;
            public int frameRate;
            public string resolution;
        }
        public class VideoTxInfo
        {
            public string codecType;
            public int actBw;
            public int frameRate;
            public string resolution;
        }
        public class AudioInfo
        {
            public string codecType;
            public string disName;
            public int actBw;
        }

        /// <summary>
        /// Any of the four arrays may be null, since none is created here.
        /// </summary>
        public class MediaInfo
        {
            public AudioInfo[] audioRxInfo;
            public AudioInfo[] audioTxInfo;
            public VideoRxInfo[] videoRxInfo;
            public VideoTxInfo[] videoTxInfo;
        }

        public class NetworkInfo
        {
            public int rtt;
            public int rxDetectBw;
            public int rxJitter;
            public int rxLost;
            public int txDetectBw;
            public int txJitter;
            public int txLost;
        }

        /// <summary>
        /// These three references start null, so readers must check them before use.
        /// </summary>
        public StatisticsInfo.MediaInfo people;
        public StatisticsInfo.MediaInfo content;
        public StatisticsInfo.NetworkInfo networkInfo;
    }

    public class ScreenCountCofig
    {
        /// <summary>
        /// Defaults to one screen.
        /// </summary>
        public int screenNum = 1;
    }
}
