// Stand-in for the Unity engine (UnityEngine, UnityEngine.Networking): AsyncOperation, WWW, WWWForm, UnityWebRequest and download handlers — real HTTP via HttpClient, finished between frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done;
        public bool isDone { get { return m_done; } }
        /// <summary>
        /// Progress here jumps from 0 to 1 at completion, whereas Unity's AsyncOperation reports
        /// values in between while the operation runs.
        /// </summary>
        public virtual float progress { get { return m_done ? 1f : 0f; } }
        public int priority;
        public bool allowSceneActivation = true;
        /// <summary>
        /// Unity calls a handler added after the operation has completed at once; in this stub the
        /// event is raised only from Complete, so a handler added later never runs.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            m_done = true;
            if (completed != null) completed(this);
        }
        internal static AsyncOperation Done() { AsyncOperation op = new AsyncOperation(); op.m_done = true; return op; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;
        public Object asset { get { return m_asset; } }
    }

    /// One HTTP exchange run on a worker task; its results are handed to the game by WebRequests.Poll between frames.
    internal class HttpJob
    {
        static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        public string url, method = "GET";
        public byte[] body;
        public string contentType;
        public string saveTo;                  // stream the body to this file
        public int timeoutSeconds;
        public CancellationTokenSource cancel = new CancellationTokenSource();
        public Action onDone;                  // runs on the game thread when finished

        // written by the worker
        public volatile bool finished;
        public long received, total = -1;
        public long responseCode;
        public string error;
        public byte[] data;
        public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

        public void Start()
        {
            WebRequests.Add(this);
            Task.Run(Work);
        }

        async Task Work()
        {
            try
            {
                if (timeoutSeconds > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = Uri.UnescapeDataString(url.Substring(7));
                    if (File.Exists(path)) { data = File.ReadAllBytes(path); responseCode = 200; }
                    else error = "Couldn't open file " + path;
                    if (data != null && saveTo != null) File.WriteAllBytes(saveTo, data);
                    return;
                }
                HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), url);
                if (body != null)
                {
                    req.Content = new ByteArrayContent(body);
                    if (contentType != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                using (HttpResponseMessage resp = await s_client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    responseCode = (long)resp.StatusCode;
                    foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    if (resp.Content.Headers.ContentLength.HasValue) total = resp.Content.Headers.ContentLength.Value;
                    using (Stream s = await resp.Content.ReadAsStreamAsync(cancel.Token))
                    using (Stream dst = saveTo != null && resp.IsSuccessStatusCode ? (Stream)new FileStream(saveTo, FileMode.Create, FileAccess.Write) : new MemoryStream())
                    {
                        byte[] buf = new byte[65536];
                        int n;
                        while ((n = await s.ReadAsync(buf, 0, buf.Length, cancel.Token)) > 0)
                        {
                            dst.Write(buf, 0, n);
                            Interlocked.Add(ref received, n);
                        }
                        if (dst is MemoryStream) data = ((MemoryStream)dst).ToArray();
                    }
                    if (!resp.IsSuccessStatusCode) error = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (OperationCanceledException) { error = cancel.IsCancellationRequested && timeoutSeconds > 0 ? "Request timeout" : "Request aborted"; responseCode = 0; }
            catch (Exception ex)
            {
                Exception e = ex;
                while (e.InnerException != null) e = e.InnerException;
                error = "Cannot connect to destination host (" + e.Message + ")";
                responseCode = 0;
            }
            finally { finished = true; }
        }
    }

    internal static class WebRequests
    {
        static List<HttpJob> s_jobs = new List<HttpJob>();
        internal static void Add(HttpJob job) { lock (s_jobs) s_jobs.Add(job); }

        /// Hands finished requests to the game (called at the start of each frame).
        internal static void Poll()
        {
            List<HttpJob> done = new List<HttpJob>();
            lock (s_jobs)
            {
                done = s_jobs.FindAll(j => j.finished);
                s_jobs.RemoveAll(j => j.finished);
            }
            foreach (HttpJob j in done)
            {
                try { if (j.onDone != null) j.onDone(); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }

    public class WWWForm
    {
        List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        List<Tuple<string, byte[], string, string>> m_files = new List<Tuple<string, byte[], string, string>>();
        string m_boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_files.Add(Tuple.Create(fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
        }

        internal string contentType
        {
            get { return m_files.Count > 0 ? "multipart/form-data; boundary=\"" + m_boundary + "\"" : "application/x-www-form-urlencoded"; }
        }
        public byte[] data
        {
            get
            {
                if (m_files.Count == 0)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (KeyValuePair<string, string> f in m_fields)
                    {
                        if (sb.Length > 0) sb.Append('&');
                        sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
                    }
                    return Encoding.UTF8.GetBytes(sb.ToString());
                }
                MemoryStream ms = new MemoryStream();
                Action<string> w = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
                foreach (KeyValuePair<string, string> f in m_fields)
                    w("--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + f.Value + "\r\n");
                foreach (Tuple<string, byte[], string, string> f in m_files)
                {
                    w("--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\nContent-Type: " + f.Item4 + "\r\n\r\n");
                    ms.Write(f.Item2, 0, f.Item2.Length);
                    w("\r\n");
                }
                w("--" + m_boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    /// GET (url) or POST (url + form/bytes); yield it in a coroutine to wait until it is done.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        HttpJob m_job;
        bool m_done;
        string m_url;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.contentType) { }
        WWW(string url, byte[] postData, string contentType)
        {
            m_url = url;
            m_job = new HttpJob { url = url, method = postData == null ? "GET" : "POST", body = postData, contentType = contentType };
            m_job.onDone = () => m_done = true;
            m_job.Start();
        }

        public override bool keepWaiting { get { return !m_done; } }
        public string url { get { return m_url; } }
        public bool isDone { get { return m_done; } }
        public float progress { get { return m_done ? 1f : m_job.total > 0 ? (float)Interlocked.Read(ref m_job.received) / m_job.total : 0f; } }
        public string error { get { return m_done ? m_job.error : null; } }
        public byte[] bytes { get { return m_done && m_job.data != null ? m_job.data : new byte[0]; } }
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public AssetBundle assetBundle { get { return AssetBundle.LoadFromMemory(bytes); } }
        public void Dispose() { if (!m_job.finished) m_job.cancel.Cancel(); }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override float progress { get { return isDone ? 1f : Mathf.Max(0f, webRequest.downloadProgress); } }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] m_data;
        internal bool m_done;
        public bool isDone { get { return m_done; } }
        public byte[] data { get { return GetData(); } }
        public string text { get { return GetText(); } }
        protected virtual byte[] GetData() { return m_data; }
        protected virtual string GetText()
        {
            byte[] b = GetData();
            if (b == null) return null;
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
        internal virtual string saveTo { get { return null; } }
        internal virtual void Finish(HttpJob job) { m_data = job.data; m_done = true; }
        internal virtual void Abort() { }
        public virtual void Dispose() { }
    }

    /// Streams the body straight into a file.
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        string m_path;
        public bool removeFileOnAbort;
        public DownloadHandlerFile(string path) { m_path = path; }
        /// <summary>
        /// The append flag is ignored and the file is opened with FileMode.Create, so it is
        /// overwritten, unlike Unity, which appends to an existing file when append is true.
        /// </summary>
        public DownloadHandlerFile(string path, bool append) { m_path = path; }
        internal override string saveTo { get { return m_path; } }
        protected override byte[] GetData() { throw new NotSupportedException("Raw data access is not supported"); }
        protected override string GetText() { throw new NotSupportedException("String access is not supported"); }
        internal override void Finish(HttpJob job)
        {
            m_done = true;
            if (job.error != null && removeFileOnAbort && File.Exists(m_path)) File.Delete(m_path);
        }
    }

    /// A request; the body goes to its download handler (a file with DownloadHandlerFile). No body is sent (the game only GETs).
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE";

        public string url;
        public string method = kHttpVerbGET;
        public DownloadHandler downloadHandler;
        public int timeout;
        HttpJob m_job;
        bool m_done;
        UnityWebRequestAsyncOperation m_op;

        public UnityWebRequest(string url) { this.url = url; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the same operation without starting a new job, unlike Unity,
            // which throws an InvalidOperationException when a request is sent twice.
            if (m_op != null) return m_op;
            m_op = new UnityWebRequestAsyncOperation { webRequest = this };
            m_job = new HttpJob { url = url, method = method, timeoutSeconds = timeout };
            if (downloadHandler != null) m_job.saveTo = downloadHandler.saveTo;
            m_job.onDone = () =>
            {
                m_done = true;
                if (downloadHandler != null) downloadHandler.Finish(m_job);
                m_op.Complete();
            };
            m_job.Start();
            return m_op;
        }
        public void Abort() { if (m_job != null && !m_job.finished) m_job.cancel.Cancel(); }
        public void Dispose() { if (downloadHandler != null) downloadHandler.Dispose(); }

        public bool isDone { get { return m_done; } }
        public bool isNetworkError { get { return m_done && m_job.error != null && m_job.responseCode == 0; } }
        public bool isHttpError { get { return m_done && m_job.responseCode >= 400; } }
        public string error { get { return m_done ? m_job.error : null; } }
        public long responseCode { get { return m_done ? m_job.responseCode : -1; } }
        public float downloadProgress
        {
            get { if (m_job == null) return -1f; if (m_done) return 1f; return m_job.total > 0 ? (float)Interlocked.Read(ref m_job.received) / m_job.total : 0f; }
        }
    }
}
