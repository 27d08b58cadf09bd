// Stand-in for Unity's UnityEngine.WWW and WWWForm: file:// urls are read from disk, http(s):// urls
// go through one shared HttpClient in the background (GET, or a url-encoded POST of the form's
// fields) so a frame never waits. As in Unity, a load is never done in the frame that started it:
// isDone turns true in a later frame (a file on the next one), and a coroutine that yields the WWW
// resumes then.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient s_http = new HttpClient(new HttpClientHandler { UseProxy = false });

        readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        readonly int _startFrame = Time.frameCount;
        volatile bool _done;
        byte[] _bytes;
        string _error;
        AssetBundle _bundle;
        bool _bundleRead;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) ReadFile(url.Substring(5));
            else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                Task.Run(() => Fetch(form?.Fields));
            else Finish(null, "Unsupported URL: " + url);
        }

        public string url { get; }
        public bool isDone => _done && Time.frameCount != _startFrame;
        public float progress => isDone ? 1f : 0f;
        /// <summary>Null on success; otherwise what went wrong (a missing file, a failed request, a non-2xx status).</summary>
        public string error => isDone ? _error : null;
        public byte[] bytes => isDone && _bytes != null ? _bytes : Array.Empty<byte>();

        public string text
        {
            get
            {
                var b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        /// <summary>The downloaded bytes read as a bundle; null if the load failed or the text is no bundle.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!isDone || _error != null) return null;
                if (!_bundleRead)
                {
                    _bundleRead = true;
                    _bundle = BundleReader.Read(url, text);
                }
                return _bundle;
            }
        }

        /// <summary>Any number of slashes may follow "file:"; a path without a drive letter is taken from the root.</summary>
        void ReadFile(string path)
        {
            path = path.TrimStart('/');
            if (!(path.Length >= 2 && path[1] == ':')) path = "/" + path;
            try { Finish(File.ReadAllBytes(path), null); }
            catch (Exception e) { Finish(null, "Couldn't open file " + path + ": " + e.Message); }
        }

        async Task Fetch(List<KeyValuePair<string, string>> fields)
        {
            try
            {
                using var response = fields == null
                    ? await s_http.GetAsync(url, _cancel.Token)
                    : await s_http.PostAsync(url, new FormUrlEncodedContent(fields), _cancel.Token);
                var body = await response.Content.ReadAsByteArrayAsync(_cancel.Token);
                Finish(body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e)
            {
                Finish(null, e.Message);
            }
        }

        void Finish(byte[] body, string error)
        {
            _bytes = body;
            _error = error;
            _done = true;
        }

        public void Dispose() => _cancel.Cancel();
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => Fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }
}
