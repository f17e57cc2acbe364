/*
 * Data shapes for device reports, enterprise contact sync, recording authorization, storage quota
 * and SDK user info. A DeviceReport nests a DeviceReportContent, which nests a DeviceReportDetail;
 * each is created eagerly, so a fresh report has no null parts and already carries its collection
 * and sysType strings. A contact request names an enterprise and a vs value. The response lists
 * contactProfile entries, whose add part carries full item objects and whose remove part carries
 * plain id strings.
 */
namespace VellaLix.Module.RestAPI
{
    public class DeviceReportDetail
    {
        public int version;
        public string hwVersion = "";
        public double longitude = 0;
        public double latitude = 0;
        public string location = "";
        public string osVersion = "";
        public string sysType = "windows-app";
    }
    
    public class DeviceReportContent
    {
        public long userId;
        public long deviceType;
        public long createTime;
        public string deviceId = "";
        /// <summary>
        /// Created with the content, so callers can set detail fields directly without allocating
        /// the object first.
        /// </summary>
        public DeviceReportDetail msg = new DeviceReportDetail();
        public string sn = "";
    }
    
    public class DeviceReport
    {
        public string collection = "deviceinfo";
        public DeviceReportContent content = new DeviceReportContent();
    }

    public class EntContRequest
    {
        public string enterpriseId = null;
        public int vs = 0;
    }

    public class EntContResponse
    {
        public contactProfile[] enterprises;
    }

    public class contactProfile
    {
        public string id;
        public int vs;
        public int syncType;

        public AdminProfile admin;
        public AddProfile add;
        public RemoveProfile remove;
    }

    public class AdminProfile
    {
        public string phone;
        public string name;
    }

    public class AddProfile
    {
        public UserItem[] users;
        public NemoItem[] nemos;
        public GroupItem[] groups;
        public H323Item[] h323s;
    }

    public class RemoveProfile
    {
        /// <summary>
        /// Removals name items only by id strings, while AddProfile carries the full UserItem,
        /// NemoItem and GroupItem objects.
        /// </summary>
        public string[] nemos;
        public string[] users;
        public string[] groups;
    }

	public class UserItem
    {
        public string id;
        public string systemId;
        public string avatar;
        public string cCode;
        public string phone;
        public string name;
        public string nameCode;
    }

	public class H323Item
    {
        public string id;
        public string identifier;
        public string displayName;
        public string nameCode;
        public string avatar;
    }

    public class NemoItem
    {
        public string id;
        public string systemId;
        public string number;
        public string adminName;
        public string avatar;
        public string name;
        public string nameCode;
        public int type;
        public string callUri;
    }

    public class GroupItem
    {
        public string id;
        public string name;
        public string conferenceNumber;
        /// <summary>
        /// A group refers to its members by id strings instead of nesting the item objects.
        /// </summary>
        public string[] nemos;
        public string[] users;
        public string[] h323s;
    }

    public class RecordAuthor
    {
        public bool authorize;
        public string recordingUrl;
    }

    /// <summary>
    /// Both sizes are byte counts, so free space is total minus used: for example, total 1073741824
    /// and used 268435456 leave 805306368 bytes.
    /// </summary>
    public class ChargeStorage
    {
        /// <summary>
        /// false--没有开通付费,
        /// true --开通
        /// </summary>
        public bool available;

        /// <summary>
        /// 总量， 单位 字节
        /// </summary>
        public long total;

        /// <summary>
        /// 已用， 单位 字节
        /// </summary>
        public long used;
    }

    /// <summary>
    /// SDK计费使用的用户信息反馈
    /// </summary>
    public class SDKUserResponse
    {
        public long userIdentifierId;
        public long userProfileId;
        public string userName;
        public string password;
    }
}
