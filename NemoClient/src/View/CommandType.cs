namespace NemoClient.View
{
    /// <summary>
    /// Id of a content-bar command (ButtonClickEventArgs.CommandType).
    /// </summary>
    public enum CommandType
    {
    }
}
