// The start: does the engine's part and no more. It registers the two scenes a build would hold,
// starts the ad server stand-in and points the engine stand-in's network at it, runs the player
// frame by frame, taps the pre-ad's continue area once the ad shows, and prints what happened.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using QualatraLevelCompleted;

static class Program
{
	static int Main()
	{
		// StartAdServer blocks until the server prints its address, so the address is known before
		// any scene runs. The finally kills the server process whether Play returns 0, returns 1
		// or throws, and Main's return value becomes the exit code.
		Process server = StartAdServer(out string address);
		Environment.SetEnvironmentVariable("STANDIN_NETWORK_BASE", address);
		Console.WriteLine("ad server stand-in at " + address);
		try { return Play(); }
		finally { server.Kill(); }
	}

	static int Play()
	{
		// The tap position computed in Play comes from Screen.width and Screen.height, so these
		// two sizes feed that arithmetic.
		Player.Start(new Player.Settings { screenWidth = 480, screenHeight = 800 });
		// PreAd is registered first and Level1 second. LoadScene(0), bridge.nextLevel = 1 and the
		// buildIndex == 1 check all assume this order gives them indices 0 and 1.
		Player.AddScene("PreAd", PreAdScene);
		Player.AddScene("Level1", LevelScene);
		Player.LoadScene(0);

		// The pre-ad asks the server for its image, downloads it and shows it.
		bool shown = Player.RunUntil(() => Player.Drawn.Any(d => d.texture is Texture2D t && t.name != "placeholder" && t.width > 64), 10);
		// This uses the same test as the wait above. Blank names every scene texture "placeholder"
		// and makes none wider than 64, so the first texture passing both checks is the downloaded
		// ad. If nothing matched, ad is null, but it is only used after the shown check.
		Texture ad = Player.Drawn.Select(d => d.texture).FirstOrDefault(t => t is Texture2D && t.name != "placeholder" && t.width > 64);
		if (!shown) { Console.WriteLine("the pre-ad showed no image"); return 1; }
		Console.WriteLine("pre-ad shown: an image of " + ad.width + "x" + ad.height);

		// The continue area lies below image row 416 of the ad, fitted to the screen.
		float scale = Math.Min(Screen.height / (float)ad.height, Screen.width / (float)ad.width);
		// For an 800-by-1024 image on the 480x800 screen: scale = min(800/1024, 480/800) = 0.6 and
		// top = 400 - 512*0.6 = 92.8. The tap then lands at 92.8 + 430*0.6 = 350.8, which is 14
		// image rows below row 416.
		float top = Screen.height / 2f - ad.height / 2f * scale;
		Player.Click(Screen.width / 2f, top + 430 * scale);
		Console.WriteLine("tapped the continue area");

		// Each RunUntil that returns false makes Play print the reason and return 1.
		if (!Player.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 10)) { Console.WriteLine("the level did not load"); return 1; }
		Console.WriteLine("level loaded: " + SceneManager.GetActiveScene().name);

		// The test treats the cookie's renderer turning off as the ball having reached it. Find
		// needs the "Cookie" object that LevelScene creates.
		if (!Player.RunUntil(() => !GameObject.Find("Cookie").GetComponent<Renderer>().enabled, 10)) { Console.WriteLine("the ball never reached the cookie"); return 1; }
		Console.WriteLine("the ball reached the cookie");

