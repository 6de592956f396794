/*
 * Exercises the quit dialogs and the back-key controller in a player with five named scenes. Play
 * registers every name, puts the given setup in the starting scene and the optional other setup in
 * the rest, then loads the starting scene by name. Escape, Click and Shows drive input and read
 * the GUI drawn in the last frame. Tests check the scene name, Time.timeScale, QuitAsked, the
 * "FromEnrty" player pref and a camera raycast that detects the input blocker. quitMenuTest
 * components are disabled in finally blocks before the next player start.
 */
using System;
using System.Linq;
using JalbeNor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>quitMenu, quitMenuTest and JalbeNor.QuitButtonController.</summary>
public class QuitTests
{
	/// <summary>
	/// Array order gives the build indices, so PreAdPostAd is 0, which is why gotoQuitLevel 0 leads
	/// there.
	/// </summary>
	static readonly string[] Names = { "PreAdPostAd", "Entry_Page", "Level_Manager", "Game", "Entry_Page and Level_Manager" };

	/// <summary>A fresh player with the build's scenes; the first one loaded holds what build makes, the others what others makes.</summary>
	static void Play(string first, Action build, Action others = null)
	{
		Host.FreshStatics();
		Player.Start();
		// Scenes other than the starting one get others, or an empty setup when none is given.
		foreach (string n in Names) Player.AddScene(n, n == first ? build : others ?? (() => { }));
		Player.LoadScene(first);
	}

	static void Escape()
	{
		Player.Key(KeyCode.Escape);
		// Two frames let the key be handled and its result drawn before assertions run.
		Player.Frames(2);
	}

	static void Click(string button)
	{
		// First throws if no button with that exact label was drawn, so a frame must have drawn
		// the dialog first.
		Rect r = Player.Drawn.First(d => d.kind == "Button" && d.text == button).rect;
		Player.Click(r.center.x, r.center.y);
		Player.Frame();
	}

	/// <summary>
	/// Only DrawTexture entries count, not buttons that use the same texture.
	/// </summary>
	static bool Shows(Texture t) => Player.Drawn.Any(d => d.kind == "DrawTexture" && d.texture == t);

	static quitMenu Menu()
	{
		var m = new GameObject("Quit Menu").AddComponent<quitMenu>();
		// Separate background and resume textures let Shows tell the quit dialog from the resume
		// dialog; MenuTest shares one texture.
		m.imageBackground = Host.Texture(512, 256);
		m.imageBackgroundResume = Host.Texture(512, 256);
		m.imageSizePortrait = m.imageSizeLandscape = 1;
		m.Middle = true;
		return m;
	}

	static quitMenuTest MenuTest()
	{
		var m = new GameObject("Quit Menu Test").AddComponent<quitMenuTest>();
		m.imageBackground = m.imageBackgroundResume = Host.Texture(512, 256);
		m.imageSizePortrait = m.imageSizeLandscape = 1;
		m.Middle = true;
		return m;
	}

	/// <summary>quitMenuTest kills the process on OnApplicationQuit, which the next player start sends.</summary>
	static void Disarm()
	{
		foreach (quitMenuTest m in UnityEngine.Object.FindObjectsOfType<quitMenuTest>()) m.enabled = false;
	}

	static string Scene => SceneManager.GetActiveScene().name;

