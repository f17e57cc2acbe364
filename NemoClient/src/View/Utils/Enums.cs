namespace NemoClient.View.Utils
{
    /// <summary>
    /// State of the call shown by a call view model.
    /// </summary>
    public enum CallSessionState
    {
        eCallInit,
        eCalling,
        eIncomingCall,
        eCallRequirePassword,
        eCallConnected,
        eCallInContentRecv,
        eDropping,
        eCallFailure,
        eCallLongInfoFailure
    }

    /// <summary>
    /// Kind of the far end; the server's numberType strings map onto it (see AppUtils.ToDeviceType).
    /// </summary>
    public enum EDeviceType
    {
        EDTUnknown,
        EDTAPP,
        EDTNemo,
        EDTCloudMeetingRoom,
        EDTGroup,
        EDTH323,
        EDTBRUCE,
        EDTTVBOX
    }

    public enum ELoginState
    {
        E_LOGIN_INIT,
        E_LOGIN_LOGING,
        E_LOGIN_SUCCUSS,
        E_LOGIN_FAIL_USER_PASSWORD,
        E_LOGIN_FAIL_NOT_ENTERPRISE,
        E_LOGIN_FAIL_UNKNOWN
    }

    /// <summary>
    /// Whether an in-call hint message is shown.
    /// </summary>
    public enum MsgIncallShowState
    {
        MsgIncallHide,
        MsgIncallShow,
        MsgIncallLongInfoShow
    }

    /// <summary>
    /// What this client is sending as its content (dual) stream.
    /// </summary>
    public enum UIDualStreamSharingType
    {
        NONE,
        Screen,
        App,
        Camera,
        MediaLocal,
        MediaUrl
    }

    /// <summary>
    /// Categories of the share-list items (AppInfoManagedWrapped.category, an int). The values are
    /// the ones the share list is built with: 0 a monitor, 1 the whiteboard, 2 a camera or other
    /// video, 3 a media file, 4 an application window.
    /// </summary>
    public static class ConfAppCategory
    {
        public const int PLUGIN_SCREENSHARING = 0;
        public const int PLUGIN_WHITEBOARD = 1;
        public const int PLUGIN_CAMERASHARING = 2;
        public const int PLUGIN_FILESHARING = 3;
        public const int PLUGIN_APPLICATIONSHARING = 4;
    }

    /// <summary>
    /// Kind of a share-source entry (ScreenInfo.Tag).
    /// </summary>
    public enum eContentSendType
    {
        SCREEN_SHARING,
        MEDIA_SHARING,
        VIDEO_SHARING,
        WHITE_BOARD
    }
}
