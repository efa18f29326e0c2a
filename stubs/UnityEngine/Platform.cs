// Stand-in for the Unity engine: the device and player side (time, input, screen, application,
// log, saved preferences, resources, GUI buttons). The host feeds input through Host and Input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None, Escape }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		static Touch? touch;
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static int touchCount { get { return touch.HasValue ? 1 : 0; } }
		public static Touch GetTouch(int index)
		{
			if (!touch.HasValue || index != 0) throw new ArgumentException("Index out of bounds.");
			return touch.Value;
		}
		public static Vector3 mousePosition { get { return touch.HasValue ? (Vector3)touch.Value.position : Vector3.zero; } }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		public static Vector3 acceleration { get; set; }

		// Host side: the touch seen during the next frame, and a key pressed for the next frame.
		public static void SetTouch(TouchPhase phase, Vector2 position, Vector2 delta)
		{
			touch = new Touch { phase = phase, position = position, deltaPosition = delta };
		}
		public static void PressKey(KeyCode key) { keys.Add(key); }
		internal static void EndFrame()
		{
			keys.Clear();
			if (touch.HasValue && (touch.Value.phase == TouchPhase.Ended || touch.Value.phase == TouchPhase.Canceled)) touch = null;
		}
		internal static void Clear() { touch = null; keys.Clear(); acceleration = Vector3.zero; }
	}

	public struct Resolution { public int width, height; }

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
	}

	// Settings of the stand-ins come from environment variables.
	static class Settings
	{
		public static string Get(string name, string fallback = null)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? fallback : v;
		}
	}

	public static class Application
	{
		public static string dataPath { get { return Settings.Get("GAME_DATA", Path.Combine(AppContext.BaseDirectory, "Assets")); } }
		public static string persistentDataPath
		{
			get
			{
				string p = Settings.Get("GAME_PERSISTENT", Path.Combine(AppContext.BaseDirectory, "persistent"));
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static int targetFrameRate { get; set; }
		public static AsyncOperation LoadLevelAsync(int index) { return Engine.RequestLoad(index); }
		public static void Quit() { Debug.Log("[engine] Application.Quit"); Engine.QuitNow(); }
	}

	public static class Debug
	{
		static void Write(string kind, object message)
		{
			// Line breaks become spaces, so each message stays on one console line. Unity keeps
			// multi-line messages whole.
			string text = (message == null ? "Null" : message.ToString()).Replace("\r", "").Replace("\n", " ");
			Console.WriteLine(kind + text);
		}
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
	}

	// Kept in prefs.json under Application.persistentDataPath, written on each change.
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }
		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(loadedFrom)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
						: new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}
		internal static void Reload() { values = null; }
		static void Set(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}
		static bool TryGet(string key, JsonValueKind kind, out JsonElement e)
		{
			return Values.TryGetValue(key, out e) && e.ValueKind == kind;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			// Any whole number stored under the key is returned, even one set with SetFloat. Unity
			// keeps the type and returns the default when the key holds a float. GetFloat below
			// likewise reads an int key.
			return TryGet(key, JsonValueKind.Number, out JsonElement e) && e.TryGetInt32(out int v) ? v : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue = 0)
		{
			return TryGet(key, JsonValueKind.Number, out JsonElement e) ? e.GetSingle() : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			return TryGet(key, JsonValueKind.String, out JsonElement e) ? e.GetString() : defaultValue;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public byte[] bytes { get; internal set; }
	}

	// Host-registered assets first, then files under Application.dataPath/Resources.
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			if (assets.TryGetValue(path, out Object asset) && type.IsInstanceOfType(asset)) return asset;
			string basePath = Path.Combine(Application.dataPath, "Resources", path);
			// Here only .txt and .json give a TextAsset, and .wav gives a clip. Unity also loads
			// other text and binary assets, such as .bytes, .xml or .csv.
			foreach (string ext in new[] { ".txt", ".json" })
				if (File.Exists(basePath + ext) && type.IsAssignableFrom(typeof(TextAsset)))
					return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(basePath + ext), bytes = File.ReadAllBytes(basePath + ext) };
			if (File.Exists(basePath + ".wav") && type.IsAssignableFrom(typeof(AudioClip)))
				return AudioClip.FromWav(File.ReadAllBytes(basePath + ".wav"), Path.GetFileName(path));
			return null;
		}
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	public static class Handheld
	{
		/// <summary>
		/// These bodies are empty, so no indicator is shown. Unity on Android and iOS shows a
		/// spinning activity indicator.
		/// </summary>
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}

	public class GUIStyle { }

	// GUI.Button answers true, during one frame, for the label the host clicked.
	public static class GUI
	{
		static string clicked;
		static bool shown;
		public static void Click(string label) { clicked = label; shown = false; }
		internal static void EndFrame()
		{
			if (clicked != null && !shown) Debug.Log("[engine] no button labelled " + clicked);
			clicked = null;
		}
		public static bool Button(Rect position, string text)
		{
			if (clicked != text) return false;
			shown = true;
			return true;
		}
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
	}
}
