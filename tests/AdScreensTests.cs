/*
 * Tests the banner, the app spot, the interstitial and the no-connection ad by building each
 * screen in a host scene, driving frames, clicks, keys and pauses through Player, and reading back
 * what was drawn and which links were opened. Ad content comes from AdServer, which most tests
 * start first; one test makes it unreachable and restarts it afterwards. The helpers build the
 * global settings object and each ad component with fixed sizes and margins, then set one public
 * bool to choose its placement. The Drawn, BannerDrawn and Icon helpers tell the drawn records
 * apart by texture name, texture width or draw kind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The banner, the app spot, the interstitial and the no-connection ad, against the ad server stand-in.</summary>
public class AdScreensTests
{
	/// <summary>
	/// Builds the global settings object the ad scripts read, with a fixed app name and query
	/// string. The premium and family switches let single tests turn off ads or turn on the
	/// kids-app behaviour.
	/// </summary>
	static GlobalVariables Globals(bool premium = false, bool family = false)
	{
		var g = new GameObject("_KC Global Variable - do not destroy").AddComponent<GlobalVariables>();
		g.global_app_name = "Example";
		g.global_app_query = "app_id=com.example.app&lang=en";
		g.premiumApp = premium;
		g.familyApp = family;
		// Keeps the settings object alive through Player.LoadScene, so the app-spot test can still
		// read it after switching to the Menu scene.
		UnityEngine.Object.DontDestroyOnLoad(g.gameObject);
		return g;
	}

	/// <summary>
	/// Sets a public bool field, found by its name, to true on the given component; these fields
	/// pick the placement, such as "MiddleBottom". A name with no matching field makes GetField
	/// return null, and SetValue then throws.
	/// </summary>
	static void Flag(object o, string flag) => o.GetType().GetField(flag).SetValue(o, true);

	static QualatraBanner Banner(string flag)
	{
		var b = new GameObject("QualatraBanner").AddComponent<QualatraBanner>();
		b.bannerSizeWidth = 32; b.bannerSizeHeight = 10; b.myGuiStyle = new GUIStyle();
		b.marginOverall = 1; b.marginLeft = 1; b.marginRight = 2; b.marginTop = 1; b.marginBottom = 2;
		Flag(b, flag);
		return b;
	}

	static appSpot Spot(string flag = "Middle")
	{
		var s = new GameObject("AppSpot Android").AddComponent<appSpot>();
		// The 32x32 load image and the 4x4 background differ in width from the 16-wide icons, so
		// Icon() never mistakes either of them for an app icon.
		s.iconSize = 4; s.myGuiStyle = new GUIStyle(); s.loadImage = Host.Texture(32, 32); s.backgroundTexture = Host.Texture(4, 4);
		s.marginOverall = 1; s.marginLeft = 1; s.marginRight = 2; s.marginTop = 1; s.marginBottom = 2;
		Flag(s, flag);
		return s;
	}

	/// <summary>
	/// Places the interstitial and the no-connection ad under one AdPlayer, whose
	/// interstitialsEnded and noConnectionsEnded counters the tests read when those ads close.
	/// </summary>
	static AdPlayer VideoAds(out qualatraInterstitial ad, out qualatraNoConnection nc)
	{
		var player = new GameObject("QualatraVideoAds").AddComponent<AdPlayer>();
		ad = new GameObject("Interstitial Android").AddComponent<qualatraInterstitial>();
		ad.transform.SetParent(player.transform);
		ad.interstitialActive = true; ad.myGuiStyle = new GUIStyle();
		nc = new GameObject("NoConnection").AddComponent<qualatraNoConnection>();
		nc.transform.SetParent(player.transform);
		// Three seconds of timer: in the no-connection test, the fill is about half after 1.5 s
		// (1.5 / 3), and the ad is closed by 3.2 s.
		nc.timerSeconds = 3;
		nc.adCanvas = new GameObject("NoConnection Canvas");
		nc.adCanvas.transform.SetParent(nc.transform);
		nc.timer = new GameObject("Timer");
		nc.timer.transform.SetParent(nc.adCanvas.transform);
		nc.timer.AddComponent<qualatraTimer>();
		nc.timer.AddComponent<Image>();
		// The canvas starts hidden, so its activeSelf shows whether the no-connection ad is up.
		nc.adCanvas.SetActive(false);
		return player;
	}

	/// <summary>
	/// Returns the first drawn record whose texture passes the predicate, or null when none is
	/// drawn this frame.
	/// </summary>
	static GUI.Drawn Drawn(Func<Texture, bool> which) => Player.Drawn.FirstOrDefault(d => d.texture != null && which(d.texture));
	static GUI.Drawn BannerDrawn() => Drawn(t => t.name == "com.example.banner.png");
	/// <summary>
	/// App icons are the only 16-wide textures drawn on a Button, which sets them apart from the
	/// load image and the background.
	/// </summary>
	static GUI.Drawn Icon() => Player.Drawn.FirstOrDefault(d => d.kind == "Button" && d.texture is Texture2D t && t.width == 16);
	/// <summary>
	/// Compares rectangles through ToString, so a test asserts one exact string, such as the one
	/// for (120, 702.5, 240, 75).
	/// </summary>
	static string R(float x, float y, float w, float h) => new Rect(x, y, w, h).ToString();

	[Fact]
	public void Banner_shows_the_house_ad_at_its_place_moves_opens_the_redirect_hides_and_refreshes()
	{
		AdServer.Start();
		QualatraBanner b = null;
		Host.Scene(() => { Globals(); b = Banner("MiddleBottom"); });
		Player.Frame();
		b.ShowAd();
		// CheckAd becomes "adOK" only after the image request finishes, so the test waits up to
		// three seconds of play before drawing.
		Assert.True(Player.RunUntil(() => b.CheckAd() == "adOK", 3));
		Player.Frame();
		// 120 is (480 − 240) / 2, so the 240x75 banner is centred across a 480-wide screen. Moving
		// it to the top keeps x and changes only y.
		Assert.Equal(R(120, 702.5f, 240, 75), BannerDrawn().rect.ToString());
		b.SetPosition("top");
		Player.Frame();
		Assert.Equal(R(120, 15, 240, 75), BannerDrawn().rect.ToString());
		Player.Click(240, 50);
		Assert.True(Player.RunUntil(() => Player.Opened.Count > 0, 2));
		Assert.Equal("market://details?id=com.example.banner", Player.Opened[0]);
		// RemoveAd stops the drawing on the next frame. RefreshAd then reports "adOK" at once, but
		// the banner only reappears once it has been loaded again.
		b.RemoveAd();
		Player.Frame();
		Assert.Null(BannerDrawn());
		b.RefreshAd();
		Assert.Equal("adOK", b.CheckAd());
		Assert.True(Player.RunUntil(() => BannerDrawn() != null, 3));
	}

	[Fact]
	public void Banner_whose_request_fails_answers_CheckAd_error_and_draws_nothing()
	{
		QualatraBanner b = null;
		Host.Scene(() => { Globals(); b = Banner("MiddleBottom"); });
		// The server becomes unreachable only after the scene is built. The finally block below
		// restarts it, so later tests still get ads.
		AdServer.Unreachable();
		try
		{
			Player.Frame();
			b.ShowAd();
			Assert.True(Player.RunUntil(() => b.CheckAd() == "error", 3));
			Player.Frame();
			Assert.Empty(Player.Drawn);
		}
		finally { AdServer.Start(); }
	}

	/// <summary>
	/// The centred cases match a 480x800 screen: x 120 is (480 − 240) / 2 and y 362.5 is (800 − 75)
	/// / 2. Left and top sit 15 from the edge, right and bottom 22.5.
	/// </summary>
	[Theory]
	[InlineData("LeftTop", 15, 15)]
	[InlineData("MiddleTop", 120, 15)]
	[InlineData("RightTop", 217.5f, 15)]
	[InlineData("LeftMiddle", 15, 362.5f)]
	[InlineData("Middle", 120, 362.5f)]
	[InlineData("RightMiddle", 217.5f, 362.5f)]
	[InlineData("LeftBottom", 15, 702.5f)]
	[InlineData("MiddleBottom", 120, 702.5f)]
	[InlineData("RightBottom", 217.5f, 702.5f)]
	public void Banner_is_placed_by_its_position_flag_scaled_to_the_screen(string flag, float x, float y)
	{
		AdServer.Start();
		QualatraBanner b = null;
		Host.Scene(() => { Globals(); b = Banner(flag); });
		Player.Frame();
		b.ShowAd();
		Assert.True(Player.RunUntil(() => BannerDrawn() != null, 3));
		Assert.Equal(R(x, y, 240, 75), BannerDrawn().rect.ToString());
	}

	[Fact]
	public void AppSpot_shows_a_preloaded_icon_that_grows_pulses_opens_the_redirect_and_reloads()
	{
		AdServer.Start();
		GlobalVariables g = null;
		Host.Scene(() => { g = Globals(); new GameObject("AppSpot PreDownload").AddComponent<appSpotPreDownload>(); });
		// The pre-download object fills the global icon list; the names arrive in this order, and
		// each icon is 16 pixels wide.
		Assert.True(Player.RunUntil(() => g.appSpotsImgAndroid.Count == 3, 5));
		Assert.Equal(new[] { "com.example.farm", "com.example.puzzle", "com.example.racer" }, g.appSpotlistArrayAndroid);
		Assert.All(g.appSpotsImgAndroid, t => Assert.Equal(16, t.width));
		appSpot s = null;
		// waitTimeNextReload of 10 makes the reload check at the end of this test land within its
		// 14-second wait.
		Player.AddScene("Menu", () => { s = Spot(); s.waitTimeNextReload = 10; });
		Player.LoadScene(1);
		Assert.True(Player.RunUntil(() => Icon() != null, 3));
		int picked = g.appSpotsImgAndroid.IndexOf((Texture2D)Icon().texture);
		// The icon starts under 10 wide. After 1.5 s it has grown to a pulse whose width varies
		// between 100 and 140.
		Assert.True(picked >= 0 && Icon().rect.width < 10);
		Player.Run(1.5f);
		var sizes = new HashSet<float>();
		for (int f = 0; f < 30; f++) { Player.Frame(); sizes.Add(Icon().rect.width); }
		Assert.True(sizes.Count > 2 && sizes.Min() >= 100 && sizes.Max() <= 140);
		Player.Click(Icon().rect.center.x, Icon().rect.center.y);
		Assert.True(Player.RunUntil(() => Player.Opened.Count > 0, 2));
		Assert.Equal("market://details?id=" + g.appSpotlistArrayAndroid[picked], Player.Opened[0]);
		// Right after the click, the load image is drawn over the spot. A pause and resume clears
		// it, and a fresh, still-small icon follows within the reload wait.
		Assert.NotNull(Drawn(t => t == s.loadImage));
		Player.Pause(true);
		Player.Pause(false);
		Player.Frame();
		Assert.Null(Drawn(t => t == s.loadImage));
		Assert.True(Player.RunUntil(() => Icon().rect.width < 30, 14));
	}

	[Fact]
	public void AppSpot_refuses_an_icon_name_leading_out_of_its_cache_folder()
	{
		// The name "../x" climbs one folder. The copied picture sits in persistentDataPath as
		// x.png, where that name would lead, so drawing any icon would mean the file was read from
		// outside the cache.
		Host.Scene(() => { Globals().appSpotlistArrayAndroid = new[] { "../x" }; Spot(); });
		File.Copy(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/AdServer/images/icons/com.example.farm.png"),
			Path.Combine(Application.persistentDataPath, "x.png"));
		Player.Run(3, 0.1f);
		Assert.Null(Icon());
	}

	[Fact]
	public void AppSpot_shows_an_icon_again_on_a_reload_after_one_failed_to_download()
	{
		AdServer.Start();
		// "com.example.gone" is in the list next to a working name. With reloads every second, the
		// spot should meet the failing name at some point and show an icon again afterwards.
		Host.Scene(() => { Globals().appSpotlistArrayAndroid = new[] { "com.example.farm", "com.example.gone" }; Spot().waitTimeNextReload = 1; }, new Player.Settings { seed = 1 });
		bool shown = false, failed = false, back = false;
		// 800 frames of 0.25 s give up to 200 s of play. Each flag is updated after the one that
		// depends on it, so shown, then missing, then shown again must each happen on separate
		// frames.
		for (int f = 0; f < 800 && !back; f++)
		{
			Player.Frame(0.25f);
			back = failed && Icon() != null;
			failed |= shown && Icon() == null;
			shown |= Icon() != null;
		}
		Assert.True(back);
	}

	[Fact]
	public void AppSpot_picks_earlier_names_more_often_and_none_past_the_tenth()
	{
		// Twelve ready-made icons sit in the global list, so nothing is downloaded and only the
		// choice of name is tested.
		var icons = Enumerable.Range(0, 12).Select(i => Host.Texture(16, 16)).ToList();
		Host.Scene(() =>
		{
			var g = Globals();
			g.appSpotlistArrayAndroid = icons.Select((t, i) => "n" + i).ToArray();
			g.appSpotNumberAndroid = 1;
			g.appSpotsImgAndroid = icons;
			Spot().waitTimeNextReload = 1;
		});
		var shown = new int[12];
		for (int f = 0; f < 2000; f++)
		{
			Player.Frame(0.25f);
			if (Icon() is GUI.Drawn d) shown[icons.IndexOf((Texture2D)d.texture)]++;
		}
		// Over 500 s of play, the eleventh and twelfth names are never drawn, and the first five
		// are drawn more than one and a half times as often as the rest.
		Assert.Equal(0, shown[10] + shown[11]);
		Assert.True(shown.Take(5).Sum() > 1.5f * shown.Skip(5).Sum(), string.Join(",", shown));
	}

	[Theory]
	[InlineData("LeftTop", 60, 60)]
	[InlineData("MiddleTop", 180, 60)]
	[InlineData("RightTop", 270, 60)]
	[InlineData("LeftMiddle", 60, 490)]
	[InlineData("Middle", 180, 490)]
	[InlineData("RightMiddle", 270, 490)]
	[InlineData("LeftBottom", 60, 590)]
	[InlineData("MiddleBottom", 180, 590)]
	[InlineData("RightBottom", 270, 590)]
	public void AppSpot_is_placed_by_its_position_flag_scaled_to_the_icon(string flag, float x, float y)
	{
		Host.Scene(() =>
		{
			var g = Globals();
			g.appSpotlistArrayAndroid = new[] { "com.example.farm" };
			g.appSpotNumberAndroid = 1;
			// The growth rate is 0 below, so the icon keeps a fixed 120x120 size and only its
			// placement varies between the cases.
			g.appSpotsImgAndroid.Add(Host.Texture(16, 16));
			Spot(flag).growPerFrame = 0;
		});
		Player.Run(4, 0.1f);
		Assert.Equal(R(x, y, 120, 120), Icon().rect.ToString());
	}

	[Fact]
	public void Premium_app_shows_no_banner_app_spot_interstitial_or_no_connection_ad()
	{
		AdServer.Start();
		QualatraBanner b = null; qualatraInterstitial ad = null; qualatraNoConnection nc = null;
		Host.Scene(() =>
		{
			var g = Globals(premium: true);
			g.appSpotlistArrayAndroid = new[] { "com.example.farm" };
			b = Banner("Middle");
			Spot();
			VideoAds(out ad, out nc);
		});
		Player.Frame();
		b.ShowAd();
		nc.showNoConnectionInterstitial();
		// Over five seconds, a premium app draws nothing, never readies an interstitial and never
		// opens the no-connection canvas; its banner's CheckAd still answers "adOK".
		Assert.False(Player.RunUntil(() => Player.Drawn.Count > 0 || ad.isReady != "" || nc.adCanvas.activeSelf, 5));
		Assert.Equal("adOK", b.CheckAd());
	}

	[Fact]
	public void Kids_app_switches_the_app_spot_off()
	{
		appSpot s = null;
		// One frame is enough for a family app, with DeactivateOnFamilyApp set, to switch the
		// spot's own object off.
		Host.Scene(() => { Globals(family: true); s = Spot(); s.DeactivateOnFamilyApp = true; });
		Player.Frame();
		Assert.False(s.gameObject.activeSelf);
	}

	/// <summary>
	/// The interstitial is the only thing these scenes draw with DrawTexture.
	/// </summary>
	static GUI.Drawn Interstitial() => Player.Drawn.FirstOrDefault(d => d.kind == "DrawTexture");

	/// <summary>
	/// Waits until the ad reports a non-empty isReady, shows it and records its width on the first
	/// frame. It then waits for the close button, which only appears after the zoom-in, and returns
	/// the first width.
	/// </summary>
	static float ShowInterstitial(qualatraInterstitial ad)
	{
		Assert.True(Player.RunUntil(() => ad.isReady != "", 5));
		ad.showKcInterstitial();
		Player.Frame();
		float first = Interstitial().rect.width;
		Assert.True(Player.RunUntil(() => Player.Drawn.Any(d => d.kind == "Button"), 3));
		return first;
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Interstitial_loads_the_image_for_the_orientation_zooms_in_closes_to_AdPlayer_and_opens_the_redirect(bool landscape)
	{
		AdServer.Start();
		AdPlayer ap = null; qualatraInterstitial ad = null; GraphicRaycaster canvas = null;
		// Landscape runs on an 800x480 screen. The ad texture must match that size, which shows
		// the image was loaded for the orientation.
		var settings = landscape ? new Player.Settings { screenWidth = 800, screenHeight = 480, orientation = ScreenOrientation.LandscapeLeft } : null;
		Host.Scene(() => { Globals(); ap = VideoAds(out ad, out _); canvas = new GameObject("Canvas").AddComponent<GraphicRaycaster>(); }, settings);
		int w = Screen.width, h = Screen.height;
		Assert.True(ShowInterstitial(ad) < w / 10);
		// On 480x800 this is (24, 40, 432, 720): a 5% margin on every side around 90% of the
		// screen.
		Assert.Equal(R(w * 0.05f, h * 0.05f, w * 0.9f, h * 0.9f), Interstitial().rect.ToString());
		Assert.Equal((w, h), (Interstitial().texture.width, Interstitial().texture.height));
		// While the ad shows, the scene's GraphicRaycaster is off, so clicks don't reach the UI
		// behind the ad. It is back on once the ad closes.
		Assert.False(canvas.enabled);
		// A click 30 pixels in from the top-right corner closes the ad. Escape closes it too, and
		// a pause and resume after the store link opens also ends it; each close adds one to
		// interstitialsEnded.
		Player.Click(w - 30, 30);
		Player.Frames(2);
		Assert.Null(Interstitial());
		Assert.True(canvas.enabled);
		Assert.Equal(1, ap.interstitialsEnded);
		ShowInterstitial(ad);
		Player.Key(KeyCode.Escape);
		Player.Frames(2);
		Assert.Equal(2, ap.interstitialsEnded);
		ShowInterstitial(ad);
		Player.Click(w / 2, h / 2);
		Assert.True(Player.RunUntil(() => Player.Opened.Count > 0, 2));
		Assert.Equal("market://details?id=com.example.game", Player.Opened[0]);
		Player.Pause(true);
		Player.Pause(false);
		Assert.Equal(3, ap.interstitialsEnded);
		ShowInterstitial(ad);
		(Player.Current.screenWidth, Player.Current.screenHeight) = (h, w);
		// Width and height swap along with the orientation. The ad shown before the swap must
		// still be drawn after it, and Escape still closes it.
		Player.Current.orientation = landscape ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;
		Player.Frame();
		Assert.NotNull(Interstitial());
		Player.Key(KeyCode.Escape);
		Player.Frames(2);
		Assert.Equal(4, ap.interstitialsEnded);
	}

	[Fact]
	public void NoConnection_ad_fills_its_timer_until_time_is_up_or_the_device_is_online_then_tells_AdPlayer()
	{
		AdPlayer ap = null; qualatraNoConnection nc = null;
		// With no network, the no-connection ad runs its timer. Turning the network on partway
		// through closes it early, and each close adds one to noConnectionsEnded.
		Host.Scene(() => { Globals(); ap = VideoAds(out _, out nc); }, new Player.Settings { internetReachability = NetworkReachability.NotReachable });
		Player.Frame();
		nc.showNoConnectionInterstitial();
		Player.Run(1.5f);
		Assert.True(nc.adCanvas.activeSelf);
		Assert.InRange(nc.timer.GetComponent<Image>().fillAmount, 0.45f, 0.55f);
		Player.Run(1.7f);
		Assert.False(nc.adCanvas.activeSelf);
		Assert.Equal(1, ap.noConnectionsEnded);
		nc.showNoConnectionInterstitial();
		Player.Run(1);
		Player.Current.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
		Player.Frames(2);
		Assert.False(nc.adCanvas.activeSelf);
		Assert.Equal(2, ap.noConnectionsEnded);
	}
}
