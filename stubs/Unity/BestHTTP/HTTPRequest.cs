// BestHTTP 1.x request: sends over a shared HttpClient on a background task and calls back on the main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.Forms;

namespace BestHTTP
{
	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public class HTTPRequest
	{
		private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		private readonly OnRequestFinishedDelegate callback;
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		private readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			MethodType = methodType;
			this.callback = callback;
			State = HTTPRequestStates.Initial;
			Timeout = TimeSpan.FromSeconds(60);
		}

		public Uri Uri { get; private set; }
		public HTTPMethods MethodType { get; private set; }
		/// <summary>
		/// DisableCache is only stored and never read. Requests here never pass through a cache, so
		/// every request acts as BestHTTP does only when this is true.
		/// </summary>
		public bool DisableCache { get; set; }
		public HTTPFormUsage FormUsage { get; set; }
		public object Tag { get; set; }
		public HTTPRequestStates State { get; private set; }

		// Time allowed for the whole exchange; past it the request ends as TimedOut.
		public TimeSpan Timeout { get; set; }

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddHeader(string name, string value)
		{
			List<string> values;
			if (!headers.TryGetValue(name, out values))
			{
				values = new List<string>();
				headers[name] = values;
			}
			values.Add(value);
		}

		public void RemoveHeader(string name)
		{
			headers.Remove(name);
		}

		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Processing;
			HttpRequestMessage message = BuildMessage();
			TimeSpan timeout = Timeout;
			Task.Run(() => Run(message, timeout));
			return this;
		}

		// Fields go in a url-encoded body, as BestHTTP chooses for text-only forms.
		private HttpRequestMessage BuildMessage()
		{
			HttpRequestMessage message = new HttpRequestMessage(MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, Uri);
			if (MethodType == HTTPMethods.Post)
			{
				message.Content = new FormUrlEncodedContent(fields);
			}
			foreach (KeyValuePair<string, List<string>> header in headers)
			{
				message.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}
			return message;
		}

		private async Task Run(HttpRequestMessage message, TimeSpan timeout)
		{
			HTTPRequestStates finalState;
			HTTPResponse response = null;
			using (CancellationTokenSource cancellation = new CancellationTokenSource(timeout))
			{
				try
				{
					using (HttpResponseMessage reply = await client.SendAsync(message, cancellation.Token))
					{
						byte[] body = await reply.Content.ReadAsByteArrayAsync(cancellation.Token);
						response = new HTTPResponse((int)reply.StatusCode, Encoding.UTF8.GetString(body));
						finalState = HTTPRequestStates.Finished;
					}
				}
				catch (OperationCanceledException)
				{
					// Connecting and reading share the one Timeout, so a slow connect also ends
					// here as TimedOut. BestHTTP times the connect separately and reports
					// ConnectionTimedOut.
					finalState = HTTPRequestStates.TimedOut;
				}
				catch (Exception)
				{
					finalState = HTTPRequestStates.Error;
				}
			}
			message.Dispose();

			MainThreadQueue.Post(() =>
			{
				State = finalState;
				if (callback != null)
				{
					callback(this, response);
				}
			});
		}
	}
}
