using System;
using Wellezo.Dravalin;

namespace Wellezo.Script
{
	/// <summary>
	/// A web request that is built, given headers, then sent once by one of the verbs.
	/// </summary>
	public interface OurIWebRequest
	{
		bool RequestInProgress { get; }

		void AddHeader(string name, string value);

		void Get(Action<WebResponse> onComplete);

		void Post(Action<WebResponse> onComplete);

		void Post(byte[] postData, Action<WebResponse> onComplete);

		void Put(byte[] postData, Action<WebResponse> onComplete);

		void Delete(Action<WebResponse> onComplete);
	}
}
