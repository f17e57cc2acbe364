using NemoClient.View.Utils;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// A party that can be called: a contact, a device or a meeting room.
    /// </summary>
    public class DeviceInfo
    {
        /// <param name="id">the server's id of the party</param>
        /// <param name="numberType">the server's numberType ("NEMO", "CONFERENCE", "APP", ...)</param>
        /// <param name="callUrl">the address to call, when known</param>
        /// <param name="isSelected">whether the party is selected in a list</param>
        public DeviceInfo(string id, string displayName, string number, string portraitUrl, string numberType, string callUrl, bool isSelected)
        {
            Id = id;
            DisplayName = displayName;
            Number = number;
            PortrailUrl = portraitUrl;
            Type = AppUtils.ToDeviceType(numberType);
            CallUrl = callUrl;
            IsSelected = isSelected;
        }

        public string Id { get; set; }

        public string DisplayName { get; set; }

        public string Number { get; set; }

        public string PortrailUrl { get; set; }

        public EDeviceType Type { get; set; }

        public string CallUrl { get; set; }

        public bool IsSelected { get; set; }
    }
}
