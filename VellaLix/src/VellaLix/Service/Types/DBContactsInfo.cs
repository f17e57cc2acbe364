/*
 * Holds an enterprise contact entry, and the version number stored for a user id and enterprise id
 * pair.
 */
namespace VellaLix.Service.Types
{
    public class DBEnterpriseContactInfo
    {
        public string id = string.Empty;
        public string uId = string.Empty;
        public string number = string.Empty;
        public string name = string.Empty;
        public string url = string.Empty;
        public string deviceType = string.Empty;

        public DBEnterpriseContactInfo()
        {

        }
        /// <summary>
        /// Null uId, number, name and url become empty strings; Id and DeviceType are stored as
        /// given, so they can still be null.
        /// </summary>
        public DBEnterpriseContactInfo(string Id, string UId, string Number, string Name, string Url, string DeviceType)
        {
            id = Id;
            uId = UId == null ? "" : UId;
            number = Number == null ? "" : Number;
            name = Name == null ? "" : Name;
            url = Url == null ? "" : Url;
            deviceType = DeviceType;
        }
    }

    public class EnterpriseContactVersion
    {
        public string userID = string.Empty;
        public string enterpriseId = string.Empty;
        public int vs = 0;
    }
}
