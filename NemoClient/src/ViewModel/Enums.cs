namespace NemoClient.ViewModel
{
    /// <summary>
    /// How the call window is used: a plain call, or a call that hosts a live broadcast.
    /// </summary>
    public enum UICallSessionMode
    {
        CallOnly,
        NemoLive
    }

    /// <summary>
    /// What a dialled call is for.
    /// </summary>
    public enum UIDialType
    {
        AudioVideo,
        ContentOnly,
        MeetingMgr
    }

    /// <summary>
    /// Layout of the call window while content is received.
    /// </summary>
    public enum UILayoutContentRecvMode
    {
        MULTI_PIC,
        MULTI_PIC_ACTIVE_HIGH_PRIORITY,
        MULTI_PIC_CONTENT_HIGH_PRIORITY,
        MULTI_PIC_GALLERY,
        TWO_PIC_PIP,
        TWO_PIC_SYMMETRIC,
        CONTENT_ONLY
    }

    public enum UpgradeState
    {
        E_NORMAL_UPGRADE,
        E_MANDATORY_UPGRADE
    }
}
