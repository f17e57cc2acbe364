/*
 * Declares a request that exposes its payload as bytes and whether one exists.
 */
using System.Net.Sockets;


namespace VellaLix.Utils.http
{
    interface Request
    {
        byte[] getData();
        bool hasData();
    }
}
