// Stand-in for the game engine's web requests (WWW, WWWForm), doing each request for real over HTTP.
// A request ends in the frame that starts it: the constructor waits for the answer, at most a few
// seconds of wall time. The environment variable STANDIN_NETWORK_BASE (e.g. "http://127.0.0.1:5123")
// replaces the scheme and host of every address, keeping path and query, so runs reach the ad server
// stand-in; without it the code's own addresses are used. Written from what the scripts of src/ call.
// Not the engine's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));

		/// <summary>The body sent: the fields x-www-form-urlencoded, in the order added.</summary>
		public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		const string BaseVariable = "STANDIN_NETWORK_BASE";
		const int WaitSeconds = 5;
		static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false, UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

		public string url { get; }
		public bool isDone { get; private set; }
		/// <summary>Null on success, else why it failed: the connection's reason, "timeout", or the HTTP status such as "404 Not Found".</summary>
		public string error { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		/// <summary>The answer's headers, names in upper case, and STATUS with the status line.</summary>
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
		public string text => Encoding.UTF8.GetString(bytes);
		public int bytesDownloaded => bytes.Length;
		public float progress => isDone ? 1 : 0;
		public override bool keepWaiting => !isDone;

		/// <summary>A texture decoded from the bytes; bytes that are no image leave it a small blank one.</summary>
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		/// <summary>A GET of the address.</summary>
		public WWW(string url) : this(url, null) { }

		/// <summary>A POST of the form to the address (a GET when the form is null).</summary>
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) bytes = File.ReadAllBytes(new Uri(url).LocalPath);
				else if (Application.internetReachability == NetworkReachability.NotReachable) error = "Cannot connect to destination host";
				else Request(form?.data);
			}
			catch (OperationCanceledException) { error = "timeout"; }
			catch (AggregateException e) { error = e.InnerException is OperationCanceledException ? "timeout" : e.InnerException.Message; }
			catch (Exception e) { error = e.Message; }
			isDone = true;
		}

		void Request(byte[] body)
		{
			using var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, Address(url));
			if (body != null)
			{
				request.Content = new ByteArrayContent(body);
				request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
			}
			using var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(WaitSeconds));
			using HttpResponseMessage response = client.Send(request, cancel.Token);
			bytes = response.Content.ReadAsByteArrayAsync(cancel.Token).Result;
			string status = (int)response.StatusCode + " " + (response.ReasonPhrase ?? response.StatusCode.ToString());
			responseHeaders["STATUS"] = "HTTP/" + response.Version + " " + status;
			foreach (var h in response.Headers.Concat(response.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
			if (!response.IsSuccessStatusCode) error = status;
		}

		/// <summary>The address with its scheme and host replaced by STANDIN_NETWORK_BASE when that is set.</summary>
		static string Address(string url)
		{
			string root = Environment.GetEnvironmentVariable(BaseVariable);
			int scheme = url.IndexOf("://", StringComparison.Ordinal);
			if (string.IsNullOrEmpty(root) || scheme < 0) return url;
			int path = url.IndexOfAny(new[] { '/', '?', '#' }, scheme + 3);
			return root.TrimEnd('/') + (path < 0 ? "/" : url.Substring(path));
		}

		/// <summary>The request is over when the constructor returns; nothing stays open.</summary>
		public void Dispose() { }
	}
}
