/*
 * Defines network connection states, an IMessage subtype with a settable RPC id, the choice of TCP
 * or UDP, packet header field lengths and parser states.
 */
namespace Easy.Network
{
    /// <summary>
    /// 网络连接状态
    /// </summary>
    public enum ENetworkState
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        ConnectedError = 3,
        SendError = 4,
        /// <summary>
        /// RecvError is a separate receive-failure state, and Dispose stays at 9 as in the socket
        /// states.
        /// </summary>
        RecvError = 5,
        Dispose = 9,
    }

    /// <summary>
    /// 请求消息
    /// </summary>
    public interface IRequest : IMessage
    {
        int RpcId { get; set; }
    }

    /// <summary>
    /// 网络协议
    /// </summary>
    public enum NetworkProtocol
    {
        TCP = 0,
        UDP = 1,
    }

    /// <summary>
    /// 包头各字段长度
    /// </summary>
    public static class Packet
    {
        /// <summary>
        /// 28 is the sum of the seven field lengths below: 2+4+2+2+2+8+8.
        /// </summary>
        public const int PACKET_HEAD = 28;
        public const int PACKET_VER = 2;
        public const int PACKET_LEN = 4;
        public const int PACKET_SEQ = 2;
        public const int PACKET_CMD = 2;
        public const int PACKET_SUBCMD = 2;
        public const int PACKET_SRCID = 8;
        public const int PACKET_DESID = 8;
    }

    /// <summary>
    /// 解析状态
    /// </summary>
    public enum ParserState
    {
        PacketSize = 0,
        PacketBody = 1,
    }
}
