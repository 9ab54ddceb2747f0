/*
 * Opens a TCP connection. Connect drops any existing connection, resolves the host with DNS, uses
 * the first resolved address and starts an asynchronous connect. OnConnectComplete then sets
 * Connected, clears stale buffered bytes and starts the receive chain, or sets ConnectedError.
 * Every failure path ends in ConnectedError rather than an exception.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Easy.Network;

namespace Easy.Framework
{
    public class SocketTcp : BaseSocket
    {
        public SocketTcp()
        {
            protocolType = ProtocolType.Tcp;
        }

        public override void Connect(string ip, int port)
        {
            // Calling Connect again while connected closes the old socket and clears its queues
            // first.
            if (eSocketStateType == ESocketStateType.Connected)
            {
                Disconnect();
            }

            this.ip = ip;
            this.port = port;

            if (string.IsNullOrEmpty(ip))
            {
                Log.Print("Socket: Connect ip is empty!");
                eSocketStateType = ESocketStateType.ConnectedError;
                return;
            }

            IPAddress[] addresses = null;
            try
            {
                Log.Info("---------------- GetHostAddresses: ", ip);
                addresses = Dns.GetHostAddresses(ip);
            }
            catch (Exception)
            {
                Log.Info("---------------- DNS.GetHostAddresses Error...");
                eSocketStateType = ESocketStateType.ConnectedError;
                return;
            }
            
            // Only the first address from DNS is tried.
            remoteIp = new IPEndPoint(addresses[0], port);
            socket = new Socket(remoteIp.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                Log.Print("Socket: Begin connect to server: ip:" + ip + " port:" + port);
                // Set before ConnectAsync, so a completion that sets Connected or ConnectedError
                // always comes after Connecting.
                eSocketStateType = ESocketStateType.Connecting;
                
                SocketAsyncEventArgs args = new SocketAsyncEventArgs();
                args.RemoteEndPoint = remoteIp;
                args.Completed += (sender, e) => { OnConnectComplete(sender, e); };
                // A connect that finishes at once raises no Completed event, so it is handled here.
                if (!socket.ConnectAsync(args))
                {
                    OnConnectComplete(socket, args);
                }

            }
            catch (Exception)
            {
                eSocketStateType = ESocketStateType.ConnectedError;
            }
        }

        protected void OnConnectComplete(object sender, SocketAsyncEventArgs e)
        {

            if (e.SocketError == SocketError.Success)
            {
                eSocketStateType = ESocketStateType.Connected;
                
                // Drops leftover bytes from an earlier connection, so they are not parsed together
                // with data from the new peer.
                _receiveCache.Clear();
                ReciveAsyn();
            }
            else
            {
                eSocketStateType = ESocketStateType.ConnectedError;
            }
        }
    }
}
