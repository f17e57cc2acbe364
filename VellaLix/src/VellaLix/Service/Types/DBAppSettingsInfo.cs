/*
 * Holds a user id and display name plus ids for audio input, audio output and video input, all
 * defaulting to empty strings.
 */
namespace VellaLix.Service.Types
{
    public class DBAppSettingsInfo
    {
        public string userId = string.Empty;
        public string displayName = string.Empty;

        public string audioInID = string.Empty;
        public string audioOutID = string.Empty;
        public string videoInID = string.Empty;
    }
}
