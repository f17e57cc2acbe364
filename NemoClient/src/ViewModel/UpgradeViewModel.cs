using GalaSoft.MvvmLight;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// The upgrade window's data: whether the upgrade may be put off or is mandatory.
    /// </summary>
    public class UpgradeViewModel : ViewModelBase
    {
        private UpgradeState mState = UpgradeState.E_NORMAL_UPGRADE;

        public UpgradeState State
        {
            get { return mState; }
            set { Set(ref mState, value); }
        }
    }
}
