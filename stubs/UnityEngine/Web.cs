// Stand-in for the Unity engine: WWW and WWWForm (real requests through HttpClient; file:// read from disk).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public sealed class WWWForm {
		StringBuilder sb = new StringBuilder();
		public void AddField(string fieldName, string value) {
			if (sb.Length > 0) sb.Append('&');
			sb.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
		}
		public byte[] data { get { return Encoding.UTF8.GetBytes(sb.ToString()); } }
	}

	public sealed class WWW {
		static readonly HttpClient http = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All });
		volatile bool done;
		byte[] data;
		string err;

		public WWW(string url) : this(url, null, null) {}
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			if (url.StartsWith("file://")) {
				try {
					data = File.ReadAllBytes(new Uri(url).LocalPath);
				} catch (Exception e) {
					err = e.Message;
				}
				done = true;
				return;
			}
			Task.Run(async () => {
				try {
					var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
					if (postData != null) {
						req.Content = new ByteArrayContent(postData);
						req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					if (headers != null)
						foreach (var h in headers)
							if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) {
								if (req.Content != null) {
									req.Content.Headers.Remove("Content-Type");
									req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
								}
							} else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					var res = await http.SendAsync(req);
					data = await res.Content.ReadAsByteArrayAsync();
					if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
				} catch (Exception e) {
					err = e.Message;
				}
				done = true;
			});
		}

		// The request holds nothing once done.
		public void Dispose() {}
		public bool isDone { get { return done; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done ? data ?? new byte[0] : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture {
			get {
				var t = new Texture2D(2, 2, TextureFormat.ARGB32, false);
				t.LoadImage(bytes);
				return t;
			}
		}
	}
}
