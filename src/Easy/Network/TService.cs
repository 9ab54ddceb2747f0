/*
 * Holds a socket, TChannel instances keyed by long ids, one SocketAsyncEventArgs, and a public set
 * of ids named needStartSendChannel.
 */
using System.Collections.Generic;
using System.Net.Sockets;

namespace Easy.Network
{
    public class TService : BaseService
    {
        private Socket socket;
        private readonly Dictionary<long, TChannel> idChannels = new Dictionary<long, TChannel>();
        private readonly SocketAsyncEventArgs innArgs = new SocketAsyncEventArgs();
        public HashSet<long> needStartSendChannel = new HashSet<long>();
    }
}
