// Stand-in for UnityEngine.Networking: real HTTP through HttpClient; the call blocks when sent and the request is
// done in the next frame. UNITY_HOST_MAP ("host=http://127.0.0.1:PORT ...") sends a named host to a local address.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable { internal byte[] data; public byte[] payload => data; public string contentType { get; set; } public void Dispose() { } }
    public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }
    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public byte[] data => bytes;
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE";
        /// <summary>
        /// Every request here is cut off by this client's fixed 30-second limit, and the timeout
        /// property is never read; in Unity a non-zero timeout aborts the request after that many
        /// seconds, and zero means no limit.
        /// </summary>
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, string> _responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string url { get; set; }
        public Uri uri { get => new Uri(url); set => url = value.ToString(); }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public int timeout { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        UnityWebRequestAsyncOperation _op;
        public bool isDone => _op != null && _op.isDone;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        /// <summary>
        /// Progress goes straight from 0 to 1 once the request is done, whereas Unity reports
        /// partial progress while the transfer is running.
        /// </summary>
        public float downloadProgress => isDone ? 1f : 0f;
        public float uploadProgress => isDone ? 1f : 0f;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler d, UploadHandler u) : this(url, method) { downloadHandler = d; uploadHandler = u; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Put(string uri, string body) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(body)));
        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(form.data) { contentType = "application/x-www-form-urlencoded" });
        }
        public static UnityWebRequest Post(string uri, string postData, string contentType) =>
            new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData)) { contentType = contentType });
        public static UnityWebRequest PostWwwForm(string uri, string form) => Post(uri, form, "application/x-www-form-urlencoded");

        public void SetRequestHeader(string name, string value) => _headers[name] = value;
        public string GetRequestHeader(string name) => _headers.TryGetValue(name, out var v) ? v : null;
        public string GetResponseHeader(string name) => _responseHeaders.TryGetValue(name, out var v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => new Dictionary<string, string>(_responseHeaders);
        /// <summary>
        /// Abort does nothing in this stub, whereas Unity aborts a request that is still in
        /// progress.
        /// </summary>
        public void Abort() { }
        /// <summary>
        /// Dispose does nothing in this stub, whereas Unity frees the request and also disposes its
        /// handlers when the two dispose flags are set.
        /// </summary>
        public void Dispose() { }

        /// <summary>Rewrites the URL through UNITY_HOST_MAP.</summary>
        internal static string MapUrl(string url)
        {
            var map = Environment.GetEnvironmentVariable("UNITY_HOST_MAP");
            // The rewrite keeps only the path and query of the request, and the mapped address
            // supplies the scheme, host and port.
            if (string.IsNullOrEmpty(map) || !Uri.TryCreate(url, UriKind.Absolute, out var u)) return url;
            foreach (var entry in map.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = entry.Split('=', 2);
                if (kv.Length == 2 && string.Equals(kv[0], u.Host, StringComparison.OrdinalIgnoreCase))
                    return kv[1].TrimEnd('/') + u.PathAndQuery;
            }
            return url;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            try
            {
                var msg = new HttpRequestMessage(new HttpMethod(method), MapUrl(url));
                if (uploadHandler?.data != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data);
                    var ct = _headers.TryGetValue("Content-Type", out var h) ? h : uploadHandler.contentType ?? "application/octet-stream";
                    msg.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
                }
                foreach (var kv in _headers.Where(kv => !kv.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
                    msg.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                using var resp = _client.Send(msg);
                responseCode = (long)resp.StatusCode;
                var body = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (downloadHandler != null) { downloadHandler.bytes = body; downloadHandler.isDone = true; }
                foreach (var hdr in resp.Headers.Concat(resp.Content.Headers)) _responseHeaders[hdr.Key] = string.Join(",", hdr.Value);
                if (responseCode >= 400) { result = Result.ProtocolError; error = $"HTTP/1.1 {responseCode} {resp.ReasonPhrase}"; }
                else result = Result.Success;
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is UriFormatException || ex is InvalidOperationException)
            {
                result = Result.ConnectionError;
                responseCode = 0;
                error = "Cannot connect to destination host";
            }
            _op = op;
            Player.CompleteNextFrame(op);
            return op;
        }
    }

    /// <summary>Form fields, sent url-encoded.</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => _fields.Add(new KeyValuePair<string, string>(name, value));
        public void AddField(string name, int value) => AddField(name, value.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""))));
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
    }
}
