// Stand-in for UnityEngine (Unity 4 engine API): WWW (a real HTTP request on a background task) and WWWForm.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine {
    public sealed class WWWForm {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
    }

    // GET, or POST of the form's fields (application/x-www-form-urlencoded), started at once.
    public sealed class WWW : IDisposable {
        /// <summary>
        /// Requests here give up after 30 seconds, and the error is the HttpClient timeout message.
        /// Unity's WWW has no such limit.
        /// </summary>
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        volatile bool done;
        string _error, _text = "";

        public WWW(string url, WWWForm form) {
            HttpRequestMessage req;
            try {
                req = form == null ? new HttpRequestMessage(HttpMethod.Get, url)
                                   : new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.fields) };
            } catch (Exception e) { _error = e.Message; done = true; return; }
            System.Threading.Tasks.Task.Run(async () => {
                try {
                    using (HttpResponseMessage resp = await http.SendAsync(req, cts.Token)) {
                        byte[] body = await resp.Content.ReadAsByteArrayAsync();
                        _text = Encoding.UTF8.GetString(body);
                        if (!resp.IsSuccessStatusCode) _error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                } catch (Exception e) {
                    _error = e is OperationCanceledException && cts.IsCancellationRequested ? "Request aborted" : e.Message;
                } finally {
                    done = true;
                }
            });
        }

        public bool isDone { get { return done; } }
        public string error { get { return done ? _error : null; } }
        public string text { get { return done ? _text : ""; } }
        public void Dispose() { if (!done) cts.Cancel(); }
    }
}
