// Stand-in for the Unity engine (UnityEngine): Time, Input, Screen, Application, PlayerPrefs, Resources, Debug and the coroutine yield types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_bDone;
		internal object m_wait;
		internal int m_nYieldFrame;
		internal int m_nDueFrame;
		internal bool m_bEndOfFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_stack.Push(routine);
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float m_fSeconds;
		public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
	}

	public sealed class WaitForEndOfFrame { }

	public class AsyncOperation
	{
		internal bool m_bDone;
		public bool isDone { get { return m_bDone; } }
	}

	public static class Time
	{
		/// <summary>
		/// Unity's deltaTime is the measured length of the last frame. Here it is always
		/// Engine.FrameTime, and time is the frame count times that, so both advance in fixed
		/// steps.
		/// </summary>
		public static float deltaTime { get { return Engine.FrameTime; } }
		public static float time { get { return Engine.s_nFrame * Engine.FrameTime; } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { Escape = 27 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		private static Touch[] s_touches = new Touch[0];
		private static Touch? s_pendingTouch;
		private static bool s_bEscape;
		private static bool s_bPendingEscape;
		private static Vector3 s_vecMouse;

		public static int touchCount { get { return s_touches.Length; } }
		public static Touch GetTouch(int index) { return s_touches[index]; }
		public static Vector3 mousePosition { get { return s_vecMouse; } }
		/// <summary>
		/// Only Escape is reported here, while Unity's GetKeyDown reports any key.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && s_bEscape; }

		internal static void SetTouch(TouchPhase phase, Vector2 position)
		{
			Touch t = new Touch();
			t.fingerId = 0;
			t.phase = phase;
			t.position = position;
			s_pendingTouch = t;
		}

		internal static void PressEscape() { s_bPendingEscape = true; }

		internal static void BeginFrame()
		{
			s_touches = s_pendingTouch.HasValue ? new Touch[] { s_pendingTouch.Value } : new Touch[0];
			if (s_pendingTouch.HasValue)
				s_vecMouse = s_pendingTouch.Value.position;
			s_pendingTouch = null;
			s_bEscape = s_bPendingEscape;
			s_bPendingEscape = false;
		}

		internal static void EndFrame()
		{
			s_touches = new Touch[0];
			s_bEscape = false;
		}

		internal static void Reset()
		{
			EndFrame();
			s_pendingTouch = null;
			s_bPendingEscape = false;
			s_vecMouse = Vector3.zero;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 1080x1920 portrait, whereas Unity's Screen reports the real window
		/// or display size.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}

	public enum SystemLanguage { English = 10, Japanese = 22, Korean = 23 }

	public static class Application
	{
		private static string s_strDataPath;

		public static string persistentDataPath
		{
			get { return s_strDataPath; }
			internal set { s_strDataPath = value; }
		}

		// From the LANG environment variable: ko -> Korean, ja -> Japanese, else English.
		public static SystemLanguage systemLanguage
		{
			get
			{
				string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
				if (lang.StartsWith("ko"))
					return SystemLanguage.Korean;
				if (lang.StartsWith("ja"))
					return SystemLanguage.Japanese;
				return SystemLanguage.English;
			}
		}

		public static void LoadLevel(string name) { Engine.RequestScene(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestScene(name); }

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
			Engine.s_listUrl.Add(url);
		}

		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			// Unity's Quit closes the player. Here it only prints and sets Engine.s_bQuit, and the
			// process goes on.
			Engine.s_bQuit = true;
		}
	}

	// Kept as JSON in <persistentDataPath>/PlayerPrefs.json, written on each change.
	public static class PlayerPrefs
	{
		private class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		private static Store s_store;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Load()
		{
			s_store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
		}

		private static void Write()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(s_store));
		}

		private static void RemoveKey(string key)
		{
			s_store.Ints.Remove(key);
			s_store.Strings.Remove(key);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int v;
			return s_store.Ints.TryGetValue(key, out v) ? v : defaultValue;
		}
		public static void SetInt(string key, int value)
		{
			RemoveKey(key);
			s_store.Ints[key] = value;
			Write();
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string v;
			return s_store.Strings.TryGetValue(key, out v) ? v : defaultValue;
		}
		public static void SetString(string key, string value)
		{
			RemoveKey(key);
			s_store.Strings[key] = value;
			Write();
		}

		public static void DeleteKey(string key) { RemoveKey(key); Write(); }
	}

	public class TextAsset : Object
	{
		private readonly byte[] m_bytes;
		internal TextAsset(string name, byte[] bytes) { this.name = name; m_bytes = bytes; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_bytes); } }
	}

	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_dicCache = new Dictionary<string, Object>();

		internal static void Reset() { s_dicCache.Clear(); }

		private static string FindFile(string path, params string[] extensions)
		{
			foreach (string ext in extensions)
			{
				string file = Path.Combine(EngineHost.ResourcesPath, path + ext);
				if (File.Exists(file))
					return file;
			}
			return null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// A registered prefab, a text asset from <ResourcesPath>/<path>.txt, a picture (a blank 100x100 placeholder when
		// there is no file), or null.
		public static Object Load(string path, Type type)
		{
			if (type == typeof(Object) || type == typeof(GameObject))
			{
				GameObject prefab = Engine.GetPrefab(path);
				if (prefab != null || type == typeof(GameObject))
					return prefab;
			}
			string key = type.Name + ":" + path;
			Object cached;
			if (s_dicCache.TryGetValue(key, out cached))
				return cached;
			Object result = null;
			string file;
			if (type == typeof(Object))
			{
				if ((file = FindFile(path, ".txt")) != null)
					result = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
			}
			else if (type == typeof(Sprite))
			{
				// Unity's Resources.Load gives null for a path with no asset. Here a Sprite
				// request always yields a sprite, which is blank when no .png or .jpg is found.
				Texture2D tex = new Texture2D(100, 100);
				if ((file = FindFile(path, ".png", ".jpg")) != null)
					tex.LoadImage(File.ReadAllBytes(file));
				tex.name = path;
				result = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				result.name = path;
			}
			if (result != null)
				s_dicCache[key] = result;
			return result;
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Messages go to standard error instead of Unity's console.
		/// </summary>
		public static void Log(object message) { Console.Error.WriteLine(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Engine.LogException(exception, "script"); }
	}
}
