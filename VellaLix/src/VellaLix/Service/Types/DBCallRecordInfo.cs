/*
 * Holds one call record: ids, names, dialed number, a URL field, a password flag, and numeric
 * type, date and category.
 */
namespace VellaLix.Service.Types
{
    public class DBCallRecordInfo
    {
        public string id = "";
        public string userID = "";
        public string displayName = "";
        public string dialNumber = "";
        public string portrailUrl = "";
        public bool needPassword = false;
        public int type = 0;
        public long date = 0;
        public int category = 0;
    }
}
