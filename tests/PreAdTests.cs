/*
 * Drives the pre-ad and post-ad behaviours through a simulated player. Each test resets statics
 * and starts a player with new temporary resource and data folders. It registers scene 0, built by
 * PreAd.Build, and an empty scene 1, then loads scene 0. The test then steps frames with
 * Player.RunUntil and checks what was drawn, what the stub AdServer received, which URLs were
 * opened and whether a quit was asked. The test that points the network at its own listener
 * restarts AdServer afterwards, and Dispose removes ShowPreAd objects before the next player
 * start.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Scene 0 of the build (the pre-ad, made as example/Program.cs makes it) and an empty scene 1.</summary>
static class PreAd
{
	/// <summary>
	/// Resolves four folders above the test binaries to the stub server's pre-ad images, which
	/// tests copy into resource or cache folders.
	/// </summary>
	public static readonly string Images = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/AdServer/images/preads"));
	/// <summary>
	/// GameObject.Find returns null when no object has this exact name, so the GetComponent call
	/// then fails with a null reference.
	/// </summary>
	public static GlobalVariables Globals => GameObject.Find("_KC Global Variable - do not destroy").GetComponent<GlobalVariables>();
	/// <summary>
	/// Build index 0 is the pre-ad scene and 1 is the level, so tests wait for this to become 1.
	/// </summary>
	public static int Scene => SceneManager.GetActiveScene().buildIndex;
	/// <summary>The ad image drawn in the last frame (the placeholders are 64 points or less).</summary>
	public static Texture Ad => Player.Drawn.Select(d => d.texture).FirstOrDefault(t => t is Texture2D && t.width > 64);

	/// <summary>
	/// Each call creates new temporary directories, so every player starts with empty Resources and
	/// persistent data; the default 480x800 portrait size is the screen that the click coordinates
	/// in the tests are chosen for.
	/// </summary>
	public static Player.Settings Settings(int w = 480, int h = 800, ScreenOrientation o = ScreenOrientation.Portrait) =>
		new Player.Settings { screenWidth = w, screenHeight = h, orientation = o,
			resourcesPath = Directory.CreateTempSubdirectory("res").FullName, persistentDataPath = Directory.CreateTempSubdirectory("player").FullName };

	/// <summary>A fresh player at scene 0; a second visit loads scene 0 again, finding the global object.</summary>
	public static void Start(Action<CallJavaBridge> set = null, Player.Settings settings = null, Action extra = null, bool secondVisit = false)
	{
		// Resets static state before the player starts, so values left by an earlier test are not
		// seen here.
		Host.FreshStatics();
		Player.Start(settings ?? Settings());
		// Registration order gives the build indices: "PrePostAd" is 0 and "Level1" is 1; extra
		// runs after Build while the scene is constructed.
		Player.AddScene("PrePostAd", () => { Build(set); extra?.Invoke(); });
		Player.AddScene("Level1", () => new GameObject("Level1"));
		Player.LoadScene(0);
		// The second load of scene 0 finds the global object left by the first, which is how tests
		// reach the post-ad path that requests postad.pl.
		if (secondVisit) Player.LoadScene(0);
	}

	static Texture2D Blank(int w, int h) => new Texture2D(w, h) { name = "placeholder" };

	static void Build(Action<CallJavaBridge> set)
	{
		// The globals object is wrapped by Player.Prefab and handed to the bridge as its
		// GlobalVariables reference instead of only being placed in the scene.
		var globals = Player.Prefab(new GameObject("GlobalVariables"));
		globals.AddComponent<GlobalVariables>();
		// Patch 7 shows up as the last part of the posted kit version, 1.0.7 in the query test.
		new GameObject("About").AddComponent<About>().patch = 7;
		var optimizer = new GameObject("Optimize Screen Resolution").AddComponent<OptimizeScreen>();
		// All placeholders are 64 points or smaller, so PreAd.Ad, which only takes textures wider
		// than 64, never mistakes them for the ad.
		optimizer.loadImage = optimizer.backgroundTexture = Blank(64, 64);
		new GameObject("Loading Indicator").AddComponent<loadingActivityIndicator>().loadImage = Blank(64, 64);
		var bridge = new GameObject("PreAd").AddComponent<CallJavaBridge>();
		bridge.GlobalVariables = globals;
		bridge.loadingImage = Blank(64, 64);
		bridge.exitButton = Blank(20, 20);
		bridge.backgroundTexture = Blank(4, 4);
		// The query test expects this name posted as "mygame2": lowercased, with the space and
		// punctuation removed.
		bridge.myAppName = "My Game 2!";
		bridge.myAppVersion = bridge.myBundleVersion = "1.0";
		// The bundle id names the cached file (com.example.app.jpg) and appears in the store URL
		// the store input opens.
		bridge.myBundleIdentifierAndroid = "com.example.app";
		bridge.myBundleVersionCode = 1;
		bridge.nextLevel = 1;
		// The callback runs last, so a test can override any default set above.
		set?.Invoke(bridge);
	}

	/// <summary>
	/// The folder is created first because File.Copy does not create directories; File.Copy also
	/// fails if the target exists, which the fresh folders from Settings avoid.
	/// </summary>
	public static void Copy(string image, string folder, string name)
	{
		Directory.CreateDirectory(folder);
		File.Copy(Path.Combine(Images, image), Path.Combine(folder, name));
	}
}

/// <summary>CallJavaBridge (pre-ad and post-ad), ShowPreAd, PostPreAdWindowsPhone and CalliOSPreAd_v2.</summary>
public class PreAdTests : IDisposable
{
	// ShowPreAd kills the process in OnApplicationQuit, which the next player start would send.
	public void Dispose()
	{
		// DestroyImmediate removes the objects at once, without needing another frame to run.
		foreach (ShowPreAd promo in Object.FindObjectsOfType<ShowPreAd>()) Object.DestroyImmediate(promo.gameObject);
	}

	[Fact]
	public void PreAd_shows_a_spinner_then_the_ad_it_downloads_and_caches_and_its_continue_area_loads_the_next_level()
	{
		AdServer.Start();
		PreAd.Start();
		Player.Frame();
		// After one frame only the loading image is drawn, before any ad has arrived.
		Assert.Contains(Player.Drawn, d => d.texture == Object.FindObjectOfType<CallJavaBridge>().loadingImage);
		Assert.True(Player.RunUntil(() => PreAd.Ad != null, 10));
		Assert.True(AdServer.Got("POST /android/ad/pread/pread.pl "));
		// 800 is the portrait screen height, so the downloaded ad fills the screen vertically.
		Assert.Equal(800, PreAd.Ad.height);
		// The download is cached under persistentDataPath/prepostad, named by the bundle id.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "prepostad", "com.example.app.jpg")));
		Assert.False(Object.FindObjectOfType<CallJavaBridge>().IsPlayServicesAvailable());
		// On the 480x800 screen, (240, 600) lies in the continue area below the store area.
		Player.Click(240, 600);
		Assert.True(Player.RunUntil(() => PreAd.Scene == 1, 10));
		// global_postpread holds "pread" after the pre-ad has handed over to the level.
		Assert.Equal("pread", PreAd.Globals.global_postpread);
	}

	[Theory]
	[InlineData("Resources")]
	[InlineData("prepostad")]
	public void PreAd_takes_the_ad_from_Resources_or_its_cache_before_downloading(string source)
	{
		AdServer.Start();
		var settings = PreAd.Settings();
		// The Resources case writes into the resources sub-folder the bridge reads; the cache case
		// writes into persistentDataPath/prepostad.
		string folder = source == "Resources" ? Path.Combine(settings.resourcesPath, "_QualatraBasic/pp") : Path.Combine(settings.persistentDataPath, source);
		// The landscape image is stored under the portrait name, so a width of 800 shows the local
		// file was used rather than the downloaded portrait ad, which is 800 high.
		PreAd.Copy("com.example.app_landscape.jpg", folder, "com.example.app.jpg");
		PreAd.Start(settings: settings);
		Assert.True(Player.RunUntil(() => PreAd.Ad != null, 10));
		Assert.Equal(800, PreAd.Ad.width);
	}

	[Fact]
	public void PreAd_without_a_server_shows_a_cached_ad_of_its_orientation_else_goes_on_to_the_level()
	{
		AdServer.Unreachable();
		foreach (string image in new[] { "com.example.app.jpg", "com.example.app_landscape.jpg" })
		{
			var settings = PreAd.Settings();
				// Files become com.example.cached.jpg and com.example.cached_landscape.jpg, so the
				// cached ad does not carry this app's bundle id.
				PreAd.Copy(image, Path.Combine(settings.persistentDataPath, "prepostad"), image.Replace("app", "cached"));
			PreAd.Start(settings: settings);
			bool shown = false;
			// shown is latched with |= because the ad may be drawn only briefly before scene 1
			// loads; a width of 480 marks the portrait image on the 480-wide screen.
			Assert.True(Player.RunUntil(() => (shown |= PreAd.Ad?.width == 480) || PreAd.Scene == 1, 10));
			// Only the portrait file is shown; with only the landscape file cached, the player
			// goes straight to scene 1.
			Assert.Equal(image == "com.example.app.jpg", shown);
		}
	}

	[Theory]
	[InlineData("close", false)]
	[InlineData("escape", false)]
	[InlineData("continue", false)]
	[InlineData("store", false)]
	[InlineData("close", true)]
	[InlineData("escape", true)]
	[InlineData("continue", true)]
	[InlineData("store", true)]
	public void PreAd_goes_on_to_the_level_and_the_post_ad_quits_from_each_of_its_inputs(string input, bool postAd)
	{
		AdServer.Start();
		PreAd.Start(secondVisit: postAd);
		Assert.True(Player.RunUntil(() => PreAd.Ad != null, 10));
		Assert.True(AdServer.Got(postAd ? "/postad/postad.pl " : "/pread/pread.pl "));
		// On 480x800, close is at the top-right corner (469, 10), store at y 408 and continue at y
		// 420, just below the store point.
		if (input == "escape") Player.Key(KeyCode.Escape);
		else Player.Click(input == "close" ? 469 : 240, input == "close" ? 10 : input == "store" ? 408 : 420);
		Assert.True(Player.RunUntil(() => postAd ? Player.QuitAsked : PreAd.Scene == 1, 10));
		// Only the store input opens a URL, the market page for the bundle id.
		Assert.Equal(input == "store" ? new[] { "market://details?id=com.example.app" } : new string[0], Player.Opened);
		// The post-ad asks to quit instead of loading, so it stays on scene 0.
		Assert.Equal(postAd ? 0 : 1, PreAd.Scene);
	}

	[Fact]
	public void Post_ad_after_a_pause_and_a_resume_goes_on_to_the_next_level_like_a_pre_ad()
	{
		AdServer.Start();
		PreAd.Start();
		Assert.True(Player.RunUntil(() => PreAd.Ad != null, 10));
		Player.Key(KeyCode.Escape);
		Assert.True(Player.RunUntil(() => PreAd.Scene == 1, 10));
		// Reloading scene 0 reaches the post-ad; after a pause and resume it is expected to load
		// scene 1 like a pre-ad and not ask to quit.
		Player.LoadScene(0);
		Assert.True(Player.RunUntil(() => PreAd.Ad != null, 10));
		Player.Pause(true);
		Player.Pause(false);
		Player.Key(KeyCode.Escape);
		Assert.True(Player.RunUntil(() => PreAd.Scene == 1, 10));
		Assert.False(Player.QuitAsked);
	}

	[Theory]
	[InlineData(true, false)]
	[InlineData(false, true)]
	public void PreAd_of_a_premium_or_kids_app_asks_the_server_but_shows_no_ad(bool premium, bool kids)
	{
		AdServer.Start();
		PreAd.Start(b => { b.premiumApp = premium; b.familyApp = kids; });
		bool shown = false;
		// The ad is checked on every frame until scene 1 loads, so even a brief draw would be
		// caught.
		Assert.True(Player.RunUntil(() => { shown |= PreAd.Ad != null; return PreAd.Scene == 1; }, 10));
		Assert.False(shown);
		Assert.True(AdServer.Got("/pread/pread.pl "));
		// The bridge's premium and family flags are expected to be copied into the global object.
		Assert.Equal(premium, PreAd.Globals.premiumApp);
		Assert.Equal(kids, PreAd.Globals.familyApp);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PreAd_whose_server_answers_no_ad_address_goes_on_and_the_post_ad_quits(bool postAd)
	{
		// Binding to port 0 lets the OS pick a free port; the probe is stopped so the HttpListener
		// can bind that port.
		var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		probe.Start();
		string at = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		var noAd = new System.Net.HttpListener { Prefixes = { at } };
		noAd.Start();
		// Answers every request with the body "no ad"; the loop ends when noAd.Close makes
		// GetContextAsync fail.
		_ = System.Threading.Tasks.Task.Run(async () => { while (true) (await noAd.GetContextAsync()).Response.Close("no ad"u8.ToArray(), false); });
		// Points the player's network base at this listener in place of the stub AdServer.
		Environment.SetEnvironmentVariable("STANDIN_NETWORK_BASE", at);
		try
		{
			PreAd.Start(secondVisit: postAd);
			Assert.True(Player.RunUntil(() => postAd ? Player.QuitAsked : PreAd.Scene == 1, 10));
		}
		finally { noAd.Close(); AdServer.Start(); }
	}

	[Theory]
	[InlineData("com.example.app", false, true, true)]
	[InlineData("com.example.amazon.app", false, true, false)]
	[InlineData("com.example.samsung.app", false, false, false)]
	[InlineData("com.example.huawei.app", false, true, false)]
	[InlineData("com.example.app.underground", false, false, false)]
	[InlineData("com.example.amazon.app", true, false, false)]
	public void PreAd_store_ids_set_age_verification_and_the_kids_flag(string bundle, bool premium, bool age, bool kids)
	{
		PreAd.Start(b =>
		{
			b.myBundleIdentifierAndroid = bundle;
			b.premiumApp = premium;
			// Every flag starts true, so each row's expected values show what the bundle id and
			// premium setting keep; only the plain bundle keeps the kids flag, and premium clears
			// age verification.
			b.ageVerification = b.familyApp = b.ageVerificationAmazon = b.ageVerificationHuawei = true;
		});
		Assert.Equal(age, PreAd.Globals.ageVerification);
		Assert.Equal(kids, PreAd.Globals.familyApp);
	}

	[Theory]
	[InlineData(480, 800, ScreenOrientation.Portrait, "p")]
	[InlineData(800, 480, ScreenOrientation.LandscapeRight, "l")]
	[InlineData(800, 480, ScreenOrientation.AutoRotation, "l")]
	public void PreAd_posts_the_cleaned_app_name_the_ad_type_of_its_orientation_and_the_kit_version(int w, int h, ScreenOrientation o, string type)
	{
		AdServer.Start();
		PreAd.Start(settings: PreAd.Settings(w, h, o));
		// Two frames are enough for the request to be posted before the server log is checked.
		Player.Frames(2);
		Assert.True(AdServer.Got("&app_name=mygame2&app_id=com.example.app&"));
		// r_adtype is "p" for portrait and "l" for a wide screen, including AutoRotation at
		// 800x480.
		Assert.True(AdServer.Got("&qualatra_ver=1.0&qualatra_patch=1.0.7&r_adtype=" + type + "&pl=y"));
	}

	[Fact]
	public void PreAd_with_app_name_version_and_bundle_id_left_empty_uses_the_standard_ones_and_warns()
	{
		AdServer.Start();
		// The chained assignment empties all three fields at once.
		PreAd.Start(b => b.myAppName = b.myAppVersion = b.myBundleIdentifierAndroid = "");
		Player.Frame();
		Assert.Contains("app_ver=1.0&app_name=test&app_id=com.vendor.preadplugintest&", PreAd.Globals.global_app_query);
		// One warning per empty field gives three.
		Assert.Equal(3, Player.Log.Count(l => l.StartsWith("Warning: NO my")));
	}

	/// <summary>
	/// Builds a separate player whose scene 0 holds a ShowPreAd with a 480x600 portrait and an
	/// 800x480 landscape image, and whose scene 1 is "Entry".
	/// </summary>
	static void Promo(int w, int h)
	{
		Host.FreshStatics();
		Player.Start(new Player.Settings { screenWidth = w, screenHeight = h });
		Player.AddScene("Promo", () =>
		{
			var promo = new GameObject("Promo").AddComponent<ShowPreAd>();
			promo.preAdImagePortrait = new Texture2D(480, 600);
			promo.preAdImageLandscape = new Texture2D(800, 480);
		});
		Player.AddScene("Entry", () => new GameObject("Entry"));
		Player.LoadScene(0);
		// One frame lets the promo draw before tests click it.
		Player.Frame();
	}

	[Theory]
	[InlineData(480, 800, 480f, "market://search?q=qualatra", 560f)]
	[InlineData(800, 480, 200f, "https://", 300f)]
	public void ShowPreAd_opens_the_store_from_its_store_area_and_loads_the_next_level_below_it(int w, int h, float storeY, string store, float continueY)
	{
		Promo(w, h);
		Player.Click(w / 2f, storeY);
		Player.Frame();
		// Exactly one URL is opened: a market search in portrait and an https address in
		// landscape.
		Assert.StartsWith(store, Assert.Single(Player.Opened));
		Player.Click(w / 2f, continueY);
		Assert.True(Player.RunUntil(() => PreAd.Scene == 1, 1));
		// The continue click loads scene 1 without opening another URL.
		Assert.Single(Player.Opened);
	}

	[Fact]
	public void ShowPreAd_reached_from_the_entry_page_quits_on_continue()
	{
		Promo(480, 800);
		PlayerPrefs.SetInt("FromEnrty", 1);
		Player.Click(240, 700);
		Assert.True(Player.RunUntil(() => Player.QuitAsked, 1));
		// On continue, ShowPreAd sets "FromEnrty" to 99 and asks to quit instead of loading scene
		// 1.
		Assert.Equal(99, PlayerPrefs.GetInt("FromEnrty"));
		Assert.Equal(0, PreAd.Scene);
	}

	[Theory]
	[InlineData(RuntimePlatform.Android, false)]
	[InlineData(RuntimePlatform.IPhonePlayer, false)]
	[InlineData(RuntimePlatform.WSAPlayerARM, true)]
	[InlineData(RuntimePlatform.WindowsEditor, true)]
	public void PostPreAdWindowsPhone_switches_itself_off_on_other_platforms_while_both_keep_their_settings(RuntimePlatform platform, bool on)
	{
		PostPreAdWindowsPhone wp = null;
		CalliOSPreAd_v2 ios = null;
		Host.Scene(() =>
		{
			wp = new GameObject("PreAd").AddComponent<PostPreAdWindowsPhone>();
			ios = wp.gameObject.AddComponent<CalliOSPreAd_v2>();
			wp.nextLevel = 2;
			ios.nextLevel = 3;
		}, new Player.Settings { platform = platform });
		Player.Frame();
		// Only the WSAPlayerARM and WindowsEditor rows leave PostPreAdWindowsPhone enabled; the
		// iOS component stays enabled and both nextLevel values survive.
		Assert.Equal(on, wp.enabled);
		Assert.True(ios.enabled);
		Assert.Equal((2, 3), (wp.nextLevel, ios.nextLevel));
	}
}
