using System.Windows.Controls.Primitives;

namespace NemoClient.Controls
{
    /// <summary>
    /// The toggle button of the call and tool bars and the sign-in menu.
    /// </summary>
    public class CommonToggle : ToggleButton
    {
    }
}
