/*
 * A MonoSingleton that owns one SocketUdp and exposes it through static methods. Awake starts the
 * socket's Update pump as a coroutine and forwards packets and state changes to static callbacks;
 * NetStateCallback gets no argument. Unlike SocketMgr, it adds SetReceiveLimit and has no
 * block-message methods.
 */
using Easy.Network;
using UnityEngine;

namespace Easy.Framework
{
    public class SocketUdpMgr : MonoSingleton<SocketUdpMgr>
    {
        BaseSocket socket;
        
        #region 回调函数

        public static System.Action<SReadPacket> ReceiveCallback;

        public static System.Action NetStateCallback;
        
        #endregion

        protected override void Awake()
        {
            base.Awake();
            
            socket = new SocketUdp();
            MonoSingleton<SocketUdpMgr>.Instance.StartCoroutine(socket.Update());
            
            socket.receiveCallback = (packet =>
            {
                if (ReceiveCallback != null)
                    ReceiveCallback(packet);
            });
            
            socket.socketStateCallback = (state =>
            {
                Log.Print(" SocketUdp：" + state);

                if (NetStateCallback != null)
                    NetStateCallback();
            });
        }

        protected override void OnDestroy()
        {
            // Stops the pump before disposing, so no frame runs against a closed socket.
            MonoSingleton<SocketUdpMgr>.Instance.StopAllCoroutines();
            socket.Dispose();
        }

        #region 消息收发

        public static void Connect(string ip, int port)
        {
            MonoSingleton<SocketUdpMgr>.Instance.socket.Connect(ip, port);
        }
        
        public static void Disconnect()
        {
            MonoSingleton<SocketUdpMgr>.Instance.socket.Disconnect();
        }

        public static ESocketStateType GetSocketStateType()
        {
            return MonoSingleton<SocketUdpMgr>.Instance.socket.GetSocketState();
        }

        public static string GetIP()
        {
            return MonoSingleton<SocketUdpMgr>.Instance.socket.IP;
        }

        public static void SendMessage(WritePacket packet)
        {
            MonoSingleton<SocketUdpMgr>.Instance.socket.SendMessage(packet);
        }

        /// <summary>
        /// Replaces receiveLimit. When more packets than this are waiting, the oldest are dropped
        /// as new ones arrive.
        /// </summary>
        public static void SetReceiveLimit(int receiveLimit)
        {
            MonoSingleton<SocketUdpMgr>.Instance.socket.receiveLimit = receiveLimit;
        }

        #endregion

    }
}
