using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NemoClient.View.Common
{
    /// <summary>
    /// The embedded browser draws pages at 96 DPI whatever the screen scaling is. Once a browser
    /// is registered here, every page it finishes loading is zoomed to the scaling of the screen
    /// the browser is on, so web pages match the rest of the window.
    /// </summary>
    public static class WebBrowserZoomInvoker
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(WebBrowserZoomInvoker).Name);

        private const int OLECMDID_OPTICAL_ZOOM = 63;
        private const int OLECMDEXECOPT_DONTPROMPTUSER = 2;

        private static readonly DependencyProperty IsRegisteredProperty =
            DependencyProperty.RegisterAttached("IsRegistered", typeof(bool), typeof(WebBrowserZoomInvoker), new PropertyMetadata(false));

        /// <summary>
        /// Registers the browser; registering it again changes nothing.
        /// </summary>
        public static void AddZoomInvoker(WebBrowser webBrowser)
        {
            if (webBrowser == null || (bool)webBrowser.GetValue(IsRegisteredProperty))
                return;
            webBrowser.SetValue(IsRegisteredProperty, true);
            webBrowser.LoadCompleted += (sender, e) => ApplyZoom(webBrowser);
        }

        private static void ApplyZoom(WebBrowser webBrowser)
        {
            try
            {
                PresentationSource source = PresentationSource.FromVisual(webBrowser);
                double scale = 1.0;
                if (source != null && source.CompositionTarget != null)
                    scale = source.CompositionTarget.TransformToDevice.M11;
                int zoom = (int)Math.Round(scale * 100);
                if (zoom == 100)
                    return;

                PropertyInfo axProperty = typeof(WebBrowser).GetProperty("AxIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
                object axBrowser = axProperty != null ? axProperty.GetValue(webBrowser, null) : null;
                if (axBrowser == null)
                    return;
                axBrowser.GetType().InvokeMember("ExecWB", BindingFlags.InvokeMethod, null, axBrowser,
                    new object[] { OLECMDID_OPTICAL_ZOOM, OLECMDEXECOPT_DONTPROMPTUSER, zoom, IntPtr.Zero });
            }
            catch (Exception ex)
            {
                log.Warn("web page zoom failed: " + ex.Message);
            }
        }
    }
}
