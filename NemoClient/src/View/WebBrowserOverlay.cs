using System;
using System.Windows;
using System.Windows.Controls;

namespace NemoClient.View
{
    /// <summary>
    /// Shows a web page over a placeholder element of another window. The browser control is a
    /// native window that would not mix with the video around it, so it lives in a borderless
    /// window owned by the placeholder's window, kept over the placeholder when the owner moves or
    /// the placeholder changes size.
    /// </summary>
    public class WebBrowserOverlay : Window
    {
        private readonly FrameworkElement mPlacementTarget;

        public WebBrowser Browser = new WebBrowser();

        public WebBrowserOverlay(FrameworkElement placementTarget)
        {
            mPlacementTarget = placementTarget;
            Window owner = Window.GetWindow(placementTarget);

            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            ShowActivated = false;
            Content = Browser;
            Owner = owner;

            owner.LocationChanged += OnPlacementChanged;
            owner.SizeChanged += OnPlacementChanged;
            mPlacementTarget.SizeChanged += OnPlacementChanged;

            if (owner.IsVisible)
            {
                Show();
                UpdatePosition();
            }
            else
            {
                owner.ContentRendered += (s, e) => { Show(); UpdatePosition(); };
            }
        }

        private void OnPlacementChanged(object sender, EventArgs e)
        {
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            if (!mPlacementTarget.IsVisible || mPlacementTarget.ActualWidth <= 0)
            {
                return;
            }
            PresentationSource source = PresentationSource.FromVisual(mPlacementTarget);
            if (source == null)
            {
                return;
            }
            // Screen position in device pixels, back into WPF units.
            Point p = mPlacementTarget.PointToScreen(new Point(0, 0));
            p = source.CompositionTarget.TransformFromDevice.Transform(p);
            Left = p.X;
            Top = p.Y;
            Width = mPlacementTarget.ActualWidth;
            Height = mPlacementTarget.ActualHeight;
        }

        protected override void OnClosed(EventArgs e)
        {
            if (Owner != null)
            {
                Owner.LocationChanged -= OnPlacementChanged;
                Owner.SizeChanged -= OnPlacementChanged;
            }
            mPlacementTarget.SizeChanged -= OnPlacementChanged;
            base.OnClosed(e);
        }
    }
}
