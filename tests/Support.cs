using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>What the tests share: a fresh player with one scene, and the ad server stand-in.</summary>
static class Host
{
	/// <summary>Starts a fresh player and loads one scene that the builder makes.</summary>
	public static void Scene(Action build, Player.Settings settings = null)
	{
		FreshStatics();
		if (AdServer.Base == null) AdServer.Unreachable();
		Player.Start(settings);
		Player.AddScene("Level", build);
		Player.LoadScene(0);
	}

	/// <summary>The game's static fields as a new process has them (the tests share one process).</summary>
	public static void FreshStatics()
	{
		foreach (Type t in typeof(GameManager).Assembly.GetTypes())
		{
			if (t.IsGenericTypeDefinition) continue;
			foreach (var f in t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
				if (!f.IsLiteral && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			t.TypeInitializer?.Invoke(null, null);
		}
	}

	/// <summary>A camera tagged MainCamera looking along +Z from z = -10.</summary>
	public static Camera Camera(bool orthographic = true)
	{
		var go = new GameObject("Main Camera") { tag = "MainCamera" };
		go.transform.position = new Vector3(0, 0, -10);
		var cam = go.AddComponent<Camera>();
		cam.orthographic = orthographic;
		cam.orthographicSize = 10;
		return cam;
	}

	public static Vector2 ScreenPoint(Vector3 world)
	{
		Camera cam = UnityEngine.Camera.main;
		float h = cam.orthographicSize * 2, w = h * cam.aspect;
		Vector3 d = world - cam.transform.position;
		return new Vector2((d.x / w + 0.5f) * Screen.width, (d.y / h + 0.5f) * Screen.height);
	}

	public static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger = false)
	{
		var go = new GameObject(name);
		go.transform.position = position;
		go.transform.localScale = size;
		go.AddComponent<BoxCollider>().isTrigger = trigger;
		return go;
	}

	public static AnimationClip Clip(string name, float length, bool loop = true) =>
		new AnimationClip { name = name, length = length, wrapMode = loop ? WrapMode.Loop : WrapMode.Once };

	public static Animation Animations(GameObject go, float length, params string[] names)
	{
		var anim = go.AddComponent<Animation>();
		foreach (string n in names) anim.AddClip(Clip(n, length), n);
		return anim;
	}

	public static Texture2D Texture(int w, int h) => new Texture2D(w, h);
}

/// <summary>The ad server stand-in in its own process on a free port; the engine's network setting points at it.</summary>
static class AdServer
{
	static Process process;
	public static readonly List<string> Requests = new List<string>();
	public static string Base;

	public static void Start()
	{
		Environment.SetEnvironmentVariable("STANDIN_NETWORK_BASE", Base ??= Launch());
		lock (Requests) Requests.Clear();
	}

	/// <summary>No server: the requests fail as they would without a connection.</summary>
	public static void Unreachable() => Environment.SetEnvironmentVariable("STANDIN_NETWORK_BASE", "http://127.0.0.1:9");

	static string Launch()
	{
		string bin = AppContext.BaseDirectory; // tests/bin/CONFIG/net10.0/
		string config = new DirectoryInfo(bin).Parent.Name;
		string root = Path.GetFullPath(Path.Combine(bin, "../../../.."));
		string dll = Path.Combine(root, "stubs/AdServer/bin", config, "net10.0/AdServer.dll");
		process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\"") { RedirectStandardOutput = true, UseShellExecute = false });
		AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { process.Kill(); } catch { } };
		string first = process.StandardOutput.ReadLine();
		new System.Threading.Thread(() => { string line; while ((line = process.StandardOutput.ReadLine()) != null) lock (Requests) Requests.Add(line); }) { IsBackground = true }.Start();
		return first.Substring("listening ".Length).TrimEnd('/');
	}

	public static bool Got(string part)
	{
		for (int i = 0; i < 50; i++)
		{
			lock (Requests) if (Requests.Exists(r => r.Contains(part))) return true;
			System.Threading.Thread.Sleep(20);
		}
		return false;
	}
}
