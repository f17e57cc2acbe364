
/*
 * Two settings holders. CustomConfigs starts with built-in customer-service and site strings and
 * has its share-center and live switches on. UICustomizationConfigs has one boolean per UI feature
 * to show or enable, and every one of them is false until it is set, so a freshly built instance
 * turns each listed feature off.
 */
namespace VellaLix.Module.RestAPI
{
	public class CustomConfigs
	{
		public string customerServiceNemo = "100000";
		public string officialSite = "http://www.vendor.example";
		public string customerServicePhone = "400-0000000";
        public bool enableShareCenter = true;
        public bool enableLive = true;
    }
    
    public class UICustomizationConfigs
    {
        public bool showLive;
        public bool showShareCenter;
        public bool showJoinMeeting;
        public bool showInviteMeeting;
        public bool showHostMeeting;
        public bool showScheduleMeeting;
        public bool showCalendar;
        public bool showRecordInCall;
        public bool showInviteCall;
        public bool showWhiteboard;
        public bool showImageShare;
        public bool showUserName;
        public bool showPassword;
        public bool showMailbox;
        public bool enableChangeName;
        public bool enableChangePassword;
        public bool enableChangeMail;
        public bool enableCreateLive;
        public bool enableCreateMeeting;
        public bool enableHrRecord;
    }
}
