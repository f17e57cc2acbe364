using System;
using System.Net;
using System.Reflection;

using SuperSocket.ClientEngine;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// Opened-event arguments that carry the local address of the connection. WebSocket4Net 0.15.1
    /// raises Opened with EventArgs.Empty, so the managers subscribe through withLocalAddress, which
    /// reads the address from the socket's TCP session and passes these arguments on.
    /// </summary>
    internal class ConnectedEventArgs : EventArgs
    {
        // The package keeps the TCP session in its internal property WebSocket.Client.
        private static readonly PropertyInfo sClientProperty =
            typeof(WebSocket4Net.WebSocket).GetProperty("Client", BindingFlags.Instance | BindingFlags.NonPublic);

        public string LocalAddress { get; private set; }

        public ConnectedEventArgs(string localAddress)
        {
            LocalAddress = localAddress;
        }

        public static EventHandler withLocalAddress(EventHandler onOpened)
        {
            return (sender, args) =>
            {
                IClientSession session = sClientProperty.GetValue(sender, null) as IClientSession;
                IPEndPoint local = (session == null || session.Socket == null) ? null : session.Socket.LocalEndPoint as IPEndPoint;
                string address = local == null ? string.Empty
                    : (local.Address.IsIPv4MappedToIPv6 ? local.Address.MapToIPv4() : local.Address).ToString();
                onOpened(sender, new ConnectedEventArgs(address));
            };
        }
    }
}
