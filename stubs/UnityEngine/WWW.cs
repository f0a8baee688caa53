// Plain stand-in for the Unity engine: WWW and WWWForm doing real HTTP (System.Net.Http) in the background.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    }

    // GET, or POST form-urlencoded with a form. Engine.Redirects rewrites URL prefixes; a request gives up after
    // Engine.WWWTimeout seconds; failures end up in `error` (HTTP errors as "404 Not Found"), never thrown.
    // With Engine.SyncWWW the engine waits, before each frame, for the requests made in the frames before.
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        internal static readonly List<WWW> pending = new List<WWW>();
        readonly Task task;
        readonly CancellationTokenSource cts;
        byte[] data;
        string err;
        Texture2D tex;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            string target = Engine.Redirect(url);
            cts = new CancellationTokenSource(TimeSpan.FromSeconds(Engine.WWWTimeout));
            task = Task.Run(async () =>
            {
                try
                {
                    using var resp = form == null ? await http.GetAsync(target, cts.Token)
                        : await http.PostAsync(target, new FormUrlEncodedContent(form.fields), cts.Token);
                    data = await resp.Content.ReadAsByteArrayAsync(cts.Token);
                    if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
                catch (OperationCanceledException) { err = "Request timeout"; }
                catch (Exception e) { err = e.Message; }
            });
            if (Engine.SyncWWW) pending.Add(this);
        }

        public bool isDone => task.IsCompleted;
        public string error => isDone ? err : null;
        public byte[] bytes => isDone ? data ?? new byte[0] : null;
        public string text => isDone && data != null ? Encoding.UTF8.GetString(data) : "";
        public Texture2D texture => isDone ? tex ??= Texture2D.FromImageBytes(data) : null;
        public void Dispose() { if (!isDone) cts.Cancel(); }

        internal static void WaitAll()
        {
            foreach (var w in pending) w.task.Wait(TimeSpan.FromSeconds(Engine.WWWTimeout + 1));
            pending.Clear();
        }
    }
}
