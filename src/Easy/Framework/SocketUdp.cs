/*
 * A UDP variant with no handshake. Connect resolves the host, creates a datagram socket for the
 * first address, marks it Connected at once and starts receiving. Sends go to remoteIp with
 * SendTo, and the zero-length close check in the receive path applies only to TCP.
 */
using System.Net;
using System.Net.Sockets;
using Easy.Network;
using UnityEngine;

namespace Easy.Framework
{
    public class SocketUdp : BaseSocket
    {
        public SocketUdp()
        {
            protocolType = ProtocolType.Udp;
        }
        
        public override void Connect(string ip, int port)
        {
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
                addresses = Dns.GetHostAddresses(ip);
            }
            catch (System.Exception)
            {
                Log.Print("Socket: Connect DNS Error...");
                eSocketStateType = ESocketStateType.ConnectedError;
                return;
            }
            
            remoteIp = new IPEndPoint(addresses[0], port);
            try
            {
                socket = new Socket(remoteIp.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                        
                // Connected means only that the socket exists; nothing confirms that the peer is
                // reachable.
                eSocketStateType = ESocketStateType.Connected;
                
                ReciveAsyn();
            }
            catch (System.Exception ex)
            {
                Log.Print("UDPConnect Is Error..." + ex);
                eSocketStateType = ESocketStateType.ConnectedError;
            }
        }
    }
}
