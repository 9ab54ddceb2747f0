/*
 * Wraps one TCP or UDP channel, chosen by the protocol given at construction. Connect resolves the
 * host name, creates the channel and attaches its state, read and error events. Incoming head and
 * body bytes are wrapped in a ReadPacket and passed to the receive callback. States go to the
 * state callback and, for Connected or ConnectedError, also to the result callback of the latest
 * Connect. Connect replaces any earlier channel through Disconnect, so only one channel is live at
 * a time. Send, Update and the limit setters act on the current channel and do nothing when there
 * is none.
 */
using System;
using System.Net;
using UnityEngine;

namespace Easy.Network
{
    public class NetworkClient
    {
        private Action<ReadPacket> networkReceiveCallback;
        private Action<ENetworkState> networkStateCallback;
        private Action<int> networkErrorCallback;
        /// <summary>
        /// Result callback from the latest Connect. It is never cleared, so it runs again whenever
        /// a later Connected or ConnectedError state arrives.
        /// </summary>
        private Action<bool> connectCallback;
        private BaseChannel channel;

        public NetworkClient(NetworkProtocol networkProtocol, Action<ReadPacket> receiveAction, Action<ENetworkState> stateAction, Action<int> errorAction) {
            this.networkProtocol = networkProtocol;
            this.networkReceiveCallback = receiveAction;
            this.networkStateCallback = stateAction;
            this.networkErrorCallback = errorAction;
        }
        public NetworkProtocol networkProtocol { get; private set; }	
        public string IP { get; private set; }
        public int Port { get; private set; }


        /// <summary>
        /// Hands each state on to the state callback, and turns it into the connect result:
        /// Connected gives true, ConnectedError gives false, and other states give no result.
        /// </summary>
        private void OnNetworkState(ENetworkState eNetworkState)
        {
            this.networkStateCallback?.Invoke(eNetworkState);
            if (eNetworkState ==  ENetworkState.Connected)
            {
                Log.Info("------------- NetworkClient.", networkProtocol.ToString(), "Connected");
                this.connectCallback?.Invoke(true);
            }
            else if (eNetworkState == ENetworkState.ConnectedError)
            {
                Log.Info("------------- NetworkClient.", networkProtocol.ToString(), "ConnectedError");
                this.connectCallback?.Invoke(false);
            }
        }
        /// <summary>
        /// Exceptions thrown by the receive callback are logged here, so they do not propagate into
        /// the channel that raised the read.
        /// </summary>
        private void OnRead(byte[] headBody, byte[] dataBody)
        {
            try
            {
                Run(headBody, dataBody);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }
        private void OnError(int errorCode)
        {
            this.networkErrorCallback?.Invoke(errorCode);
        }


        private void Run(byte[] headBody, byte[] dataBody) {
            this.networkReceiveCallback?.Invoke(new ReadPacket(headBody, dataBody));
        }
        

        public void Connect(string ip, int port, Action<bool> action) {
            // When the same address is already connected, success is reported at once and both the
            // existing channel and the earlier result callback are kept.
            if (IP == ip && Port == port && channel != null && channel.NetworkState == ENetworkState.Connected)
            {
                action?.Invoke(true);
                return;
            }
                
            // Any earlier channel is detached and disposed first, so its late events cannot reach
            // this client's callbacks.
            Disconnect();
            this.IP = ip;
            this.Port = port;
            this.connectCallback = action;

            IPAddress[] ips = null;
            try
            {
                ips = Dns.GetHostAddresses(ip);

            }
            catch (Exception)
            {
                // A host name that cannot be resolved is reported only through the result
                // callback. The state callback is not told.
                action?.Invoke(false);
                return;
            }
            // Only the first address returned by the DNS lookup is used.
            IPEndPoint ipEndPoint = new IPEndPoint(ips[0], port);

            switch (networkProtocol) {
                case NetworkProtocol.TCP:
                    this.channel = new TChannel(ipEndPoint);
                    break;

                case NetworkProtocol.UDP:
                    this.channel = new UChannel(ipEndPoint);
                    break;

                default:
                    break;
            }

            // Handlers are attached before Connect, so a connect that completes synchronously
            // still reaches OnNetworkState.
            channel.StateCallback += OnNetworkState;
            channel.ReadCallback += OnRead;
            channel.ErrorCallback += OnError;

            channel.Connect();

            Log.Info("NetworkClient. Create TChannel!", channel.RemoteAddress.ToString());
        }
        public void Update()
        {
            if (channel == null)
            {
                return;
            }
            channel.Update();
        }
        public void Disconnect()
        {
            if (channel != null)
            {
                Log.Info("TCPClient. Dispose TChannel!", channel.RemoteAddress.ToString());
                channel.StateCallback -= OnNetworkState;
                channel.ReadCallback -= OnRead;
                channel.ErrorCallback -= OnError;
                channel.Disconnect();
                channel.Dispose();
                channel = null;
            }
        }
        public void Send(WritePacket packet)
        {
            if (channel == null)
            {
                return;
            }
            this.channel.Send(packet);
        }
        /// <summary>
        /// Limits are not stored. With no channel the call is dropped, and a channel created by a
        /// later Connect starts without them.
        /// </summary>
        public void SetReceiveLimit(int limit) {
            if (channel != null) {
                this.channel.SetReceiveLimit(limit);
            }
        }
        public void SetSendLimit(int limit) {
            if (channel != null) {
                this.channel.SetSendLimit(limit);
            }
        }
        /// <summary>
        /// Disconnects and drops the channel. Update, Send and the limit setters then do nothing
        /// until Connect runs again.
        /// </summary>
        public void Dispose()
        {
            if (this.channel != null)
            {
                this.channel.Disconnect();
                this.channel = null;
            }
        }
    }
}
