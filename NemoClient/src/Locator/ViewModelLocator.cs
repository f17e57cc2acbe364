using NemoClient.ViewModel;

namespace NemoClient.Locator
{
    /// <summary>
    /// Hands out the view models the windows bind to. Each is created on first use and then
    /// shared; a view model set to null (its window went away) is created afresh when next asked
    /// for.
    /// </summary>
    public class ViewModelLocator
    {
        private static ViewModelLocator gInstance = new ViewModelLocator();

        private LoginViewModel mLoginVM;
        private CallSessionViewModel mCallSessionVM;
        private ContentRecvViewModel mContentRecvVM;
        private AboutViewModel mAboutVM;

        public static ViewModelLocator Instance
        {
            get { return gInstance; }
        }

        public LoginViewModel LoginVM
        {
            get
            {
                if (mLoginVM == null)
                    mLoginVM = new LoginViewModel();
                return mLoginVM;
            }
        }

        public CallSessionViewModel CallSessionVM
        {
            get
            {
                if (mCallSessionVM == null)
                    mCallSessionVM = new CallSessionViewModel();
                return mCallSessionVM;
            }
            set { mCallSessionVM = value; }
        }

        public ContentRecvViewModel ContentRecvVM
        {
            get
            {
                if (mContentRecvVM == null)
                    mContentRecvVM = new ContentRecvViewModel();
                return mContentRecvVM;
            }
            set { mContentRecvVM = value; }
        }

        public AboutViewModel AboutVM
        {
            get
            {
                if (mAboutVM == null)
                    mAboutVM = new AboutViewModel();
                return mAboutVM;
            }
        }
    }
}
