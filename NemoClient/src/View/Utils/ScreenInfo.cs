namespace NemoClient.View.Utils
{
    /// <summary>
    /// One entry of the share-source list: a screen (name and rectangle), or the media-file,
    /// other-video or whiteboard entry.
    /// </summary>
    public class ScreenInfo
    {
        public string name { get; set; }

        public eContentSendType Tag { get; set; }

        /// <summary>
        /// "1" for the entries the list is built with.
        /// </summary>
        public string IsOriginal { get; set; }

        public System.Drawing.Rectangle rect { get; set; }
    }
}
