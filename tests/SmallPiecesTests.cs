/*
 * Tests single game components one at a time. Each test builds its objects inside the callback
 * given to Host.Scene, which resets the game's static fields before starting the player. The test
 * keeps those objects in locals, advances play with Player.Run, Frame or Frames, and asserts on
 * the results. The Morph and SidePlanes helpers build shared setups, and SceneListeners counts the
 * subscribers of SceneManager.activeSceneChanged by reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The small pieces, each on its own.</summary>
public class SmallPiecesTests
{
	[Fact]
	public void DestroyAfterTime_removes_its_object_once_waitTime_has_passed()
	{
		GameObject timed = null;
		Host.Scene(() => { timed = new GameObject("Timed"); timed.AddComponent<DestroyAfterTime>().waitTime = 2; });
		// Stopping at 1.9 s and then at 2.1 s brackets waitTime = 2. Assert.True and Assert.False
		// on a GameObject use Unity's truth test, which turns false once the object is destroyed.
		Player.Run(1.9f);
		Assert.True(timed);
		Player.Run(0.2f);
		Assert.False(timed);
	}

	[Fact]
	public void CFX_AutoRotate_turns_its_object_by_rotation_degrees_a_second()
	{
		Transform spin = null;
		Host.Scene(() => { var r = new GameObject("Spin").AddComponent<CFX_AutoRotate>(); r.rotation = new Vector3(0, 0, 90); spin = r.transform; });
		Player.Run(0.5f);
		// Turning 90 degrees a second for 0.5 s gives 45 degrees around z, compared to one decimal
		// place.
		Assert.Equal(45, spin.eulerAngles.z, 1);
	}

	[Fact]
	public void ChangeLogo_swaps_PreLogo_for_PostLogo_after_ShowtimePreLogo()
	{
		GameObject pre = null, post = null;
		Host.Scene(() =>
		{
			pre = new GameObject("Pre");
			post = new GameObject("Post");
			post.SetActive(false);
			var c = new GameObject("Logo").AddComponent<ChangeLogo>();
			c.PreLogo = pre;
			c.PostLogo = post;
		});
		// The 1.9 s and 0.2 s steps bracket the 2 s mark, which is where this test expects the
		// swap.
		Player.Run(1.9f);
		Assert.True(pre.activeSelf && !post.activeSelf);
		Player.Run(0.2f);
		Assert.True(!pre.activeSelf && post.activeSelf);
	}

	[Fact]
	public void DestroyOnFadeCompletion_removes_its_object_when_the_fade_completes()
	{
		GameObject fade = null;
		Host.Scene(() => (fade = new GameObject("Fade")).AddComponent<DestroyOnFadeCompletion>());
		// The first frame lets the component start before the message arrives. The second frame
		// lets a deferred destroy take effect.
		Player.Frame();
		fade.SendMessage("FadeCompleted");
		Player.Frame();
		Assert.False(fade);
	}

	[Fact]
	public void CreateObjects_makes_howManyDrawCalls_yellow_cubes_rounded_up_and_copies_yourObjects_under_itself()
	{
		Transform maker = null;
		Host.Scene(() =>
		{
			var c = new GameObject("Maker").AddComponent<CreateObjects>();
			c.howManyDrawCalls = 2.5f;
			// The null slot must yield no child. That leaves 2.5 draw calls rounded up to 3 yellow
			// cubes plus one Tree clone, which makes the 4 children counted below.
			c.yourObjects = new[] { Player.Prefab(new GameObject("Tree")), null };
			maker = c.transform;
		});
		Player.Frame();
		var made = maker.Cast<Transform>().ToList();
		Assert.Equal(4, made.Count);
		// Children without a Renderer give null and are not counted.
		Assert.Equal(3, made.Count(t => t.GetComponent<Renderer>()?.material.color == Color.yellow));
		Assert.Contains(made, t => t.name == "Tree(Clone)");
	}

	[Fact]
	public void DragDebug_draws_the_ray_under_the_pointer()
	{
		Host.Scene(() => { Host.Camera(); new GameObject("Debug").AddComponent<DragDebug>(); });
		Player.MouseAt(new Vector3(100, 200, 0));
		Player.Frame();
		// The expected ray comes from the same camera and pointer position, so the last recorded
		// ray must match it exactly.
		Ray expected = Camera.main.ScreenPointToRay(new Vector3(100, 200, 0));
		Assert.Equal(expected.origin, Player.Rays.Last().origin);
		Assert.Equal(expected.direction, Player.Rays.Last().direction);
	}

	/// <summary>Clip i runs from 10 i to 10 i + 1.</summary>
	static MegaMorphAnimator Morph(GameObject go, int clips)
	{
		var m = go.AddComponent<MegaMorphAnimator>();
		// Start times of 0, 10, 20 and so on let a morph time name its clip: time 20 means clip 2,
		// and 70 means clip 7.
		for (int i = 0; i < clips; i++) m.clips.Add(new MegaMorphAnimClip("clip" + i, i * 10, i * 10 + 1));
		return m;
	}

	[Fact]
	public void FaceControl_plays_the_randomizer_clip_on_key_A_then_the_default_clip_7()
	{
		MegaMorphAnimator m = null;
		Host.Scene(() => { var go = new GameObject("Face"); m = Morph(go, 8); go.AddComponent<FaceControl>().randomizer = 2; });
		// With no key pressed, the animator stays at 0, the start of clip 0.
		Player.Frames(2);
		Assert.Equal(0, m.GetTime());
		Player.Key(KeyCode.A);
		Player.Frame();
		Assert.Equal(20, m.GetTime());
		Player.Run(1.2f);
		// Clip 2 spans 20 to 21. At one unit a second, 1.2 s of play leaves about 0.2 s inside
		// clip 7, hence the range 70.15 to 70.25.
		Assert.InRange(m.GetTime(), 70.15f, 70.25f);
	}

	[Fact]
	public void TrampolineDebug_bounces_on_key_A_from_idle_only_and_returns_to_idle_after_endAnimTime()
	{
		Animation anim = null; MegaMorphAnimator m = null;
		Host.Scene(() =>
		{
			var go = new GameObject("Trampoline");
			// Both clips last 1 s and loop, because Host.Clip loops by default.
			anim = Host.Animations(go, 1, "idle", "trampoline");
			anim.Play("idle");
			m = Morph(go, 2);
			go.AddComponent<TrampolineDebug>();
		});
		Player.Key(KeyCode.A);
		Player.Frame();
		Assert.True(anim.IsPlaying("trampoline"));
		// Time 10 is the start of clip 1.
		Assert.Equal(10, m.GetTime());
		Player.Run(2);
		// This second press comes while the bounce is still playing, so it must be ignored. The
		// later steps then expect the return to idle between 3.9 s and 4.1 s after the first
		// press.
		Player.Key(KeyCode.A);
		Player.Run(1.9f);
		Assert.True(anim.IsPlaying("trampoline"));
		Player.Run(0.2f);
		Assert.True(anim.IsPlaying("idle"));
		// Back in idle, the morph time lies within clip 0's span of 0 to 1.
		Assert.InRange(m.GetTime(), 0, 1);
	}

	[Fact]
	public void CFX_InspectorHelp_Unlock_from_its_context_menu_unlocks_editing()
	{
		CFX_InspectorHelp help = null;
		Host.Scene(() => (help = new GameObject("Help").AddComponent<CFX_InspectorHelp>()).Locked = true);
		// SendMessage calls Unlock by name, as the context menu would.
		help.SendMessage("Unlock");
		Assert.False(help.Locked);
	}

	[Fact]
	public void KCCallStateBridge_pauses_sound_while_a_call_rings_or_lasts_and_resumes_it_otherwise()
	{
		GameObject bridge = null;
		Host.Scene(() => (bridge = new GameObject("Bridge")).AddComponent<KCCallStateBridge>());
		// Each pair is a call state and the expected AudioListener.pause after it: states 1 and 2
		// pause, while 0 and 3 resume.
		foreach (var (state, paused) in new[] { ("1", true), ("0", false), ("2", true), ("3", false) })
		{
			bridge.SendMessage("OnCallStateChange", state);
			Assert.Equal(paused, AudioListener.pause);
		}
	}

	[Fact]
	public void KCNetwork_rechecks_reachability_at_most_every_5_seconds_and_KCOffline_sets_a_deadline_30_seconds_on()
	{
		Host.Scene(() => { });
		Player.Frame();
		Assert.True(KCNetwork.KCOnline());
		// Only reachability changes here. The 4.9 s run stays inside the 5 s window, so KCOnline
		// keeps its earlier answer, and the 0.2 s step crosses the window.
		Player.Current.internetReachability = NetworkReachability.NotReachable;
		Player.Run(4.9f);
		Assert.True(KCNetwork.KCOnline());
		Player.Run(0.2f);
		Assert.False(KCNetwork.KCOnline());
		KCNetwork.KCOffline();
		// KCNetworkTime is private and static, so it is read by reflection and compared, to three
		// decimals, with realtimeSinceStartup plus 30.
		var deadline = typeof(KCNetwork).GetField("KCNetworkTime", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Assert.Equal(Time.realtimeSinceStartup + 30, (float)deadline, 3);
	}

	[Fact]
	public void LoadStreamedLevel_stores_group_1_and_level_1_for_the_LevelManager()
	{
		Host.Scene(() =>
		{
			// Starting from 3 and 7 shows that the loader overwrites both keys.
			PlayerPrefs.SetInt("GroupID", 3);
			PlayerPrefs.SetInt("LevelNO", 7);
			new GameObject("Loader").AddComponent<LoadStreamedLevel>();
		});
		Player.Frame();
		Assert.Equal(1, JalbeNor.LevelManager.GetCurrentGroup());
		Assert.Equal(1, JalbeNor.LevelManager.GetCurrentLevelInCurrentGroup());
	}

	static void SidePlanes()
	{
		var ui = new GameObject("SidePlanes").AddComponent<SidePlanesUI>();
		ui.ActivatesOnLevel = new[] { 1 };
		for (int i = 0; i < 2; i++) new GameObject("Plane").transform.SetParent(ui.transform);
	}

	/// <summary>
	/// Reads the private static field behind the event. A null field means no subscribers and gives
	/// 0.
	/// </summary>
	static int SceneListeners() =>
		((Delegate)typeof(SceneManager).GetField("activeSceneChanged", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))?.GetInvocationList().Length ?? 0;

	[Fact]
	public void SidePlanesUI_shows_its_planes_on_listed_levels_in_landscape_and_a_second_copy_removes_itself_and_its_listener()
	{
		// Two scenes are needed, so the test resets statics itself instead of calling Host.Scene.
		Host.FreshStatics();
		// 800 by 480 is landscape. Swapping the sizes later switches to portrait.
		Player.Start(new Player.Settings { screenWidth = 800, screenHeight = 480 });
		Player.AddScene("Menu", SidePlanes);
		Player.AddScene("Level", SidePlanes);
		Player.LoadScene(0);
		Player.Frame();
		var ui = UnityEngine.Object.FindObjectOfType<SidePlanesUI>();
		GameObject left = ui.transform.GetChild(0).gameObject, right = ui.transform.GetChild(1).gameObject;
		Assert.False(left.activeSelf || right.activeSelf);
		Player.LoadScene(1);
		Player.Frames(2);
		// The second scene makes another SidePlanesUI. Only the first survives, and one listener
		// remains.
		Assert.Same(ui, Assert.Single(UnityEngine.Object.FindObjectsOfType<SidePlanesUI>()));
		Assert.True(left.activeSelf && right.activeSelf);
		Assert.Equal(1, SceneListeners());
		Player.Current.screenWidth = 480;
		Player.Current.screenHeight = 800;
		Player.Frame();
		Assert.False(left.activeSelf || right.activeSelf);
		// Destroying the survivor must remove its listener as well.
		UnityEngine.Object.Destroy(ui.gameObject);
		Player.Frame();
		Assert.Equal(0, SceneListeners());
	}

	[Fact]
	public void undergroundSettings_adds_or_replaces_its_presets_once_only_in_underground_bundles_or_when_emulated()
	{
		// Each row gives a bundle identifier, the emulate flag and whether the presets should
		// apply.
		foreach (var (bundle, emulate, applied) in new[] { ("com.example.app", false, false), ("com.example.underground.app", false, true), ("com.example.app", true, true) })
		{
			Host.Scene(() =>
			{
				// The guard seeds Coins as 3 and Name as "old" only when the keys are absent. With
				// addValue set, 3 plus 5 gives 8, while Name is replaced outright.
				if (!PlayerPrefs.HasKey("Coins")) { PlayerPrefs.SetInt("Coins", 3); PlayerPrefs.SetString("Name", "old"); }
				var u = new GameObject("Underground").AddComponent<undergroundSettings>();
				u.emulateUnderground = emulate;
				u.playerPrefSettings = new[]
				{
					new undergroundSettings.setPlayerPrefs { name = "Coins", usedValue = undergroundSettings.valuetype.Integer, intValue = 5, addValue = true },
					new undergroundSettings.setPlayerPrefs { name = "Name", usedValue = undergroundSettings.valuetype.String, stringValue = "new" },
				};
			}, new Player.Settings { bundleIdentifier = bundle });
			Player.Frame();
			// Reloading runs the component again. Coins staying at 8 rather than 13 shows that the
			// presets apply only once.
			Player.LoadScene(0);
			Player.Frame();
			Assert.Equal(applied ? 8 : 3, PlayerPrefs.GetInt("Coins"));
			Assert.Equal(applied ? "new" : "old", PlayerPrefs.GetString("Name"));
		}
	}

	[Fact]
	public void wgRemove_hides_its_object_in_other_builds()
	{
		GameObject mark = null;
		Host.Scene(() => (mark = new GameObject("Mark")).AddComponent<wgRemove>());
		// No frame is advanced, so the object must already be hidden once the scene has loaded.
		Assert.False(mark.activeSelf);
	}
}
