// Stand-in for the Unity engine's UnityEngine.Networking (UnityWebRequest and its handlers) over the
// framework's HttpClient, for http:// and file:// URLs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] data;
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        internal readonly MemoryStream received = new MemoryStream();
        public byte[] data { get { lock (received) return received.Length == 0 ? null : received.ToArray(); } }
        public string text { get { var d = data; return d == null ? string.Empty : System.Text.Encoding.UTF8.GetString(d); } }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>The texture's size is read from the PNG or JPEG header of the data.</summary>
    public class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>
        /// Unity decodes the image, but this gives a Texture2D that carries only the width and
        /// height read from the header; any other data gives 0 by 0.
        /// </summary>
        public Texture2D texture
        {
            get
            {
                var d = data ?? new byte[0];
                int w = 0, h = 0;
                if (d.Length > 24 && d[0] == 0x89 && d[1] == 'P')
                {
                    w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                    h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                }
                else if (d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
                {
                    for (int i = 2; i + 9 < d.Length;)
                    {
                        if (d[i] != 0xFF) break;
                        int marker = d[i + 1], len = d[i + 2] << 8 | d[i + 3];
                        if (marker >= 0xC0 && marker <= 0xC3) { h = d[i + 5] << 8 | d[i + 6]; w = d[i + 7] << 8 | d[i + 8]; break; }
                        i += 2 + len;
                    }
                }
                return new Texture2D(w, h);
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
        }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AutomaticDecompression = System.Net.DecompressionMethods.None }) { Timeout = Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Task task;
        long total, receivedBytes;
        HttpContent content;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        /// <summary>
        /// Stored but never read by Run.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return task != null && task.IsCompleted; } }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        public float downloadProgress { get { return isDone ? 1f : total > 0 ? (float)Interlocked.Read(ref receivedBytes) / total : 0f; } }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() }; }
        public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, "HEAD") { downloadHandler = new DownloadHandlerBuffer() }; }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer() };
            r.content = new FormUrlEncodedContent(formData.fields);
            return r;
        }

        public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }

        public string GetResponseHeader(string name) { return responseHeaders.TryGetValue(name, out var v) ? v : null; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.m_IsDone = () => isDone;
            // Each call starts a new Run on the same request, while Unity throws when a request is
            // sent a second time.
            task = Task.Run(Run);
            return op;
        }

        async Task Run()
        {
            var handler = downloadHandler ?? (downloadHandler = new DownloadHandlerBuffer());
            try
            {
                if (url.StartsWith("file://"))
                {
                    var bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                    total = bytes.Length;
                    lock (handler.received) handler.received.Write(bytes, 0, bytes.Length);
                    receivedBytes = bytes.Length;
                    responseCode = 200;
                    return;
                }
                var msg = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null) msg.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                else if (content != null) msg.Content = content;
                foreach (var h in requestHeaders)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (msg.Content != null) msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        if (msg.Content != null) msg.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(h.Value);
                    }
                    else if (h.Key.Equals("Range", StringComparison.OrdinalIgnoreCase)) msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    else msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (var cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource())
                using (var resp = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                {
                    responseCode = (long)resp.StatusCode;
                    foreach (var h in resp.Headers) responseHeaders[h.Key] = string.Join(",", h.Value);
                    foreach (var h in resp.Content.Headers) responseHeaders[h.Key] = string.Join(",", h.Value);
                    total = resp.Content.Headers.ContentLength ?? 0;
                    if (isHttpError) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                    var stream = await resp.Content.ReadAsStreamAsync(cts.Token);
                    var buffer = new byte[16384];
                    int n;
                    while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0)
                    {
                        lock (handler.received) handler.received.Write(buffer, 0, n);
                        Interlocked.Add(ref receivedBytes, n);
                    }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e is OperationCanceledException ? "Request timeout" : e.GetBaseException().Message;
            }
        }

        public void Dispose() { }
    }
}
