/*
 * Holds one schedule entry: start and end times, title, address and details, owner, conference
 * number, password, recurrence fields, and participants kept as one string.
 */
namespace VellaLix.Service.Types
{
    public class DBScheduleInfo
    {
        public string id = "";
        public long startTime = 0;
        public long endTime = 0;
        public string title = "";
        public string address = "";
        public string details = "";
        public long owner = 0;
        public string ownerName = "";
        public string ownerAvatar = "";
        public int autoInvite = 0;
        public string conferenceNumber = "";
        public long createTime = 0;
        public int week = 0;
        public string password = "";
        public string participants = "";
        public string beginDay = "";
        public string endDay = "";
        public string yearWeek = "";
        public int dayOfWeek = 0;
        public int meetingType = 0;
        public string periodDetail = "";
        /// <summary>
        /// Starts at -1, while every other numeric field starts at 0.
        /// </summary>
        public int periodIndex = -1;
    }
}
