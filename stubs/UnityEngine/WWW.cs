// Part of the stand-in for Unity: WWW, which reads file:// and http(s) URLs for real (no asset bundles).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EngineRuntime;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public WWWForm() { }
        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
    }

    public sealed class WWW : IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly string m_Url;
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        byte[] m_Bytes;
        string m_Error;
        Texture2D m_Texture;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            m_Url = url;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) { Finish(null, "Malformed URL: " + url); return; }
            if (uri.IsFile) { ReadFile(uri.LocalPath); return; }
            if (uri.Scheme != "http" && uri.Scheme != "https") { Finish(null, "Unsupported protocol: " + uri.Scheme); return; }
            // Unity tries the network, but this stub fails at once with this error while
            // Player.Offline is set.
            if (Player.Offline) { Finish(null, "Cannot resolve destination host"); return; }
            Task.Run(() => Download(uri, form));
        }

        WWW(string url, string error) { m_Url = url; Finish(null, error); }

        /// <summary>
        /// Unity downloads and caches an asset bundle, but this stub returns a WWW that is already
        /// done with an error, and assetBundle stays null.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, "No asset bundle at " + url + ": there are no asset bundles here"); }
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url, "No asset bundle at " + url + ": there are no asset bundles here"); }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        public bool isDone { get { return m_Done; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }
        public string text { get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); } }
        public AssetBundle assetBundle { get { return null; } }

        public Texture2D texture
        {
            get
            {
                if (!m_Done || m_Bytes == null || m_Bytes.Length == 0) return null;
                // Unity decodes the downloaded image, but this stub gives a blank 8 by 8 texture
                // named after the end of the URL, whatever the bytes hold.
                if (m_Texture == null) m_Texture = new Texture2D(8, 8) { name = Path.GetFileName(m_Url) };
                return m_Texture;
            }
        }

        public void Dispose() { m_Cancel.Cancel(); }

        void ReadFile(string path)
        {
            try { Finish(File.ReadAllBytes(path), null); }
            catch (Exception ex) { Finish(null, "Couldn't open file " + path + ": " + ex.Message); }
        }

        async Task Download(Uri uri, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = form == null
                    ? await s_Http.GetAsync(uri, m_Cancel.Token)
                    : await s_Http.PostAsync(uri, new FormUrlEncodedContent(form.m_Fields), m_Cancel.Token);
                using (response)
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token);
                    Finish(body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
                }
            }
            catch (Exception ex) { Finish(null, ex is OperationCanceledException ? "Request aborted" : ex.Message); }
        }

        void Finish(byte[] data, string error)
        {
            m_Bytes = data;
            m_Error = error;
            m_Done = true;
        }
    }
}
