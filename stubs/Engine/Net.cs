// Stands in for the Unity engine: WWW/WWWForm over real HTTP, AssetBundle, TouchScreenKeyboard, GUI (inert).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", m_fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); } }
    }

    public partial class WWW : IDisposable
    {
        static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        byte[] m_bytes = new byte[0];
        string m_error;
        volatile bool m_done;
        public string url { get; private set; }
        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            HttpRequestMessage req;
            try
            {
                req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    string ct; if (headers == null || !headers.TryGetValue("Content-Type", out ct)) ct = "application/x-www-form-urlencoded";
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
                }
                if (headers != null) foreach (var h in headers.Where(h => h.Key != "Content-Type")) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            catch (Exception e) { m_error = e.Message; m_done = true; return; }
            Task.Run(async () =>
            {
                try
                {
                    using (var resp = await s_http.SendAsync(req))
                    {
                        m_bytes = await resp.Content.ReadAsByteArrayAsync();
                        if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
                catch (Exception e) { m_error = e.InnerException?.Message ?? e.Message; }
                finally { m_done = true; }
            });
        }
        public bool isDone { get { return m_done; } }
        /// <summary>
        /// Jumps from 0 to 1 on completion, unlike Unity, which reports the fraction downloaded
        /// while the request runs.
        /// </summary>
        public float progress { get { return m_done ? 1f : 0f; } }
        public string error { get { return m_done ? m_error : null; } }
        public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
        public string text { get { return m_done ? Encoding.UTF8.GetString(m_bytes) : ""; } }
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        /// <summary>
        /// Gives a fresh, empty bundle named after the URL on each read and never reads the
        /// downloaded bytes, unlike Unity, which builds the bundle from the data.
        /// </summary>
        public AssetBundle assetBundle { get { return m_done && m_error == null ? new AssetBundle { name = url } : null; } }
        /// <summary>
        /// Does nothing, so a running request goes on, unlike Unity, where Dispose aborts the
        /// request and frees its data.
        /// </summary>
        public void Dispose() { }
        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            foreach (var b in e.GetBytes(s))
            {
                char c = (char)b;
                if (c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c >= '0' && c <= '9' || "-_.*".IndexOf(c) >= 0) sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(((int)b).ToString("x2"));
            }
            return sb.ToString();
        }
        public static WWW LoadFromCacheOrDownload(string url, int version) { var w = new WWW(url); Caching.s_downloads.Add(Tuple.Create(url, version, w)); return w; }
    }

    // Bundled art is missing: assets load as blank placeholders named after the asset.
    public partial class AssetBundle : Object
    {
        public Object LoadAsset(string name, Type type) { return Resources.Placeholder(type == typeof(Object) ? typeof(TextAsset) : type, name); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public enum TouchScreenKeyboardType { Default, NumberPad = 4 }
    public partial class TouchScreenKeyboard
    {
        public static bool hideInput { get; set; }
        public string text { get; set; }
        public bool active { get; set; }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { return Open(text, keyboardType, true, false, false, false, ""); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder) { return new TouchScreenKeyboard { text = text ?? "", active = true }; }
    }
    public enum TextAnchor { LowerLeft = 6, LowerRight = 8 }
    public static partial class GUI
    {
        public static void Label(Rect position, string text) { }
        public static bool Button(Rect position, string text) { return false; }
    }
}
