using GalaSoft.MvvmLight;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// The about box's data: where the newest client can be downloaded.
    /// </summary>
    public class AboutViewModel : ViewModelBase
    {
        private string mClientDownloadUrl = string.Empty;

        public string ClientDownloadUrl
        {
            get { return mClientDownloadUrl; }
            set { Set(ref mClientDownloadUrl, value ?? string.Empty); }
        }
    }
}
