using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using log4net;

namespace VellaLix.Utils.Common
{
    public static class ResourceHelper
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ResourceHelper));

        /// <summary>
        /// Builds an absolute Uri from an address whose query values are not escaped yet: every
        /// value is escaped (after undoing any escaping it already has).
        /// </summary>
        public static Uri CreateUri(string uriString)
        {
            int q = uriString.IndexOf('?');
            if (q < 0)
                return new Uri(uriString, UriKind.Absolute);

            string query = uriString.Substring(q + 1);
            string fragment = string.Empty;
            int f = query.IndexOf('#');
            if (f >= 0)
            {
                fragment = query.Substring(f);
                query = query.Substring(0, f);
            }
            StringBuilder sb = new StringBuilder(uriString.Substring(0, q + 1));
            string[] pairs = query.Split('&');
            for (int i = 0; i < pairs.Length; i++)
            {
                if (i > 0)
                    sb.Append('&');
                int eq = pairs[i].IndexOf('=');
                if (eq < 0)
                {
                    sb.Append(pairs[i]);
                    continue;
                }
                sb.Append(pairs[i].Substring(0, eq + 1));
                sb.Append(Uri.EscapeDataString(Uri.UnescapeDataString(pairs[i].Substring(eq + 1))));
            }
            sb.Append(fragment);
            return new Uri(sb.ToString(), UriKind.Absolute);
        }

        /// <summary>
        /// Copies the application's image resource with the given key into an unmanaged buffer of
        /// 32-bit BGRA pixels; the caller frees it with Marshal.FreeHGlobal. Returns IntPtr.Zero
        /// (and leaves the sizes alone) when the resource is not there.
        /// </summary>
        public static IntPtr GetBitmapDataById(ref int width, ref int height, string resourceKey)
        {
            try
            {
                if (Application.Current == null)
                    return IntPtr.Zero;
                BitmapSource source = Application.Current.TryFindResource(resourceKey) as BitmapSource;
                if (source == null)
                {
                    log.Warn("image resource " + resourceKey + " not found");
                    return IntPtr.Zero;
                }
                if (source.Format != PixelFormats.Bgra32)
                    source = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);

                int w = source.PixelWidth;
                int h = source.PixelHeight;
                int stride = w * 4;
                IntPtr buffer = Marshal.AllocHGlobal(stride * h);
                try
                {
                    source.CopyPixels(Int32Rect.Empty, buffer, stride * h, stride);
                }
                catch
                {
                    Marshal.FreeHGlobal(buffer);
                    throw;
                }
                width = w;
                height = h;
                return buffer;
            }
            catch (Exception e)
            {
                log.Error("GetBitmapDataById " + resourceKey + " fails: " + e.Message);
                return IntPtr.Zero;
            }
        }
    }
}