	/// <summary>Whether a ray along the main camera's view hits a collider (the input blocker).</summary>
	static bool Blocked() => Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out RaycastHit _);

	[Fact]
	public void QuitMenu_Escape_opens_the_dialog_with_time_frozen_and_cancel_closes_it()
	{
		quitMenu menu = null;
		// With rayban on, Blocked is expected to hit a collider in front of this rotated camera
		// while the dialog is open.
		Play("Game", () => { menu = Menu(); menu.rayban = true; Host.Camera().transform.rotation = Quaternion.Euler(0, 180, 0); });
		Escape();
		Assert.True(menu.quitActive);
		Assert.True(Shows(menu.imageBackground));
		Assert.Equal(0, Time.timeScale);
		Assert.True(Blocked());
		Click("cancel");
		Assert.False(menu.quitActive);
		Assert.Equal(1, Time.timeScale);
		Player.Frame();
		// Once closed, nothing is drawn and the scene is unchanged.
		Assert.Empty(Player.Drawn);
		Assert.Equal("Game", Scene);
	}

	[Theory, InlineData(false), InlineData(true)]
	public void QuitMenu_quit_loads_the_quit_level_or_hands_over_to_the_rating_prompt(bool rating)
	{
		GameObject panel = null;
		Play("Game", () =>
		{
			Menu().gotoQuitLevel = 0;
			if (!rating) return;
			var rate = new GameObject("Rate It Automatic").AddComponent<RateItAutomatic>();
			// The rating component is disabled and its panel inactive, so only the quit button can
			// bring the panel up.
			rate.enabled = false;
			rate.feedbackInput = new GameObject("Feedback").AddComponent<InputField>();
			rate.myPanel = panel = new GameObject("Rating Panel");
			rate.startPicturePanel = new GameObject("Start Picture");
			panel.SetActive(false);
		});
		Escape();
		Click("quit");
		Player.Frames(5);
		// With a rating prompt, quit stays in Game and shows the panel; without one it loads scene
		// 0.
		Assert.Equal(rating ? "Game" : "PreAdPostAd", Scene);
		Assert.Equal(1, Time.timeScale);
		if (rating) Assert.True(panel.activeSelf);
	}

	[Fact]
	public void QuitMenu_more_asks_more_apps_and_opens_the_address_it_answers()
	{
		AdServer.Start();
		quitMenu menu = null;
		Play("Game", () => menu = Menu());
		Escape();
		Click("more");
		Player.Frames(3);
		Assert.True(AdServer.Got("more_apps.pl"));
		// The address the server answers is opened, and the dialog closes with time running again.
		Assert.Equal(new[] { "market://details?id=com.example.app" }, Player.Opened);
		Assert.False(menu.quitActive);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void QuitMenu_pause_shows_the_resume_dialog_until_it_is_clicked()
	{
		quitMenu menu = null;
		Play("Game", () => menu = Menu());
		Player.Frame();
		Player.Pause(true);
		Player.Frame();
		Assert.True(Shows(menu.imageBackgroundResume));
		Assert.Equal(0, Time.timeScale);
		// The resume button's label is a single space.
		Click(" ");
		Assert.False(menu.resumeActive);
		Assert.Equal(1, Time.timeScale);
		Player.Frame();
		Assert.Empty(Player.Drawn);
	}

	[Theory, InlineData(true), InlineData(false)]
	public void QuitMenuTest_pause_shows_the_resume_dialog_with_a_blocker_until_it_is_clicked(bool timeFreeze)
	{
		try
		{
			// Host.Camera supplies the Camera.main that Blocked casts from; timeFreeze decides
			// whether time stops while paused.
			Play("Game", () => { quitMenuTest m = MenuTest(); m.timeFreeze = timeFreeze; m.rayban = true; Host.Camera(); });
			Player.Frame();
			Player.Pause(true);
			Player.Frames(2);
			Assert.Equal(timeFreeze ? 0 : 1, Time.timeScale);
			Assert.True(Blocked());
			Click(" ");
			Assert.Equal(1, Time.timeScale);
			Player.Frame();
			Assert.Empty(Player.Drawn);
			Assert.False(Blocked());
		}
		finally { Disarm(); }
	}

	[Fact]
	public void QuitMenuTest_quit_from_the_entry_page_goes_to_the_post_ad_where_Escape_quits()
	{
		try
		{
			quitMenuTest menu = null;
			// The other scenes also get a quitMenuTest, so the post-ad scene has one to handle
			// Escape there.
			Play("Entry_Page", () => { menu = MenuTest(); PlayerPrefs.SetInt("FromEnrty", 1); }, () => MenuTest());
			Escape();
			Assert.True(Shows(menu.imageBackground));
			Assert.Equal(0, Time.timeScale);
			Click("quit");
			Assert.True(Player.RunUntil(() => Scene == "PreAdPostAd", 1));
			Player.Frame();
			Escape();
			// Escape on the post-ad draws nothing and asks to quit on the next frame, setting the
			// flag to 99.
			Assert.Empty(Player.Drawn);
			Player.Frame();
			Assert.True(Player.QuitAsked);
			Assert.Equal(99, PlayerPrefs.GetInt("FromEnrty"));
		}
		finally { Disarm(); }
	}

	[Theory]
	[InlineData("PreAdPostAd", 0, "PreAdPostAd")]
	[InlineData("PreAdPostAd", 99, "Entry_Page")]
	[InlineData("Entry_Page", 2, "quit")]
	public void QuitMenuTest_Escape_follows_the_FromEnrty_flag(string scene, int flag, string expected)
	{
		try
		{
			Play(scene, () => MenuTest());
			PlayerPrefs.SetInt("FromEnrty", flag);
			Player.Frame();
			Escape();
			Player.Frame();
			// The result is "quit", or the scene name with "+dialog" if anything was drawn; no row
			// expects a dialog.
			Assert.Equal(expected, Player.QuitAsked ? "quit" : Scene + (Player.Drawn.Any() ? "+dialog" : ""));
		}
		finally { Disarm(); }
	}

	static QuitButtonController Controller(bool scenesGame)
	{
		var c = new GameObject("QuitController").AddComponent<QuitButtonController>();
		c.isScenesGame = scenesGame;
		return c;
	}

	[Fact]
	public void QuitButtonController_back_on_the_level_page_shows_the_first_group_page()
	{
		LevelManager levels = null;
		Play("Level_Manager", () =>
		{
			Controller(false);
			// Tool and portrait objects mark the level-manager page; two inactive group pages with
			// currentPage 2 give the back key a page to step back from, ending at page 1.
			new GameObject("LEVEL_MANAGER_TOOL");
			levels = new GameObject("LEVEL_MANAGER_PORTRAIT").AddComponent<LevelManager>();
			levels.levelPage = new GameObject("Level_PAGE");
			for (int i = 1; i <= 2; i++)
			{
				var group = new GameObject("Group_PAGE_" + i);
				group.SetActive(false);
				levels.groupPages.Add(group);
			}
			levels.currentPage = 2;
		});
		Escape();
		Player.Run(1);
		Assert.Equal(1, levels.currentPage);
		Assert.True(levels.groupPages[0].activeSelf);
		Assert.False(levels.groupPages[1].activeSelf);
		Assert.False(levels.levelPage.activeSelf);
		Assert.Equal("Level_Manager", Scene);
	}

	[Theory]
	[InlineData("PreAdPostAd", false, "", "quit")]
	[InlineData("Entry_Page", false, "entry", "Entry_Page+menu1")]
	[InlineData("Entry_Page", false, "entry test", "Entry_Page+menu1")]
	[InlineData("Entry_Page", true, "entry", "Entry_Page+menu0")]
	[InlineData("Level_Manager", false, "groups", "Entry_Page")]
	[InlineData("Game", false, "", "Level_Manager")]
	[InlineData("Level_Manager", true, "", "Entry_Page")]
	[InlineData("Game", true, "", "Level_Manager")]
	[InlineData("Entry_Page and Level_Manager", true, "", "Entry_Page")]
	public void QuitButtonController_back_key_goes_one_screen_back_by_what_the_scene_holds(string scene, bool scenesGame, string holds, string expected)
	{
		MonoBehaviour menu = null;
		Play(scene, () =>
		{
			Controller(scenesGame);
			// Entry rows add the entry-page markers and an inactive quitMenu or quitMenuTest; the
			// groups row adds level-manager markers and an inactive Level_PAGE.
			if (holds.StartsWith("entry"))
			{
				new GameObject("ENTRY_PAGE_PORTRAIT");
				new GameObject("ENTRY_PAGE_TOOL");
				(menu = holds == "entry" ? Menu() : MenuTest()).gameObject.SetActive(false);
			}
			if (holds == "groups")
			{
				new GameObject("LEVEL_MANAGER_PORTRAIT");
				new GameObject("LEVEL_MANAGER_TOOL");
				new GameObject("Level_PAGE").SetActive(false);
			}
		});
		try
		{
			Escape();
			Player.Run(1);
			string result = Player.QuitAsked ? "quit" : Scene;
			// "+menu" and the flag are added only when the menu was activated, its quit dialog
			// opened and something was drawn; isScenesGame true gives flag 0, false gives 1.
			if (menu && menu.gameObject.activeSelf && (menu is quitMenu m ? m.quitActive : ((quitMenuTest)menu).quitActive) && Player.Drawn.Any())
				result += "+menu" + PlayerPrefs.GetInt("FromEnrty");
			Assert.Equal(expected, result);
		}
		finally { Disarm(); }
	}
}
