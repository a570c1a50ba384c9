// Stand-in for the Unity engine's Time, Debug, Application, SystemInfo, Input, Screen, Resources, SceneManager, StackTraceUtility and attributes (engine not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Engine-wide static state that the host fills and resets: Time and Input hold per-frame
	/// values the engine advances, Debug writes to standard error and records errors in
	/// Engine.Errors, Application records URLs and quit requests, and Resources builds named
	/// placeholder assets on demand.
	/// </summary>
	public static class Time
	{
		public static float time, deltaTime, fixedTime, realtimeSinceStartup, unscaledDeltaTime;
		public static float timeScale = 1, fixedDeltaTime = 0.02f;
		public static int frameCount;
		public static float unscaledTime => realtimeSinceStartup;
		internal static void Reset() { time = deltaTime = fixedTime = realtimeSinceStartup = unscaledDeltaTime = 0; timeScale = 1; frameCount = 0; }
	}

	public static class Debug
	{
		/// <summary>When true, Debug.Log and LogWarning print nothing (errors always print). Env GAME_QUIET=1 sets it.</summary>
		public static bool quiet = Environment.GetEnvironmentVariable("GAME_QUIET") == "1";
		public static void Log(object message) { if (!quiet) Console.Error.WriteLine(message); }
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) { if (!quiet) Console.Error.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) { Engine.Errors.Add(message?.ToString()); Console.Error.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception e) { Engine.Errors.Add(e.ToString()); Console.Error.WriteLine("Exception: " + e); }
		public static void LogException(Exception e, Object context) => LogException(e);
		public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float d = 0) { }
		public static void DrawRay(Vector3 a, Vector3 b, Color c = default, float d = 0) { }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class Application
	{
		public static string version = "1.0.0";
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static bool isEditor => false;
		public static bool runInBackground;
		public static string persistentDataPath => System.IO.Directory.CreateDirectory(Engine.DataPath).FullName; // exists on a device, as in Unity
		public static string dataPath => Engine.DataPath;
		public static bool isPlaying => true;
		/// <summary>Every URL passed to OpenURL, in order.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();
		/// <summary>True once Quit has been called.</summary>
		public static bool QuitCalled;
		public static void OpenURL(string url) => OpenedUrls.Add(url);
		/// <summary>
		/// Nothing stops running here, unlike Unity, where Quit ends the player.
		/// </summary>
		public static void Quit() => QuitCalled = true;
		internal static void Reset() { OpenedUrls.Clear(); QuitCalled = false; }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier = Environment.GetEnvironmentVariable("GAME_DEVICE_ID") is { Length: > 0 } d ? d
			: BitConverter.ToString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).Replace("-", "").ToLowerInvariant();
		public static string deviceModel = "Console Host";
		public static string deviceName = Environment.MachineName;
		public static DeviceType deviceType = DeviceType.Handheld;
		public static string operatingSystem = Environment.OSVersion.ToString();
		public static string graphicsDeviceName = "Stand-in GPU";
	}

	public static class Screen
	{
		public static int width = 1080, height = 1920;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition, rawPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
		public Touch(int fingerId, Vector2 position, TouchPhase phase, Vector2 deltaPosition = default)
		{
			this.fingerId = fingerId; this.position = rawPosition = position; this.phase = phase; this.deltaPosition = deltaPosition; deltaTime = 0; tapCount = 1;
		}
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, B = 98, C = 99, D = 100, Mouse0 = 323, Mouse1 = 324 }

	public static class Input
	{
		static Touch[] next = new Touch[0], cur = new Touch[0];
		static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
		/// <summary>Host: touches that the next frame reports (cleared after it).</summary>
		public static void SetTouches(params Touch[] touches) => next = touches ?? new Touch[0];
		/// <summary>Host: a key pressed and released during the next frame (GetKeyDown, GetKey and GetKeyUp all true in it).</summary>
		public static void PressKey(KeyCode key) => nextKeys.Add(key);
		internal static void BeginFrame() { cur = next; next = new Touch[0]; keys.UnionWith(nextKeys); nextKeys.Clear(); }
		internal static void EndFrame() { cur = new Touch[0]; keys.Clear(); }
		public static int touchCount => cur.Length;
		public static Touch[] touches => (Touch[])cur.Clone();
		public static Touch GetTouch(int index) => cur[index];
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
		public static bool GetKeyUp(KeyCode key) => keys.Contains(key);
		public static bool GetKey(KeyCode key) => keys.Contains(key);
	}

	public static class Resources
	{
		/// <summary>Number of sprites LoadAll returns for a sheet path (each named path + "_" + index, as Unity names sliced sprites).</summary>
		public static int SheetSize = 64;
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path) => Load(path, typeof(Sprite));
		/// <summary>
		/// Any path yields an asset here, whereas Unity returns null when nothing exists at the
		/// path; component and GameObject types are the cases that give null.
		/// </summary>
		public static Object Load(string path, Type type)
		{
			var key = type.Name + ":" + path;
			if (!cache.TryGetValue(key, out var o) || !o) cache[key] = o = Make(type, path.Split('/').Last());
			return o;
		}
		public static T[] LoadAll<T>(string path) where T : Object => Enumerable.Range(0, SheetSize).Select(i => (T)Load(path + "_" + i, typeof(T))).ToArray();
		static Object Make(Type type, string name)
		{
			Object o;
			if (type == typeof(Sprite) || type == typeof(Object)) o = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
			else if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
			else if (type == typeof(Texture2D)) o = new Texture2D(100, 100);
			else o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace() => new System.Diagnostics.StackTrace(1, true).ToString();
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public abstract class PropertyAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public Type m_Type0, m_Type1; public RequireComponent(Type t) { m_Type0 = t; } public RequireComponent(Type t, Type t2) { m_Type0 = t; m_Type1 = t2; } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
	public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
	public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
	public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
	[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		internal static string active = "main";
		/// <summary>Clears all objects not marked DontDestroyOnLoad at the end of the frame, then calls Engine.SceneLoader(name).</summary>
		public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
		public static Scene GetActiveScene() => new Scene { name = active };
	}
}
