/*
 * Holds one web request's outcome: URL, query parameters, response headers, body text, status, any
 * exception and elapsed seconds. A status from 200 through 206 counts as success, and a
 * TimeoutException marks a timeout.
 */
using System;
using System.Collections.Generic;

namespace Wellezo.Dravalin
{
    public class WebResponse
    {
        public string url;
        public Dictionary<string, string> parameters;
        public HTTP.Headers headers;
        public string data;
        public int statusCode;
        public Exception exception;
        public float totalTime;

        public bool Successful
        {
            get 
            {
                return (statusCode >= 200 && statusCode <= 206);
            }
        }

        public bool TimedOut
        {
            get
            {
                return exception is System.TimeoutException;
            }
        }
    }
}
