/*
 * Runs a TCP client connection on a socket with SocketAsyncEventArgs: one args object for
 * receiving, and another shared by the connect and all sends. Completion handlers are posted
 * through MainThreadManager, or called directly when an operation finishes synchronously. Received
 * bytes are appended to a chunked CircularBuffer, and PacketParser extracts whole packets from it.
 * Each packet's head and body go to OnRead before the next receive starts. Outgoing packets wait
 * in a queue and are sent one at a time; the next begins only after the previous send completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Easy.Network
{
    public class TChannel : BaseChannel
    {
        private Socket socket;
        private SocketAsyncEventArgs innArgs = new SocketAsyncEventArgs();
        /// <summary>
        /// Used first for the connect and afterwards for every send.
        /// </summary>
        private SocketAsyncEventArgs outArgs = new SocketAsyncEventArgs();
        private readonly CircularBuffer recvBuffer = new CircularBuffer();
        private readonly Queue<BasePacket> sendQueue = new Queue<BasePacket>();
        /// <summary>
        /// Packet currently being sent. It is released only after its send completes successfully.
        /// </summary>
        private BasePacket sendCache = null;
        private readonly PacketParser parser;
        private readonly MemoryStream memoryStream;
        private readonly byte[] packetSizeCache;
        /// <summary>
        /// True while a send is in flight on outArgs. One SocketAsyncEventArgs cannot run two
        /// operations at once.
        /// </summary>
        private bool isSending;
        /// <summary>
        /// Prevents Start from beginning a second receive loop on innArgs.
        /// </summary>
        private bool isRecving;

        public TChannel(IPEndPoint ipEndPoint) 
        {
            this.socket = new Socket(ipEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            this.socket.NoDelay = true;
            this.innArgs.Completed += OnComplete;
            this.outArgs.Completed += OnComplete;
            this.packetSizeCache = new byte[Packet.PACKET_HEAD];
            // The parser reads packets out of recvBuffer and works with this stream, which is
            // created with an initial capacity of 65535 bytes.
            this.memoryStream = new MemoryStream(65535);
            this.parser = new PacketParser(recvBuffer, memoryStream);
            this.RemoteAddress = ipEndPoint;
            this.isSending = false;
            this.isRecving = false;
        }
        public override void Start()
        {
            if (!this.isRecving)
            {
                this.isRecving = true;
                StartRecv();
            }
        }
        public override void Update()
        {
        }
        /// <summary>
        /// Messages sent while not connected are dropped with a warning rather than queued.
        /// </summary>
        public override void Send(BasePacket message)
        {
            if (NetworkState != ENetworkState.Connected)
            {
                Log.Warning("Request send message but tchannel is not connected!");
                return;
            }
            this.sendQueue.Enqueue(message);
            StartSend();
        }

        public override void Connect()
        {
            if (NetworkState != ENetworkState.Connected)
            {
                ConnectAsync(RemoteAddress);
            }
            else
            {
                this.NetworkState = this.NetworkState;
            }
        }
        /// <summary>
        /// Closing and nulling the socket makes later posted connect, receive and send completions
        /// return early, because each of those handlers checks socket first.
        /// </summary>
        public override void Disconnect()
        {
            try
            {
                if (this.socket != null)
                {
                    if (this.socket.Connected)
                    {
                        this.socket.Shutdown(SocketShutdown.Both);
                    }
                    this.socket.Close();
                    this.socket = null;
                    this.isSending = false;
                    this.isRecving = false;
                    NetworkState = ENetworkState.Disconnected;
                }
            }
            catch (Exception e)
            {
                Log.Warning("Error: ", e.ToString());
            }
        }
        public void ConnectAsync(IPEndPoint ipEndPoint)
        {
            this.outArgs.RemoteEndPoint = ipEndPoint;
            // A false result means the operation finished synchronously. Completed is then not
            // raised, so the handler is called directly; RecvAsync and SendAsync follow the same
            // pattern.
            if (this.socket.ConnectAsync(outArgs))
            {
                return;
            }
            OnConnectComplete(outArgs);
        }

        /// <summary>
        /// Completed may fire on an I/O thread, so each result is handed to
        /// MainThreadManager.Instance.Post with its handler instead of being handled here. Any
        /// operation not listed throws.
        /// </summary>
        private void OnComplete(object sender, SocketAsyncEventArgs e)
        {
            switch (e.LastOperation)
            {
                case SocketAsyncOperation.Connect:
                    MainThreadManager.Instance.Post(OnConnectComplete, e);
                    break;
                case SocketAsyncOperation.Receive:
                    MainThreadManager.Instance.Post(OnRecvComplete, e);
                    break;
                case SocketAsyncOperation.Send:
                    MainThreadManager.Instance.Post(OnSendComplete, e);
                    break;
                case SocketAsyncOperation.Disconnect:
                    MainThreadManager.Instance.Post(OnDisconnectComplete, e);
                    break;
                default:
                    throw new Exception("socket error: " + e.LastOperation);
            }
        }
        private void OnConnectComplete(object o)
        {
            if (socket == null)
            {
                return;
            }
            SocketAsyncEventArgs e = (SocketAsyncEventArgs)o;
            if (e.SocketError != SocketError.Success)
            {
                OnError((int)e.SocketError);
                this.NetworkState = ENetworkState.ConnectedError;
                return;
            }
            // The endpoint is cleared before outArgs is reused for sends. Start then begins the
            // receive loop.
            e.RemoteEndPoint = null;
            this.NetworkState = ENetworkState.Connected;
            Start();
        }
        /// <summary>
        /// The socket error is reported as an int whatever its value, and the state then becomes
        /// Disconnected.
        /// </summary>
        private void OnDisconnectComplete(object o)
        {
            SocketAsyncEventArgs e = (SocketAsyncEventArgs)o;
            OnError((int)e.SocketError);
            this.NetworkState = ENetworkState.Disconnected;
        }
        private void StartRecv()
        {
            // Receives only into the free tail of the last chunk. For example, if ChunkSize were
            // 8192 and LastIndex 8000, at most 192 bytes would be requested.
            int n = recvBuffer.ChunkSize - recvBuffer.LastIndex;
            RecvAsync(recvBuffer.Last, recvBuffer.LastIndex, n);
        }
        public void RecvAsync(byte[] buffer, int offset, int count)
        {
            try
            {
                this.innArgs.SetBuffer(buffer, offset, count);
            }
            catch (Exception)
            {
            }
            if (this.socket.ReceiveAsync(innArgs))
            {
                return;
            }
            OnRecvComplete(innArgs);
        }
        private void OnRecvComplete(object o)
        {
            if (socket == null)
            {
                return;
            }
            SocketAsyncEventArgs e = (SocketAsyncEventArgs)o;
            // A failed receive sets SendError and ends the receive loop, since StartRecv is not
            // called again.
            if (e.SocketError != SocketError.Success)
            {
                OnError((int)e.SocketError);
                this.NetworkState = ENetworkState.SendError;
                return;
            }
            // Success with zero bytes means the peer closed the stream: the channel is
            // disconnected and no further receive is started.
            if (e.BytesTransferred == 0)
            {
                this.NetworkState = ENetworkState.Disconnected;
                return;
            }
            // Filling the last chunk exactly adds a new chunk and resets LastIndex to 0, so the
            // next StartRecv has a whole chunk free. In the example above, receiving all 192 bytes
            // would trigger this.
            recvBuffer.LastIndex += e.BytesTransferred;
            if (recvBuffer.LastIndex == recvBuffer.ChunkSize)
            {
                recvBuffer.AddLast();
                recvBuffer.LastIndex = 0;
            }
            // Parse returns true for each complete buffered packet, so every packet from one
            // receive is delivered; false means more bytes are needed. A parse exception sets
            // SendError and stops receiving, while exceptions from OnRead are only logged and
            // parsing continues.
            while (true)
            {
                bool finished;
                try
                {
                    finished = parser.Parse();
                }
                catch (Exception)
                {
                    this.NetworkState = ENetworkState.SendError;
                    return;
                }
                if (!finished)
                {
                    break;
                }
                try
                {
                    OnRead(parser.GetPacketHead(), parser.GetPacketBody());
                }
                catch (Exception ee)
                {
                    Log.Error(ee);
                }

            }
            // Checked again because Disconnect may have run during delivery and nulled the socket.
            if (socket == null)
            {
                return;
            }
            StartRecv();
        }

        public void StartSend()
        {
            if (NetworkState != ENetworkState.Connected)
            {
                return;
            }
            // Only one send runs at a time. A packet enqueued meanwhile is picked up when
            // OnSendComplete calls StartSend.
            if (this.isSending)
            {
                return;
            }
            // A packet still held in sendCache is sent before anything new is dequeued.
            if (this.sendCache == null)
            {
                if (this.sendQueue.Count == 0)
                {
                    this.isSending = false;
                    return;
                }
                this.sendCache = this.sendQueue.Dequeue();
            }
            this.isSending = true;
            SendAsync(this.sendCache.PacketBytes, 0, this.sendCache.PacketBytes.Length);
        }
        public void SendAsync(byte[] buffer, int offset, int count)
        {
            try
            {
                this.outArgs.SetBuffer(buffer, offset, count);
            }
            catch (Exception)
            {
            }
            if (this.socket.SendAsync(outArgs))
            {
                return;
            }
            OnSendComplete(outArgs);
        }
        private void OnSendComplete(object o)
        {
            if (socket == null)
            {
                return;
            }
            SocketAsyncEventArgs e = (SocketAsyncEventArgs)o;
            // A failed send sets SendError and does not start the next queued packet.
            if (e.SocketError != SocketError.Success)
            {
                OnError((int)e.SocketError);
                this.NetworkState = ENetworkState.SendError;
                return;
            }

            // On success the packet is released, and sending continues straight into the next
            // queued packet, if any.
            this.isSending = false;
            this.sendCache = null;
            StartSend();
        }


        /// <summary>
        /// Shuts down and closes the socket, drops queued packets, and disposes both args objects
        /// and the stream. Any exception is logged as a warning.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            try
            {
                if (this.socket != null)
                {
                    if (this.socket.Connected)
                    {
                        this.socket.Shutdown(SocketShutdown.Both);
                    }
                    this.socket.Close();
                    this.socket = null;
                }
                sendQueue.Clear();
                innArgs.Dispose();
                outArgs.Dispose();
                innArgs = null;
                outArgs = null;
                this.memoryStream.Dispose();
            }
            catch (Exception e)
            {
                Log.Warning("Error: ", e.ToString());
            }
        }



    }
}