		// LevelCompleted.success, stars and score are static, so they can be read without finding
		// the screen object.
		if (!Player.RunUntil(() => LevelCompleted.success, 10)) { Console.WriteLine("the level was not cleared"); return 1; }
		Console.WriteLine("level cleared: stars " + LevelCompleted.stars + ", score " + LevelCompleted.score);
		Player.Shutdown();
		return 0;
	}

	/// <summary>
	/// The "placeholder" name and a size of at most 64 keep these textures out of the ad test in
	/// Play.
	/// </summary>
	static Texture2D Blank(int w, int h) => new Texture2D(w, h) { name = "placeholder" };

	/// <summary>Scene 0 as its scene file holds it.</summary>
	static void PreAdScene()
	{
		// The bridge receives this object as its GlobalVariables prefab.
		var globals = Player.Prefab(new GameObject("GlobalVariables"));
		globals.AddComponent<GlobalVariables>();
		new GameObject("About").AddComponent<About>();
		var optimizer = new GameObject("Optimize Screen Resolution").AddComponent<OptimizeScreen>();
		optimizer.loadImage = Blank(64, 64);
		optimizer.backgroundTexture = Blank(64, 64);
		var indicator = new GameObject("Loading Indicator").AddComponent<loadingActivityIndicator>();
		indicator.loadImage = Blank(64, 64);
		var bridge = new GameObject("PreAd").AddComponent<CallJavaBridge>();
		bridge.GlobalVariables = globals;
		bridge.loadingImage = Blank(64, 64);
		bridge.exitButton = Blank(20, 20);
		bridge.backgroundTexture = Blank(4, 4);
		bridge.myAppName = "Example Game";
		bridge.myAppVersion = "1.0";
		bridge.myBundleIdentifierAndroid = "com.example.app";
		bridge.myBundleVersion = "1.0";
		bridge.myBundleVersionCode = 1;
		bridge.nextLevel = 1;
	}

	/// <summary>Scene 1: a camera with the GameManager, a ball above a cookie, the Restart button.</summary>
	static void LevelScene()
	{
		var completed = Player.Prefab(new GameObject("LevelCompleted"));
		completed.AddComponent<LevelCompleted>();
		var poof = Player.Prefab(new GameObject("Poof"));

		// The MainCamera tag is what lets Camera.main find this camera.
		var camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.transform.position = new Vector3(0, 0, -10);
		camera.AddComponent<Camera>().orthographic = true;
		camera.AddComponent<AudioSource>();
		var manager = camera.AddComponent<GameManager>();
		manager.levelCompletedPrefab = completed;
		manager.gameClearClip = new AudioClip { name = "clear", length = 1 };

		// The ball starts at y 6 with a Rigidbody, above the cookie at the origin.
		var ball = new GameObject("BallWithModel") { tag = "AffectedByWind" };
		ball.transform.position = new Vector3(0, 6, 0);
		ball.AddComponent<Rigidbody>();
		ball.AddComponent<SphereCollider>();
		ball.AddComponent<MeshRenderer>();
		ball.AddComponent<AudioSource>();
		// Ball expects the model to be its second child, so Shadow must be added before Model.
		// Likewise Mesh must be the model's second child, after Armature, because Ball.Restart
		// re-enables the renderer on the model's child 1.
		new GameObject("Shadow").transform.SetParent(ball.transform);
		var model = new GameObject("Model");
		model.transform.SetParent(ball.transform);
		var ballComponent = ball.AddComponent<Ball>();
		ballComponent.animator = model.AddComponent<Animator>();
		var anim = model.AddComponent<Animation>();
		anim.AddClip(new AnimationClip { name = "chomp", length = 1, wrapMode = WrapMode.Once }, "chomp");
		anim.AddClip(new AnimationClip { name = "happy", length = 1, wrapMode = WrapMode.Once }, "happy");
		anim.AddClip(new AnimationClip { name = "idle", length = 1, wrapMode = WrapMode.Loop }, "idle");
		new GameObject("Armature").transform.SetParent(model.transform);
		var mesh = new GameObject("Mesh");
		mesh.transform.SetParent(model.transform);
		mesh.AddComponent<SkinnedMeshRenderer>();

		var cookie = new GameObject("Cookie");
		cookie.transform.localScale = new Vector3(2, 2, 2);
		// The cookie's collider is a trigger, so the ball passes into it instead of bouncing off.
		cookie.AddComponent<BoxCollider>().isTrigger = true;
		cookie.AddComponent<MeshRenderer>();
		var eaten = new GameObject("Eaten");
		// Passing false keeps Eaten at zero local offset inside the scaled cookie.
		eaten.transform.SetParent(cookie.transform, false);
		eaten.AddComponent<MeshRenderer>().enabled = false;
		var cookieComponent = cookie.AddComponent<Cookie>();
		cookieComponent.chompParticle = poof;
		cookieComponent.finalChomp = poof;
		cookieComponent.ballPoof = poof;

		var restart = new GameObject("Restart");
		restart.transform.position = new Vector3(8, 12, 0);
		// The Restart button starts with its collider and renderer disabled, so it can be neither
		// seen nor tapped until something enables them.
		restart.AddComponent<BoxCollider>().enabled = false;
		restart.AddComponent<MeshRenderer>().enabled = false;
		restart.AddComponent<MenuButtons>();
	}

	static Process StartAdServer(out string address)
	{
		// For a base directory of root/example/bin/Debug/net10.0/, the four ".." steps reach root,
		// and the parent's name supplies "Debug". The result is
		// root/stubs/AdServer/bin/Debug/net10.0/AdServer.dll.
		string dll = Path.Combine(AppContext.BaseDirectory, "../../../../stubs/AdServer/bin",
			new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net10.0/AdServer.dll");
		var server = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.GetFullPath(dll) + "\"") { RedirectStandardOutput = true, UseShellExecute = false });
		address = server.StandardOutput.ReadLine().Substring("listening ".Length).TrimEnd('/');
		// This thread keeps reading the server's output so the redirected pipe keeps draining.
		// Because it is a background thread, it does not keep this process alive.
		new System.Threading.Thread(() => { string line; while ((line = server.StandardOutput.ReadLine()) != null) Console.WriteLine("  ad server: " + line); }) { IsBackground = true }.Start();
		return server;
	}
}
