namespace NemoClient.View
{
    using System.Windows.Controls.Primitives;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using WinXYSDK;
    using VellaLix.Service;
    using NemoClient.Locator;
    using NemoClient.ViewModel;
    using System.Windows.Threading;

    /// <summary>
    /// Event object of ButtonClick.
    /// </summary>
    public class ButtonClickEventArgs : EventArgs
    {
        /// <summary>
        /// Identifies which toolbar command was clicked, so that one handler can serve every
        /// button.
        /// </summary>
        public CommandType CommandType
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the ButtonClickEventArgs class.
        /// </summary>
        /// <param name="command">Event of ButtonClick.</param>
        public ButtonClickEventArgs(CommandType command)
        {
            this.CommandType = command;
        }
    }
}
