// Stand-in for UnityEngine's Application, Debug, Screen, Input (the pointer and keys the host gives), PlayerPrefs, JsonUtility and Android bridge: an Android player with no device behind it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		static string s_persistent;
		static string s_persistentFrom;

		public static event Action quitting;

		internal static void ClearQuitting() { quitting = null; }

		/// <summary>
		/// Always reports Android, whatever the host runs on, whereas Unity reports the platform
		/// actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>
		/// Always reports a local network connection; Unity reports the device's real connectivity,
		/// including NotReachable.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		// $UNITY_PERSISTENT_DATA_PATH, else <LocalApplicationData>/CarbonWarfare; made if missing.
		public static string persistentDataPath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (s_persistent == null || env != s_persistentFrom)
				{
					s_persistentFrom = env;
					s_persistent = !string.IsNullOrEmpty(env) ? env : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CarbonWarfare");
					Directory.CreateDirectory(s_persistent);
				}
				return s_persistent;
			}
		}

		/// <summary>
		/// Only logs the address, whereas Unity opens it in the browser or the app that handles it.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("[Application.OpenURL] " + url); }

		/// <summary>
		/// Raises the quit notifications but leaves the process running, whereas a Unity player
		/// closes after quitting.
		/// </summary>
		public static void Quit()
		{
			Console.Out.WriteLine("[Application.Quit]");
			EngineLoop.BroadcastQuit();
			quitting?.Invoke();
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + (message ?? "Null")); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + (message ?? "Null")); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Console.Out.WriteLine("Error: " + exception); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1920 x 1080, whereas Unity reports the real screen or window size.
		/// </summary>
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	// No device: no touches; the pointer is where the host last moved it (the origin at first), a key is down for the frame after the host presses it.
	public static class Input
	{
		internal static Vector3 s_pointer;
		internal static KeyCode s_key;
		internal static int s_keyFrame;

		/// <summary>
		/// Always zero, so GetTouch is never reached through a count check; Unity counts the
		/// fingers on the screen.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static Vector3 mousePosition { get { return s_pointer; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static bool GetKeyDown(KeyCode key) { return key == s_key && EngineLoop.s_frame == s_keyFrame; }

		// Stand-in only: the player's finger is at this screen point.
		public static void MovePointer(Vector2 position) { s_pointer = position; }

		// Stand-in only: the player presses the key; GetKeyDown reports it through the next frame.
		public static void PressKey(KeyCode key)
		{
			s_key = key;
			s_keyFrame = EngineLoop.s_frame + 1;
		}
	}

	// Kept in <persistentDataPath>/PlayerPrefs.json, written on every change.
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store s_store;
		static string s_file;

		static Store Data
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (s_store == null || file != s_file)
				{
					s_file = file;
					s_store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) ?? new Store() : new Store();
				}
				return s_store;
			}
		}

		internal static void Clear() { s_store = null; }

		/// <summary>
		/// Writes the whole store to disk on every set, whereas Unity keeps changes in memory until
		/// Save or quit.
		/// </summary>
		static void Set<T>(Dictionary<string, T> d, string key, T value)
		{
			Data.ints.Remove(key);
			Data.floats.Remove(key);
			Data.strings.Remove(key);
			d[key] = value;
			Save();
		}

		public static void SetInt(string key, int value) { Set(Data.ints, key, value); }
		public static void SetFloat(string key, float value) { Set(Data.floats, key, value); }
		public static void SetString(string key, string value) { Set(Data.strings, key, value); }
		public static int GetInt(string key, int defaultValue = 0) { int v; return Data.ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { float v; return Data.floats.TryGetValue(key, out v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { string v; return Data.strings.TryGetValue(key, out v) ? v : defaultValue; }

		public static void Save() { File.WriteAllText(s_file ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Data)); }
	}

	// Public fields only, as Unity's JsonUtility.
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions s_options = new JsonSerializerOptions
		{
			IncludeFields = true,
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver
			{
				Modifiers =
				{
					ti =>
					{
						if (ti.Kind != JsonTypeInfoKind.Object)
						{
							return;
						}
						foreach (JsonPropertyInfo p in ti.Properties.Where(p => !(p.AttributeProvider is FieldInfo)).ToList())
						{
							ti.Properties.Remove(p);
						}
					}
				}
			}
		};

		public static string ToJson(object obj) { return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), s_options); }
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type) { return string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize(json, type, s_options); }
	}

	// Logs each call: "[AndroidJavaClass] <class>.<method>(args)".
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string m_className;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_className = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			// Only logs the call; Unity invokes the Java method.
			Console.Out.WriteLine("[" + GetType().Name + "] " + m_className + "." + methodName + "(" + string.Join(", ", args ?? new object[0]) + ")");
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
