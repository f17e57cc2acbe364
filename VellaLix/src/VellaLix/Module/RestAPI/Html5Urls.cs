/*
 * Collects page URL strings, one field per page. Each starts empty, so a page that was never
 * filled reads as an empty string rather than null.
 */
namespace VellaLix.Module.RestAPI
{
    public class Html5Urls
    {
        /**
         * 客户端主界面，名字<-> Profile.
         * 表示界面渲染的entrance.
         */
        public string participantControlUrl = string.Empty;
        /// <summary>
        /// Like every field here, this stays empty until it is filled, so string.IsNullOrEmpty is
        /// enough to test for an unset page.
        /// </summary>
        public string meetingControlUrl = string.Empty;
        public string shareCenterUrl = string.Empty;
        public string liveListUrl = string.Empty;
        public string liveInfoUrl = string.Empty;
        public string liveHostUrl = string.Empty;

        //>= 3.3.0
        public string pcScheduledMeetingUrl = string.Empty;
        public string pcEditScheduledMeetingUrl = string.Empty;
        public string pcJoinMeetingUrl = string.Empty;
        public string pcInviteMeetingUrl = string.Empty;
        public string pcHostMeetingUrl = string.Empty;
        public string pcEditLiveUrl = string.Empty;
        public string pcCalendarUrl = string.Empty;
        public string pcContactUrl = string.Empty;
        public string webServerUrl = string.Empty;

        //历史记录页面，名字<-> Profile
        public string pcMeetingDetailUrl = string.Empty;
    }
}
