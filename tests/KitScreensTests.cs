/*
 * Tests the kit's other screens: the rating prompt, the social-network icon and menu, the start-up
 * screen optimizer with its quality check and exploder, and the loading spinner. Each test builds
 * its objects in a host scene, often adds a second scene to switch to, drives frames, clicks and
 * keys through Player, and checks panel states, time scale, screen size, saved prefs, logged
 * analytics, opened links and AdServer requests. The global settings object is created once and
 * survives scene loads, so settings made in one scene are visible after the next one loads.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The rating prompt, the social menu, the screen optimizer and the loading spinner.</summary>
public class KitScreensTests
{
	const string GlobalName = "_KC Global Variable - do not destroy";

	/// <summary>
	/// Reuses the global object if one exists, so scenes that call this again share a single set of
	/// settings.
	/// </summary>
	static GlobalVariables Global()
	{
		GameObject go = GameObject.Find(GlobalName);
		if (go) return go.GetComponent<GlobalVariables>();
		go = new GameObject(GlobalName);
		Object.DontDestroyOnLoad(go);
		return go.AddComponent<GlobalVariables>();
	}

	static Texture2D Named(string name, int w = 64, int h = 64) { Texture2D t = Host.Texture(w, h); t.name = name; return t; }

	/// <summary>
	/// The spinner is the only texture named "spinner", whether it comes from the optimizer or the
	/// loading indicator.
	/// </summary>
	static bool Spinning() => Player.Drawn.Any(d => d.texture && d.texture.name == "spinner");

	/// <summary>Clicks the middle of the last frame's button with this text, then runs that frame.</summary>
	static void Press(string text)
	{
		Rect r = Player.Drawn.First(d => d.kind == "Button" && d.text == text).rect;
		Player.Click(r.x + r.width / 2, r.y + r.height / 2);
		Player.Frame();
	}

	// ----- the rating prompt -----

	/// <summary>The rating canvas with every panel, text and overlay its inspector holds, a quit menu, and the quit scene (1).</summary>
	static RateItAutomatic RatingScene(Action<RateItAutomatic> set = null, Player.Settings settings = null)
	{
		RateItAutomatic rating = null;
		Host.Scene(() =>
		{
			rating = new GameObject("Rating").AddComponent<RateItAutomatic>();
			// Creates one object for each public GameObject, Text or InputField field. Text and
			// input objects start active; panel objects start inactive, except myPanel, which the
			// prompt itself hides on its first frame.
			foreach (var f in typeof(RateItAutomatic).GetFields())
			{
				Type t = f.FieldType;
				if (t != typeof(GameObject) && t != typeof(Text) && t != typeof(InputField)) continue;
				var go = new GameObject(f.Name);
				go.SetActive(t != typeof(GameObject) || f.Name == "myPanel");
				f.SetValue(rating, t == typeof(GameObject) ? go : go.AddComponent(t));
			}
			set?.Invoke(rating);
			var quit = new GameObject("Quit Menu").AddComponent<quitMenu>();
			quit.imageBackground = Host.Texture(64, 64);
			// Quitting goes to scene 1, the empty "Quit" scene added below.
			quit.gotoQuitLevel = 1;
		}, settings);
		Player.AddScene("Quit", () => { });
		return rating;
	}

	[Fact]
	public void Rating_prompt_on_quit_takes_stars_and_feedback_and_posts_them_to_rating_pl()
	{
		AdServer.Start();
		KCStars stars = null;
		GameObject spot = null;
		RateItAutomatic rating = RatingScene(r =>
		{
			Global().global_app_query = "app_id=com.example.app";
			spot = new GameObject("App Spot Android");
			stars = new GameObject("Stars").AddComponent<KCStars>();
			stars.starImages = Enumerable.Range(0, 5).Select(i => new GameObject("Star" + i).AddComponent<Image>()).ToArray();
			stars.buttonRate = new GameObject("Rate");
			stars.buttonOK = new GameObject("OK");
		});
		Player.Frame();
		Assert.False(rating.myPanel.activeSelf);

		Assert.True(rating.quitRating());
		Assert.True(rating.myPanel.activeSelf && rating.startPicturePanel.activeSelf);
		// The object named "App Spot Android" is hidden while the prompt is open and shown again
		// once it closes.
		Assert.False(spot.activeSelf);
		rating.realRating();
		Assert.True(rating.endPicturePanel.activeSelf);
		Assert.False(rating.startPicturePanel.activeSelf);

		// click takes a zero-based index: 4 is five stars and shows the Rate button; 3 is four
		// stars and shows OK, lights the first four stars and saves 4 under "kcstars".
		stars.click(4);
		Assert.True(stars.buttonRate.activeSelf);
		Assert.False(stars.buttonOK.activeSelf);
		stars.click(3);
		Assert.Equal(new[] { 1f, 1f, 1f, 1f, 0f }, stars.starImages.Select(i => i.color.g));
		Assert.True(stars.buttonOK.activeSelf);
		Assert.False(stars.buttonRate.activeSelf);
		Assert.Equal(4, PlayerPrefs.GetInt("kcstars"));

		rating.feedbackText.text = "More levels";
		rating.deactivateRating("ratequit");
		Assert.False(rating.myPanel.activeSelf);
		Assert.True(spot.activeSelf);
		Assert.Equal(new[] { "ratingAutomatic button=yes", "ratingAutomatic button=ratequit" }, Player.Analytics);
		Assert.True(Player.RunUntil(() => SceneManager.GetActiveScene().name == "Quit", 5));
		Assert.True(AdServer.Got("rating.pl"));
		Assert.True(AdServer.Got("app_id=com.example.app&feedback=More+levels&stars=4&"));
		// Unlike the plain answers, which set "kcstars" to 10, giving stars keeps the saved count
		// at 4.
		Assert.Equal(4, PlayerPrefs.GetInt("kcstars"));
	}

	[Theory]
	[InlineData(SystemLanguage.German, 0, "GEFÄLLT DIR DIESE APP?", "BEWERTEN", null)]
	[InlineData(SystemLanguage.German, 1, "TI PIACE QUESTA APP?", "VOTA APP", null)]
	[InlineData(SystemLanguage.Arabic, 0, "", "", "RTLArab")]
	[InlineData(SystemLanguage.Arabic, 1, "आप इस ऐप को कितना पसंद करते हैं?", "रेटिंग प्रदान करें", null)]
	[InlineData(SystemLanguage.Arabic, 2, "", "", "RTL")]
	public void Rating_texts_follow_the_system_language_and_setLanguage_steps_to_the_next(SystemLanguage language, int steps, string question, string rate, string overlay)
	{
		RateItAutomatic rating = RatingScene(null, new Player.Settings { systemLanguage = language });
		Player.Frame();
		// Each setLanguage call steps to the next language. From German, one step gives Italian;
		// from Arabic, zero steps give empty texts with the RTLArab overlay, one step gives Hindi,
		// and two give the RTL overlay.
		for (int i = 0; i < steps; i++) rating.setLanguage();
		Assert.Equal(question, rating.textPictureTop.text);
		Assert.Equal(rate, rating.rateIt.text);
		Assert.Equal(rate, rating.textNoTitle.text);
		foreach (var f in typeof(RateItAutomatic).GetFields().Where(f => f.Name.Contains("RTL")))
			Assert.Equal(overlay != null && f.Name.EndsWith(overlay), ((GameObject)f.GetValue(rating)).activeSelf);
	}

	[Theory]
	[InlineData(true, null, false, 25, false)]
	[InlineData(true, null, false, 35, true)]
	[InlineData(false, null, false, 35, false)]
	[InlineData(true, null, true, 5, true)]
	[InlineData(false, null, true, 5, false)]
	[InlineData(true, "kcstars", false, 35, false)]
	[InlineData(true, "nma", true, 35, false)]
	public void Rating_prompt_shows_on_idle_or_instantly_only_once_its_start_time_and_wait_have_passed(bool startPassed, string doneKey, bool instant, float seconds, bool shown)
	{
		RateItAutomatic rating = RatingScene(r =>
		{
			r.waitAfterStartSeconds = 30;
			r.instantStartActive = instant;
			r.talkingAnimatorIdleCheck = new GameObject("Talker").AddComponent<Animator>();
			r.talkingAnimatorIdleCheck.Play("Idle");
		});
		// A start time of "0" counts as long past. Without it, no amount of play reaches the
		// 30-second wait, while a stored "kcstars" or "nma" blocks the prompt entirely.
		if (startPassed) PlayerPrefs.SetString("kcStartTime", "0");
		if (doneKey != null) PlayerPrefs.SetInt(doneKey, 10);
		Player.Run(seconds);
		Assert.Equal(shown, rating.myPanel.activeSelf);
		// The quit path skips the time gates but not a rating already done or "no more ads".
		Assert.Equal(doneKey == null, rating.quitRating());
		Assert.Equal(doneKey == null, rating.myPanel.activeSelf);
	}

	[Theory]
	[InlineData("no", true, null, false, false)]
	[InlineData("rate", true, "market://details?id=com.example.app", false, false)]
	[InlineData("ratequit", true, null, true, true)]
	[InlineData("ratecancel", true, null, true, false)]
	[InlineData("exit", true, null, true, false)]
	[InlineData("exit", false, null, false, false)]
	public void Rating_answers_close_the_prompt_for_good_log_and_go_on_as_asked(string answer, bool fromQuit, string opens, bool quits, bool posts)
	{
		AdServer.Start();
		RateItAutomatic rating = RatingScene(r => r.test = true);
		Player.Frame();
		if (fromQuit) rating.quitRating(); else rating.activateRating();
		Assert.True(rating.myPanel.activeSelf);

		rating.deactivateRating(answer);
		// "no" is the only answer that leaves the prompt and its quit text open, logs nothing and
		// saves nothing. Every other answer logs itself and saves 10 under "kcstars".
		bool closes = answer != "no";
		Assert.Equal(!closes, rating.myPanel.activeSelf);
		Assert.Equal(!closes, rating.endTextPanelQuit.activeSelf);
		Assert.Equal(closes ? 10 : 0, PlayerPrefs.GetInt("kcstars"));
		Assert.Equal(closes ? new[] { "ratingAutomatic button=" + answer } : new string[0], Player.Analytics);
		Assert.Equal(opens, Player.Opened.SingleOrDefault());
		Player.Run(3);
		// Answers from the quit path go on to the Quit scene. Only "ratequit" posts to rating.pl,
		// and "exit" after activateRating stays in Level.
		Assert.Equal(quits ? "Quit" : "Level", SceneManager.GetActiveScene().name);
		Assert.Equal(posts, AdServer.Got("rating.pl"));
	}

	// ----- the social menu -----

	/// <summary>The social icon at the top left and the menu (a 500x260 image) in the middle, with a blocker before a camera
	/// looking along -Z if rayban; the menu is open after it returns.</summary>
	static void OpenSocialMenu(bool rayban = false)
	{
		Host.Scene(() =>
		{
			var icon = new GameObject("Social Networks Icon").AddComponent<socialNetworksIcon>();
			icon.facebookIcon = Named("icon");
			icon.myGuiStyle = new GUIStyle();
			icon.LeftTop = true;
			icon.iconSize = 10;
			var menu = new GameObject("Social Networks Menu").AddComponent<socialNetworks>();
			menu.imageBackground = Named("menu", 500, 260);
			menu.imageSizePortrait = 1;
			menu.Middle = true;
			menu.rayban = rayban;
			// Turning the camera 180 degrees about the Y axis makes it look along −Z, where the
			// blocker should sit.
			if (rayban) Host.Camera().transform.rotation = Quaternion.Euler(0, 180, 0);
		});
		Player.Frame();
		Assert.DoesNotContain(Player.Drawn, d => d.texture && d.texture.name == "menu");
		// The icon button has empty text, which is how Press finds it.
		Press("");
		Player.Frames(2);
		Assert.Contains(Player.Drawn, d => d.texture && d.texture.name == "menu");
		Assert.Equal(0, Time.timeScale);
	}

	[Fact]
	public void Social_icon_opens_the_menu_which_freezes_time_and_opens_the_network_page()
	{
		OpenSocialMenu(true);
		Transform cam = Camera.main.transform;
		// The ray from the main camera must hit the blocker, so clicks meant for the menu can't
		// reach the 3D scene behind it.
		Assert.True(Physics.Raycast(cam.position, cam.forward, out RaycastHit hit) && hit.collider.name == "RayBan Object (Social Menu)");
		Press("facebook");
		Assert.Equal(1, Time.timeScale);
		Assert.Equal("http://www.facebook.com/examplestudio", Player.Opened.Single());
		Player.Frame();
		Assert.DoesNotContain(Player.Drawn, d => d.text == "facebook");
	}

	[Fact]
	public void Social_icon_on_a_tablet_keeps_the_size_of_its_screen_band_frame_after_frame()
	{
		Host.Scene(() =>
		{
			var icon = new GameObject("Social Networks Icon").AddComponent<socialNetworksIcon>();
			icon.facebookIcon = Named("icon");
			icon.myGuiStyle = new GUIStyle();
			icon.iconSize = 9;
		}, new Player.Settings { screenWidth = 1536, screenHeight = 2048, dpi = 264 });
		Player.Frames(12);
		// The expected 144 is 6/64 of the 1536-pixel width. Checking after twelve frames shows
		// that the size stays put frame after frame.
		Assert.Equal(6 * 1536 / 64f, Player.Drawn.Single(d => d.kind == "Button").rect.width, 3);
	}

	[Theory]
	[InlineData("cancel", null)]
	[InlineData("Escape", null)]
	[InlineData("more", "market://details?id=")]
	public void Social_menu_closes_on_cancel_Escape_and_more_which_opens_the_store_from_more_apps_pl(string button, string opens)
	{
		AdServer.Start();
		OpenSocialMenu();
		if (button == "Escape") { Player.Key(KeyCode.Escape); Player.Frames(2); }
		else Press(button);
		Player.Frames(3);
		Assert.Equal(1, Time.timeScale);
		Assert.DoesNotContain(Player.Drawn, d => d.text == "cancel");
		if (opens == null) Assert.Empty(Player.Opened);
		else Assert.StartsWith(opens, Player.Opened.Single());
		// Only "more" asks more_apps.pl for a store link and opens it; cancel and Escape just
		// close the menu and restore the time scale.
		Assert.Equal(opens != null, AdServer.Got("more_apps.pl"));
	}

	// ----- the screen optimizer -----

	static OptimizeScreen Optimizer()
	{
		var optimizer = new GameObject("Optimize Screen Resolution").AddComponent<OptimizeScreen>();
		optimizer.loadImage = Named("spinner");
		optimizer.backgroundTexture = Host.Texture(64, 64);
		return optimizer;
	}

	/// <summary>A level (scene 0, 480x800) that checks its speed on start, and the ad scene PrePostAd (1).</summary>
	static void StartOptimizationScene()
	{
		Host.Scene(() => { Global(); Optimizer(); new GameObject("Start Optimization").AddComponent<StartOptimization>(); });
		// Each scene gets its own optimizer; the one in PrePostAd puts the original resolution
		// back.
		Player.AddScene("PrePostAd", () => { Global(); Optimizer(); });
	}

	[Fact]
	public void Slow_start_reloads_the_level_at_a_smaller_resolution_under_a_spinner_and_ad_scenes_get_the_original_back()
	{
		StartOptimizationScene();
		OptimizeScreen first = Object.FindObjectOfType<OptimizeScreen>();
		// A single 0.08 s frame marks the start as slow. The spinner shows, the level reloads, and
		// the first optimizer is gone by the next second.
		Player.Frame(0.08f);
		Assert.True(Spinning());
		Assert.True(Player.RunUntil(() => !first, 1));
		Player.Frames(2);
		Assert.False(Spinning());
		GlobalVariables global = Global();
		Assert.True(global.optimizeAppSlow);
		// 192x320 is 480x800 divided by 2.5. The original size is saved in the global settings so
		// that the ad scenes can restore it.
		Assert.Equal((192, 320), (Player.Current.screenWidth, Player.Current.screenHeight));
		Assert.Equal((192, 320), (global.newResolutionWidth, global.newResolutionHeight));
		Assert.Equal((480, 800), (global.optimizeOriginalWidth, global.optimizeOriginalHeight));

		SceneManager.LoadSceneAsync("PrePostAd");
		Player.Frames(10);
		Assert.Equal((480, 800), (Player.Current.screenWidth, Player.Current.screenHeight));
		Assert.Equal((192, 320), (global.newResolutionWidth, global.newResolutionHeight));
	}

	/// <summary>
	/// Each frame time picks a divisor: 0.03 keeps 480x800, 0.045 gives ÷1.5 (800 / 1.5 = 533.3,
	/// stored as 533), 0.055 gives ÷2, and 0.075 gives ÷2.5. Any smaller size marks the app as
	/// slow.
	/// </summary>
	[Theory]
	[InlineData(0.03f, 480, 800)]
	[InlineData(0.045f, 320, 533)]
	[InlineData(0.055f, 240, 400)]
	[InlineData(0.075f, 192, 320)]
	public void Optimizer_divides_the_resolution_by_the_highest_level_the_frame_time_crosses(float frameTime, int width, int height)
	{
		StartOptimizationScene();
		Player.Frame(frameTime);
		Player.Frames(10);
		Assert.Equal((width, height), (Player.Current.screenWidth, Player.Current.screenHeight));
		Assert.Equal(width < 480, Global().optimizeAppSlow);
	}

	[Theory]
	[InlineData(2, 1 / 60f, 0, false)]
	[InlineData(4, 0.08f, 2, true)]
	[InlineData(8, 1 / 60f, 5, false)]
	public void CheckOptimization_sets_the_quality_level_by_processor_count_and_marks_a_slow_device(int processors, float frameTime, int quality, bool slow)
	{
		Host.Scene(() =>
		{
			Global().global_postpread = "pread";
			OptimizeScreen optimizer = Optimizer();
			optimizer.androidLowActive = optimizer.androidMiddleActive = optimizer.androidHighActive = true;
			optimizer.androidHighQualitySettingName = "Fantastic";
			new GameObject("Check Optimization").AddComponent<CheckOptimization>();
		}, new Player.Settings { processorCount = processors });
		// For the first nine frames the quality stays at level 3. Two frames later it is set from
		// the processor count (two give 0, eight give 5), while four processors with slow frames
		// give 2 and mark the device slow. The checker then removes itself.
		Player.Frames(9, frameTime);
		Assert.Equal(3, QualitySettings.GetQualityLevel());
		Player.Frames(2, frameTime);
		Assert.Equal(quality, QualitySettings.GetQualityLevel());
		Assert.Equal(slow, Global().optimizeAppSlow);
		Assert.Null(GameObject.Find("Check Optimization"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void KCExplode_bursts_its_object_into_flying_pieces_unless_the_device_is_slow(bool slow)
	{
		GameObject box = null;
		Vector3 centre = new Vector3(1, 2, 0);
		Host.Scene(() =>
		{
			Global().optimizeAppSlow = slow;
			box = GameObject.CreatePrimitive(PrimitiveType.Cube);
			box.transform.position = centre;
			box.AddComponent<KCBasicMeshExploder>();
			box.AddComponent<KCExplode>();
		});
		Renderer renderer = box.GetComponent<Renderer>();
		Player.Frame();
		Rigidbody[] pieces = Object.FindObjectsOfType<Rigidbody>();
		Assert.Equal(slow ? 0 : 8, pieces.Length);
		// Each of the eight pieces moves away from the cube's centre. The cube's renderer is off
		// and the cube itself is destroyed; on a slow device it stays whole and makes no pieces.
		Assert.All(pieces, p => Assert.True(Vector3.Dot(p.velocity, p.transform.position - centre) > 0));
		Assert.Equal(slow, renderer.enabled);
		Assert.Equal(slow, (bool)box);
		Player.Run(2.1f);
		// The pieces are gone by 2.1 s.
		Assert.Empty(Object.FindObjectsOfType<Rigidbody>());
	}

	// ----- the loading spinner -----

	[Fact]
	public void Loading_indicator_spins_while_a_level_loads_and_one_copy_survives_scene_loads()
	{
		Host.Scene(() => new GameObject("Loading Indicator").AddComponent<loadingActivityIndicator>().loadImage = Named("spinner"));
		loadingActivityIndicator first = Object.FindObjectOfType<loadingActivityIndicator>();
		Player.Frame();
		Assert.False(Spinning());
		AsyncOperation load = SceneManager.LoadSceneAsync(0);
		// Holding back activation keeps the load running, so the spinner shows for those frames.
		load.allowSceneActivation = false;
		Player.Frames(3);
		Assert.True(Spinning());
		load.allowSceneActivation = true;
		Player.Frames(2);
		Assert.True(load.isDone);
		// After scene 0 reloads, the first indicator is still the only one, so the copy the new
		// scene brings does not remain.
		Assert.Same(first, Object.FindObjectsOfType<loadingActivityIndicator>().Single());
		Assert.False(Spinning());
	}
}
