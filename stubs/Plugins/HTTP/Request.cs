// Stand-in for UnityHTTP (namespace HTTP): Request and Response doing real HTTP through System.Net.Http. Send()
// runs in the background; the game polls isDone each frame, then reads response or exception. A Request can be
// sent again (the game retries with the same object). Like UnityHTTP (its own sockets), it goes to the host directly,
// never through a system proxy.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace HTTP
{
	public class Request
	{
		static readonly HttpClient sClient = new HttpClient(new HttpClientHandler { UseCookies = false, UseProxy = false });

		readonly List<KeyValuePair<string, string>> mHeaders = new List<KeyValuePair<string, string>>();
		volatile bool mDone;
		int mSendCount;

		public string method;
		public Uri uri;
		public byte[] bytes;
		public bool useCache;
		public Exception exception;
		public Response response;

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = new Uri(uri);
		}

		public bool isDone
		{
			get { return mDone; }
		}

		public float Progress
		{
			get { return mDone ? 1f : 0f; }
		}

		public void SetHeader(string name, string value)
		{
			mHeaders.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
			mHeaders.Add(new KeyValuePair<string, string>(name, value));
		}

		public List<KeyValuePair<string, string>> GetAllHeaders()
		{
			return new List<KeyValuePair<string, string>>(mHeaders);
		}

		public void Send()
		{
			int sendNumber = ++mSendCount;
			mDone = false;
			exception = null;
			response = null;
			HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), uri);
			if (bytes != null) msg.Content = new ByteArrayContent(bytes);
			foreach (KeyValuePair<string, string> h in mHeaders)
			{
				if (string.Equals(h.Key, "Content-Length", StringComparison.OrdinalIgnoreCase)) continue; // from bytes
				if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
					msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			}
			Task.Run(async () =>
			{
				Response res = null;
				Exception err = null;
				try
				{
					using (HttpResponseMessage r = await sClient.SendAsync(msg))
						res = new Response(r, await r.Content.ReadAsByteArrayAsync());
				}
				catch (Exception e)
				{
					err = e;
				}
				if (sendNumber != mSendCount) return; // sent again meanwhile
				response = res;
				exception = err;
				mDone = true;
			});
		}
	}

	public class Response
	{
		readonly List<KeyValuePair<string, string>> mHeaders = new List<KeyValuePair<string, string>>();

		public int status;
		public byte[] Bytes;

		internal Response(HttpResponseMessage r, byte[] body)
		{
			status = (int)r.StatusCode;
			Bytes = body;
			foreach (KeyValuePair<string, IEnumerable<string>> h in r.Headers)
				mHeaders.Add(new KeyValuePair<string, string>(h.Key, string.Join(", ", h.Value)));
			foreach (KeyValuePair<string, IEnumerable<string>> h in r.Content.Headers)
				mHeaders.Add(new KeyValuePair<string, string>(h.Key, string.Join(", ", h.Value)));
		}

		// The last value of that header, or "" when the response has none (as UnityHTTP).
		public string GetHeader(string name)
		{
			string value = "";
			foreach (KeyValuePair<string, string> h in mHeaders)
				if (string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)) value = h.Value;
			return value;
		}
	}
}
