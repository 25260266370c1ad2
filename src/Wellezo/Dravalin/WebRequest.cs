/*
 * Sends GET, POST, PUT and DELETE requests through the HTTP library and hands the outcome to a
 * callback as a Response. Each verb method calls CreateRequest to build the request, stores it in
 * the shared request field, and starts WaitForRequest as a coroutine on the given MonoBehaviour.
 * CreateRequest adds the escaped query string and copies the headers. WaitForRequest sets the
 * timeout, waits on the send, turns the result or any exception into a Response, logs failures and
 * then calls the callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using HTTP;

namespace Wellezo.Dravalin
{
    public class WebRequest
    {
        /// <summary>
        /// Hosts each request's coroutine. Unity stops coroutines when this component's object is
        /// destroyed or deactivated, and then the callback never runs.
        /// </summary>
        private MonoBehaviour behavior;
        private string url;
        private Dictionary<string, string> parameters;
        private Dictionary<string, string> headers;
        /// <summary>
        /// Each verb method sets this field, and WaitForRequest reads it after resuming, so it
        /// holds the most recently created request.
        /// </summary>
        private HTTP.Request request;
        /// <summary>
        /// WaitForRequest copies this value onto each request before sending. This class has no way
        /// to change it after construction.
        /// </summary>
        private float timeoutSeconds = 5;

        public WebRequest(MonoBehaviour behavior, string url, Dictionary<string, string> parameters = null, Dictionary<string, string> headers = null)
        {
            this.behavior = behavior;
            this.url = url;
            this.parameters = parameters;
            this.headers = headers;
        }

        public void AddHeader(string name, string value)
        {
            // The dictionary is created on first use, so headers can be added even when the
            // constructor got none. Add throws on a duplicate name, unlike the Set used in
            // CreateRequest.
            if (headers == null)
            {
                headers = new Dictionary<string, string>();
            }

            headers.Add(name, value);
        }

        public void Get(Action<Response> onComplete)
        {
            request = CreateRequest("GET", url, parameters, headers);
            behavior.StartCoroutine(WaitForRequest(onComplete));
        }

        public void Post(Action<Response> onComplete)
        {
            request = CreateRequest("POST", url, parameters, headers);
            behavior.StartCoroutine(WaitForRequest(onComplete));
        }

        public void Post(byte[] postData, Action<Response> onComplete)
        {
            request = CreateRequest("POST", url, parameters, headers);
            request.Bytes = postData;
            behavior.StartCoroutine(WaitForRequest(onComplete));
        }

        public void Put(byte[] postData, Action<Response> onComplete)
        {
            request = CreateRequest("PUT", url, parameters, headers);
            request.Bytes = postData;
            behavior.StartCoroutine(WaitForRequest(onComplete));
        }

        public void Delete(Action<Response> onComplete)
        {
            request = CreateRequest("DELETE", url, parameters, headers);
            behavior.StartCoroutine(WaitForRequest(onComplete));
        }

        private HTTP.Request CreateRequest(string method, string url, Dictionary<string, string> parameters, Dictionary<string, string> headers)
        {
            var finalUrl = url;
            
            if (parameters != null)
            {
                // Example: url "/items" with {"page":"2","size":"10"} becomes
                // "/items?page=2&size=10", with pairs in dictionary enumeration order.
                finalUrl += "?" + QueryString(parameters);
            }

            var request = new HTTP.Request(method, finalUrl);
            
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    request.headers.Set(header.Key, header.Value);
                }
            }

            return request;
        }

        private IEnumerator WaitForRequest(Action<Response> onComplete)
        {
            // realtimeSinceStartup ignores Time.timeScale, so totalTime is in real seconds even
            // while the game is paused.
            var sentTime = Time.realtimeSinceStartup;

            request.timeout = timeoutSeconds;
            yield return request.Send();

            var response = new Response();

            // If reading the request or its response throws, the catch records that exception with
            // status 0, so onComplete still gets a Response.
            try
            {
                response.url = request.uri.OriginalString;
                response.parameters = this.parameters;
                response.totalTime = Time.realtimeSinceStartup - sentTime;

                if (request.exception != null)
                {
                    // Status 0 marks a failure with no HTTP response. It falls outside 200–206, so
                    // Successful is false.
                    response.statusCode = 0;
                    response.exception = request.exception;
                }
                else
                {
                    response.statusCode = request.response.status;
                    response.data = request.response.Text;
                    response.headers = request.response.headers;
                }
            }
            catch (Exception e)
            {
                response.statusCode = 0;
                response.exception = e;
            }

            if (!response.Successful)
            {
                // Timeouts are checked first because a timeout is also an exception and would
                // otherwise get the generic exception message.
                if (response.TimedOut)
                {
                    Debug.LogError("Web request timed out: " + response.url);
                }
                else if (response.exception != null)
                {
                    Debug.LogError("Web request exception: " + response.exception.Message);
                }
                else
                {
                    Debug.LogError("Web request request failed: statusCode: " + response.statusCode + " data: " + response.data);
                }
            }

            // The callback runs after logging, whether or not the request succeeded. Callers tell
            // the cases apart with Successful, exception and statusCode.
            onComplete(response);

            if (!request.isDone)
            {
                yield return request;
            }

            onComplete = null;
        }

        private string QueryString(Dictionary<string, string> parameters)
        {
            string query = string.Empty;

            if ((parameters != null) && (parameters.Count > 0))
            {
                foreach (var param in parameters)
                {
                    var key = param.Key;
                    // Only values are escaped; keys are appended as given.
                    var value = WWW.EscapeURL(param.Value);

                    // The separator goes before every pair but the first, so {"a":"1","b":"2"}
                    // yields "a=1&b=2" with no trailing "&".
                    if (query.Length > 0)
                    {
                        query += "&";
                    }

                    query = query + key + "=" + value;
                }
            }

            return query;
        }

        public class Response
        {
            public string url;
            public Dictionary<string, string> parameters;
            public Headers headers;
            public string data;
            public int statusCode;
            public Exception exception;
            public float totalTime;

            public bool Successful
            {
                get 
                {
                    // Only 200 through 206 inclusive count, so 204 succeeds while 301 or 404 fail.
                    return (statusCode >= 200 && statusCode <= 206);
                }
            }

            public bool TimedOut
            {
                get
                {
                    // An error status with no stored exception is not a timeout.
                    return exception is System.TimeoutException;
                }
            }
        }   
    }
}
