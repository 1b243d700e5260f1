// Stand-in for the Unity engine (UnityEngine.Networking): plain working replacement over
// HttpClient, not Unity's code. Only loopback hosts and the hosts mapped by StandIn.WebHosts
// (UNITY_WEB_HOSTS) are reached; any other host fails at once and nothing is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        // The reply's body; null until a reply came.
        public byte[] data { get; internal set; }
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_Texture;
        byte[] m_Decoded;

        // Decoded on first use (on the engine's thread); null when the body is no image.
        public Texture2D texture
        {
            get
            {
                if (data != null && m_Decoded != data)
                {
                    m_Decoded = data;
                    var tex = new Texture2D(2, 2);
                    m_Texture = tex.LoadImage(data) ? tex : null;
                }
                return m_Texture;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            // The content is read here without looking at the request's state, whereas Unity's
            // GetContent throws InvalidOperationException for a request that has not finished or
            // that ended in a network error.
            return ((DownloadHandlerTexture)www.downloadHandler).texture;
        }
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }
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
        static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
        {
            AllowAutoRedirect = false, // followed here, so that each hop is mapped too
            UseProxy = false,
            UseCookies = false,
            PooledConnectionIdleTimeout = TimeSpan.FromSeconds(1)
        }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        bool m_Aborted;

        public UnityWebRequest(string url) : this(url, "GET")
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        /// <summary>
        /// These are plain properties that can be changed at any time here, whereas Unity throws
        /// InvalidOperationException when a request's parameters are set after it has been sent.
        /// </summary>
        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        // Seconds; 0 waits without limit.
        public int timeout { get; set; }
        public int redirectLimit { get; set; } = 32;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        // Turns true on the sending thread once the reply is in (the operation turns done on the
        // engine's thread in the next frame).
        public bool isDone => m_Done;

        public void SetRequestHeader(string name, string value)
        {
            // No check is made on the name here, whereas Unity throws ArgumentException for a null
            // or empty header name.
            m_Headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation(this);
            Uri.TryCreate(url, UriKind.Absolute, out Uri uri);
            if (uri == null || (!uri.IsFile && Route(uri) == null))
            {
                Fail(uri == null ? "Malformed URL" : "Cannot resolve destination host");
                op.isDone = true;
                return op;
            }
            if (timeout > 0)
                m_Cancel.CancelAfter(timeout * 1000);
            Task.Run(() => Run(uri));
            WebRequestRunner.Watch(op);
            return op;
        }

        // Where a URL is sent: a loopback one as it is, a mapped host's to http://ip:port with the
        // same path and query; null for any other host.
        static Uri Route(Uri uri)
        {
            if (uri.IsLoopback)
                return uri;
            if (StandIn.WebHosts.TryGetValue(uri.Host, out string to))
                return new Uri("http://" + to + uri.PathAndQuery);
            return null;
        }

        async Task Run(Uri uri)
        {
            try
            {
                if (uri.IsFile)
                {
                    byte[] bytes = await File.ReadAllBytesAsync(uri.LocalPath, m_Cancel.Token);
                    Reply(200, null, bytes);
                    return;
                }
                string verb = method;
                byte[] body = uploadHandler?.data;
                for (int hops = 0; ; hops++)
                {
                    Uri target = Route(uri);
                    if (target == null)
                    {
                        Fail("Cannot resolve destination host");
                        return;
                    }
                    using var request = new HttpRequestMessage(new HttpMethod(verb), target);
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/octet-stream");
                    }
                    foreach (var header in m_Headers)
                    {
                        if (request.Headers.TryAddWithoutValidation(header.Key, header.Value) || request.Content == null)
                            continue;
                        request.Content.Headers.Remove(header.Key);
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    using HttpResponseMessage response = await Client.SendAsync(request, m_Cancel.Token);
                    int code = (int)response.StatusCode;
                    if (code >= 300 && code < 400 && response.Headers.Location != null)
                    {
                        if (hops >= redirectLimit)
                        {
                            Fail("Redirect limit exceeded");
                            return;
                        }
                        uri = new Uri(uri, response.Headers.Location);
                        if (code == 303)
                        {
                            verb = "GET";
                            body = null;
                        }
                        continue;
                    }
                    byte[] data = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token);
                    Reply(code, code >= 400 ? "HTTP/1.1 " + code + " " + response.ReasonPhrase : null, data);
                    return;
                }
            }
            catch (OperationCanceledException)
            {
                Fail(m_Aborted ? "Request aborted" : "Request timeout");
            }
            catch (Exception)
            {
                Fail("Cannot connect to destination host");
            }
        }

        void Reply(int code, string httpError, byte[] data)
        {
            if (downloadHandler != null)
                downloadHandler.data = data;
            responseCode = code;
            error = httpError;
            isHttpError = httpError != null;
            m_Done = true;
        }

        void Fail(string message)
        {
            error = message;
            isNetworkError = true;
            m_Done = true;
        }

        // Aborts a request still under way.
        public void Dispose()
        {
            if (m_Done)
                return;
            m_Aborted = true;
            m_Cancel.Cancel();
        }
    }

    // Hidden object that turns each request's operation done on the engine's thread.
    internal class WebRequestRunner : MonoBehaviour
    {
        static WebRequestRunner s_Runner;
        static readonly List<UnityWebRequestAsyncOperation> s_Pending = new List<UnityWebRequestAsyncOperation>();

        static WebRequestRunner()
        {
            StandIn.OnReset += () => s_Pending.Clear();
        }

        internal static void Watch(UnityWebRequestAsyncOperation op)
        {
            if (s_Runner == null) s_Runner = Engine.HiddenRunner<WebRequestRunner>("[UnityWebRequest]");
            s_Pending.Add(op);
        }

        void Update()
        {
            foreach (UnityWebRequestAsyncOperation op in s_Pending.ToArray())
            {
                if (!op.webRequest.isDone)
                    continue;
                s_Pending.Remove(op);
                op.isDone = true;
            }
        }
    }
}
