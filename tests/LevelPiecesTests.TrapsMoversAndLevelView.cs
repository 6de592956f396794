/*
 * Builds one small scene per test through Host.Scene, steps simulated time with Player.Run, Frame
 * or Frames, and feeds taps and touches through Player before asserting on the pieces' components.
 * BallWithModel and Child lay out balls and nested objects. Mesh reads back into that layout, so
 * it depends on the child order BallWithModel creates. Values a test needs after building are
 * captured in locals that the scene builder assigns, since the builder runs inside Host.Scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game's level pieces, second half: traps and movers (the fire trap, the mixer, the moving platform, the squirrel and its nuts) and the level's view (the tutorial, the camera, the background and the restart button).</summary>
public partial class LevelPiecesTests
{
	/// <summary>A ball as a level holds it: Shadow and Model (Animator) children, the Model's second child the visible mesh.</summary>
	static GameObject BallWithModel(Vector3 at, bool dynamic)
	{
		// The AffectedByWind tag is the ball's only difference from an untagged body as far as
		// wind goes; the blow zone test expects a tagged ball pushed and an untagged box left
		// still.
		var ball = new GameObject("BallWithModel") { tag = "AffectedByWind" };
		ball.transform.position = at;
		ball.AddComponent<MeshRenderer>();
		ball.AddComponent<SphereCollider>();
		// With dynamic false the body is kinematic, so the ball hangs where placed (inside the
		// flames, above the camera targets); the mixer test passes true so the ball can fall into
		// the entry zone.
		ball.AddComponent<Rigidbody>().isKinematic = !dynamic;
		// Shadow is made first so that it is child 0 and Model is child 1, the index Mesh() reads.
		Child("Shadow", ball);
		var model = Child("Model", ball);
		ball.AddComponent<Ball>().animator = model.AddComponent<Animator>();
		// Armature comes before Mesh so that Mesh is the Model's child 1.
		Child("Armature", model);
		Child("Mesh", model).AddComponent<SkinnedMeshRenderer>();
		return ball;
	}

	/// <summary>
	/// SetParent with worldPositionStays false means the following localPosition is an offset from
	/// the parent; with the default offset the child sits on the parent's origin.
	/// </summary>
	static GameObject Child(string name, GameObject parent, Vector3 local = default)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = local;
		return go;
	}

	/// <summary>
	/// Takes child 1 (Model), then its child 1 (Mesh), so it only works on objects built by
	/// BallWithModel or laid out in the same order.
	/// </summary>
	static Renderer Mesh(GameObject ball) => ball.transform.GetChild(1).GetChild(1).GetComponent<Renderer>();
	static void Manager() => Host.Camera().gameObject.AddComponent<GameManager>();
	/// <summary>
	/// Reads the engine's private static coroutine list by reflection, so a test can count how many
	/// coroutines are running at once.
	/// </summary>
	static System.Collections.IList Coroutines() => (System.Collections.IList)typeof(Player).Assembly.GetType("UnityEngine.Engine")
		.GetField("coroutines", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);

	[Fact]
	public void FireTrap_rests_then_after_startDelay_winds_up_spits_fire_for_activeTime_and_repeats_and_its_flames_fry_a_ball()
	{
		ParticleEmitter flames = null; Animation anim = null; GameObject ball = null;
		Host.Scene(() =>
		{
			Manager();
			// The FireTrap sits on a Dragon child, and the AudioSource goes on the parent Trap
			// object.
			var trap = Child("Dragon", new GameObject("Trap"));
			trap.transform.parent.gameObject.AddComponent<AudioSource>();
			anim = Host.Animations(trap, 0.5f, "Idle", "Move1", "Move2");
			var fire = Host.Box("Flames", new Vector3(3, 0, 0), new Vector3(4, 1, 1), true);
			flames = fire.AddComponent<ParticleEmitter>();
			flames.emit = false;
			// Each ball the flames catch is replaced by a copy of this prefab; the test expects
			// exactly one Fried(Clone).
			fire.AddComponent<FireCol>().friedBall = Player.Prefab(new GameObject("Fried"));
			var t = trap.AddComponent<FireTrap>();
			// Expected timeline: resting at 0.9 s, winding up (Move1) without flames at 1.3 s,
			// flames on at 1.6 s, off and Idle again at 2.6 s, still off at 4.4 s, and firing
			// again by 5.1 s after the 2 s rest.
			t.emitter = flames; t.startDelay = 1; t.activeTime = 1; t.unactiveTime = 2;
			// The kinematic ball stays at (3,0,0), inside the 4-wide flame box centred on the same
			// point.
			ball = BallWithModel(new Vector3(3, 0, 0), false);
		});
		Player.Run(0.9f);
		Assert.False(flames.emit || anim.IsPlaying("Move1"));
		Player.Run(0.4f);
		Assert.True(anim.IsPlaying("Move1"));
		Assert.False(flames.emit || !Mesh(ball).enabled);
		Player.Run(0.3f);
		Assert.True(flames.emit);
		var fried = Object.FindObjectsOfType<Transform>().Where(t => t.name == "Fried(Clone)");
		// The fried copy is expected 1.5 above the ball's spot (3,0,0).
		Assert.Equal(new Vector3(3, 1.5f, 0), Assert.Single(fried).position);
		// A fried ball has its renderer, its collider and its skinned mesh all turned off.
		Assert.False(ball.GetComponent<Renderer>().enabled || ball.GetComponent<Collider>().enabled || Mesh(ball).enabled);
		Player.Run(1);
		Assert.False(flames.emit);
		Assert.True(anim.IsPlaying("Idle"));
		Player.Run(1.8f);
		Assert.False(flames.emit);
		Player.Run(0.3f);
		Assert.Single(Coroutines()); // one wind-up, not one started on each frame
		Player.Run(0.4f);
		Assert.True(flames.emit);
	}

	[Fact]
	public void Mixer_holds_an_entering_ball_hidden_until_its_Move_state_passes_0_9_then_shoots_it_out_of_shootZone()
	{
		Animation anim = null; GameObject ball = null;
		Host.Scene(() =>
		{
			// The mixer is a 2×2×2 trigger at the origin; the dynamic ball starts 2 above it and
			// falls in.
			var go = Host.Box("Mixer", Vector3.zero, new Vector3(2, 2, 2), true);
			anim = go.AddComponent<Animation>();
			anim.AddClip(Host.Clip("Move", 1, false), "Move");
			anim.AddClip(Host.Clip("Idle", 1), "Idle");
			var mixer = go.AddComponent<Mixer>();
			// The shoot zone sits 2 along X and is turned 90° about Y, so its forward points along
			// +X; with shootForce 10 the test expects an X velocity of 10.
			mixer.shootZone = Child("ShootZone", go, new Vector3(2, 0, 0)).transform;
			mixer.shootZone.rotation = Quaternion.Euler(0, 90, 0);
			mixer.shootForce = 10;
			go.AddComponent<MixerEntryZone>().mixer = mixer;
			ball = BallWithModel(new Vector3(0, 2, 0), true);
		});
		var body = ball.GetComponent<Rigidbody>();
		// The ball counts as held once its body turns kinematic, within 1 s of the start.
		Assert.True(Player.RunUntil(() => body.isKinematic, 1));
		Player.Run(0.8f);
		Assert.True(body.isKinematic && !Mesh(ball).enabled);
		// While held, the ball is kept at the mixer's centre with its mesh hidden.
		Assert.Equal(Vector3.zero, ball.transform.position);
		// The ball is released within 0.2 s once Move's normalized time reaches 0.9, and Idle then
		// plays.
		Assert.True(Player.RunUntil(() => !body.isKinematic, 0.2f));
		Assert.True(anim["Move"].normalizedTime >= 0.9f && anim.IsPlaying("Idle"));
		Assert.True(Mesh(ball).enabled);
		// After release the ball is expected at (4,0,0), moving at 10 along X.
		Assert.Equal(new Vector3(4, 0, 0), ball.transform.position);
		Assert.Equal(10, body.velocity.x, 3);
	}

	/// <summary>
	/// Sends Began and one Moved at the start, ten Moved at the end and an Ended, tagged 0 to 12 in
	/// order; Frames(13, 0.02) then runs exactly enough frames to play all thirteen.
	/// </summary>
	static void Drag(Vector3 from, Vector3 to)
	{
		Player.Touch(Host.ScreenPoint(from), TouchPhase.Began);
		Player.Touch(Host.ScreenPoint(from), TouchPhase.Moved, default, 1);
		for (int i = 2; i < 12; i++) Player.Touch(Host.ScreenPoint(to), TouchPhase.Moved, default, i);
		Player.Touch(Host.ScreenPoint(to), TouchPhase.Ended, default, 12);
		Player.Frames(13, 0.02f);
	}

	[Fact]
	public void MovingPlatform_follows_a_drag_begun_on_it_along_X_within_minMaxDragX()
	{
		Transform platform = null;
		Host.Scene(() =>
		{
			Host.Camera();
			var p = Host.Box("Platform", new Vector3(0, -5, 0), new Vector3(4, 1, 1)).AddComponent<MovingPlatform>();
			p.isMovable = true;
			p.minMaxDragX = new Vector2(-3, 3);
			platform = p.transform;
		});
		// Only X follows the drag: dragging up to y 0 leaves the platform at y -5.
		Drag(new Vector3(0, -5, 0), new Vector3(2, 0, 0));
		Assert.Equal(new Vector3(2, -5, 0), platform.position, new VectorNear());
		// Dragging to x 5 stops at the upper limit of 3.
		Drag(new Vector3(2, -5, 0), new Vector3(5, -5, 0));
		Assert.Equal(new Vector3(3, -5, 0), platform.position);
		// A drag begun at x -5 misses the platform, which spans x 1 to 5 once centred at 3, so it
		// stays put.
		Drag(new Vector3(-5, -5, 0), new Vector3(-5, -5, 0));
		Assert.Equal(new Vector3(3, -5, 0), platform.position);
	}

	/// <summary>
	/// Treats vectors as equal when they lie closer than the given distance apart.
	/// </summary>
	class VectorNear(float within = 0.01f) : IEqualityComparer<Vector3>
	{
		public bool Equals(Vector3 a, Vector3 b) => (a - b).magnitude < within;
		/// <summary>
		/// A constant hash puts every vector in one bucket, so nearby vectors never hash apart and
		/// Equals alone decides.
		/// </summary>
		public int GetHashCode(Vector3 v) => 0;
	}

	static Squirrel SquirrelScene(int pool, int orientation)
	{
		Squirrel squirrel = null;
		Host.Scene(() =>
		{
			Host.Camera();
			// The squirrel test expects this object to be gone once the scene runs.
			new GameObject("NutParticle");
			var nut = Player.Prefab(new GameObject("Nut"));
			nut.AddComponent<Rigidbody>().useGravity = false;
			var nuts = new GameObject("NutManager").AddComponent<NutManager>();
			nuts.nutPrefab = nut;
			nuts.maxNutsInGame = pool;
			var go = Host.Box("Squirrel", Vector3.zero, Vector3.one);
			go.AddComponent<Animation>().AddClip(Host.Clip("Move", 1), "Move");
			squirrel = go.AddComponent<Squirrel>();
			// Nuts appear at this point, 1.5 along X and 1 up from the squirrel.
			squirrel.shootPost = Child("ShootPost", go, new Vector3(1.5f, 1, 0)).transform;
			squirrel.orientation = orientation;
		});
		return squirrel;
	}

	[Fact]
	public void Squirrel_tap_shoots_a_nut_from_shootPost_at_its_Move_angle_to_its_side_and_DespawnNut_takes_it_back()
	{
		// An orientation of -1 is expected to send nuts toward -X.
		Squirrel squirrel = SquirrelScene(2, -1);
		var nuts = Object.FindObjectOfType<NutManager>();
		Assert.Null(GameObject.Find("NutParticle"));
		// Running 0.25 s first puts the Move clip partway through, so the launch angle is not
		// zero.
		Player.Run(0.25f);
		Player.Tap(Host.ScreenPoint(squirrel.transform.position));
		Player.Frame();
		// Angle = normalizedTime × 120°; e.g. 0.25 gives 30°, so with orientation -1 the direction
		// is about (-0.866, 0.5).
		float angle = squirrel.GetComponent<Animation>()["Move"].normalizedTime * 120 * Mathf.Deg2Rad;
		// Relies on the nut being the scene's only Rigidbody.
		var nut = Object.FindObjectOfType<Rigidbody>();
		Assert.Equal(1, nuts.GetNutsInGame());
		Assert.Equal(squirrel.shootPost.position, nut.transform.position);
		Player.Run(0.1f);
		Vector3 v = nut.velocity.normalized;
		Assert.Equal(-Mathf.Cos(angle), v.x, 3);
		Assert.Equal(Mathf.Sin(angle), v.y, 3);
		// Despawning is expected to deactivate the nut, zero its velocity and drop the in-game
		// count to 0.
		nuts.DespawnNut(nut.gameObject);
		Assert.False(nut.gameObject.activeSelf);
		Assert.Equal(Vector3.zero, nut.velocity);
		Assert.Equal(0, nuts.GetNutsInGame());
	}

	[Fact]
	public void NutManager_grows_its_pool_when_every_nut_is_out_and_reuses_a_despawned_nut()
	{
		// A pool of 1 with orientation 1, so every nut should fly toward +X.
		Squirrel squirrel = SquirrelScene(1, 1);
		var nuts = Object.FindObjectOfType<NutManager>();
		// Three shots with a pool of 1 are expected to grow maxNutsInGame to 3.
		for (int i = 0; i < 3; i++) squirrel.Activate();
		Assert.Equal(3, nuts.maxNutsInGame);
		Assert.Equal(3, nuts.GetNutsInGame());
		nuts.DespawnNut(Object.FindObjectOfType<Rigidbody>().gameObject);
		// With one nut despawned, the next shot reuses it, so the manager still has 3 children.
		squirrel.Activate();
		Assert.Equal(3, nuts.transform.childCount);
		Assert.Equal(3, nuts.GetNutsInGame());
		Player.Run(0.1f);
		Assert.All(Object.FindObjectsOfType<Rigidbody>(), b => Assert.True(b.velocity.x > 0));
	}

	/// <summary>The hand with its touch zone in front, a crate, the player's ball and a lever under the demos' spots.</summary>
	static void TutorialScene(int group, int level)
	{
		// The Tutorial reads the current group and level from these PlayerPrefs keys.
		PlayerPrefs.SetInt("GroupID", group);
		PlayerPrefs.SetInt("LevelNO", level);
		Manager();
		var hand = new GameObject("HandSprite");
		hand.AddComponent<tk2dSprite>();
		// The tagged touch zone sits 2 in front of the hand along Z.
		Child("TouchZone", hand, new Vector3(0, 0, -2)).tag = "touchZone";
		new GameObject("Tutorial").AddComponent<Tutorial>();
		// The crate sits at y -1.45; the hand is expected to end near it, at (0.05,-1.45).
		var crate = Host.Box("Crate", new Vector3(0, -1.45f, 0), Vector3.one);
		crate.AddComponent<MeshRenderer>();
		crate.AddComponent<Rigidbody>();
		var c = crate.AddComponent<Crate>();
		c.debrisParticle = c.debrisParticleExplode = Player.Prefab(new GameObject("Debris"));
		// A kinematic ball held 5 above the crate.
		BallWithModel(new Vector3(0, 5, 0), false);
		Host.Box("Lever", new Vector3(3.5f, -5, 0), new Vector3(2, 2, 1));
	}

	[Fact]
	public void Tutorial_on_3_2_taps_the_crate_under_its_touch_zone_releases_it_restarts_the_ball_hides_the_hand_and_removes_itself()
	{
		Host.Scene(() => TutorialScene(3, 2));
		var crate = GameObject.Find("Crate").GetComponent<Renderer>();
		var hand = GameObject.Find("HandSprite");
		var ball = GameObject.Find("BallWithModel").GetComponent<Rigidbody>();
		// Within 5 s the demo taps the crate, and a broken crate has its renderer off.
		Assert.True(Player.RunUntil(() => !crate.enabled, 5));
		// The hand is expected at a scale of 0.8 when it taps.
		Assert.Equal(0.8f, hand.GetComponent<tk2dSprite>().scale.x, 3);
		Assert.NotNull(GameObject.Find("Debris(Clone)"));
		Assert.True(ball.isKinematic);
		// The Tutorial removes its own component once the demo ends, after which the crate is
		// whole again, the ball is dynamic and the hand is hidden.
		Assert.True(Player.RunUntil(() => !Object.FindObjectOfType<Tutorial>(), 5));
		Assert.True(crate.enabled);
		Assert.False(ball.isKinematic);
		Assert.False(hand.activeSelf);
		Assert.Equal(new Vector3(0.05f, -1.45f, 0), hand.transform.position, new VectorNear(0.23f));
	}

	[Theory]
	[InlineData(1, 1, true)]
	[InlineData(1, 3, true)]
	[InlineData(1, 8, true)]
	[InlineData(2, 2, true)]
	[InlineData(2, 10, true)]
	[InlineData(3, 2, true)]
	[InlineData(5, 3, true)]
	[InlineData(4, 1, false)]
	public void Tutorial_plays_and_ends_its_demo_only_on_the_listed_group_and_level(int group, int level, bool listed)
	{
		Host.Scene(() => TutorialScene(group, level));
		var hand = GameObject.Find("HandSprite");
		Assert.Equal(listed, Player.RunUntil(() => !Object.FindObjectOfType<Tutorial>(), 40));
		Assert.Equal(listed, !hand.activeSelf);
		// On an unlisted level the hand never moves from the origin.
		if (!listed) Assert.Equal(Vector3.zero, hand.transform.position);
	}

	[Fact]
	public void CameraMovement_follows_BallWithModel_within_its_bounds_and_stays_put_with_no_bounds()
	{
		Transform ball = null, follower = null, still = null;
		Host.Scene(() =>
		{
			// The ball starts far outside the camera's X bounds.
			ball = BallWithModel(new Vector3(20, 1, 0), false).transform;
			var m = Host.Camera().gameObject.AddComponent<CameraMovement>();
			// Bounds are X -5 to 5 and Y -3 to 3.
			m.minMaxX = new Vector2(-5, 5);
			m.minMaxY = new Vector2(-3, 3);
			follower = m.transform;
			// This CameraMovement has no bounds set and is expected to stay at (1,2,3).
			still = new GameObject("Unbounded").AddComponent<CameraMovement>().transform;
			still.position = new Vector3(1, 2, 3);
		});
		Player.Run(1.5f);
		// The ball is at x 20, so X is clamped to 5, while y 1 is inside the bounds and followed.
		Assert.Equal(new Vector3(5, 1, 0), follower.position);
		ball.position = new Vector3(-2, -10, 0);
		Player.Run(1.5f);
		// At (-2,-10) X is inside and followed, while Y is clamped to -3.
		Assert.Equal(new Vector3(-2, -3, 0), follower.position);
		Assert.Equal(new Vector3(1, 2, 3), still.position);
	}

	[Fact]
	public void BackgroundChange_shows_a_random_one_of_its_backgrounds_at_its_depth()
	{
		var picked = new HashSet<int>();
		// Eight seeds should yield at least two different picks, which shows the choice is random.
		for (int seed = 0; seed < 8; seed++)
		{
			BackgroundChange bg = null;
			Host.Scene(() =>
			{
				bg = new GameObject("Background").AddComponent<BackgroundChange>();
				bg.gameObject.AddComponent<MeshRenderer>();
				bg.bgrounds = new[] { Host.Texture(4, 4), Host.Texture(4, 4), Host.Texture(4, 4) };
				bg.backgroundDepth = 5;
				bg.transform.position = new Vector3(2, 3, 0);
			}, new Player.Settings { seed = seed });
			Player.Frame();
			Assert.Same(bg.bgrounds[bg.bgSelect], bg.GetComponent<Renderer>().material.mainTexture);
			// X and Y reset to 0, and Z takes backgroundDepth 5.
			Assert.Equal(new Vector3(0, 0, 5), bg.transform.position);
			picked.Add(bg.bgSelect);
		}
		Assert.True(picked.Count > 1);
	}

	[Fact]
	public void MobileButtonController_tap_on_the_Restart_button_reloads_the_level_and_the_screen_never_sleeps()
	{
		// Counts builder runs: a level reload runs the scene builder again.
		int builds = 0;
		Host.Scene(() =>
		{
			builds++;
			Host.Camera().gameObject.AddComponent<MobileButtonController>();
			Host.Box("Restart", new Vector3(3, 3, 0), Vector3.one).AddComponent<MenuButtons>();
			Host.Box("Wall", new Vector3(-3, 3, 0), Vector3.one);
		});
		// -2 is set first so that the change to -1, Unity's SleepTimeout.NeverSleep, can be seen.
		Screen.sleepTimeout = -2;
		Player.Frame();
		Assert.Equal(-1, Screen.sleepTimeout);
		// A tap on Wall must neither reload nor log an error.
		Player.Tap(Host.ScreenPoint(new Vector3(-3, 3, 0)));
		Player.Frames(4);
		Assert.Equal(1, builds);
		Assert.DoesNotContain(Player.Log, l => l.StartsWith("Error"));
		Player.Tap(Host.ScreenPoint(new Vector3(3, 3, 0)));
		Player.Frames(4);
		Assert.True(builds > 1);
	}
}
