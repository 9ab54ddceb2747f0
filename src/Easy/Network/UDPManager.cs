/*
 * Exposes one process-wide UDP NetworkClient through static methods. The client is created when
 * the singleton component wakes and disposed when it is destroyed. Its receive, state and error
 * events are forwarded to public static delegates. The component's Update also drives the client
 * every frame, and receive and send limits are passed through to the current channel.
 */
using System;
using UnityEngine;

namespace Easy.Network
{
    public class UDPManager : MonoSingleton<UDPManager>
    {
        public static Action<ReadPacket> NetworkReceiveCallback;
        public static Action<ENetworkState> NetworkStateCallback;
        public static Action<int> NetworkErrorCallback;
        private static NetworkClient networkClient;

        protected override void Awake()
        {
            base.Awake();
            networkClient = new NetworkClient(NetworkProtocol.UDP, OnNetworkReceive, OnNetworkState, OnNetworkError);
        }
        /// <summary>
        /// Unity calls this every frame. It does nothing before Awake, after OnDestroy, or while
        /// the client has no channel.
        /// </summary>
        void Update()
        {
            networkClient?.Update();
        }


        private void OnNetworkReceive(ReadPacket readPacket)
        {
            NetworkReceiveCallback?.Invoke(readPacket);
        }
        private void OnNetworkState(ENetworkState eNetworkState)
        {
            NetworkStateCallback?.Invoke(eNetworkState);
        }
        private void OnNetworkError(int errorCode)
        {
            NetworkErrorCallback?.Invoke(errorCode);
        }


        /// <summary>
        /// No result callback is passed, so connect success or failure is seen only through
        /// NetworkStateCallback.
        /// </summary>
        public static void Connect(string ip, int port)
        {
            networkClient?.Connect(ip, port, null);
        }
        public static void Disconnect()
        {
            networkClient?.Disconnect();
        }
        public static void Send(WritePacket packet)
        {
            networkClient?.Send(packet);
        }
       
        /// <summary>
        /// Takes effect only on the current channel. Calls made before Connect are dropped, and a
        /// reconnect does not keep the limit.
        /// </summary>
        public static void SetReceiveLimit(int limit)
        {
            networkClient?.SetReceiveLimit(limit);
        }
        public static void SetSendLimit(int limit)
        {
            networkClient?.SetSendLimit(limit);
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (networkClient != null)
            {
                networkClient.Dispose();
                networkClient = null;
            }
        }

    }
}
