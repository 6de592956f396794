// The host side of the engine stand-in: a program (the example or a test) starts the player,
// registers the scenes a build would hold, steps frames, feeds input and reads what came out.
// Written for this project's runs and tests. Not the engine's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Player
	{
		/// <summary>What the device and the build say; the host sets them before Start.</summary>
		public class Settings
		{
			public RuntimePlatform platform = RuntimePlatform.Android;
			public SystemLanguage systemLanguage = SystemLanguage.English;
			public string bundleIdentifier = "com.example.app";
			public NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			public string persistentDataPath;
			public string resourcesPath;
			public int screenWidth = 480, screenHeight = 800;
			public float dpi = 160;
			public ScreenOrientation orientation = ScreenOrientation.Portrait;
			public int? processorCount;
			public int seed;
		}

		internal static Settings settings = new Settings();
		internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		internal static readonly List<string> opened = new List<string>();
		internal static readonly List<string> log = new List<string>();
		internal static readonly List<Ray> rays = new List<Ray>();
		internal static readonly List<string> analytics = new List<string>();
		internal static readonly List<Vector2> clicks = new List<Vector2>();
		static readonly List<List<Touch>> touchQueue = new List<List<Touch>>();
		static readonly List<(int frame, KeyCode key)> keyQueue = new List<(int, KeyCode)>();
		internal static bool quitAsked;
		static bool running;

		public static Settings Current => settings;
		public static IReadOnlyList<string> Log => log;
		public static IReadOnlyList<string> Opened => opened;
		public static IReadOnlyList<string> Analytics => analytics;
		public static IReadOnlyList<Ray> Rays => rays;
		/// <summary>What the last frame's OnGUI calls drew, frontmost behaviour first.</summary>
		public static IReadOnlyList<GUI.Drawn> Drawn => GUI.drawn;
		public static bool QuitAsked => quitAsked;
		internal static void Write(string kind, object message)
		{
			string line = kind + ": " + message;
			log.Add(line);
		}

		/// <summary>Starts a fresh player: no objects, no scenes, time at zero, PlayerPrefs read back from persistentDataPath.</summary>
		public static void Start(Settings s = null)
		{
			if (running) Shutdown();
			settings = s ?? new Settings();
			if (settings.persistentDataPath == null)
				settings.persistentDataPath = Directory.CreateTempSubdirectory("player").FullName;
			Directory.CreateDirectory(settings.persistentDataPath);
			Engine.Clear();
			scenes.Clear(); opened.Clear(); log.Clear(); rays.Clear(); analytics.Clear(); clicks.Clear(); touchQueue.Clear(); keyQueue.Clear();
			Input.current = new Touch[0]; Input.down.Clear(); Input.up.Clear();
			Time.now = Time.delta = Time.real = Time.levelLoad = 0; Time.frames = 0; Time.scale = 1; Time.fixedDeltaTime = 0.02f;
			Random.InitState(settings.seed);
			QualitySettings.level = 3;
			AudioListener.pause = false;
			SceneManager.pending.Clear(); SceneManager.active = new Scene { name = "", buildIndex = -1 }; SceneManager.ClearEvents();
			PlayerPrefs.Load();
			quitAsked = false;
			running = true;
		}

		/// <summary>Registers the next scene of the build, with the builder that makes its objects.</summary>
		public static int AddScene(string name, Action build)
		{
			scenes.Add((name, build));
			return scenes.Count - 1;
		}

		internal static int IndexOf(string name) => scenes.FindIndex(s => s.name == name);

		/// <summary>Loads a scene at once, as the player does with the first scene.</summary>
		public static void LoadScene(int index) => SceneManager.Load(index);
		public static void LoadScene(string name) => SceneManager.Load(IndexOf(name));

		/// <summary>Makes objects as a scene file holds them: their Awake and OnEnable come once all are made and set.</summary>
		public static void Build(Action build)
		{
			Engine.building++;
			try { build(); }
			finally { Engine.building--; }
			if (Engine.building == 0) Engine.FinishBuild();
		}

		/// <summary>Takes an object and its children out of the scene as a prefab: never woken, copied by Instantiate.</summary>
		public static GameObject Prefab(GameObject go)
		{
			Engine.MakeAsset(go);
			return go;
		}

		/// <summary>A touch for the frame after the ones already queued (offset 0: the next frame).</summary>
		public static void Touch(Vector2 position, TouchPhase phase, Vector2 delta = default, int offset = 0)
		{
			while (touchQueue.Count <= offset) touchQueue.Add(new List<Touch>());
			touchQueue[offset].Add(new Touch { position = position, phase = phase, deltaPosition = delta, tapCount = 1 });
		}

		/// <summary>A tap: a touch that begins in the next frame and ends in the one after.</summary>
		public static void Tap(Vector2 position)
		{
			Touch(position, TouchPhase.Began);
			Touch(position, TouchPhase.Ended, default, 1);
		}

		/// <summary>A key pressed in the next frame and released in the one after.</summary>
		public static void Key(KeyCode key)
		{
			keyQueue.Add((Time.frames + 1, key));
		}

		/// <summary>A click for the next frame's GUI, at a screen point with the origin top left.</summary>
		public static void Click(float x, float y) => clicks.Add(new Vector2(x, y));

		public static void MouseAt(Vector3 position) => Input.mousePosition = position;

		/// <summary>The application is sent to the background (true) or comes back (false).</summary>
		public static void Pause(bool paused) => Engine.Broadcast("OnApplicationPause", paused, true);

		/// <summary>One frame of dt seconds; nothing happens once Quit was asked.</summary>
		public static void Frame(float dt = 1f / 60f)
		{
			if (quitAsked) return;
			Time.frames++;
			Time.delta = dt;
			Time.real += dt;
			Time.now += dt * Time.scale;
			Input.current = touchQueue.Count > 0 ? touchQueue[0].ToArray() : new Touch[0];
			if (touchQueue.Count > 0) touchQueue.RemoveAt(0);
			Input.down.Clear(); Input.up.Clear();
			foreach (var k in keyQueue.Where(k => k.frame == Time.frames)) Input.down.Add(k.key);
			foreach (var k in keyQueue.Where(k => k.frame == Time.frames - 1)) Input.up.Add(k.key);
			keyQueue.RemoveAll(k => k.frame < Time.frames);
			Engine.Frame();
			clicks.Clear();
			SceneManager.EndOfFrame();
		}

		public static void Frames(int count, float dt = 1f / 60f)
		{
			for (int i = 0; i < count && !quitAsked; i++) Frame(dt);
		}

		/// <summary>Frames of dt until the host's clock has moved on by the given seconds.</summary>
		public static void Run(float seconds, float dt = 1f / 60f)
		{
			float end = Time.real + seconds - 1e-4f;
			while (Time.real < end && !quitAsked) Frame(dt);
		}

		/// <summary>Frames until the condition holds or the seconds run out; true when it held.</summary>
		public static bool RunUntil(Func<bool> condition, float seconds, float dt = 1f / 60f)
		{
			float end = Time.real + seconds;
			while (!condition())
			{
				if (Time.real >= end || quitAsked) return false;
				Frame(dt);
			}
			return true;
		}

		/// <summary>The host shuts the player down: OnApplicationQuit, PlayerPrefs saved, every object destroyed.</summary>
		public static void Shutdown()
		{
			if (!running) return;
			Engine.Broadcast("OnApplicationQuit", null, false);
			PlayerPrefs.Save();
			foreach (GameObject go in Engine.Objects.Where(g => g.transform.parent == null).ToList()) Engine.DestroyNow(go);
			Engine.Clear();
			running = false;
		}
	}
}
