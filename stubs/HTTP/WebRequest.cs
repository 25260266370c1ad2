// Stand-in for the UnityHTTP library (namespace HTTP): real HTTP requests through System.Net.Http, sent off the main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP {
    /// <summary>
    /// Header names match without regard to case; a name added twice keeps both values, read
    /// back joined by ", ".
    /// </summary>
    public class Headers {
        private Dictionary<string, List<string>> _values = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public ICollection<string> Keys {
            get { return _values.Keys; }
        }

        public void Add(string name, string value) {
            List<string> values;
            if (!_values.TryGetValue(name, out values)) {
                values = new List<string>();
                _values[name] = values;
            }
            values.Add(value);
        }

        public void Set(string name, string value) {
            _values[name] = new List<string> { value };
        }

        /// <summary>Null when the header is absent.</summary>
        public string Get(string name) {
            List<string> values;
            return _values.TryGetValue(name, out values) ? string.Join(", ", values) : null;
        }
    }

    public class Response {
        public int status;
        public string Text;
        public Headers headers = new Headers();
    }

    /// <summary>
    /// One request; Send starts it on a worker thread and returns the request itself, which a
    /// coroutine can yield until isDone. A failure leaves response null and sets exception (a
    /// TimeoutException when timeout seconds pass first; 0 waits as long as the server takes).
    /// </summary>
    public class Request : CustomYieldInstruction {
        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        public string method;
        public Uri uri;
        public Headers headers = new Headers();
        public byte[] Bytes;
        public float timeout;
        public Response response;
        public Exception exception;
        private volatile bool _isDone;

        public Request(string method, string url) {
            this.method = method;
            uri = new Uri(url);
        }

        public bool isDone {
            get { return _isDone; }
        }

        public override bool keepWaiting {
            get { return !_isDone; }
        }

        public Request Send() {
            _isDone = false;
            response = null;
            exception = null;
            Task.Run(Run);
            return this;
        }

        private async Task Run() {
            using (CancellationTokenSource cancel = new CancellationTokenSource()) {
                if (timeout > 0) {
                    cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                }
                try {
                    HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), uri);
                    if (Bytes != null) {
                        message.Content = new ByteArrayContent(Bytes);
                    }
                    foreach (string name in headers.Keys) {
                        // Content headers (Content-Type, ...) only go on a request with a body.
                        if (!message.Headers.TryAddWithoutValidation(name, headers.Get(name)) && message.Content != null) {
                            message.Content.Headers.TryAddWithoutValidation(name, headers.Get(name));
                        }
                    }
                    using (HttpResponseMessage reply = await client.SendAsync(message, cancel.Token)) {
                        Response r = new Response();
                        r.status = (int)reply.StatusCode;
                        r.Text = await reply.Content.ReadAsStringAsync(cancel.Token);
                        foreach (KeyValuePair<string, IEnumerable<string>> header in reply.Headers) {
                            foreach (string value in header.Value) {
                                r.headers.Add(header.Key, value);
                            }
                        }
                        foreach (KeyValuePair<string, IEnumerable<string>> header in reply.Content.Headers) {
                            foreach (string value in header.Value) {
                                r.headers.Add(header.Key, value);
                            }
                        }
                        response = r;
                    }
                } catch (OperationCanceledException) when (cancel.IsCancellationRequested) {
                    exception = new TimeoutException("HTTP request timed out after " + timeout + " s: " + uri);
                } catch (Exception e) {
                    exception = e;
                }
            }
            _isDone = true;
        }
    }
}
