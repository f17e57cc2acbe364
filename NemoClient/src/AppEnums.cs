namespace NemoClient
{
    /// <summary>
    /// Which top-level window the client is showing; AppUIState keeps it in ClientWindowStat.
    /// </summary>
    public enum ClientWindowState
    {
        Login,
        MainwindowShow,
        MainwindowHide,
        InVideoCall,
        InContentOnly
    }

    /// <summary>
    /// The page the main window shows.
    /// </summary>
    public enum MainWindowRoute
    {
        ConferencesPage,
        FoldersPage,
        SettingsPage
    }

    /// <summary>
    /// The sub-page of the conferences page.
    /// </summary>
    public enum ConfPageRoute
    {
        ConfAddPage,
        ConfMeetingPage
    }

    /// <summary>
    /// The sub-page of the settings page.
    /// </summary>
    public enum SetPageRoute
    {
        SetGereralPage,
        SetVideoPage
    }

    /// <summary>
    /// Call history kinds; the int value is what CallHistory.callType carries to the server.
    /// </summary>
    public enum HistoryType
    {
        Call = 0,
        Entered = 1,
        Missed = 2
    }
}
