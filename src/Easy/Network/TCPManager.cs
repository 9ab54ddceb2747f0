/*
 * Exposes one process-wide TCP NetworkClient through static methods. The client is created when
 * the singleton component wakes and disposed when it is destroyed. Its receive, state and error
 * events are forwarded to public static delegates that any code can subscribe to. Static calls
 * made before Awake or after OnDestroy do nothing, because the client reference is null then.
 */
using System;
using UnityEngine;

namespace Easy.Network
{
    public class TCPManager : MonoSingleton<TCPManager>
    {
        public static Action<ReadPacket> NetworkReceiveCallback;
        public static Action<ENetworkState> NetworkStateCallback;
        public static Action<int> NetworkErrorCallback;
        private static NetworkClient networkClient;

        protected override void Awake()
        {
            base.Awake();
            networkClient = new NetworkClient(NetworkProtocol.TCP, OnReceiveCallback, OnNetworkState, OnNetworkError);

        }


        private void OnReceiveCallback(ReadPacket readPacket)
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
        /// The optional action receives true once the connection succeeds, or false if it fails or
        /// the host cannot be resolved.
        /// </summary>
        public static void Connect(string ip, int port, Action<bool> action=null) {
            networkClient?.Connect(ip, port, action);
        }
        public static void Disconnect()
        {
            networkClient?.Disconnect();
        }
        public static void Send(WritePacket packet) {
            networkClient?.Send(packet);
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
