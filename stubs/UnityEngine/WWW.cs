// Stand-in for the Unity engine (UnityEngine.WWW): a real HTTP GET/POST (System.Net.Http) or file:// read on a
// background task. isDone flips when it has finished, so a coroutine yielding it (or polling isDone) resumes on a later
// frame; EngineLoop waits for requests in flight at the start of a frame (EngineLoop.NetworkWaitMilliseconds). Host
// names are rewritten by WebHostMap. responseHeaders has the "STATUS" line ("HTTP/1.1 200 OK"); error is null on 2xx.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
    /// <summary>
    /// Each instance starts its request on a thread-pool task in the constructor. Run fills
    /// m_Bytes, m_ResponseHeaders and m_Error, and sets the volatile m_Done last in its finally
    /// block. The result getters give empty or default values until m_Done is true, so results are
    /// only read after the task has finished. Dispose cancels the token, which Run reports as an
    /// aborted request.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = true, UseCookies = false })
        {
            Timeout = TimeSpan.FromSeconds(100)
        };

        readonly string m_Url;
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        string m_Text;
        Texture2D m_Texture;
        bool m_Disposed;

        /// <summary>Every URL requested (after mapping), in order; for tests.</summary>
        public static readonly List<string> RequestLog = new List<string>();

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            Dictionary<string, string> h = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
            Task t = Task.Run(() => Run(url, postData, h));
            EngineLoop.RegisterPending(t);
        }

        /// <summary>
        /// Version, hash and crc are ignored and nothing is cached, so each call makes a fresh
        /// download, unlike Unity, which reuses a cached copy for a matching version or hash.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc) { return new WWW(url); }

        async Task Run(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                string mapped = WebHostMap.Map(url);
                lock (RequestLog) RequestLog.Add(mapped);
                Uri uri;
                if (!Uri.TryCreate(mapped, UriKind.Absolute, out uri))
                {
                    if (File.Exists(mapped)) { m_Bytes = await File.ReadAllBytesAsync(mapped, m_Cancel.Token); return; }
                    m_Error = "Malformed URL";
                    return;
                }
                if (uri.IsFile)
                {
                    string path = uri.LocalPath;
                    if (File.Exists(path)) m_Bytes = await File.ReadAllBytesAsync(path, m_Cancel.Token);
                    else m_Error = "Couldn't open file " + path;
                    return;
                }
                if (!WebHostMap.Allowed(mapped))
                {
                    m_Error = "Cannot resolve destination host";
                    return;
                }
                using (HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri))
                {
                    if (postData != null)
                    {
                        req.Content = new ByteArrayContent(postData);
                        if (!headers.Keys.Any(k => k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
                            req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    }
                    foreach (var kv in headers)
                    {
                        if (kv.Key == null) continue;
                        if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && req.Content != null)
                        {
                            req.Content.Headers.Remove(kv.Key);
                            req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                        }
                    }
                    using (HttpResponseMessage resp = await s_Client.SendAsync(req, m_Cancel.Token))
                    {
                        Dictionary<string, string> rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        rh["STATUS"] = "HTTP/" + resp.Version.Major + "." + resp.Version.Minor + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                        foreach (var p in resp.Headers) rh[p.Key] = string.Join(", ", p.Value);
                        foreach (var p in resp.Content.Headers) rh[p.Key] = string.Join(", ", p.Value);
                        m_Bytes = await resp.Content.ReadAsByteArrayAsync(m_Cancel.Token);
                        m_ResponseHeaders = rh;
                        int code = (int)resp.StatusCode;
                        if (code < 200 || code > 299) m_Error = code + " " + resp.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                m_Error = m_Disposed ? "Request aborted" : "Request timeout";
            }
            catch (HttpRequestException e)
            {
                m_Error = "Cannot connect to destination host" + (e.Message != null ? " (" + e.Message + ")" : "");
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            finally
            {
                m_Done = true;
            }
        }

        public override bool keepWaiting { get { return !m_Done; } }
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Progress reads 0 until the request finishes and then 1, with no values in between,
        /// unlike Unity, which reports partial download progress.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public float uploadProgress { get { return m_Done ? 1f : 0f; } }
        public int bytesDownloaded { get { return m_Done ? m_Bytes.Length : 0; } }
        public int size { get { return m_Done ? m_Bytes.Length : 0; } }
        public string url { get { return m_Url; } }
        public ThreadPriority threadPriority { get; set; }

        public string error { get { return m_Done ? m_Error : null; } }
        public Dictionary<string, string> responseHeaders
        {
            get { return m_Done ? m_ResponseHeaders : new Dictionary<string, string>(); }
        }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public string text
        {
            get
            {
                if (!m_Done) return "";
                if (m_Text == null)
                {
                    byte[] b = m_Bytes;
                    int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                    m_Text = Encoding.UTF8.GetString(b, start, b.Length - start);
                }
                return m_Text;
            }
        }

        /// <summary>A texture with the downloaded image's size (blank pixels: no decoder is rebuilt).</summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D(2, 2);
                    if (m_Done) m_Texture.LoadImage(m_Bytes);
                }
                return m_Texture;
            }
        }
        public Texture2D textureNonReadable { get { return texture; } }
        public void LoadImageIntoTexture(Texture2D tex) { if (tex != null && m_Done) tex.LoadImage(m_Bytes); }

        /// <summary>Asset bundles are not rebuilt: null (logged), unless the file is a blank placeholder for missing art
        /// in the prefab format, which is then the bundle's main asset.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                AssetBundle bundle = m_Done && m_Error == null ? AssetBundle.FromPrefabFile(m_Bytes, Path.GetFileName(m_Url)) : null;
                if (bundle == null) Debug.LogWarning("WWW.assetBundle: asset bundles are not available in this engine stand-in (" + m_Url + ")");
                return bundle;
            }
        }

        public AudioClip GetAudioClip() { return GetAudioClip(true, false); }
        public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
        /// <summary>
        /// Only the name is set, taken from the URL's file name. The flags and audio type are
        /// ignored and no audio is decoded from the download, unlike Unity, which builds the clip
        /// from the downloaded data.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream) { return new AudioClip { m_Name = Path.GetFileNameWithoutExtension(m_Url ?? "") }; }
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) { return GetAudioClip(threeD, stream); }
        public AudioClip GetAudioClipCompressed() { return GetAudioClip(); }
        public AudioClip audioClip { get { return GetAudioClip(); } }

        public void Dispose()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            if (!m_Done) m_Cancel.Cancel();
        }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e) { return s == null ? null : HttpUtility.UrlEncode(s, e); }
        public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
        public static string UnEscapeURL(string s, Encoding e) { return s == null ? null : HttpUtility.UrlDecode(s, e); }
    }

    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
}
