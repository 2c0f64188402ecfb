// Plain stand-in for the Unity engine: time, input, screen, application, log, player prefs,
// resources and assets. Time and input are set by the host (EngineHost).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float smoothDeltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public enum KeyCode { None, Escape, Space, Return }

	public static class Input
	{
		static bool held, down, up;
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();

		// In screen pixels.
		public static Vector3 mousePosition { get; internal set; }

		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;
		public static bool GetKey(KeyCode key) => keys.Contains(key);

		internal static void Press(Vector2 at) { mousePosition = at; down = held = true; }
		internal static void Release(Vector2 at) { mousePosition = at; up = true; held = false; }

		// Edges and key presses last one frame.
		internal static void EndFrame() { down = up = false; keys.Clear(); }
		internal static void Reset() { EndFrame(); held = false; mousePosition = Vector3.zero; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 960;
	}

	public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, IPhonePlayer, Android }

	public static class Application
	{
		static readonly string defaultDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");

		// Set by the host; a desktop player by default.
		public static RuntimePlatform platform { get; set; }
		public static int targetFrameRate { get; set; }
		public static string persistentDataPath { get; set; }
		// What OpenURL was asked to open; nothing is opened.
		public static readonly List<string> OpenedURLs = new List<string>();

		public static void Quit() { Engine.Quit(); }
		public static void OpenURL(string url) { OpenedURLs.Add(url); }

		internal static void Reset()
		{
			platform = RuntimePlatform.LinuxPlayer;
			targetFrameRate = -1;
			persistentDataPath = defaultDataPath;
			OpenedURLs.Clear();
		}

		static Application() { Reset(); }
	}

	// The log goes to standard error, as a player's log would.
	public static class Debug
	{
		public static bool isDebugBuild { get; set; }

		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	// Kept in memory and written to a file under Application.persistentDataPath by Save (and on quit).
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] kv = line.Split('\t');
						if (kv.Length == 2) values[Uri.UnescapeDataString(kv[0])] = Uri.UnescapeDataString(kv[1]);
					}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
		public static void SetString(string key, string value) { Values[key] = value; }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
		}

		// What was not saved is lost, as when a player is killed; the file is read again.
		internal static void Reset() { values = null; }
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
	}

	public class Sprite : Object { }

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public static class Resources
	{
		// Prefabs the host registered, text files as TextAsset and pictures as Sprite; null when missing.
		public static Object Load(string path)
		{
			if (Engine.prefabs.TryGetValue(path, out GameObject prefab)) return prefab;
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file == null) return null;
			string ext = Path.GetExtension(file).ToLowerInvariant();
			Object asset = ext == ".png" || ext == ".jpg" ? new Sprite() : (Object)new TextAsset(File.ReadAllText(file));
			asset.name = Path.GetFileName(path);
			return asset;
		}

		public static T Load<T>(string path) where T : Object => Load(path) as T;
	}

	public static class WWW
	{
		public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);
	}

	// Icons are drawn in the editor only; there is nothing to draw here.
	public static class Gizmos
	{
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}
}
