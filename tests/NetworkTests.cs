/*
 * Runs the socket managers and HttpMgr against peers on the loopback address, checking packet
 * layout, reassembly, blocking, receive and send limits, state callbacks and failures. Each test
 * creates a MainThreadPump object that drains MainThreadManager every frame, so callbacks posted
 * by socket threads reach the test's lists while RunUntilReal pumps frames. Dispose clears every
 * static callback before it stops the listener and disposes the collected peers. Packets are built
 * with WritePacket and read back with SReadPacket. Their 28-byte header plus the UTF-8 body gives
 * the lengths asserted, such as 30 for a two-byte body.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Easy.Framework;
using Easy.Network;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>
/// Sockets and HTTP against loopback peers the tests start and stop, with frames and the
/// main-thread queue pumped as GameLauncher does.
/// </summary>
public class NetworkTests : World
{
    /// <summary>
    /// Each frame it runs whatever has been posted to MainThreadManager, so posted callbacks
    /// execute during UnityHost frames.
    /// </summary>
    class MainThreadPump : MonoBehaviour
    {
        void Update() { MainThreadManager.Instance.Update(); }
    }

    /// <summary>
    /// Port 0 gives a port chosen by the operating system. Tests that need the listener call Start
    /// and read the port back from LocalEndpoint.
    /// </summary>
    readonly TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
    /// <summary>
    /// Sockets, clients and listeners opened by a test; Dispose disposes them after the static
    /// callbacks are cleared.
    /// </summary>
    readonly List<IDisposable> peers = new List<IDisposable>();

    public NetworkTests()
    {
        new GameObject("Pump").AddComponent<MainThreadPump>();
    }

    public override void Dispose()
    {
        // The managers are static, so callbacks left set would keep feeding this finished test's
        // lists during the next test.
        SocketMgr.ReceiveCallback = null;
        SocketMgr.NetStateCallback = null;
        SocketUdpMgr.ReceiveCallback = null;
        TCPManager.NetworkReceiveCallback = null;
        TCPManager.NetworkErrorCallback = null;
        TCPManager.NetworkStateCallback = null;
        UDPManager.NetworkReceiveCallback = null;
        base.Dispose();
        tcp.Stop();
        peers.ForEach(p => p.Dispose());
    }

    static byte[] Packet(short cmd, string body, short seq = 1)
    {
        // Wraps the given cmd and seq with version 1, sub-command 2, source 30 and destination 40.
        // A two-byte body makes a 30-byte packet.
        return new WritePacket(1, seq, cmd, 2, 30, 40, Encoding.UTF8.GetBytes(body)).PacketBytes;
    }

    static string Body(ReadPacket p) { return Encoding.UTF8.GetString(p.Body); }

    Socket AcceptPeer()
    {
        // The accept completes only once the manager's connect arrives, so frames are pumped until
        // then, for up to 5 seconds.
        var accept = tcp.AcceptSocketAsync();
        Assert.True(UnityHost.RunUntilReal(() => accept.IsCompleted, 5));
        peers.Add(accept.Result);
        return accept.Result;
    }

    static byte[] ReadExactly(Socket s, int count)
    {
        var buffer = new byte[count];
        s.ReceiveTimeout = 5000;
        // Receive may return fewer bytes than asked for, so the loop keeps reading until count
        // bytes have arrived. The 5000 ms timeout makes a stalled read throw instead of waiting.
        for (int n = 0; n < count;) n += s.Receive(buffer, n, count - n, SocketFlags.None);
        return buffer;
    }

    [Fact]
    public void SocketMgr_Tcp_ConnectsSendsReceivesWholePackets_BlocksIds_AndDropsInvalidLengths()
    {
        tcp.Start();
        int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
        var received = new List<SReadPacket>();
        SocketMgr.ReceiveCallback = received.Add;
        SocketMgr.Connect("127.0.0.1", port);
        var peer = AcceptPeer();
        Assert.True(UnityHost.RunUntilReal(() => SocketMgr.GetSocketStateType() == ESocketStateType.Connected, 5));
        Assert.Equal("127.0.0.1", SocketMgr.GetIP());

        // The arguments map to version, seq, cmd, sub-command, source and destination. "hi" makes
        // a 30-byte packet, which is read back field by field below.
        SocketMgr.SendMessage(new WritePacket(1, 9, 3, 4, 5, 6, Encoding.UTF8.GetBytes("hi")));
        Assert.True(UnityHost.RunUntilReal(() => peer.Available >= 30, 5));
        var sent = new SReadPacket(ReadExactly(peer, 30));
        Assert.Equal(new object[] { (short)9, (short)3, (short)4, 5L, 6L, 30, "hi" }, new object[] { sent.Seq, sent.Cmd, sent.SubCmd, sent.SrcId, sent.DesId, sent.Len, Body(sent) });

        // Id 7 goes on the block list and blocking is switched on, so the id-7 packet is held back
        // while the others pass.
        SocketMgr.AddBlockMesg(new[] { 7 });
        SocketMgr.SetBlock(true);
        var split = Packet(5, "split");
        // The split packet goes out in two pieces, 10 bytes and then the rest, 50 ms apart. The
        // second send also carries the blocked packet and the joined packet behind the split one's
        // tail.
        peer.Send(split.Take(10).ToArray());
        Thread.Sleep(50);
        peer.Send(split.Skip(10).Concat(Packet(7, "blocked")).Concat(Packet(6, "joined")).ToArray());
        Assert.True(UnityHost.RunUntilReal(() => received.Count == 2, 5));
        Assert.Equal(new[] { "split", "joined" }, received.Select(Body));
        // Another 0.2 s brings nothing, so packet 7 is still held. After SetBlockTime(0.2f) it
        // arrives as the third packet.
        UnityHost.RunUntilReal(() => false, 0.2);
        Assert.Equal(2, received.Count);
        SocketMgr.SetBlockTime(0.2f);
        Assert.True(UnityHost.RunUntilReal(() => received.Count == 3, 5));
        Assert.Equal(7, received[2].MsgId);

        var bad = Packet(8, "bad");
        // Writes a big-endian 3 into bytes 2–5, far below the packet's real 30 bytes. The test
        // expects this packet to be dropped and the next whole packet still to be delivered.
        BitConverter.GetBytes(IPAddress.HostToNetworkOrder(3)).CopyTo(bad, 2);
        peer.Send(bad);
        Thread.Sleep(100);
        peer.Send(Packet(9, "after"));
        Assert.True(UnityHost.RunUntilReal(() => received.Count == 4, 5));
        Assert.Equal("after", Body(received[3]));

        int changes = 0;
        SocketMgr.NetStateCallback = () => changes++;
        // Disconnect reports its state change synchronously, exactly once.
        SocketMgr.Disconnect();
        Assert.Equal(ESocketStateType.Disconnected, SocketMgr.GetSocketStateType());
        Assert.Equal(1, changes);

        SocketMgr.Connect("127.0.0.1", port);
        AcceptPeer().Close();
        // Reconnecting and then closing the peer at once is expected to raise three more state
        // changes, ending in Disconnected.
        Assert.True(UnityHost.RunUntilReal(() => changes == 4, 5));
        Assert.Equal(ESocketStateType.Disconnected, SocketMgr.GetSocketStateType());
    }

    [Fact]
    public void SocketMgr_EmptyOrUnresolvableAddress_GivesConnectedError()
    {
        // Both failures are set synchronously by Connect, without any frames being pumped.
        SocketMgr.Connect("", 80);
        Assert.Equal(ESocketStateType.ConnectedError, SocketMgr.GetSocketStateType());
        SocketUdpMgr.Connect("no such host", 80);
        Assert.Equal(ESocketStateType.ConnectedError, SocketUdpMgr.GetSocketStateType());
    }

    [Fact]
    public void SocketUdpMgr_SendsAndReceivesDatagrams_KeepingTheNewestWithinItsLimit()
    {
        var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        peers.Add(server);
        var received = new List<SReadPacket>();
        SocketUdpMgr.ReceiveCallback = received.Add;
        SocketUdpMgr.Connect("127.0.0.1", ((IPEndPoint)server.Client.LocalEndPoint).Port);
        Assert.Equal(ESocketStateType.Connected, SocketUdpMgr.GetSocketStateType());
        SocketUdpMgr.SendMessage(new WritePacket(1, 1, 3, 0, 0, 0, Encoding.UTF8.GetBytes("ping")));
        var receive = server.ReceiveAsync();
        Assert.True(UnityHost.RunUntilReal(() => receive.IsCompleted, 5));
        Assert.Equal("ping", Body(new SReadPacket(receive.Result.Buffer)));

        // With a limit of 2 and five 30-byte datagrams, only the newest two, n4 and n5, are
        // expected to reach the callback.
        SocketUdpMgr.SetReceiveLimit(2);
        for (short i = 1; i <= 5; i++) server.Send(Packet(i, "n" + i), 30, receive.Result.RemoteEndPoint);
        // The sleep gives all five datagrams time to arrive before frames deliver them, so the
        // limit applies to the whole batch.
        Thread.Sleep(300);
        Assert.True(UnityHost.RunUntilReal(() => received.Count >= 2, 5));
        UnityHost.RunUntilReal(() => false, 0.2);
        Assert.Equal(new[] { "n4", "n5" }, received.Select(Body));
    }

    [Fact]
    public void TCPManager_ConnectsSendsAndReceivesPackets_AndReportsARefusedConnect()
    {
        tcp.Start();
        int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
        var results = new List<bool>();
        var received = new List<ReadPacket>();
        var states = new List<ENetworkState>();
        TCPManager.NetworkReceiveCallback = received.Add;
        TCPManager.NetworkStateCallback = states.Add;
        // Touches Instance so the singleton exists; the returned string is discarded.
        TCPManager.Instance.ToString();
        TCPManager.Connect("127.0.0.1", port, results.Add);
        var peer = AcceptPeer();
        Assert.True(UnityHost.RunUntilReal(() => results.Count == 1, 5));
        Assert.True(results[0]);
        TCPManager.Send(new WritePacket(2, 11, 12, 13, 14, 15, Encoding.UTF8.GetBytes("request")));
        // A seven-byte body makes 35 bytes: 28 of header and 7 of body.
        var request = new SReadPacket(ReadExactly(peer, 35));
        Assert.Equal("request", Body(request));
        // Two packets in one send are expected as two callbacks, in order.
        peer.Send(Packet(21, "reply").Concat(Packet(22, "second")).ToArray());
        Assert.True(UnityHost.RunUntilReal(() => received.Count == 2, 5));
        Assert.Equal(new object[] { (short)1, (short)21, (short)2, 30L, 40L, "reply" }, new object[] { received[0].Ver, received[0].Cmd, received[0].SubCmd, received[0].SrcId, received[0].DesId, Body(received[0]) });
        Assert.Equal("second", Body(received[1]));

        // A connect while already connected reports true at once, before any frame is pumped.
        TCPManager.Connect("127.0.0.1", port, results.Add);
        Assert.Equal(new[] { true, true }, results);
        TCPManager.Disconnect();
        TCPManager.Connect("127.0.0.1", port, results.Add);
        var closing = AcceptPeer();
        Assert.True(UnityHost.RunUntilReal(() => results.Count == 3, 5));
        Assert.True(results[2]);
        closing.Close();
        // Closing the peer adds Disconnected after the two Connected states.
        Assert.True(UnityHost.RunUntilReal(() => states.Count == 3, 5));

        int error = 0;
        TCPManager.NetworkErrorCallback = e => error = e;
        // FreePort returns a port that was just released, with nothing listening on it, so the
        // connect is refused. The result is false and the error callback receives the
        // ConnectionRefused code.
        TCPManager.Connect("127.0.0.1", LoopbackHttp.FreePort(), results.Add);
        Assert.True(UnityHost.RunUntilReal(() => results.Count == 4, 5));
        Assert.False(results[3]);
        Assert.Equal((int)SocketError.ConnectionRefused, error);
        Assert.Equal(new[] { ENetworkState.Connected, ENetworkState.Connected, ENetworkState.Disconnected, ENetworkState.ConnectedError }, states);
    }

    [Fact]
    public void Sockets_ReachAHostThatResolvesToIPv6()
    {
        // Only an IPv6 listener exists, so the connects below can succeed only over IPv6.
        var listener = new TcpListener(IPAddress.IPv6Loopback, 0);
        listener.Start();
        peers.Add(listener.Server);
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        var results = new List<bool>();
        TCPManager.Instance.ToString();
        UDPManager.Instance.ToString();
        SocketMgr.Connect("::1", port);
        TCPManager.Connect("::1", port, results.Add);
        Assert.True(UnityHost.RunUntilReal(() => SocketMgr.GetSocketStateType() == ESocketStateType.Connected && results.Count == 1, 5));
        Assert.True(results[0]);

        var server = new UdpClient(new IPEndPoint(IPAddress.IPv6Loopback, 0));
        peers.Add(server);
        SocketUdpMgr.Connect("::1", ((IPEndPoint)server.Client.LocalEndPoint).Port);
        UDPManager.Connect("::1", ((IPEndPoint)server.Client.LocalEndPoint).Port);
        SocketUdpMgr.SendMessage(new WritePacket(1, 1, 3, 0, 0, 0, Encoding.UTF8.GetBytes("old")));
        UDPManager.Send(new WritePacket(1, 1, 3, 0, 0, 0, Encoding.UTF8.GetBytes("new")));
        var bodies = new List<string>();
        for (int i = 0; i < 2; i++)
        {
            var receive = server.ReceiveAsync();
            Assert.True(UnityHost.RunUntilReal(() => receive.IsCompleted, 5));
            bodies.Add(Body(new SReadPacket(receive.Result.Buffer)));
        }
        // Two different managers sent these datagrams, so they may arrive in either order; sorting
        // makes the comparison independent of that order.
        Assert.Equal(new[] { "new", "old" }, bodies.OrderBy(b => b));
        UDPManager.Disconnect();
    }

    [Fact]
    public void UDPManager_ExchangesDatagramsThroughUChannel_WithinItsLimits()
    {
        var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        peers.Add(server);
        var received = new List<ReadPacket>();
        UDPManager.NetworkReceiveCallback = received.Add;
        UDPManager.Instance.ToString();
        UDPManager.Connect("127.0.0.1", ((IPEndPoint)server.Client.LocalEndPoint).Port);
        // With a send limit of 1, only the second of two sends made before any frame, kept, is
        // expected to go out.
        UDPManager.SetSendLimit(1);
        UDPManager.Send(new WritePacket(1, 1, 1, 0, 0, 0, Encoding.UTF8.GetBytes("dropped")));
        UDPManager.Send(new WritePacket(1, 1, 2, 0, 0, 0, Encoding.UTF8.GetBytes("kept")));
        var receive = server.ReceiveAsync();
        Assert.True(UnityHost.RunUntilReal(() => receive.IsCompleted, 5));
        Assert.Equal("kept", Body(new SReadPacket(receive.Result.Buffer)));

        UDPManager.SetReceiveLimit(2);
        // Four 30-byte datagrams against a receive limit of 2: one frame after the sleep delivers
        // only the newest two, n3 and n4.
        for (short i = 1; i <= 4; i++) server.Send(Packet(i, "n" + i), 30, receive.Result.RemoteEndPoint);
        Thread.Sleep(300);
        UnityHost.Frame();
        Assert.Equal(new[] { "n3", "n4" }, received.Select(Body));
        UDPManager.Disconnect();
    }

    [Fact]
    public void HttpMgr_GetsAndPostsAgainstALoopbackServer_AndReportsFailures()
    {
        using (var http = new LoopbackHttp())
        {
            var png = LoopbackHttp.Png(7, 5);
            http.Files["/text"] = Encoding.UTF8.GetBytes("hello");
            http.Files["/icon.png"] = png;
            var results = new ConcurrentQueue<string>();
            long length = 0;
            // Four requests run at once, and their completion order is not fixed, so results are
            // sorted before comparing.
            HttpMgr.Get(http.Url + "text", null, results.Enqueue, e => results.Enqueue("fail " + e));
            // The size callback receives the body length, which is 5 for hello.
            HttpMgr.GetHandler(http.Url + "text", n => length = n, null, h => results.Enqueue("handler " + h.text), null);
            HttpMgr.GetTexture(http.Url + "icon.png", null, t => results.Enqueue("texture " + t.width + "x" + t.height), null);
            HttpMgr.Get(http.Url + "missing", null, null, e => results.Enqueue("fail " + e));
            Assert.True(UnityHost.RunUntilReal(() => results.Count == 4, 10));
            // The 404 reaches the failure callback as the text of its status line.
            Assert.Equal(new[] { "fail HTTP/1.1 404 Not Found", "handler hello", "hello", "texture 7x5" }, results.OrderBy(r => r));
            Assert.Equal(5, length);

            // Each posted path needs a file so that the server answers 200 rather than 404.
            foreach (var path in new[] { "/json", "/auth", "/form", "/handler" }) http.Files[path] = Encoding.UTF8.GetBytes("ok");
            HttpMgr.Post(http.Url + "json", "{\"a\":1}", r => results.Enqueue("posted"), null);
            HttpMgr.Post(http.Url + "auth", HttpMgr.GetAuth("user:pass"), "{}", r => results.Enqueue("posted"), null);
            // The base URL plus the form path argument posts to /form with a single name=value
            // field.
            HttpMgr.Post(http.Url, "form", "name", "value", null, r => results.Enqueue("posted"), null);
            // A handler post with no fields still sends a body of a lone =.
            HttpMgr.PostHandler(http.Url + "handler", null, h => results.Enqueue("posted"), null);
            Assert.True(UnityHost.RunUntilReal(() => results.Count == 8, 10));
            // Sorted by text, the four posts come in the order auth, form, handler, json.
            var posts = http.Requests.Where(r => r.StartsWith("POST")).OrderBy(r => r).ToArray();
            // The Authorization header holds exactly the value that GetAuth built from user:pass.
            Assert.Equal("POST /auth|dXNlcjpwYXNz|application/json|{}", posts[0]);
            // Form posts carry the urlencoded content type, which is stripped here so that only
            // the path and fields are compared.
            Assert.Equal("POST /form|||name=value", posts[1].Replace("application/x-www-form-urlencoded", ""));
            Assert.Equal("POST /handler|||=", posts[2].Replace("application/x-www-form-urlencoded", ""));
            Assert.Equal("POST /json||application/json|{\"a\":1}", posts[3]);

            // With reachability set to NotReachable, Post calls the failure callback with its
            // offline message synchronously, before any frame is pumped.
            Application.internetReachability = NetworkReachability.NotReachable;
            string offline = null;
            HttpMgr.Post(http.Url + "json", "{}", null, e => offline = e);
            Assert.Equal("无网络连接", offline);
        }
    }
}
