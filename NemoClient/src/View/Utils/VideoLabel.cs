using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// A borderless, transparent window that floats a label (e.g. a caption) over a region of a
    /// call window, since nothing drawn in WPF shows on top of the video surfaces. Its Content is
    /// a Grid that holds the label. The position is given relative to a grid of the parent window
    /// (or the parent window itself) and follows the parent when it moves or resizes.
    /// </summary>
    public class VideoLabel : Window
    {
        private readonly Window mParentWin;
        private readonly Grid mGrid;
        private FrameworkElement mReference;
        private int mX;
        private int mY;
        private int mWidth;
        private int mHeight;
        private HorizontalAlignment mHAlign = HorizontalAlignment.Center;
        private VerticalAlignment mVAlign = VerticalAlignment.Center;

        public VideoLabel(Window parentWin)
        {
            mParentWin = parentWin;
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            ShowActivated = false;
            Focusable = false;
            IsHitTestVisible = false;

            mGrid = new Grid();
            mGrid.ClipToBounds = true;
            Content = mGrid;

            if (mParentWin != null)
            {
                // A window can only own this one once it has been shown.
                if (new WindowInteropHelper(mParentWin).Handle != IntPtr.Zero)
                    Owner = mParentWin;
                mParentWin.LocationChanged += OnParentChanged;
                mParentWin.SizeChanged += OnParentChanged;
                mParentWin.StateChanged += OnParentChanged;
            }
            Closed += (sender, e) =>
            {
                if (mParentWin != null)
                {
                    mParentWin.LocationChanged -= OnParentChanged;
                    mParentWin.SizeChanged -= OnParentChanged;
                    mParentWin.StateChanged -= OnParentChanged;
                }
            };
        }

        private void OnParentChanged(object sender, EventArgs e)
        {
            if (IsVisible)
                UpdatePosition();
        }

        /// <summary>
        /// Puts the label (the first child of the content grid) in place of the current one.
        /// </summary>
        public void SetChild(UIElement child)
        {
            mGrid.Children.Clear();
            if (child != null)
                mGrid.Children.Add(child);
        }

        /// <summary>
        /// Places the label window: w x h, aligned within the reference area (the given grid, or
        /// the parent window) as the alignments say, then moved by (x, y). A zero size hides it;
        /// otherwise it is shown unless show is false.
        /// </summary>
        public void SetPosition(int x, int y, int w, int h, HorizontalAlignment hAlign, VerticalAlignment vAlign, Grid parent = null, bool show = true)
        {
            mX = x;
            mY = y;
            mWidth = w;
            mHeight = h;
            mHAlign = hAlign;
            mVAlign = vAlign;
            mReference = parent;

            if (w <= 0 || h <= 0)
            {
                Hide();
                return;
            }
            UpdatePosition();
            if (show && !IsVisible)
                Show();
        }

        /// <summary>
        /// A full-screen parent is topmost, so the label must be too to stay above it.
        /// </summary>
        public void SetParentFullScreenState(bool isFullScreen)
        {
            Topmost = isFullScreen;
        }

        /// <summary>
        /// Recomputes the place from the reference area's current position and size.
        /// </summary>
        public void UpdatePosition()
        {
            if (mWidth <= 0 || mHeight <= 0)
                return;

            Rect area;
            if (!TryGetScreenArea(mReference, out area) && !TryGetScreenArea(mParentWin, out area))
                return;

            double left;
            double width = mWidth;
            switch (mHAlign)
            {
                case HorizontalAlignment.Left: left = area.Left; break;
                case HorizontalAlignment.Right: left = area.Right - width; break;
                case HorizontalAlignment.Stretch: left = area.Left; width = area.Width; break;
                default: left = area.Left + (area.Width - width) / 2; break;
            }

            double top;
            double height = mHeight;
            switch (mVAlign)
            {
                case VerticalAlignment.Top: top = area.Top; break;
                case VerticalAlignment.Bottom: top = area.Bottom - height; break;
                case VerticalAlignment.Stretch: top = area.Top; height = area.Height; break;
                default: top = area.Top + (area.Height - height) / 2; break;
            }

            Left = left + mX;
            Top = top + mY;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Moves the label inside the window by animating its margin (e.g. a scrolling caption).
        /// </summary>
        public void RunGridThicknessAnimation(ThicknessAnimation animation)
        {
            if (mGrid.Children.Count > 0)
            {
                FrameworkElement child = mGrid.Children[0] as FrameworkElement;
                if (child != null)
                    child.BeginAnimation(FrameworkElement.MarginProperty, animation);
            }
        }

        /// <summary>
        /// The element's area on screen, in device-independent units.
        /// </summary>
        private static bool TryGetScreenArea(FrameworkElement element, out Rect area)
        {
            area = Rect.Empty;
            if (element == null || !element.IsVisible)
                return false;
            PresentationSource source = PresentationSource.FromVisual(element);
            if (source == null || source.CompositionTarget == null)
                return false;

            Point topLeft = element.PointToScreen(new Point(0, 0));
            topLeft = source.CompositionTarget.TransformFromDevice.Transform(topLeft);
            area = new Rect(topLeft, new Size(element.ActualWidth, element.ActualHeight));
            return true;
        }
    }
}
