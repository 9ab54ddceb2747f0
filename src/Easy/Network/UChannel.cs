/*
 * Implements BaseChannel over UDP. Connect opens a connected datagram socket and starts a chain of
 * asynchronous receives. Each completion copies the datagram out of the shared buffer, queues it
 * on a concurrent queue and starts the next receive. Update sends the queued packets one by one,
 * then splits each received datagram into header and body for OnRead. Disconnect nulls the socket
 * field, and that is what ends the receive chain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Easy.Network
{
    /// <summary>
    /// UDP channel: one datagram is one packet. Datagrams are received off the main thread and
    /// delivered, with queued sends, in Update; the limits bound both queues, dropping the oldest.
    /// </summary>
    public class UChannel : BaseChannel
    {
        private Socket socket;
        private readonly ConcurrentQueue<byte[]> receiveQueue = new ConcurrentQueue<byte[]>();
        private readonly Queue<BasePacket> sendQueue = new Queue<BasePacket>();
        /// <summary>
        /// One buffer serves every receive; it can be shared because only one receive is pending at
        /// a time and each datagram is copied out before the next BeginReceive.
        /// </summary>
        private readonly byte[] receiveBuffer = new byte[65536];
        /// <summary>
        /// int.MaxValue means no bound until SetSendLimit or SetReceiveLimit lowers it.
        /// </summary>
        private int sendLimit = int.MaxValue;
        private int receiveLimit = int.MaxValue;

        public UChannel(IPEndPoint ipEndPoint)
        {
            this.RemoteAddress = ipEndPoint;
        }

        public override void Connect()
        {
            try
            {
                socket = new Socket(RemoteAddress.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                socket.Connect(RemoteAddress);
                // Connect on a UDP socket only sets the default peer and does no handshake, so the
                // state becomes Connected at once.
                NetworkState = ENetworkState.Connected;
                Start();
            }
            catch (SocketException e)
            {
                OnError((int)e.SocketErrorCode);
                NetworkState = ENetworkState.ConnectedError;
            }
        }

        public override void Start()
        {
            // The field is copied to a local because Disconnect may null it while a receive
            // callback runs on another thread.
            var s = socket;
            if (s == null)
            {
                return;
            }
            try
            {
                // s is passed as the async state, so OnReceive knows which socket it belongs to
                // even after the field has changed.
                s.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, OnReceive, s);
            }
            catch (Exception)
            {
            }
        }

        private void OnReceive(IAsyncResult result)
        {
            var s = (Socket)result.AsyncState;
            int length;
            try
            {
                length = s.EndReceive(result);
            }
            catch (Exception)
            {
                // A refused or closed port ends this receive; the next one is started while open.
                if (socket == s)
                {
                    Start();
                }
                return;
            }
            var data = new byte[length];
            Array.Copy(receiveBuffer, data, length);
            receiveQueue.Enqueue(data);
            // Trims from the front so the newest datagrams stay: with a limit of 2 and three
            // queued, the oldest one is dropped.
            while (receiveQueue.Count > receiveLimit && receiveQueue.TryDequeue(out _))
            {
            }
            // The receive restarts only while the field still holds this socket; after Disconnect,
            // or after a new Connect, the old chain ends here.
            if (socket == s)
            {
                Start();
            }
        }

        public override void Update()
        {
            // Each send runs synchronously on the caller's thread; a failed send reports its error
            // and sets SendError, and the loop goes on to the next packet.
            while (socket != null && sendQueue.Count > 0)
            {
                var packet = sendQueue.Dequeue();
                try
                {
                    socket.Send(packet.PacketBytes);
                }
                catch (SocketException e)
                {
                    OnError((int)e.SocketErrorCode);
                    NetworkState = ENetworkState.SendError;
                }
            }
            while (receiveQueue.TryDequeue(out var data))
            {
                // Datagrams shorter than the header are dropped without a report.
                if (data.Length < Packet.PACKET_HEAD)
                {
                    continue;
                }
                var head = new byte[Packet.PACKET_HEAD];
                var body = new byte[data.Length - Packet.PACKET_HEAD];
                Array.Copy(data, head, head.Length);
                Array.Copy(data, head.Length, body, 0, body.Length);
                OnRead(head, body);
            }
        }

        public override void Send(BasePacket message)
        {
            // Sends made while not Connected are dropped with a warning and are not queued for
            // later.
            if (NetworkState != ENetworkState.Connected)
            {
                Log.Warning("Request send message but uchannel is not connected!");
                return;
            }
            sendQueue.Enqueue(message);
            // Over the limit, the oldest queued sends are dropped: a limit of 1 keeps only the
            // newest.
            while (sendQueue.Count > sendLimit)
            {
                sendQueue.Dequeue();
            }
        }

        public override void SetSendLimit(int limit)
        {
            sendLimit = limit;
        }

        public override void SetReceiveLimit(int limit)
        {
            receiveLimit = limit;
        }

        public override void Disconnect()
        {
            if (socket != null)
            {
                // Closing ends the pending receive with an exception, and because the field is
                // then null, OnReceive does not start another.
                socket.Close();
                socket = null;
                NetworkState = ENetworkState.Disconnected;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            Disconnect();
            sendQueue.Clear();
        }
    }
}
