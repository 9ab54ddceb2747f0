/*
 * Serves fixed byte responses over HTTP on a loopback port for the network tests, and builds small
 * payloads for them. A background loop takes each request in turn. It counts GETs per path,
 * records the request's method, path, Authorization header, content type and body, and answers
 * from Files or with 404. Closing the listener in Dispose ends that loop. Zip and Png build
 * archive and image bytes to place in Files.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

/// <summary>
/// A loopback HTTP server the test starts and stops: serves Files by path and counts Hits.
/// </summary>
public sealed class LoopbackHttp : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    public readonly string Url;
    public readonly ConcurrentDictionary<string, byte[]> Files = new ConcurrentDictionary<string, byte[]>();
    public readonly ConcurrentDictionary<string, int> Hits = new ConcurrentDictionary<string, int>();
    /// <summary>Each request as "METHOD path|Authorization|Content-Type|body".</summary>
    public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

    public LoopbackHttp()
    {
        Url = "http://127.0.0.1:" + FreePort() + "/";
        listener.Prefixes.Add(Url);
        listener.Start();
        Task.Run(Serve);
    }

    /// <summary>
    /// Binding port 0 lets the operating system choose an unused port. The listener is stopped at
    /// once so the HttpListener prefix can take that port.
    /// </summary>
    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public int HitsOf(string path) { return Hits.TryGetValue(path, out var n) ? n : 0; }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            // GetContextAsync throws once the listener is closed, and returning here is how
            // Dispose ends the loop.
            try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
            var path = ctx.Request.Url.AbsolutePath;
            if (ctx.Request.HttpMethod == "GET") Hits.AddOrUpdate(path, 1, (k, n) => n + 1);
            string text = await new StreamReader(ctx.Request.InputStream).ReadToEndAsync();
            // A missing Authorization header or content type concatenates as an empty string,
            // which gives fields such as "POST /form||...". Bodies are read and recorded for every
            // method, while only GET updates Hits.
            Requests.Enqueue(ctx.Request.HttpMethod + " " + path + "|" + ctx.Request.Headers["Authorization"] + "|" + ctx.Request.ContentType + "|" + text);
            // Any error while answering one request is swallowed by the catch below, so the loop
            // keeps serving later requests.
            try
            {
                if (Files.TryGetValue(path, out var body))
                {
                    ctx.Response.ContentLength64 = body.Length;
                    // A HEAD request gets the file's Content-Length but no body.
                    if (ctx.Request.HttpMethod != "HEAD") await ctx.Response.OutputStream.WriteAsync(body, 0, body.Length);
                }
                else ctx.Response.StatusCode = 404;
                ctx.Response.Close();
            }
            catch (Exception) { }
        }
    }

    public static byte[] Zip(params (string name, string text)[] entries)
    {
        var ms = new MemoryStream();
        // leaveOpen is true so the MemoryStream outlives the archive. The archive writes its
        // central directory when it is disposed, which is why ToArray runs after the using block.
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            foreach (var e in entries)
                using (var w = new StreamWriter(zip.CreateEntry(e.name).Open())) w.Write(e.text);
        return ms.ToArray();
    }

    /// <summary>The start of a PNG file: its signature and the header's width and height.</summary>
    public static byte[] Png(byte width, byte height)
    {
        var png = new byte[32];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }.CopyTo(png, 0);
        // PNG stores the width big-endian in file bytes 16–19 and the height in bytes 20–23. Only
        // the low byte of each is set, so both values are limited to 0–255.
        png[19] = width;
        png[23] = height;
        return png;
    }

    public void Dispose() { listener.Close(); }
}
