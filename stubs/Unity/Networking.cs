// Stand-in for the Unity engine: UnityWebRequest and its handlers on one shared HttpClient, WWW, and the IAP Product.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone => webRequest.isDone;
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string text => m_Data == null ? "" : Encoding.UTF8.GetString(m_Data);
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D tex;
        public Texture2D texture
        {
            get
            {
                if (tex is null && m_Data != null)
                {
                    var t = new Texture2D(2, 2);
                    if (t.LoadImage(m_Data)) tex = t;
                }
                return tex;
            }
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }

    // Sent with HttpClient.SendAsync; the frame loop polls isDone. responseCode stays 0 when nothing answered;
    // error is null on success, else "Cannot connect to destination host", "Request timeout" or "HTTP/1.1 <code> <reason>".
    public class UnityWebRequest : IDisposable
    {
        // Host name -> base URL (e.g. "http://127.0.0.1:5123"): scheme, host and port are replaced, path and query kept.
        public static readonly Dictionary<string, string> HostRedirects = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<Task> pending = new List<Task>();

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        volatile bool done;
        bool sent;

        public UnityWebRequest() : this(null, "GET") { }
        public UnityWebRequest(string url) : this(url, "GET") { }
        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone => done;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public void SetRequestHeader(string name, string value) => headers[name] = value;
        /// <summary>
        /// Dispose does nothing here, and neither do the handlers' Dispose methods, so a request
        /// and its data stay readable afterwards. Unity frees their native memory, and the disposed
        /// request can no longer be used.
        /// </summary>
        public void Dispose() { }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            sent = true;
            var task = Send();
            lock (pending) pending.Add(task);
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        async Task Send()
        {
            using var cts = new CancellationTokenSource();
            if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
            try
            {
                var msg = new HttpRequestMessage(new HttpMethod(method), Redirect(url));
                if (uploadHandler?.data != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data);
                    msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                }
                foreach (var h in headers)
                    if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                    {
                        msg.Content.Headers.Remove(h.Key);
                        msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using var resp = await client.SendAsync(msg, cts.Token).ConfigureAwait(false);
                var body = await resp.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
                if (downloadHandler != null) downloadHandler.m_Data = body;
                responseCode = (long)resp.StatusCode;
                if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
            }
            catch (OperationCanceledException) when (cts.IsCancellationRequested)
            {
                error = "Request timeout";
            }
            catch (Exception)
            {
                // Every failure other than a timeout ends here, an unknown host included, while
                // Unity reports a host it cannot resolve with a message of its own.
                error = "Cannot connect to destination host";
            }
            finally { done = true; }
        }

        static string Redirect(string url)
        {
            var u = new Uri(url);
            if (!HostRedirects.TryGetValue(u.Host, out var to)) return url;
            var b = new Uri(to);
            return new UriBuilder(u) { Scheme = b.Scheme, Host = b.Host, Port = b.Port }.Uri.AbsoluteUri;
        }

        // Gives the requests in flight up to the frame's length of real time to finish.
        internal static void Pace(float seconds)
        {
            Task[] tasks;
            lock (pending)
            {
                pending.RemoveAll(t => t.IsCompleted);
                tasks = pending.ToArray();
            }
            if (tasks.Length > 0) Task.WaitAll(tasks, TimeSpan.FromSeconds(seconds));
        }
    }
}

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest request;

        public WWW(string url)
        {
            request = Networking.UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public string url => request.url;
        public bool isDone => request.isDone;
        public string error => request.isDone ? request.error : null;
        public string text => request.isDone ? request.downloadHandler.text : "";
        public byte[] bytes => request.isDone ? request.downloadHandler.data : new byte[0];
        public override bool keepWaiting => !request.isDone;
        public void Dispose() { }
    }
}

namespace UnityEngine.Purchasing
{
    public class Product
    {
        public Product(string receipt) { this.receipt = receipt; }
        public string receipt { get; }
    }
}
