// Stand-in for the Google Cloud Vision REST API (images:annotate), served on loopback; answers from the text description stored in the image file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace GameStubs
{
	/// <summary>
	/// Unlike the real service, this ignores the API key and reads no pixels. Labels are the comma-
	/// or line-separated pieces of the file's embedded text, scored by position from 1 down toward
	/// 0.5; four labels score 1, 0.875, 0.75 and 0.625. Text answers carry no bounding boxes.
	/// Feature types other than LABEL_DETECTION and TEXT_DETECTION give an empty result object.
	/// </summary>
	public static class GoogleVisionStandIn
	{
		static HttpListener listener;
		public static string Url { get; private set; }

		// Starts listening on a free loopback port; returns the value for GoogleVisionApiManager.url (the key is appended to it).
		public static string Start()
		{
			if (listener != null) return Url;
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			var l = listener;
			new System.Threading.Thread(() => Serve(l)) { IsBackground = true }.Start();
			return Url = "http://127.0.0.1:" + port + "/v1/images:annotate?key=";
		}

		public static void Stop()
		{
			var l = listener;
			listener = null; Url = null;
			try { l?.Stop(); l?.Close(); } catch (ObjectDisposedException) { }
		}

		static void Serve(HttpListener l)
		{
			while (l.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = l.GetContext(); } catch (Exception) { return; }
				int status = 200;
				string body;
				try
				{
					if (ctx.Request.HttpMethod != "POST" || ctx.Request.Url.AbsolutePath != "/v1/images:annotate") { status = 404; body = Error(404, "Not Found", "NOT_FOUND"); }
					else
					{
						string req = new System.IO.StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
						body = Annotate(req);
					}
				}
				catch (Exception e)
				{
					status = 400; body = Error(400, "Invalid JSON payload received. " + e.Message, "INVALID_ARGUMENT");
				}
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				try
				{
					ctx.Response.StatusCode = status;
					ctx.Response.ContentType = "application/json; charset=UTF-8";
					ctx.Response.ContentLength64 = bytes.Length;
					ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
					ctx.Response.Close();
				}
				catch (Exception) { }
			}
		}

		static string Error(int code, string message, string status) =>
			new JsonObject { ["error"] = new JsonObject { ["code"] = code, ["message"] = message, ["status"] = status } }.ToJsonString();

		// Answers {"requests":[{"image":{"content":base64},"features":[{"type":..,"maxResults":n}]}]}.
		public static string Annotate(string json)
		{
			var responses = new JsonArray();
			foreach (var r in JsonNode.Parse(json)["requests"].AsArray())
			{
				string text = Describe(Convert.FromBase64String((string)r["image"]["content"]));
				var res = new JsonObject();
				foreach (var f in r["features"]?.AsArray() ?? new JsonArray())
				{
					string type = (string)f["type"];
					int max = f["maxResults"] is JsonNode m && (int)m > 0 ? (int)m : 10;
					if (type == "LABEL_DETECTION")
					{
						var labels = text.Split(new[] { ',', '\n', '\r' }).Select(s => s.Trim()).Where(s => s.Length > 0).Take(max).ToList();
						if (labels.Count > 0) res["labelAnnotations"] = new JsonArray(labels.Select((s, i) => (JsonNode)new JsonObject { ["description"] = s, ["score"] = Math.Round(1 - 0.5 * i / labels.Count, 3) }).ToArray());
					}
					else if (type == "TEXT_DETECTION" && text.Trim().Length > 0)
					{
						// As the service does: the whole text first, then each word.
						var words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
						res["textAnnotations"] = new JsonArray(new[] { text.Trim() }.Concat(words).Select(s => (JsonNode)new JsonObject { ["description"] = s }).ToArray());
					}
				}
				responses.Add(res);
			}
			return new JsonObject { ["responses"] = responses }.ToJsonString();
		}

		// The image's text description: JPEG COM segments, PNG tEXt chunks, else the bytes as UTF-8 text.
		public static string Describe(byte[] b)
		{
			var parts = new List<string>();
			if (b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8)
			{
				for (int i = 2; i + 3 < b.Length && b[i] == 0xFF;)
				{
					int m = b[i + 1];
					if (m == 0xD9 || m == 0xDA) break;
					if (m == 0x01 || m >= 0xD0 && m <= 0xD7 || m == 0xFF) { i += m == 0xFF ? 1 : 2; continue; }
					int len = b[i + 2] << 8 | b[i + 3];
					if (m == 0xFE) parts.Add(Encoding.UTF8.GetString(b, i + 4, Math.Min(len - 2, b.Length - i - 4)));
					i += 2 + len;
				}
				return string.Join("\n", parts);
			}
			if (b.Length > 8 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
			{
				for (int i = 8; i + 8 <= b.Length;)
				{
					int len = b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
					string type = Encoding.ASCII.GetString(b, i + 4, 4);
					if (len < 0 || i + 8 + len > b.Length || type == "IEND") break;
					if (type == "tEXt")
					{
						int z = Array.IndexOf(b, (byte)0, i + 8, len);
						int start = z < 0 ? i + 8 : z + 1;
						parts.Add(Encoding.Latin1.GetString(b, start, i + 8 + len - start));
					}
					i += 12 + len;
				}
				return string.Join("\n", parts);
			}
			return Encoding.UTF8.GetString(b);
		}
	}
}
