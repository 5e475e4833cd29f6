// Stand-in for Unity's WWW and WWWForm: real HTTP on a background task, and jar:file:// reads from
// the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static int inFlight;
        volatile bool done;

        /// <summary>How many requests are still running; the tests' fast clock waits for them.</summary>
        public static int InFlight => Volatile.Read(ref inFlight);

        public string url { get; }
        public bool isDone => done;
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            headers = headers == null ? null : new Dictionary<string, string>(headers);
            Interlocked.Increment(ref inFlight);
            Task.Run(async () =>
            {
                try { await Load(postData, headers); }
                catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
                finally { Interlocked.Decrement(ref inFlight); done = true; }
            });
        }

        async Task Load(byte[] postData, Dictionary<string, string> headers)
        {
            if (url.StartsWith("jar:file://"))
            {
                // jar:file://<apk>!/<entry>: the entry is read from the app's data folder.
                var parts = url.Substring("jar:file://".Length).Split('!');
                // Unity on Android reads this entry inside the APK archive; this stub reads a
                // plain file at the APK path joined to the entry path.
                bytes = File.ReadAllBytes(parts[0] + parts[1]);
                return;
            }
            if (url.StartsWith("file://")) { bytes = File.ReadAllBytes(url.Substring("file://".Length)); return; }

            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            // A Content-Type entry is dropped here, unlike Unity, which sends it instead of the
            // form type.
            foreach (var h in headers ?? new Dictionary<string, string>()) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            using var response = await client.SendAsync(request);
            bytes = await response.Content.ReadAsByteArrayAsync();
            if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
        }

        /// <summary>
        /// Empty, unlike Unity, where disposing aborts a download still in progress.
        /// </summary>
        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int value) => AddField(fieldName, value.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
    }
}
