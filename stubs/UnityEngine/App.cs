// Stand-in for the Unity engine: application, screen, input, log, saved preferences and attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {
	public static class Debug {
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
	}

	public static class Input {
		/// <summary>
		/// Always 0 here, whereas Unity reports the touches currently on the screen.
		/// </summary>
		public static int touchCount { get { return 0; } }
	}

	public enum SystemLanguage { English = 10, French = 14 }

	public static class Application {
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Always English here, whereas Unity reports the device language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		// GAME_DATA moves the saved data; by default it goes to ./saved.
		public static string persistentDataPath {
			get {
				var p = Environment.GetEnvironmentVariable("GAME_DATA");
				p = Path.GetFullPath(string.IsNullOrEmpty(p) ? "saved" : p);
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static void OpenURL(string url) { Console.Error.WriteLine("OpenURL: " + url); }
		public static event Action quitting;
		/// <summary>
		/// Only logs and raises quitting, and the process keeps running, whereas a Unity player
		/// exits.
		/// </summary>
		public static void Quit() {
			Console.Error.WriteLine("Application.Quit");
			quitting?.Invoke();
		}
	}

	public static class Screen {
		/// <summary>
		/// Fixed values here, whereas Unity reports the real display.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
		public static float dpi { get { return 420; } }
	}

	// Kept in persistentDataPath/playerprefs.txt: one "type<TAB>key<TAB>value" a line, written by Save.
	public static class PlayerPrefs {
		internal static Dictionary<string, object> data;
		static string file { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, object> D {
			get {
				if (data != null) return data;
				data = new Dictionary<string, object>();
				if (File.Exists(file))
					foreach (var line in File.ReadAllLines(file)) {
						var p = line.Split('\t');
						if (p.Length != 3) continue;
						var v = Unescape(p[2]);
						data[Unescape(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
					}
				return data;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return D.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { return D.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return D.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { D[key] = value; }
		public static void SetFloat(string key, float value) { D[key] = value; }
		public static void SetString(string key, string value) { D[key] = value; }
		public static bool HasKey(string key) { return D.ContainsKey(key); }
		public static void DeleteKey(string key) { D.Remove(key); }

		/// <summary>
		/// Only this call writes the file. Unity also saves preferences when the application quits,
		/// which Quit here does not do.
		/// </summary>
		public static void Save() {
			var sb = new StringBuilder();
			foreach (var kv in D) {
				var t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				var v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(t).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			File.WriteAllText(file, sb.ToString());
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s) {
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length) {
					c = s[++i];
					c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute {}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute {}
}
