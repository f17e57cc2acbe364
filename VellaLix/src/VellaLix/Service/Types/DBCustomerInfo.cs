/*
 * Holds a title string and a maximum screen count, defaulting to empty and zero.
 */
namespace VellaLix.Service.Types
{
    public class DBCustomerInfo
    {
        public string mCustomerTitle = string.Empty;
        public int mMaxDisplayScreen = 0;
    }
}
