/*
 * Wraps Unity's WWW so a caller can send one GET, form POST or raw-body POST and receive a
 * WebResponse in a callback; PUT and DELETE go out as a POST with an X-HTTP-Method-Override
 * header. Each send method checks requestInProgress, keeps the URL, body and form in fields,
 * builds the WWW in CreateRequest, and starts WaitForRequest as a coroutine on the given
 * MonoBehaviour. That coroutine polls each frame until the request is done or timed out, and
 * rebuilds the request from the kept fields on listed network errors. It then fills a WebResponse,
 * calls the callback, and clears the in-flight flag once the WWW has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HTTP;
using Wellezo.Script;

namespace Wellezo.Dravalin
{
	public class WWWRequest : OurIWebRequest
	{
		/// <summary>
		/// Host whose StartCoroutine runs WaitForRequest.
		/// </summary>
		private		MonoBehaviour								behavior;
		
		private 	string 										url;
		private 	Dictionary<string,string> 					parameters;
		
		private 	Dictionary<string,string> 					headers;
		
		/// <summary>
		/// Set when a send starts and cleared only at the end of WaitForRequest, after the WWW has
		/// finished, so it can stay true after a timeout has already been reported.
		/// </summary>
		private 	bool 										requestInProgress;
		
		/// <summary>
		/// One deadline covers the whole exchange, including retries and their delays.
		/// </summary>
		private	 	float										timeoutSeconds = 15.0f;
		
		/// <summary>
		/// Up to three retries, so at most four attempts, with retryDelay seconds before each
		/// retry.
		/// </summary>
		private		int											maxRetries			= 3;
		private		float										retryDelay			= 1.0f;
		
		/// <summary>
		/// The last URL, body and form are kept so CreateRequest can rebuild the same WWW on each
		/// retry.
		/// </summary>
		string 													internalUrl;
		byte[]													internalData;
		WWWForm													internalForm;
		WWW 													request;

		public bool RequestInProgress {
			get { return requestInProgress; }
		}
		
		public WWWRequest(MonoBehaviour behavior, string url, Dictionary<string, string> parameters=null, Dictionary<string, string> headers=null) {
			this.behavior	= behavior;
			this.url 		= url;
			this.parameters	= parameters;
			this.headers 	= headers;
		}
		
		/// <summary>
		/// Only allowed before sending. Dictionary.Add throws ArgumentException if the name is
		/// already present, and that includes a second Put or Delete on the same instance.
		/// </summary>
		public void AddHeader(string name, string value) {
			
			if (this.requestInProgress == true) {
				throw new Exception("Unable to modify a request that is in flight");
			}
			
			if (null == this.headers) {
				this.headers	= new Dictionary<string, string>();
			}
			
			this.headers.Add(name, value);
		}

		public void Get(Action<WebResponse> onComplete) {
			
			if (this.requestInProgress == true) {
				throw new Exception("Request has already been sent");
			}
			
			// The '?' is added even with no parameters, in which case the URL ends in '?'.
			string 	url 		= this.url + "?" + QueryString();			
			
			this.InternalStartRequest(url, null, onComplete);
		}
		
		public void Post(Action<WebResponse> onComplete) {
			
			if (this.requestInProgress == true) {
				throw new Exception("Request has already been sent");
			}

			// Parameters become form fields sent as the body; with none, the bare URL goes out
			// with no body.
			if (this.parameters != null && this.parameters.Count > 0) {
				WWWForm form = new WWWForm();

				foreach (KeyValuePair<string, string> entry in this.parameters) {
					
					form.AddField(entry.Key, entry.Value);
				}

				// form.headers hands out a new copy on each read, so the form's headers and these
				// go into one copy, which becomes this.headers; CreateRequest sends it with the form.
				Dictionary<string, string> formHeaders = form.headers;
				if (this.headers != null) {
					
					foreach (KeyValuePair<string, string> entry in this.headers) {
						
						formHeaders[entry.Key] = entry.Value;
					}
				}
				this.headers = formHeaders;

				this.InternalStartRequest(this.url, null, form, onComplete);

			} else {
				this.InternalStartRequest(this.url, null, onComplete);
			}
		}
		
		public void Post(byte[] postData, Action<WebResponse> onComplete) {

			if (this.requestInProgress == true) {
				throw new Exception("Request is already in flight");
			}
			
			string 	url	= this.url;
			
			// Parameters go into the query string here because postData is the body; with none,
			// the URL is unchanged.
			if (this.parameters != null && this.parameters.Count > 0) {
				url 	= this.url + "?" + QueryString();
			}
			
			this.InternalStartRequest(url, postData, onComplete);
		}

		public void Put(byte[] postData, Action<WebResponse> onComplete) {

			if (this.requestInProgress == true) {
				throw new Exception("Request is already in flight");
			}

			// Sent as a POST that carries the override header; the header stays in this.headers
			// after the call.
			this.AddHeader("X-HTTP-Method-Override", "PUT");
			Post(postData, onComplete);
		}

		public void Delete(Action<WebResponse> onComplete) {

			
			if (this.requestInProgress == true) {
				throw new Exception("Request is already in flight");
			}
			
			System.Text.UTF8Encoding  encoding 	= new System.Text.UTF8Encoding();
			// A two-byte "{}" body makes the WWW go out as a POST alongside the DELETE override
			// header.
			byte[] 					postData 	= encoding.GetBytes(@"{}");
			
			this.AddHeader("X-HTTP-Method-Override", "DELETE");
			this.Post(postData, onComplete);
		}
		
		// Convenience function for starting web request
		private void InternalStartRequest(string url, byte[] data, Action<WebResponse> onComplete) {
			this.InternalStartRequest(url, data, null, onComplete);
		}
		
		private void InternalStartRequest(string url, byte[] data, WWWForm form, Action<WebResponse> onComplete) {
			
			// The flag is set before the WWW is built, so AddHeader and the send methods refuse
			// changes from here on.
			this.requestInProgress 	= true;
			this.internalUrl 		= url;
			this.internalData 		= data;
			this.internalForm		= form;

			CreateRequest();
			
			behavior.StartCoroutine(WaitForRequest(onComplete));
		}
		
		private void CreateRequest() {
			// A form takes precedence and its encoded data becomes the body; headers come from
			// this.headers, which Post has already merged with the form's headers.
			if(this.internalForm != null) {
				request = new WWW(this.internalUrl, this.internalForm.data, this.headers);
			} else {
				request = new WWW(this.internalUrl, this.internalData, this.headers);
			}
		}
		
		private IEnumerator WaitForRequest(Action<WebResponse> onComplete) {
			
			// realtimeSinceStartup is used so that the deadline and totalTime are in real seconds,
			// unaffected by Time.timeScale.
			float sentTime	= Time.realtimeSinceStartup;
			// The deadline is fixed here and retries do not extend it. With 15 s and a 1 s
			// retryDelay, a request that keeps failing fast gets up to four attempts, or fewer if
			// the deadline passes first.
			float timeout	= Time.realtimeSinceStartup + this.timeoutSeconds;
			
			int retry		= 0;
			
			// Wait for the request to timeout or complete
			while (true) {
				
				// Check time out
				if (Time.realtimeSinceStartup > timeout) {
					break;
				}
				
				// Check if complete
				if (this.request.isDone == true) {
					
					// Only non-empty errors that IsRetryableLowLevelNetworkError recognizes are
					// retried, and only while retry is below maxRetries; any other finished
					// request, failed or not, ends the loop.
					if(string.IsNullOrEmpty(request.error) == false
					   && WWWRequest.IsRetryableLowLevelNetworkError(request.error) && retry < maxRetries) {
						 
						retry++;
						Debug.LogWarning("Retrying request due to error: " + request.error);
						// The failed WWW is disposed before the wait, and CreateRequest then
						// builds a fresh one from the kept URL, body, form and headers.
						request.Dispose();
						request = null;
						yield return new WaitForSeconds(this.retryDelay);
						
						CreateRequest();
					} else {
						break;
					}
				}
				
				// Yielding null polls once per frame.
				yield return null;
			}
			
			WebResponse response 	= new WebResponse();
			
			// Any exception while reading the finished request is stored on the response instead
			// of escaping the coroutine, so onComplete is still called.
			try {
			
				// The URL with the query string
				response.url			= this.request.url;
				response.parameters		= this.parameters;
				response.totalTime		= Time.realtimeSinceStartup - sentTime;
				
				if (this.request.isDone == true) {
					
					if (string.IsNullOrEmpty(this.request.error) == true) {
						
						response.statusCode	= 200;
						response.data 		= this.request.text;
						
						Headers	headers 	= new Headers();
						
						foreach (KeyValuePair<string, string> entry in this.request.responseHeaders) {
							headers.Add(entry.Key, entry.Value);
						}
						
						response.headers	= headers;
						
					} else {
						
						response.statusCode	= 0;
						response.exception 	= new Exception(this.request.error);
						
						Debug.LogError("WWW error: " + this.request.error);
					}
	
				} else {
					
					// Reaching this branch means the loop broke on the deadline with the request
					// unfinished.
					response.statusCode	= 0;
					response.exception	= new TimeoutException();
				}
			} catch (Exception e) {
				response.exception = e;
			}

			if(!response.Successful) {
				if(response.TimedOut) {
					Debug.LogError("Web request timed out: " + response.url);
				} else if(response.exception != null) {
					Debug.LogError("Web request exception: " + response.exception.Message);
				} else {
					Debug.LogError("Web request request failed");
				}
			}
			
			// The callback runs before cleanup, so requestInProgress is still true inside it, and
			// a new send on this instance from the callback throws.
			onComplete(response);
			
			// Check because WP8 blows up if you yield return a www that isn't done
			if(!this.request.isDone) {
				// After a timeout, the coroutine waits here for the abandoned WWW to finish before
				// disposing it and clearing the flag.
				yield return this.request;
			}
			this.request.Dispose();
			this.requestInProgress = false;
			
			onComplete	= null;
		}
		
		
		
		private string QueryString() {
			
			string queryString = string.Empty;
			
			if (this.parameters != null && this.parameters.Count > 0) {
				
				foreach (KeyValuePair<string, string> entry in this.parameters) {

					string keyName = entry.Key;
					string value = WWW.EscapeURL(entry.Value);
					
					if (queryString.Length > 0) {
						queryString = queryString + "&";
					}
					queryString = queryString + keyName + "=" + value;
				}	
			}
			
			return queryString;
		}

		/// <summary>
		/// Matches the error text, exactly or by prefix, against a fixed list of offline, DNS,
		/// no-route, lost-connection and SSL messages. error must be non-null because StartsWith
		/// throws on null; WaitForRequest checks for an empty error first.
		/// </summary>
		public static  bool IsRetryableLowLevelNetworkError(string error) {

			return
				error == "No internet connection found." ||
				error == "The Internet connection appears to be offline."||
				error.StartsWith("Resolving host timed out:") ||
				error.StartsWith("Could not resolve host:") ||
				error.StartsWith("java.net.UnknownHostException:") ||
				error.StartsWith("java.net.NoRouteToHostException:") ||
				error == "A server with the specified hostname could not be found." ||
				error == "The network connection was lost."  ||
				error == "An SSL error has occurred and a secure connection to the server cannot be made." ||
				error.StartsWith("javax.net.ssl.SSLException: SSL handshake")||
				error.StartsWith("javax.net.ssl.SSLHandshakeException:");
	}
	}
}
