/*
 * A MonoSingleton that owns one TCP BaseSocket and exposes it through static methods. Awake
 * creates the SocketTcp, starts its Update pump as a coroutine, and forwards packets to the static
 * ReceiveCallback. State changes are forwarded to NetStateCallback, which receives no argument, so
 * listeners read the state with GetSocketStateType. OnDestroy stops the pump and disposes the
 * socket.
 */
using Easy.Network;
using UnityEngine;

namespace Easy.Framework
{
    public class SocketMgr : MonoSingleton<SocketMgr>
    {
        BaseSocket socket;

        #region 回调函数

        public static System.Action<SReadPacket> ReceiveCallback;

        public static System.Action NetStateCallback;
        
        #endregion

        protected override void Awake()
        {
            base.Awake();
            
            socket = new SocketTcp();
            // The pump runs as a coroutine of the singleton's instance, so packets and sends stop
            // flowing once its coroutines stop.
            MonoSingleton<SocketMgr>.Instance.StartCoroutine(socket.Update());
            
            socket.receiveCallback = (packet =>
            {
                if (ReceiveCallback != null)
                    ReceiveCallback(packet);
            });
            
            socket.socketStateCallback = (state =>
            {
                Log.Print(" Socket：" + state);

                if (NetStateCallback != null)
                    NetStateCallback();
            });
        }

        public static void SetBlock(bool state)
        {
            // Affects only ids registered through AddBlockMesg.
            MonoSingleton<SocketMgr>.Instance.socket.socketBlocking = state;
        }

        /// <summary>
        /// Each call schedules its own unblock. With overlapping calls, the first timer to fire
        /// unblocks, even if a later call asked for a longer delay.
        /// </summary>
        public static void SetBlockTime(float delayTime)
        {
            SetBlock(true);
            FTimer.AddTimer(delayTime, () =>
            {
                SetBlock(false);
            });
        }

        public static void AddBlockMesg(int[] mesgIds)
        {
            MonoSingleton<SocketMgr>.Instance.socket.AddBlockMesg(mesgIds);
        }

        protected override void OnDestroy()
        {
            // Coroutines are stopped first, so the pump does not run while the socket is being
            // disposed.
            MonoSingleton<SocketMgr>.Instance.StopAllCoroutines();
            socket.Dispose();
        }

        #region 消息收发

        public static void Connect(string ip, int port)
        {
            MonoSingleton<SocketMgr>.Instance.socket.Connect(ip, port);
        }
        
        public static void Disconnect()
        {
            MonoSingleton<SocketMgr>.Instance.socket.Disconnect();
        }

        public static ESocketStateType GetSocketStateType()
        {
            return MonoSingleton<SocketMgr>.Instance.socket.GetSocketState();
        }

        public static string GetIP()
        {
            return MonoSingleton<SocketMgr>.Instance.socket.IP;
        }

        public static void SendMessage(WritePacket packet)
        {
            MonoSingleton<SocketMgr>.Instance.socket.SendMessage(packet);
        }

        #endregion

    }
}
