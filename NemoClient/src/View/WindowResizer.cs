using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace NemoClient.View
{
    /// <summary>
    /// Resizes a window that draws its own border: the thin edge elements of the window are named
    /// after the edge or corner they stand for (left, top, topLeft, bottomRight, ...). Pressing one
    /// starts the system's sizing loop for that edge; hovering shows the matching cursor.
    /// </summary>
    public class WindowResizer
    {
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_SIZE = 0xF000;

        /// <summary>
        /// The edge codes SC_SIZE takes.
        /// </summary>
        private enum ResizeDirection
        {
            None = 0,
            Left = 1,
            Right = 2,
            Top = 3,
            TopLeft = 4,
            TopRight = 5,
            Bottom = 6,
            BottomLeft = 7,
            BottomRight = 8,
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        private readonly Window mWindow;

        public WindowResizer(Window window)
        {
            mWindow = window;
        }

        private static ResizeDirection GetDirection(object sender)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
                return ResizeDirection.None;
            switch (element.Name)
            {
                case "left": return ResizeDirection.Left;
                case "right": return ResizeDirection.Right;
                case "top": return ResizeDirection.Top;
                case "bottom": return ResizeDirection.Bottom;
                case "topLeft": return ResizeDirection.TopLeft;
                case "topRight": return ResizeDirection.TopRight;
                case "bottomLeft": return ResizeDirection.BottomLeft;
                case "bottomRight": return ResizeDirection.BottomRight;
                default: return ResizeDirection.None;
            }
        }

        public void resizeWindow(object sender)
        {
            ResizeDirection direction = GetDirection(sender);
            // A maximized window keeps its size.
            if (direction == ResizeDirection.None || mWindow.WindowState != WindowState.Normal)
                return;
            IntPtr hwnd = new WindowInteropHelper(mWindow).Handle;
            SendMessage(hwnd, WM_SYSCOMMAND, (IntPtr)(SC_SIZE + (int)direction), IntPtr.Zero);
        }

        public void displayResizeCursor(object sender)
        {
            if (mWindow.WindowState != WindowState.Normal)
                return;
            switch (GetDirection(sender))
            {
                case ResizeDirection.Left:
                case ResizeDirection.Right:
                    mWindow.Cursor = Cursors.SizeWE;
                    break;
                case ResizeDirection.Top:
                case ResizeDirection.Bottom:
                    mWindow.Cursor = Cursors.SizeNS;
                    break;
                case ResizeDirection.TopLeft:
                case ResizeDirection.BottomRight:
                    mWindow.Cursor = Cursors.SizeNWSE;
                    break;
                case ResizeDirection.TopRight:
                case ResizeDirection.BottomLeft:
                    mWindow.Cursor = Cursors.SizeNESW;
                    break;
            }
        }

        public void resetCursor()
        {
            // While the button is held the sizing loop owns the cursor.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                mWindow.Cursor = Cursors.Arrow;
            }
        }
    }
}
