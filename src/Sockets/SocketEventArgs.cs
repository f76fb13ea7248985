/*
 * An empty EventArgs subclass that socket events pass without any data.
 */
using System;
using System.Net.Sockets;

namespace DrameNo.Sockets
{
    public class SocketEventArgs : EventArgs
    {
        public SocketEventArgs()
        {
        }
    }
}
