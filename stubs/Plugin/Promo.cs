// Stand-in for the maker's plugin: cross-promotion (MagmaIntroScreen, IntroScreenImageCacheManager) and its JSON reader (Nix.Text.Json.MagmaJson).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

public class MagmaIntroScreen {
	public static string apiUrl { get { return Environment.GetEnvironmentVariable("PROMO_API_URL") ?? "http://localhost:8080/promo"; } }

	public static string getPlatformString() {
		return "android";
	}
	public static IEnumerator ignoreResponse(WWW www) {
		yield return www;
	}

	public class preHome {
		public class preHomeItem {
			public string appid, name, pname, url, iconurl;
		}
	}
}

public static class IntroScreenImageCacheManager {
	static string dir { get { return Application.persistentDataPath + "/imgcache"; } }

	public static string getFilename(string url) {
		return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))).ToLowerInvariant();
	}
	public static bool isUrlInCache(string url) {
		return File.Exists(dir + "/" + getFilename(url));
	}
	public static byte[] ReadFully(Stream s) {
		var m = new MemoryStream();
		s.CopyTo(m);
		return m.ToArray();
	}
	public static void saveImageCache(string url, byte[] bytes) {
		Directory.CreateDirectory(dir);
		File.WriteAllBytes(dir + "/" + getFilename(url), bytes);
	}
}

namespace Nix.Text.Json {
	public static class MagmaJson {
		// Malformed text gives null, as the callers expect.
		public static object Deserialize(string json) {
			try {
				using (var d = JsonDocument.Parse(json))
					return read(d.RootElement);
			} catch (JsonException) {
				return null;
			}
		}
		static object read(JsonElement e) {
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				var o = new Dictionary<string, object>();
				foreach (var p in e.EnumerateObject())
					o[p.Name] = read(p.Value);
				return o;
			case JsonValueKind.Array:
				var a = new List<object>();
				foreach (var v in e.EnumerateArray())
					a.Add(read(v));
				return a;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
