using System;
using System.Collections.Generic;

namespace Easy.Network
{
    /// <summary>
    /// Received bytes kept in chunks of ChunkSize: the channel writes into Last at LastIndex, and
    /// the parser reads from the first chunk at FirstIndex.
    /// </summary>
    public class CircularBuffer
    {
        public int ChunkSize = 8192;

        private readonly List<byte[]> m_Chunks = new List<byte[]>();

        public int FirstIndex { get; set; }

        public int LastIndex { get; set; }

        public CircularBuffer()
        {
            AddLast();
        }

        public byte[] Last { get { return m_Chunks[m_Chunks.Count - 1]; } }

        /// <summary>
        /// Bytes written and not read yet.
        /// </summary>
        public long Length { get { return (m_Chunks.Count - 1) * (long)ChunkSize + LastIndex - FirstIndex; } }

        public void AddLast()
        {
            m_Chunks.Add(new byte[ChunkSize]);
        }

        /// <summary>
        /// Moves count bytes from the front of the buffer into buffer at offset.
        /// </summary>
        public void Read(byte[] buffer, int offset, int count)
        {
            if (count > Length)
            {
                throw new Exception("CircularBuffer - not enough data: " + Length + " < " + count);
            }
            while (count > 0)
            {
                int n = Math.Min(count, ChunkSize - FirstIndex);
                Array.Copy(m_Chunks[0], FirstIndex, buffer, offset, n);
                FirstIndex += n;
                offset += n;
                count -= n;
                if (FirstIndex == ChunkSize)
                {
                    m_Chunks.RemoveAt(0);
                    FirstIndex = 0;
                }
            }
        }
    }

    /// <summary>
    /// Cuts whole packets out of the received stream: first the 28-byte header, whose LEN gives the
    /// packet's length, then the body.
    /// </summary>
    public class PacketParser
    {
        private readonly CircularBuffer m_Buffer;
        private readonly System.IO.MemoryStream m_Stream;
        private readonly byte[] m_Head = new byte[Packet.PACKET_HEAD];
        private int m_BodyLength;
        private ParserState m_State = ParserState.PacketSize;

        public PacketParser(CircularBuffer buffer, System.IO.MemoryStream stream)
        {
            m_Buffer = buffer;
            m_Stream = stream;
        }

        /// <summary>
        /// True once a whole packet is buffered; a length shorter than the header throws.
        /// </summary>
        public bool Parse()
        {
            if (m_State == ParserState.PacketSize)
            {
                if (m_Buffer.Length < Packet.PACKET_HEAD)
                {
                    return false;
                }
                m_Buffer.Read(m_Head, 0, Packet.PACKET_HEAD);
                int length = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(m_Head, Packet.PACKET_VER));
                if (length < Packet.PACKET_HEAD)
                {
                    throw new Exception("PacketParser - invalid packet length " + length);
                }
                m_BodyLength = length - Packet.PACKET_HEAD;
                m_State = ParserState.PacketBody;
            }
            if (m_Buffer.Length < m_BodyLength)
            {
                return false;
            }
            m_Stream.SetLength(m_BodyLength);
            m_Buffer.Read(m_Stream.GetBuffer(), 0, m_BodyLength);
            m_State = ParserState.PacketSize;
            return true;
        }

        public byte[] GetPacketHead()
        {
            return (byte[])m_Head.Clone();
        }

        public byte[] GetPacketBody()
        {
            return m_Stream.ToArray();
        }
    }
}
