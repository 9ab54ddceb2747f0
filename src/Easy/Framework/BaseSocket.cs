/*
 * Turns a socket into a frame-driven message pump. A receive callback on a socket thread appends
 * incoming bytes to a cache, cuts them into length-prefixed packets and puts those packets in
 * queues. While the state is Connected, the Update coroutine sends at most one queued packet at
 * each end of frame and hands received packets to receiveCallback. Subclasses open the socket in
 * Connect and then call ReciveAsyn. Disconnect closes the socket, sets the state and empties every
 * queue. Packets whose ids were given to AddBlockMesg go to a separate queue that releases one per
 * frame, and none while socketBlocking is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Easy.Network;
using UnityEngine;

namespace Easy.Framework
{
    public class BaseSocket
    {
        protected Socket socket;
        protected IPEndPoint remoteIp;
        protected ProtocolType protocolType;
        
        /// <summary>
        /// Receive buffer of 20480 bytes, shared by every receive on this object. Each completed
        /// receive copies its bytes out before the next receive is started and reuses the buffer.
        /// </summary>
        byte[] data = new byte[1024 * 20];
        
        /// <summary>
        /// Filled by SendMessage from any caller and drained one packet per frame by
        /// SendHandlerThread.
        /// </summary>
        protected Queue<WritePacket> sendQueue = new Queue<WritePacket>();
        /// <summary>
        /// Packets with ids that are not blocked. All of them are delivered on the next frame.
        /// </summary>
        protected Queue<SReadPacket> receiveQueue = new Queue<SReadPacket>();
        /// <summary>
        /// Packets whose ids are in _blockMesgIds. They are delivered one per frame, and only while
        /// socketBlocking is false.
        /// </summary>
        protected Queue<SReadPacket> receiveBlockQueue = new Queue<SReadPacket>();
        
        int updateId;
        /// <summary>
        /// Holds back only receiveBlockQueue. Packets in receiveQueue keep flowing while this is
        /// true.
        /// </summary>
        public bool socketBlocking = false;
        /// <summary>
        /// Message ids routed to receiveBlockQueue. Nothing in this class removes ids once they are
        /// added.
        /// </summary>
        protected List<int> _blockMesgIds = new List<int>();
        
        /// <summary>
        /// Received bytes that do not yet form a whole packet. A packet's tail can arrive in a
        /// later receive.
        /// </summary>
        protected List<byte> _receiveCache = new List<byte>();
        /// <summary>
        /// Guards the queues and the receive cache, which the socket thread fills while the frame
        /// coroutine drains them and Disconnect clears them.
        /// </summary>
        protected readonly object queueLock = new object();
        
        /// <summary>
        /// Cap on receiveQueue only. With 9999, queuing the 10000th waiting packet drops the oldest
        /// one.
        /// </summary>
        public int receiveLimit = 9999;

        #region 全局回调函数

        public Action<SReadPacket> receiveCallback;

        public Action<ESocketStateType> socketStateCallback;
        
        private ESocketStateType _eSocketStateType;
        /// <summary>
        /// The setter raises socketStateCallback on every assignment, even when the value is
        /// unchanged. It runs on whatever thread makes the assignment, for example a
        /// connect-completion or receive thread.
        /// </summary>
        protected ESocketStateType eSocketStateType
        {
            get { return _eSocketStateType; }
            set
            {
                _eSocketStateType = value;
                if (socketStateCallback != null)
                {
                    socketStateCallback(_eSocketStateType);
                }
            }
        }
        #endregion

        protected string ip;
        protected int port;

        public string IP
        {
            get { return ip; }
        }

        public int Port
        {
            get { return port; }
        }

        /// <summary>
        /// Must be run as a coroutine on a MonoBehaviour, as the managers do. It loops for the life
        /// of that coroutine and pumps only in the Connected state, so queued sends wait until a
        /// connection exists.
        /// </summary>
        public IEnumerator Update()
        {
            while (true)
            {
                if (eSocketStateType == ESocketStateType.Connected)
                {
                    SendHandlerThread();
                    
                    ReceiveHandlerThread();
                }
                
                yield return new WaitForEndOfFrame();
            }
        }

        #region 链接

        /// <summary>
        /// Does nothing here. SocketTcp and SocketUdp supply the connection logic.
        /// </summary>
        public virtual void Connect(string ip, int port)
        {
            
        }
        
        /// <summary>
        /// 异步消息接收
        /// </summary>
        protected void ReciveAsyn()
        {
            // A receive belongs to the socket it started on, which a later Connect may replace.
            Socket receiving = socket;
            try
            {
                // The completion callback starts the next receive itself, so at most one receive
                // is outstanding per socket until an error or a peer close ends the chain.
                receiving.BeginReceive(data, 0, data.Length, SocketFlags.None, (asyncResult =>
                {
                    //接收完毕，完成数据接收
                    int length;
                    try
                    {
                        length = receiving.EndReceive(asyncResult);
                    }
                    catch (Exception e)
                    {
                        // The socket was closed, by Disconnect or by the network: receiving ends.
                        Log.Print("ReciveAsyn: " + e.Message);
                        return;
                    }
                    // Zero bytes on TCP means the peer closed the connection: receiving ends and,
                    // unless Disconnect already ran or a new socket replaced this one, the socket is
                    // disconnected.
                    if (length == 0 && protocolType == ProtocolType.Tcp)
                    {
                        lock (queueLock)
                        {
                            if (receiving == socket && eSocketStateType == ESocketStateType.Connected)
                            {
                                Disconnect();
                            }
                        }
                        return;
                    }
                    // The bytes are copied because data is overwritten by the next receive.
                    byte[] CopyData = new byte[length];
                    Array.Copy(data, 0, CopyData, 0, length);
                    
                    lock (queueLock)
                    {
                        _receiveCache.AddRange(CopyData);
                        // Each pass cuts one packet off the front of the cache. The length field
                        // starts at Packet.PACKET_VER, is read as a 32-bit big-endian integer and
                        // counts the whole packet from offset 0. For example, a length of 30 with
                        // 50 cached bytes yields one 30-byte packet, leaves 20 bytes, and the loop
                        // tries again.
                        while (true)
                        {
                            //提取包体长度
                            if (_receiveCache.Count < Packet.PACKET_HEAD)
                            {
                                break;
                            }
                            var bodyLengthData = _receiveCache.GetRange(Packet.PACKET_VER, Packet.PACKET_LEN).ToArray();
                            int bodyLength = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(bodyLengthData, 0));
                        
                            //包长度至少要包含长度字段本身
                            if (bodyLength < 6)
                            {
                                Log.Print("ReciveAsyn: invalid packet length " + bodyLength);
                                _receiveCache.Clear();
                                break;
                            }
                        
                            //查看是否拥有一个完整的数据包
                            if (_receiveCache.Count < bodyLength)
                            {
                                break;
                            }

                            // If the packet cannot be parsed, the failure is only logged. The
                            // removal below still runs, so the loop moves past the bad bytes.
                            try
                            {
                                //将拥有的完整的数据包从缓存区里面读取出来
                                var msg = _receiveCache.GetRange(0, bodyLength).ToArray();
                                SReadPacket mesgPack = new SReadPacket(msg);
                        
                                if(_blockMesgIds.Contains(mesgPack.MsgId))
                                    receiveBlockQueue.Enqueue(mesgPack);
                                else
                                {
                                    receiveQueue.Enqueue(mesgPack);
                                    // Drops the oldest undelivered packet once the queue exceeds
                                    // receiveLimit.
                                    if (receiveQueue.Count > receiveLimit)
                                        receiveQueue.Dequeue();
                                }
                            }
                            catch (Exception e)
                            {
                                Log.Print(e);
                            }
                            _receiveCache.RemoveRange(0, bodyLength);
                        }
                    }
                    // Re-arms receiving after the lock is released, on the same socket this
                    // callback belonged to.
                    ReciveAsyn();
                }), null);

            }
            catch (Exception e)
            {
                Log.Print("ReciveAsyn: " + e);
                // Rethrown, so a receive that cannot start fails the Connect path that called it.
                throw;
            }

        }

        #endregion

        #region 消息收发线程

        /// <summary>
        /// Sends one packet per call, and so one per frame from Update. The packet is dequeued
        /// before sending. If the send fails, the state becomes SendHandlerError, which stops
        /// Update from pumping until a later Connect sets Connected again.
        /// </summary>
        protected virtual void SendHandlerThread()
        {
            lock (queueLock)
            {
                if (eSocketStateType == ESocketStateType.Disconnected || eSocketStateType == ESocketStateType.Dispose)
                {
                    if (sendQueue.Count > 0)
                        sendQueue.Clear();
                    return;
                }
                if(sendQueue.Count > 0)
                {
                    WritePacket tempMessage = sendQueue.Dequeue();
                    try
                    {
                        // The TCP socket is connected, so Send is used. The UDP socket is not
                        // connected, so each datagram is addressed to remoteIp.
                        if(protocolType == ProtocolType.Tcp)
                            socket.Send(tempMessage.PacketBytes);
                        else
                            socket.SendTo(tempMessage.PacketBytes, remoteIp);
                    }
                    catch(Exception e)
                    {
                        Log.Print("Socket SendHandlerThread is error..." + e);
                        eSocketStateType = ESocketStateType.SendHandlerError;
                    }
                }
            }
        }

        /// <summary>
        /// Callbacks run inside queueLock, so the receive thread waits while they run. Monitor
        /// locks are re-entrant, so a callback can still call SendMessage on the same thread.
        /// </summary>
        protected virtual void ReceiveHandlerThread()
        {
            lock (queueLock)
            {
                //处理主线程接收消息
                while(receiveQueue.Count > 0)
                {
                    SReadPacket tempMessage = receiveQueue.Dequeue();
                    if (receiveCallback != null)
                        receiveCallback(tempMessage);
                }
                // Only one blocked packet is released per frame. Several blocked packets are
                // therefore spread over several frames.
                if(receiveBlockQueue.Count > 0 && !socketBlocking)
                {
                    SReadPacket tempMessage = receiveBlockQueue.Dequeue();
                    if (receiveCallback != null)
                        receiveCallback(tempMessage);
                }
            }
        }

        #endregion

        /// <summary>
        /// Ids are appended without a duplicate check. The Contains test in the receive path treats
        /// duplicates the same as single entries.
        /// </summary>
        public void AddBlockMesg(int[] blockMesgIds)
        {
            foreach (var id in blockMesgIds)
                _blockMesgIds.Add(id);
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="packet"></param>
        public void SendMessage(WritePacket packet)
        {
            lock (queueLock)
            {
                // Queued even while not connected. Disconnect clears the queue, otherwise the
                // packet is sent once Update sees Connected.
                sendQueue.Enqueue(packet);
            }
        }

        /// <summary>
        /// 断开链接
        /// </summary>
        public void Disconnect(bool isDispose = false)
        {
            // Locked, so a receive that sees the peer close waits and then finds the state set.
            lock (queueLock)
            {
                if (socket != null)
                {
                    try
                    {
                        // A socket that is no longer connected is closed all the same.
                        if (socket != null && socket.Connected)
                        {
                            socket.Shutdown(SocketShutdown.Both);
                        }
                        socket.Close();
                    }
                    catch(Exception e)
                    {
                        Log.Print("Socket: 断开连接错误..." + e);
                    }
                }

                // The state is set before Clear, so state listeners run while the lock is held and
                // the queues still hold their contents.
                if (isDispose)
                    eSocketStateType = ESocketStateType.Dispose;
                else
                    eSocketStateType = ESocketStateType.Disconnected;
            
                Clear();
            }
        }

        public ESocketStateType GetSocketState()
        {
            return eSocketStateType;
        }

        /// <summary>
        /// Called by Disconnect, under its lock.
        /// </summary>
        protected void Clear()
        {
            _receiveCache.Clear();
            sendQueue.Clear();
            receiveQueue.Clear();
            receiveBlockQueue.Clear();
        }

        /// <summary>
        /// The callbacks are removed first, so the Dispose state change reaches no listener.
        /// </summary>
        public void Dispose()
        {
            receiveCallback = null;
            socketStateCallback = null;
            
            Disconnect(true);
        }
    }
}
