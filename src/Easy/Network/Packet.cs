/*
 * Lays out the wire packet: a header of VER (short), LEN (int), SEQ, CMD and SUBCMD (shorts), and
 * SRCID and DESID (longs), all in network byte order, followed by the body. WritePacket writes
 * these fields in that order for sending. ReadPacket decodes them from a separate head and body
 * and keeps the joined bytes. SReadPacket first splits one whole packet into those two parts.
 * IResponse describes replies that carry an error code, a message and an RpcId.
 */
using System;
using System.Net;

namespace Easy.Network
{
    public interface IMessage
    {
    }

    public interface IResponse : IMessage
    {
        int Error { get; set; }
        string Message { get; set; }
        int RpcId { get; set; }
    }

    /// <summary>
    /// A whole packet as sent on the wire: the 28-byte header of Packet, then the body.
    /// </summary>
    public abstract class BasePacket
    {
        public byte[] PacketBytes { get; protected set; }
    }

    /// <summary>
    /// Builds a packet from the header fields and a body, in network byte order; LEN is the whole
    /// packet's length.
    /// </summary>
    public class WritePacket : BasePacket
    {
        public WritePacket(short ver, short seq, short cmd, short subCmd, long srcId, long desId, byte[] body)
        {
            // A null body becomes an empty array, so a header-only packet has LEN equal to the
            // header size.
            body = body ?? new byte[0];
            var bytes = new byte[Packet.PACKET_HEAD + body.Length];
            int offset = 0;
            // HostToNetworkOrder picks its short, int or long overload from the argument's type,
            // so each field keeps its width: 2, 4, 2, 2, 2, 8 and 8 bytes, which is 28 in all.
            Put(bytes, ref offset, BitConverter.GetBytes(IPAddress.HostToNetworkOrder(ver)));
            // bytes.Length is read after the whole array is allocated, so LEN counts header plus
            // body: a 10-byte body gives 28 + 10 = 38.
            Put(bytes, ref offset, BitConverter.GetBytes(IPAddress.HostToNetworkOrder(bytes.Length)));
            Put(bytes, ref offset, BitConverter.GetBytes(IPAddress.HostToNetworkOrder(seq)));
            Put(bytes, ref offset, BitConverter.GetBytes(IPAddress.HostToNetworkOrder(cmd)));
            Put(bytes, ref offset, BitConverter.GetBytes(IPAddress.HostToNetworkOrder(subCmd)));
            Put(bytes, ref offset, BitConverter.GetBytes(IPAddress.HostToNetworkOrder(srcId)));
            Put(bytes, ref offset, BitConverter.GetBytes(IPAddress.HostToNetworkOrder(desId)));
            Put(bytes, ref offset, body);
            PacketBytes = bytes;
        }

        private static void Put(byte[] target, ref int offset, byte[] data)
        {
            Array.Copy(data, 0, target, offset, data.Length);
            offset += data.Length;
        }
    }

    /// <summary>
    /// A received packet: the header fields read from head, and the body. MsgId is CMD.
    /// </summary>
    public class ReadPacket : BasePacket
    {
        public short Ver { get; private set; }
        public int Len { get; private set; }
        public short Seq { get; private set; }
        public short Cmd { get; private set; }
        public short SubCmd { get; private set; }
        public long SrcId { get; private set; }
        public long DesId { get; private set; }
        public byte[] Body { get; private set; }
        /// <summary>
        /// MsgId is just Cmd, so SubCmd plays no part in this id.
        /// </summary>
        public int MsgId { get { return Cmd; } }

        public ReadPacket(byte[] head, byte[] body)
        {
            Ver = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(head, 0));
            // The offsets match WritePacket's order: 0, 2, 6, 8, 10, 12 and 20, with the last long
            // ending at byte 28.
            Len = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(head, 2));
            Seq = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(head, 6));
            Cmd = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(head, 8));
            SubCmd = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(head, 10));
            SrcId = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(head, 12));
            DesId = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(head, 20));
            Body = body ?? new byte[0];
            // PacketBytes holds the head and then the body, the same layout WritePacket produces.
            PacketBytes = new byte[head.Length + Body.Length];
            Array.Copy(head, PacketBytes, head.Length);
            Array.Copy(Body, 0, PacketBytes, head.Length, Body.Length);
        }
    }

    /// <summary>
    /// A received packet given whole, as the legacy sockets cut it from their stream.
    /// </summary>
    public class SReadPacket : ReadPacket
    {
        /// <summary>
        /// Base constructor arguments are evaluated before the base runs, which is why the split is
        /// done in static helpers.
        /// </summary>
        public SReadPacket(byte[] packet) : base(Head(packet), Body(packet))
        {
        }

        private static byte[] Head(byte[] packet)
        {
            // packet must hold at least a whole header; a shorter array makes this Array.Copy
            // throw before Body is reached.
            var head = new byte[Packet.PACKET_HEAD];
            Array.Copy(packet, head, head.Length);
            return head;
        }

        private static byte[] Body(byte[] packet)
        {
            var body = new byte[packet.Length - Packet.PACKET_HEAD];
            Array.Copy(packet, Packet.PACKET_HEAD, body, 0, body.Length);
            return body;
        }
    }
}
