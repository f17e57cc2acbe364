/*
 * Receives each merged, frozen frame bitmap that ContentReceiver produces.
 */
using System.Windows.Media.Imaging;

namespace VellaLix.Module.ContentRecv
{
    public interface IContentReceiverCallbacks
    {
        void onContentFrameReady(BitmapSource bs);
    }
}
