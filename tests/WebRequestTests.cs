/*
 * Exercises the two HTTP clients, WebRequest and WWWRequest, against a LocalServer on this
 * machine. Each request runs in coroutines on a throwaway MonoBehaviour, and the test advances
 * game frames until the request's callback fires. The echo server reflects the method, path and
 * query, the X-Test and override headers, the content type and the body, so one string shows what
 * a client actually sent. Other tests cover HTTP errors, refused and unresolvable hosts, timeouts,
 * and which error messages WWWRequest retries, counted from its log on standard error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Wellezo.Dravalin;
using Xunit;

public class WebRequestTests {
    /// <summary>
    /// Every POST and PUT sends the same JSON bytes, so the echoed body can be checked.
    /// </summary>
    static readonly byte[] body = Encoding.UTF8.GetBytes("{\"k\":1}");

    /// <summary>A fresh engine and a live object whose coroutines run the requests.</summary>
    static MonoBehaviour Runner() {
        // Clearing the host first gives each test a fresh engine, which the clock checks below
        // rely on.
        Host.Reset();
        return new GameObject("Requests").AddComponent<MonoBehaviour>();
    }

    /// <summary>Answers 201 with an X-Reply header and a body echoing what came in.</summary>
    static LocalServer EchoServer() {
        return new LocalServer((request, response) => {
            // The whole body is read before answering so it can be echoed; with no body, sent
            // stays empty, which accounts for the trailing spaces in the expected strings.
            string sent = new StreamReader(request.InputStream).ReadToEnd();
            response.AddHeader("X-Reply", "yes");
            // Absent headers concatenate as empty text, which is why missing fields show up as
            // double spaces.
            LocalServer.Write(response, 201, request.HttpMethod + " " + request.Url.PathAndQuery + " " + request.Headers["X-Test"]
                + " " + request.Headers["X-HTTP-Method-Override"] + " " + request.ContentType + " " + sent);
        });
    }

    /// <summary>
    /// Calls send with a callback that stores the result, then steps frames until the result is set
    /// or maxFrames pass, in which case it returns null.
    /// </summary>
    static T Wait<T>(Action<Action<T>> send, int maxFrames = 1500) where T : class {
        T result = null;
        send(r => result = r);
        TestGame.RunUntil(() => result != null, maxFrames);
        return result;
    }

    static Dictionary<string, string> Parameters() {
        // The space in the value comes back as a plus in the echoed query, so the parameters are
        // form-encoded.
        return new Dictionary<string, string> { { "a", "x y" } };
    }

    /// <summary>
    /// WebRequest puts the parameters in the query for every method, and only POST and PUT carry
    /// the body and its Content-Type.
    /// </summary>
    [Theory]
    [InlineData("GET", "GET /q?a=x+y 1   ")]
    [InlineData("POST", "POST /q?a=x+y 1  application/json {\"k\":1}")]
    [InlineData("PUT", "PUT /q?a=x+y 1  application/json {\"k\":1}")]
    [InlineData("DELETE", "DELETE /q?a=x+y 1   ")]
    public void WebRequestSendsEachMethodAndReportsTheAnswer(string method, string echoed) {
        MonoBehaviour runner = Runner();
        using (LocalServer server = EchoServer()) {
            WebRequest request = new WebRequest(runner, server.url + "q", Parameters(), new Dictionary<string, string> { { "X-Test", "1" } });
            request.AddHeader("Content-Type", "application/json");
            WebRequest.Response response = Wait<WebRequest.Response>(done => {
                if (method == "GET") { request.Get(done); }
                if (method == "POST") { request.Post(body, done); }
                if (method == "PUT") { request.Put(body, done); }
                if (method == "DELETE") { request.Delete(done); }
            });

            Assert.True(response.Successful);
            Assert.Equal(201, response.statusCode);
            Assert.Equal(echoed, response.data);
            Assert.Equal("yes", response.headers.Get("X-Reply"));
            // The reported URL includes the encoded query that the request appended.
            Assert.Equal(server.url + "q?a=x+y", response.url);
            Assert.InRange(response.totalTime, 0.0001f, 5f);
        }
    }

    /// <summary>WWW sends only GET and POST: PUT and DELETE go as POSTs naming the method in the override header.</summary>
    [Theory]
    [InlineData("GET", "GET /q?a=x+y 1   ")]
    [InlineData("FORM", "POST /q 1  application/x-www-form-urlencoded a=x+y")]
    [InlineData("POST", "POST /q?a=x+y 1  application/x-www-form-urlencoded {\"k\":1}")]
    [InlineData("PUT", "POST /q?a=x+y 1 PUT application/x-www-form-urlencoded {\"k\":1}")]
    [InlineData("DELETE", "POST /q?a=x+y 1 DELETE application/x-www-form-urlencoded {}")]
    public void WWWRequestSendsEachMethodAndReportsTheAnswer(string method, string echoed) {
        // Unlike WebRequest, a form POST without a body sends the parameters as the body instead
        // of the query, every request carries a form content type, and DELETE sends an empty JSON
        // object.
        MonoBehaviour runner = Runner();
        using (LocalServer server = EchoServer()) {
            WWWRequest request = new WWWRequest(runner, server.url + "q", Parameters());
            request.AddHeader("X-Test", "1");
            WebResponse response = Wait<WebResponse>(done => {
                if (method == "GET") { request.Get(done); }
                if (method == "FORM") { request.Post(done); }
                if (method == "POST") { request.Post(body, done); }
                if (method == "PUT") { request.Put(body, done); }
                if (method == "DELETE") { request.Delete(done); }
            });

            // The server answers 201, but WWWRequest reports 200.
            Assert.Equal(200, response.statusCode);
            Assert.Equal(echoed, response.data);
            Assert.Equal("yes", response.headers.Get("X-Reply"));
            // Only the prefix is checked, since the form POST leaves the query off the URL.
            Assert.StartsWith(server.url + "q", response.url);
            Assert.True(response.totalTime > 0f);
        }
    }

    /// <summary>An HTTP error and a refused connection are reported; WWWRequest retries neither.</summary>
    [Fact]
    public void FailuresAreReportedAndNotRetried() {
        MonoBehaviour runner = Runner();
        using (LocalServer server = LocalServer.Answering(404, "missing")) {
            // WebRequest marks a 404 as unsuccessful but keeps its status and body.
            WebRequest.Response web = Wait<WebRequest.Response>(done => new WebRequest(runner, server.url).Get(done));
            Assert.False(web.Successful);
            Assert.Equal(404, web.statusCode);
            Assert.Equal("missing", web.data);

            WebResponse www = null;
            // WWWRequest turns the same 404 into an exception with status 0 and does not retry it;
            // the server's count of 2 is one request from each client.
            Assert.Equal(0, Retries(() => www = Wait<WebResponse>(done => new WWWRequest(runner, server.url).Get(done))));
            Assert.Equal(0, www.statusCode);
            Assert.Equal("404 Not Found", www.exception.Message);
            Assert.Equal(2, server.requests.Count);
        }

        // The test treats this port as closed, so the connection is refused: neither client
        // reports a timeout and WWWRequest does not retry.
        string closed = "http://127.0.0.1:9/";
        WebRequest.Response refused = Wait<WebRequest.Response>(done => new WebRequest(runner, closed).Get(done));
        Assert.Equal(0, refused.statusCode);
        Assert.NotNull(refused.exception);
        Assert.False(refused.TimedOut);
        WebResponse wwwRefused = null;
        Assert.Equal(0, Retries(() => wwwRefused = Wait<WebResponse>(done => new WWWRequest(runner, closed).Get(done))));
        Assert.Equal(0, wwwRefused.statusCode);
        Assert.False(wwwRefused.TimedOut);
    }

    /// <summary>A host that does not resolve is a network error: three retries a second apart, then the error.</summary>
    [Fact]
    public void WWWRequestRetriesANetworkErrorThreeTimes() {
        MonoBehaviour runner = Runner();
        WebResponse response = null;
        // A .invalid name never resolves; the larger frame budget leaves room for three retries a
        // second apart.
        int retries = Retries(() => response = Wait<WebResponse>(done => new WWWRequest(runner, "http://nohost.invalid/").Get(done), 5000));

        Assert.Equal(3, retries);
        Assert.StartsWith("Could not resolve host:", response.exception.Message);
        // Three one-second waits before the final attempt put the clock past 3 s.
        Assert.True(Time.time >= 3f);
    }

    /// <summary>
    /// Matching is case-sensitive and limited to the listed messages, so a lower-case variant, an
    /// HTTP status and a refused connection are not retried.
    /// </summary>
    [Theory]
    [InlineData("No internet connection found.", true)]
    [InlineData("Could not resolve host: example.com", true)]
    [InlineData("java.net.UnknownHostException: example.com", true)]
    [InlineData("javax.net.ssl.SSLHandshakeException: bad cert", true)]
    [InlineData("The network connection was lost.", true)]
    [InlineData("no internet connection found.", false)]
    [InlineData("404 Not Found", false)]
    [InlineData("Failed to connect to 127.0.0.1 port 9: Connection refused", false)]
    public void OnlyTheListedNetworkErrorsAreRetryable(string error, bool retryable) {
        Assert.Equal(retryable, WWWRequest.IsRetryableLowLevelNetworkError(error));
    }

    /// <summary>A server that never answers: WebRequest gives up after 5 s, WWWRequest after 15 s.</summary>
    [Fact]
    public void RequestsTimeOutWhenTheServerDoesNotAnswer() {
        MonoBehaviour runner = Runner();
        // The handler blocks on this event, so the server never answers until the test releases it
        // after both clients give up.
        ManualResetEventSlim release = new ManualResetEventSlim();
        using (LocalServer server = new LocalServer((request, response) => release.Wait())) {
            WebRequest.Response web = null;
            WebResponse www = null;
            new WebRequest(runner, server.url).Get(r => web = r);
            new WWWRequest(runner, server.url).Get(r => www = r);
            // Both requests run at once, and the large frame budget covers the 15-second
            // WWWRequest limit.
            TestGame.RunUntil(() => web != null && www != null, 100000);
            // Releasing lets the blocked handlers return before the server is disposed.
            release.Set();

            Assert.True(web.TimedOut);
            Assert.Equal(0, web.statusCode);
            Assert.InRange(web.totalTime, 4.9f, 6f);
            Assert.True(www.TimedOut);
            Assert.Equal(0, www.statusCode);
            Assert.InRange(www.totalTime, 14.9f, 16f);
        }
    }

    /// <summary>The number of retries WWWRequest logs while run runs.</summary>
    static int Retries(Action run) {
        // Standard error is swapped for a synchronized writer, so lines from any thread land
        // whole, and it is always restored in finally.
        TextWriter original = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(TextWriter.Synchronized(log));
        try {
            run();
        } finally {
            Console.SetError(original);
        }
        // Counts the retry lines; 0 means the failure was reported on the first attempt.
        return Regex.Matches(log.ToString(), "Retrying request").Count;
    }
}
