/*
 * An abstract contract for a network channel with connect, start, update, send and dispose steps.
 * It keeps a remote address, an error code and a network state that notifies listeners. Read,
 * error and state events use private backing events with public add/remove accessors. Subclasses
 * report data through OnRead and errors through OnError.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace Easy.Network
{
    public abstract class BaseChannel
    {

        /// <summary>
        /// Socket远程对端设备的的IP地址和端口号
        /// </summary>
        public IPEndPoint RemoteAddress { get; protected set; }

        protected ENetworkState _NetworkState;
        
        public int Error { get; set; }

        public ENetworkState NetworkState
        {
            get { return _NetworkState; }
            // Notifies only when the value actually changes, on the thread doing the assignment.
            protected set
            {
                if (_NetworkState != value)
                {
                    _NetworkState = value;
                    if (stateCallback != null)
                    {
                        stateCallback(_NetworkState);
                    }
                }
            }
        }
        
        #region 回调

        event Action<ENetworkState> stateCallback;
        public event Action<ENetworkState> StateCallback
        {
            add
            {
                stateCallback += value;
            }
            
            remove
            {
                stateCallback -= value;
            }
        }
        
        event Action<byte[],byte[]> readCallback;
        public event Action<byte[],byte[]> ReadCallback
        {
            add
            {
                readCallback += value;
            }
            
            remove
            {
                readCallback -= value;
            }
        }
        
        event Action<int> errorCallback;
        public event Action<int> ErrorCallback
        {
            add
            {
                errorCallback += value;
            }
            
            remove
            {
                errorCallback -= value;
            }
        }
        
        /// <summary>
        /// The callback receives the head and data parts as separate arrays.
        /// </summary>
        protected void OnRead(byte[] headBody, byte[] dataBody)
        {
            if (readCallback != null)
                readCallback(headBody, dataBody);
        }

        protected void OnError(int e)
        {
            // Error is stored before notifying, so handlers that read the property see the new
            // code.
            Error = e;
            if (errorCallback != null)
                errorCallback(Error);
        }

        #endregion
        

        public abstract void Connect();
        
        public abstract void Disconnect();
        
        public abstract void Start();
        
        public abstract void Update();
        
        public abstract void Send(BasePacket message);

        /// <summary>
        /// A no-op unless a subclass overrides it.
        /// </summary>
        public virtual void SetSendLimit(int limit){}
        
        public virtual void SetReceiveLimit(int limit){}

        public virtual void Dispose()
        {
        }
    }
}
