// Stand-in for the game engine's player services (Time, Application, Screen, Input, PlayerPrefs,
// Resources, Debug, scenes), set and read by the host through Player. Written from what the scripts
// of src/ call. Not the engine's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer, MetroPlayerX86, MetroPlayerX64, MetroPlayerARM, WSAPlayerX86, WSAPlayerX64, WSAPlayerARM, WP8Player }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum ThreadPriority { Low, BelowNormal, Normal, High = 4 }
	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Time
	{
		internal static float now, delta, real, levelLoad, scale = 1f;
		internal static int frames;
		public static float time => now;
		public static float deltaTime => Engine.inFixedStep ? fixedDeltaTime : delta * scale;
		/// <summary>
		/// This value is not smoothed here: it equals deltaTime outside a fixed step, while Unity
		/// averages it over recent frames.
		/// </summary>
		public static float smoothDeltaTime => delta * scale;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// This clock moves only by the dt the host passes to Player.Frame, not by the wall clock
		/// as in Unity.
		/// </summary>
		public static float realtimeSinceStartup => real;
		public static float timeSinceLevelLoad => now - levelLoad;
		public static int frameCount => frames;
		public static float timeScale { get => scale; set => scale = Math.Max(0, value); }
	}

	public static class Application
	{
		public static RuntimePlatform platform => Player.settings.platform;
		public static SystemLanguage systemLanguage => Player.settings.systemLanguage;
		public static string bundleIdentifier => Player.settings.bundleIdentifier;
		public static string identifier => Player.settings.bundleIdentifier;
		public static NetworkReachability internetReachability => Player.settings.internetReachability;
		public static string persistentDataPath => Player.settings.persistentDataPath;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		/// <summary>
		/// This only records the URL in Player.Opened for the host, and nothing is opened, unlike
		/// Unity.
		/// </summary>
		public static void OpenURL(string url) => Player.opened.Add(url);
		public static void Quit() => Player.quitAsked = true;

		public static void LoadLevel(int index) => SceneManager.LoadScene(index);
		public static void LoadLevel(string name) => SceneManager.LoadScene(name);
		public static AsyncOperation LoadLevelAsync(int index) => SceneManager.LoadSceneAsync(index);
		public static AsyncOperation LoadLevelAsync(string name) => SceneManager.LoadSceneAsync(name);
		public static int loadedLevel => SceneManager.GetActiveScene().buildIndex;
		public static string loadedLevelName => SceneManager.GetActiveScene().name;
		public static bool isLoadingLevel => SceneManager.pending.Count > 0;
	}

	public static class Screen
	{
		public static int width => Player.settings.screenWidth;
		public static int height => Player.settings.screenHeight;
		public static float dpi => Player.settings.dpi;
		public static ScreenOrientation orientation { get => Player.settings.orientation; set => Player.settings.orientation = value; }
		public static int sleepTimeout { get; set; } = -2;
		public static bool fullScreen { get; set; } = true;
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Player.settings.screenWidth = width; Player.settings.screenHeight = height; fullScreen = fullscreen;
		}
	}

	public static class SystemInfo
	{
		public static int processorCount => Player.settings.processorCount ?? Environment.ProcessorCount;
		public static string processorType => System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		public static int graphicsMemorySize => 0;
		public static bool graphicsMultiThreaded => false;
		public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
		public static string deviceUniqueIdentifier => Environment.MachineName;
		public static string deviceName => Environment.MachineName;
		public static string deviceModel => "stand-in";
		/// <summary>
		/// This is always Desktop here, whatever platform Player.settings names, while Unity
		/// reports the device's own type.
		/// </summary>
		public static DeviceType deviceType => DeviceType.Desktop;
	}

	public static class QualitySettings
	{
		public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		internal static int level = 3;
		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Mathf.Clamp(index, 0, names.Length - 1);
	}

	public struct Touch
	{
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static Touch[] current = new Touch[0];
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		public static Touch[] touches => (Touch[])current.Clone();
		public static int touchCount => current.Length;
		public static Touch GetTouch(int index) => current[index];
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static Vector3 mousePosition { get; internal set; }
	}

	public static class Debug
	{
		/// <summary>
		/// Lines go to Player.Log as a kind and a message instead of to the console, and the
		/// context argument is dropped.
		/// </summary>
		public static void Log(object message) => Player.Write("Log", message);
		public static void Log(object message, Object context) => Player.Write("Log", message);
		public static void LogWarning(object message) => Player.Write("Warning", message);
		public static void LogWarning(object message, Object context) => Player.Write("Warning", message);
		public static void LogError(object message) => Player.Write("Error", message);
		public static void LogError(object message, Object context) => Player.Write("Error", message);
		public static void LogException(Exception e) => Player.Write("Exception", e);
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) => Player.rays.Add(new Ray(start, dir));
		public static void DrawRay(Vector3 start, Vector3 dir) => DrawRay(start, dir, Color.white, 0);
	}

	/// <summary>PlayerPrefs kept in memory and, on Save or shut-down, in a file under persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string File => Path.Combine(Application.persistentDataPath, "playerprefs.json");

		internal static void Load()
		{
			values = new Dictionary<string, object>();
			if (!System.IO.File.Exists(File)) return;
			foreach (var e in JsonSerializer.Deserialize<Dictionary<string, string[]>>(System.IO.File.ReadAllText(File)))
				values[e.Key] = e.Value[0] == "i" ? int.Parse(e.Value[1]) : e.Value[0] == "f" ? float.Parse(e.Value[1], System.Globalization.CultureInfo.InvariantCulture) : (object)e.Value[1];
		}
		public static void Save() => System.IO.File.WriteAllText(File, JsonSerializer.Serialize(values.ToDictionary(e => e.Key,
			e => new[] { e.Value is int ? "i" : e.Value is float ? "f" : "s", Convert.ToString(e.Value, System.Globalization.CultureInfo.InvariantCulture) })));

		public static void SetInt(string key, int value) => values[key] = value;
		public static void SetFloat(string key, float value) => values[key] = value;
		public static void SetString(string key, string value) => values[key] = value ?? "";
		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => values.ContainsKey(key);
		public static void DeleteKey(string key) => values.Remove(key);
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(byte[] data) { this.data = data; }
		public byte[] bytes => (byte[])data.Clone();
		public string text => System.Text.Encoding.UTF8.GetString(data);
	}

	public static class Resources
	{
		/// <summary>The file path.* (or path itself) under the host's Resources folder, as a TextAsset.</summary>
		public static Object Load(string path)
		{
			string folder = Player.settings.resourcesPath;
			if (folder == null || !Directory.Exists(folder)) return null;
			string full = Path.Combine(folder, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			// A file of any extension that matches the name is read as a TextAsset, taking the
			// first in ordinal order, while Unity returns the asset as its imported type.
			string file = System.IO.File.Exists(full) ? full
				: Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
			return file == null ? null : new TextAsset(System.IO.File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
		}
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			if (type == typeof(GameObject)) return Engine.Objects.Where(g => !g.destroyed).ToArray();
			return Engine.FindAll(type, false).ToArray();
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal int sceneIndex, frames;
		internal bool done;
		public bool isDone => done;
		public float progress => done ? 1f : frames > 0 ? 0.9f : 0f;
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		internal static Scene active = new Scene { name = "", buildIndex = -1 };
		internal static readonly List<AsyncOperation> pending = new List<AsyncOperation>();
		public static event Events.UnityAction<Scene, Scene> activeSceneChanged;
		internal static void ClearEvents() => activeSceneChanged = null;

		public static Scene GetActiveScene() => active;

		public static void LoadScene(int index) => Queue(index, true);
		public static void LoadScene(string name) => Queue(Player.IndexOf(name), true);
		public static AsyncOperation LoadSceneAsync(int index) => Queue(index, false);
		public static AsyncOperation LoadSceneAsync(string name) => Queue(Player.IndexOf(name), false);

		static AsyncOperation Queue(int index, bool now)
		{
			if (index < 0 || index >= Player.scenes.Count) { Debug.LogError("Scene " + index + " couldn't be loaded because it has not been added to the build settings"); return null; }
			var op = new AsyncOperation { sceneIndex = index, frames = now ? 1 : 0 };
			pending.Add(op);
			return op;
		}

		/// <summary>At the end of a frame: a load asked for in an earlier frame, and let to activate, takes place.</summary>
		internal static void EndOfFrame()
		{
			if (pending.Count == 0) return;
			AsyncOperation op = pending[0];
			if (op.frames++ == 0 || !op.allowSceneActivation) return;
			pending.RemoveAt(0);
			Load(op.sceneIndex);
			op.done = true;
		}

		internal static void Load(int index)
		{
			Scene old = active;
			foreach (GameObject go in Engine.Objects.Where(g => g.transform.parent == null && !g.keep).ToList()) Engine.DestroyNow(go);
			active = new Scene { name = Player.scenes[index].name, buildIndex = index };
			Time.levelLoad = Time.now;
			Player.Build(Player.scenes[index].build);
			activeSceneChanged?.Invoke(old, active);
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
