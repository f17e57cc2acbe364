using System.Windows.Controls;

namespace NemoClient.Controls
{
    /// <summary>
    /// The button of the call and tool bars.
    /// </summary>
    public class CommonButton : Button
    {
    }
}
