// Stand-in for the Unity engine's WWW: real HTTP through System.Net.Http on a background task (engine not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		volatile bool done;
		public string url { get; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		public bool isDone => done;
		/// <summary>
		/// progress is only 0 until the response is read and 1 after it, whereas Unity's WWW also
		/// reports the fractions in between.
		/// </summary>
		public float progress => done ? 1 : 0;
		public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		public override bool keepWaiting => !done;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) { req.Content = new ByteArrayContent(postData); req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded"); }
			if (headers != null)
				foreach (var h in headers)
					if (req.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) { req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
					else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
			Task.Run(async () =>
			{
				try
				{
					using var res = await client.SendAsync(req);
					bytes = await res.Content.ReadAsByteArrayAsync();
					if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
				catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
				done = true;
			});
		}

		/// <summary>
		/// Dispose is empty here, so a pending request keeps running, whereas Unity's Dispose
		/// aborts it.
		/// </summary>
		public void Dispose() { }

		/// <summary>As Unity: percent-encodes (lower-case hex) and turns spaces into '+'.</summary>
		public static string EscapeURL(string s) => System.Web.HttpUtility.UrlEncode(s, Encoding.UTF8);
		public static string UnEscapeURL(string s) => System.Web.HttpUtility.UrlDecode(s, Encoding.UTF8);
	}
}
