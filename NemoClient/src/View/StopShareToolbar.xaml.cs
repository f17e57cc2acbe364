/*
 * Runs a small stop-share bar that plays a hiding storyboard once a 5-second timer tick finds the
 * mouse away from it, and plays a showing storyboard when the mouse enters it again. Clicking its
 * button only raises ShareStoped, and subscribers decide what stopping means. Also defines
 * WhiteboardColorData, which pairs a color string with a WPF Color.
 */
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Windows.Media;
using System.Windows.Threading;

namespace NemoClient.View
{
    public partial class StopShareToolbar : Window
    {
        /// <summary>
        /// Created with the window but configured and started only on Loaded.
        /// </summary>
        DispatcherTimer mDisplayTimer = new DispatcherTimer();
        bool mIsContentBarHide = false;

        public event EventHandler ShareStoped;

        public StopShareToolbar()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(StopShareToolbar_Loaded);
        }

        void StopShareToolbar_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeTimer();
        }

        /// <summary>
        /// Adds the Tick handler on every call, so running this twice would make each tick handle
        /// the hide twice.
        /// </summary>
        private void InitializeTimer()
        {
            mDisplayTimer.Interval = new TimeSpan(0, 0, 5);
            mDisplayTimer.Tick += new EventHandler(mDisplayTimer_Tick);
            mDisplayTimer.Start();
        }

        /// <summary>
        /// While the mouse is over the bar, the timer keeps running and checks again 5 seconds
        /// later. Otherwise it stops, and only MouseLeave restarts it.
        /// </summary>
        void mDisplayTimer_Tick(object sender, EventArgs e)
        {
            if (!ManagerBar.IsMouseOver)
            {
                mDisplayTimer.Stop();
                HideContentBar();
            }
        }

        /// <summary>
        /// FindResource throws if the key is missing. The flag tells MouseEnter that the showing
        /// storyboard is needed.
        /// </summary>
        private void HideContentBar()
        {
            (this.FindResource("SB_Content_Sharing_Bar_Hiding") as Storyboard).Begin();
            mIsContentBarHide = true;
        }

        private void ManagerBar_MouseEnter(object sender, RoutedEventArgs e)
        {
            // The flag keeps repeated enters from replaying the showing storyboard while the bar
            // is already shown.
            if (mIsContentBarHide)
            {
                (this.FindResource("SB_Content_Sharing_Bar_Showing") as Storyboard).Begin();
                mIsContentBarHide = false;
            }
        }

        private void ManagerBar_MouseLeave(object sender, RoutedEventArgs e)
        {
            mDisplayTimer.Start();
        }

        private void BtnStopShare_Click(object sender, RoutedEventArgs e)
        {
            if (ShareStoped != null)
            {
                ShareStoped(this, new EventArgs());
            }
        }
    }

    /// <summary>
    /// Holds a color both as its source string and as a WPF Color.
    /// </summary>
    public class WhiteboardColorData
    {
        public string RgbaStr
        {
            get
            {
                return mRgbaStr;
            }
        }

        public Color Color
        {
            get
            {
                return mColor;
            }
        }

        private string mRgbaStr;
        private Color mColor;
        public WhiteboardColorData(string rgbaStr)
        {
            mRgbaStr = rgbaStr;
            // The parsed channels are rotated: parsed B becomes alpha, A becomes red, R becomes
            // green and G becomes blue. For example, parsed A=0x11, R=0x22, G=0x33, B=0x44 gives
            // ARGB 0x44, 0x11, 0x22, 0x33.
            System.Drawing.Color htmlColor = System.Drawing.ColorTranslator.FromHtml(mRgbaStr);
            mColor = System.Windows.Media.Color.FromArgb(htmlColor.B, htmlColor.A, htmlColor.R, htmlColor.G);
        }

        /// <summary>
        /// Takes both forms as given, and nothing checks that the string matches the color.
        /// </summary>
        public WhiteboardColorData(string rgbaStr, Color color)
        {
            mRgbaStr = rgbaStr;
            mColor = color;
        }
    }
}
