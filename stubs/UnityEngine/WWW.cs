// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm, real HTTP requests through System.Net.Http off the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
    /// <summary>
    /// A GET, or a POST when there is post data. A coroutine can yield it until it is done. As in
    /// Unity, error is null on success, "404 Not Found" and the like for an HTTP status of 400 or
    /// more, and a message for a network failure; responseHeaders keys are upper case and "STATUS"
    /// holds the status line.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable {
        static readonly HttpClient _client = new HttpClient();

        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private volatile bool _isDone;
        private string _error;
        private byte[] _bytes = new byte[0];
        private Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
            this.url = url;
            Task.Run(() => Send(postData, headers));
        }

        public string url { get; private set; }
        public bool isDone { get { return _isDone; } }
        public string error { get { return _isDone ? _error : null; } }
        public string text { get { return _isDone ? Encoding.UTF8.GetString(_bytes) : ""; } }
        public Dictionary<string, string> responseHeaders { get { return _isDone ? _responseHeaders : new Dictionary<string, string>(); } }
        public override bool keepWaiting { get { return !_isDone; } }

        /// <summary>Aborts the request if it is still running.</summary>
        public void Dispose() {
            _cancel.Cancel();
        }

        async Task Send(byte[] postData, Dictionary<string, string> headers) {
            Uri uri = null;
            try {
                uri = new Uri(url);
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
                if (postData != null) {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null) {
                    foreach (KeyValuePair<string, string> header in headers) {
                        // Content-Type and the other content headers belong to the body.
                        if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null) {
                            request.Content.Headers.Remove(header.Key);
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                }
                using (HttpResponseMessage response = await _client.SendAsync(request, _cancel.Token)) {
                    _bytes = await response.Content.ReadAsByteArrayAsync(_cancel.Token);
                    int status = (int)response.StatusCode;
                    _responseHeaders["STATUS"] = "HTTP/" + response.Version + " " + status + " " + response.ReasonPhrase;
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers.Concat(response.Content.Headers)) {
                        _responseHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                    }
                    if (status >= 400) {
                        _error = status + " " + response.ReasonPhrase;
                    }
                }
            } catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.NameResolutionError) {
                _error = "Could not resolve host: " + uri.Host;
            } catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.ConnectionError) {
                _error = "Failed to connect to " + uri.Host + " port " + uri.Port + ": " + (e.InnerException ?? e).Message;
            } catch (Exception e) {
                _error = e.Message;
            }
            _isDone = true;
        }

        /// <summary>
        /// Unity's URL encoding: a space becomes "+", and control, non-ASCII and reserved characters
        /// become %xx with lower-case hex, e.g. "a b&amp;c/d" -> "a+b%26c%2fd".
        /// </summary>
        public static string EscapeURL(string s) {
            const string reserved = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
            StringBuilder result = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s)) {
                if (b == ' ') {
                    result.Append('+');
                } else if (b < 32 || b > 126 || reserved.IndexOf((char)b) >= 0) {
                    result.Append('%').Append(b.ToString("x2"));
                } else {
                    result.Append((char)b);
                }
            }
            return result.ToString();
        }
    }

    /// <summary>
    /// URL-encoded form fields. headers is read-only, as the engine documents it: each read builds a
    /// new dictionary with the form's Content-Type.
    /// </summary>
    public class WWWForm {
        private readonly List<string> _fields = new List<string>();

        public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }

        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", _fields)); } }

        public void AddField(string fieldName, string value) {
            _fields.Add(WWW.EscapeURL(fieldName) + "=" + WWW.EscapeURL(value));
        }
    }
}
