using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// One entry of the share window's list: a monitor, an application window, the whiteboard,
    /// a camera or a media file (see ConfAppCategory for category).
    /// </summary>
    public class AppInfoManagedWrapped : INotifyPropertyChanged
    {
        private string mIsVisible = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public string AppName { get; set; }

        public int category { get; set; }

        public string categeryDescription { get; set; }

        /// <summary>
        /// Main window of the application to share.
        /// </summary>
        public IntPtr HAppMainWnd { get; set; }

        /// <summary>
        /// Screen rectangle of the monitor to share.
        /// </summary>
        public System.Drawing.Rectangle monitorRect { get; set; }

        public BitmapImage Thumbnail { get; set; }

        /// <summary>
        /// "hide" when the meeting's chairman forbids this kind of sharing, otherwise empty.
        /// </summary>
        public string IsVisible
        {
            get { return mIsVisible; }
            set
            {
                if (mIsVisible != value)
                {
                    mIsVisible = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsVisible"));
                }
            }
        }
    }
}
