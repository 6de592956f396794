/*
 * Builds each level through Level, which puts a looping 100-second music track and a GameManager
 * on the main camera before running the test's own builder, then steps time and asserts. Ball and
 * Piece lay out balls and animated pieces. Pool, CrateScene and Hit set up the ball pool and the
 * crate. The static manager field is overwritten by each Level call, so it holds the current
 * scene's GameManager. Tests pass Step as the frame length.
 */
using System;
using System.Linq;
using QualatraLevelCompleted;
using UnityEngine;
using Xunit;

/// <summary>The game's level pieces: the ball pool, the baby, the cookie, the game manager, the blowers, the cog wheel, the conveyor belt, the crate and the flipper.</summary>
public partial class LevelPiecesTests
{
	/// <summary>
	/// One fixed physics step, the unit that the half-step frames in the cog and flipper tests are
	/// cut from.
	/// </summary>
	const float Step = 0.02f;
	static GameManager manager;

	/// <summary>A level: the main camera with its music and GameManager, then what the test adds.</summary>
	static void Level(Action build, Player.Settings settings = null) => Host.Scene(() =>
	{
		Camera cam = Host.Camera();
		AudioSource music = cam.gameObject.AddComponent<AudioSource>();
		// A 100-second clip; the cookie test's expected score also counts down from 100 seconds.
		music.clip = Sound(100);
		music.loop = true;
		music.Play();
		manager = cam.gameObject.AddComponent<GameManager>();
		// GameClear spawns this prefab; the score test looks for its clone.
		manager.levelCompletedPrefab = Player.Prefab(new GameObject("LevelCompleted"));
		manager.gameClearClip = Sound(1);
		build();
	}, settings);

	/// <summary>
	/// A named clip of the given length in seconds.
	/// </summary>
	static AudioClip Sound(float length) => new AudioClip { name = "sound", length = length };

	/// <summary>A ball as the game has it: a shadow, then the model (Animator, chomp/happy/idle) with an armature and a mesh.</summary>
	static GameObject Ball(Vector3 at)
	{
		// The wind tag makes blow zones push this ball.
		var ball = new GameObject("Ball") { tag = "AffectedByWind" };
		ball.transform.position = at;
		ball.AddComponent<Rigidbody>();
		ball.AddComponent<SphereCollider>();
		ball.AddComponent<AudioSource>().clip = Sound(5);
		// SetParent without false keeps world position, so Shadow and Model get a local offset of
		// minus the ball's position; Shadow is child 0 and Model is child 1.
		new GameObject("Shadow").transform.SetParent(ball.transform);
		var model = new GameObject("Model");
		model.transform.SetParent(ball.transform);
		model.AddComponent<Animator>();
		var anim = model.AddComponent<Animation>();
		// Three one-second clips; the third argument is true only for idle.
		foreach (string n in new[] { "chomp", "happy", "idle" }) anim.AddClip(Host.Clip(n, 1, n == "idle"), n);
		new GameObject("Armature").transform.SetParent(model.transform);
		var mesh = new GameObject("Mesh");
		mesh.transform.SetParent(model.transform);
		mesh.AddComponent<SkinnedMeshRenderer>();
		ball.AddComponent<Ball>();
		return ball;
	}

	/// <summary>A piece with a box collider, a sound and its animated model as first child.</summary>
	static GameObject Piece(string name, Vector3 at, Vector3 size, params string[] clips)
	{
		GameObject go = Host.Box(name, at, size);
		go.AddComponent<AudioSource>().clip = Sound(100);
		var model = new GameObject(name + " model");
		model.transform.SetParent(go.transform, false);
		// The animated model is the first child, where GetComponentInChildren finds its Animation.
		Host.Animations(model, 1, clips);
		return go;
	}

	static BallManager Pool(int size, out GameObject real)
	{
		BallManager pool = null;
		GameObject r = null;
		Level(() =>
		{
			// The real ball sits at (2,3,0) at half scale, falling at 3; each copy is expected to
			// match its position and scale.
			r = Ball(new Vector3(2, 3, 0));
			r.transform.localScale = Vector3.one * 0.5f;
			r.GetComponent<Rigidbody>().velocity = new Vector3(0, -3, 0);
			pool = new GameObject("BallManager").AddComponent<BallManager>();
			// The pool's prefab is a ball built at the origin.
			pool.ballPrefab = Player.Prefab(Ball(Vector3.zero));
			pool.maxBallsInGame = size;
		});
		real = r;
		return pool;
	}

	[Theory]
	[InlineData(MultiplierType.xMultiply)]
	[InlineData(MultiplierType.yMultiply)]
	public void BallManager_spawns_pooled_copies_like_the_ball_pushed_apart_in_halving_pairs(MultiplierType type)
	{
		BallManager pool = Pool(4, out GameObject real);
		// The pool pre-creates its copies as inactive children, in order.
		Transform[] copies = Enumerable.Range(0, 4).Select(i => pool.transform.GetChild(i)).ToArray();
		Assert.All(copies, c => Assert.False(c.gameObject.activeSelf));
		Assert.Same(real, pool.realBall);

		// Three copies with force 8 are pushed in halving pairs along the chosen axis: +8 and -8,
		// then +4 (its pair would be -4); each push is added to the real ball's velocity (0,-3,0).
		pool.SpawnCopyBall(real.GetComponent<Collider>(), 3, type, 8);
		Vector3 axis = type == MultiplierType.xMultiply ? Vector3.right : Vector3.up;
		float[] pushes = { 8, -8, 4 };
		for (int i = 0; i < 3; i++)
		{
			Assert.True(copies[i].gameObject.activeSelf);
			Assert.Equal(real.transform.position, copies[i].position);
			Assert.Equal(real.transform.localScale, copies[i].localScale);
			Assert.Equal(new Vector3(0, -3, 0) + axis * pushes[i], copies[i].GetComponent<Rigidbody>().velocity);
		}
		Assert.False(copies[3].gameObject.activeSelf);
		Assert.Equal(3, pool.GetBallsInGame());

		// Spawned on the ball, the copies keep their pushes through the contacts and fly apart.
		Player.Frames(5, Step);
		Rigidbody ball = real.GetComponent<Rigidbody>();
		for (int i = 0; i < 3; i++)
			Assert.Equal(pushes[i], Vector3.Dot(copies[i].GetComponent<Rigidbody>().velocity - ball.velocity, axis), 3);
	}

	[Fact]
	public void BallManager_puts_out_no_more_copies_than_its_pool_and_reuses_a_despawned_one()
	{
		BallManager pool = Pool(6, out GameObject real);
		Collider col = real.GetComponent<Collider>();
		Func<int> active = () => Enumerable.Range(0, 6).Count(i => pool.transform.GetChild(i).gameObject.activeSelf);
		// Two requests for 4 copies from a pool of 6 are expected to activate only 6, not 8.
		pool.SpawnCopyBall(col, 4, MultiplierType.xMultiply, 8);
		pool.SpawnCopyBall(col, 4, MultiplierType.xMultiply, 8);
		Assert.Equal((6, 6), (pool.GetBallsInGame(), active()));

		GameObject second = pool.transform.GetChild(1).gameObject;
		pool.DespawnCopyBall(second);
		Assert.Equal((5, 5), (pool.GetBallsInGame(), active()));
		// With one slot free, a request for 2 is expected to reactivate the despawned second child
		// and stop at 6.
		pool.SpawnCopyBall(col, 2, MultiplierType.xMultiply, 8);
		Assert.True(second.activeSelf);
		Assert.Equal((6, 6), (pool.GetBallsInGame(), active()));
	}

	[Fact]
	public void Baby_looks_at_a_near_ball_hugs_it_and_clears_the_level()
	{
		GameObject ball = null, bird = null, hug = null;
		Baby baby = null;
		Level(() =>
		{
			new GameObject("BallManager").AddComponent<BallManager>().maxBallsInGame = 0;
			// The ball falls from y 12 toward the baby, a 2-unit trigger at the origin.
			ball = Ball(new Vector3(0, 12, 0));
			GameObject go = Host.Box("Baby", Vector3.zero, Vector3.one * 2, true);
			Host.Animations(go, 1, "Idle", "Close");
			go.AddComponent<AudioSource>();
			baby = go.AddComponent<Baby>();
			baby.birdHugged = bird = new GameObject("Bird");
			baby.babyHugging = hug = new GameObject("Hug");
			baby.babyRender = go.AddComponent<SkinnedMeshRenderer>();
			baby.ballPoof = Player.Prefab(new GameObject("Poof"));
			baby.smileSounds = new[] { Sound(0.5f), Sound(0.5f), Sound(0.5f) };
		});
		Animation anim = baby.GetComponent<Animation>();
		Player.Frame(Step);
		Assert.True(anim.IsPlaying("Idle"));
		Assert.False(bird.activeSelf || hug.activeSelf);
		Assert.True(Player.RunUntil(() => anim.IsPlaying("Close"), 2, Step));
		// The baby switches to Close while the ball is still between 6.5 and 7 high, before it
		// arrives.
		Assert.InRange(ball.transform.position.y, 6.5f, 7);

		// The hug destroys the ball; the bird and hug objects then show, a Poof spawns and the
		// baby's own mesh is hidden.
		Assert.True(Player.RunUntil(() => !ball, 2, Step));
		Assert.True(bird.activeSelf && hug.activeSelf && GameObject.Find("Poof(Clone)"));
		Assert.False(baby.babyRender.enabled || LevelCompleted.success);
		float entered = Time.time;
		Assert.True(Player.RunUntil(() => LevelCompleted.success, 3, Step));
		// The level is expected to complete about 1.5 s after the hug.
		Assert.InRange(Time.time - entered, 1.45f, 1.55f);
		// The camera is expected to end near (0,3,-5).
		Assert.True(Vector3.Distance(Camera.main.transform.position, new Vector3(0, 3, -5)) < 0.5f);
	}

	[Fact]
	public void Cookie_eats_a_ball_that_falls_into_it_and_clears_the_level()
	{
		GameObject ball = null, other = null, cookie = null, restart = null;
		Level(() =>
		{
			ball = Ball(new Vector3(0, 6, 0));
			other = Ball(new Vector3(6, 0, 0));
			// A second, kinematic ball off to the side, expected to be destroyed once the cookie
			// starts eating.
			other.GetComponent<Rigidbody>().isKinematic = true;
			cookie = Host.Box("Cookie", Vector3.zero, Vector3.one * 2, true);
			cookie.AddComponent<MeshRenderer>();
			var eaten = new GameObject("Eaten");
			eaten.transform.SetParent(cookie.transform, false);
			eaten.AddComponent<MeshRenderer>().enabled = false;
			var c = cookie.AddComponent<Cookie>();
			c.chompParticle = c.finalChomp = c.ballPoof = Player.Prefab(new GameObject("Poof"));
			restart = Host.Box("Restart", new Vector3(8, 12, 0), Vector3.one);
			// Restart starts hidden and untouchable; eating a ball is expected to show it.
			restart.GetComponent<Collider>().enabled = false;
			restart.AddComponent<MeshRenderer>().enabled = false;
		});
		Animation anim = ball.GetComponentInChildren<Animation>();
		Assert.True(Player.RunUntil(() => anim.IsPlaying("chomp"), 2, Step));
		Assert.False(other);
		Assert.True(restart.GetComponent<Renderer>().enabled && restart.GetComponent<Collider>().enabled);
		Assert.True(cookie.GetComponent<Renderer>().enabled);

		Assert.True(Player.RunUntil(() => !cookie.GetComponent<Renderer>().enabled, 2, Step));
		// The cookie hides itself late in the chomp, at normalized time 0.9 to 0.99, and shows its
		// Eaten child instead.
		Assert.InRange(anim["chomp"].normalizedTime, 0.9f, 0.99f);
		Assert.True(cookie.transform.GetChild(0).GetComponent<Renderer>().enabled);
		Assert.True(Vector3.Distance(ball.transform.position, new Vector3(0, 1.5f, 0)) < 0.1f);
		Assert.True(Player.RunUntil(() => LevelCompleted.success, 3, Step));
		// The score is ten points per second left of 100, truncated.
		Assert.Equal((int)((100 - Time.time) * 10), LevelCompleted.score);
	}

	[Theory]
	[InlineData(1, 1, 480, 800, 14.5f)]
	[InlineData(0, 0, 600, 800, 10f)]
	public void GameManager_takes_sound_and_music_from_PlayerPrefs_and_zooms_out_on_tall_screens(int sound, int music, int w, int h, float size)
	{
		// The prefs are set inside the builder, before the first frame runs.
		Level(() => { PlayerPrefs.SetInt("SoundsActive", sound); PlayerPrefs.SetInt("MusicActive", music); },
			new Player.Settings { screenWidth = w, screenHeight = h });
		Player.Frame();
		Assert.Equal(sound == 1, manager.soundEnabled);
		Assert.Equal(music == 1, manager.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(size, Camera.main.orthographicSize);
	}

	[Theory]
	[InlineData(2, 30f, 2700)]
	[InlineData(3, 12.25f, 3877)]
	[InlineData(1, 130f, 700)]
	public void GameManager_scores_stars_and_seconds_left_and_shows_the_level_completed_screen(int stars, float seconds, int score)
	{
		tk2dSprite[] sprites = null;
		// Three star sprites; spriteId 1 ("star_full") marks an earned star and 0 an empty one.
		Level(() => sprites = manager.starSprites = Enumerable.Range(0, 3)
			.Select(i => { var s = new GameObject("Star").AddComponent<tk2dSprite>(); s.spriteNames = new[] { "star", "star_full" }; return s; }).ToArray());
		Player.Frame(0.25f);
		manager.AddStar();
		Assert.Equal(1, sprites[0].spriteId);
		manager.ResetStars();
		Assert.All(sprites, s => Assert.Equal(0, s.spriteId));
		Player.Frame(0.25f);
		manager.GameStart();
		// The clock counts from GameStart, so the 0.5 s played before it is not included in the
		// time.
		Player.Run(seconds, 0.25f);
		for (int i = 0; i < stars; i++) manager.AddStar();
		Assert.Equal(stars, sprites.Count(s => s.spriteId == 1));
		manager.GameClear();
		// The expected scores fit stars × 1000 plus ten per second under 100: 2 stars at 30 s give
		// 2000 + 700 = 2700, 3 at 12.25 s give 3000 + 877 = 3877, and 1 at 130 s gives 1000 − 300
		// = 700.
		Assert.Equal((stars, score, true), (LevelCompleted.stars, LevelCompleted.score, LevelCompleted.success));
		Assert.True(GameObject.Find("LevelCompleted(Clone)"));
	}

	[Fact]
	public void BlowZone_of_a_running_Blower_pushes_only_wind_bodies_inside_it()
	{
		GameObject ball = null, box = null;
		Level(() =>
		{
			ball = Ball(Vector3.zero);
			box = Host.Box("Box", new Vector3(3, 0, 0), Vector3.one);
			box.AddComponent<Rigidbody>();
			// A 20×20 trigger with a wind force of 30 along X surrounds both bodies; it starts
			// disabled and a running Blower turns it on.
			GameObject zone = Host.Box("Zone", Vector3.zero, new Vector3(20, 20, 2), true);
			zone.AddComponent<BlowZone>().windForce = new Vector3(30, 0, 0);
			var blower = Host.Box("Blower", new Vector3(-12, 0, 0), Vector3.one).AddComponent<Blower>();
			blower.blowZone = zone.GetComponent<Collider>();
			blower.blowZone.enabled = false;
		});
		Player.Run(0.2f, Step);
		Assert.InRange(ball.GetComponent<Rigidbody>().velocity.x, 4, 6);
		// The box has a body but not the wind tag, so it stays still.
		Assert.Equal(0, box.GetComponent<Rigidbody>().velocity.x);
	}

	[Theory]
	[InlineData(InteractionLimit.none, true, true)]
	[InlineData(InteractionLimit.limited, false, false)]
	[InlineData(InteractionLimit.total, false, true)]
	public void Blower_starts_on_only_without_limit_a_tap_toggles_only_a_total_one_and_Activate_flips_it(InteractionLimit limit, bool on, bool tapped)
	{
		Blower blower = null;
		Level(() =>
		{
			blower = Host.Box("Blower", new Vector3(-5, 0, 0), Vector3.one).AddComponent<Blower>();
			blower.interactionLimit = limit;
			blower.blowZone = Host.Box("Zone", new Vector3(5, 0, 0), Vector3.one * 2, true).GetComponent<Collider>();
			blower.blowZone.enabled = false;
		});
		Player.Frame();
		Assert.Equal(on, blower.blowZone.enabled);
		Player.Tap(Host.ScreenPoint(blower.transform.position));
		Player.Frames(2);
		Assert.Equal(tapped, blower.blowZone.enabled);
		blower.Activate();
		// Activate flips the zone whatever the limit.
		Assert.Equal(!tapped, blower.blowZone.enabled);
	}

	[Fact]
	public void CogWheel_turns_while_held_and_a_ball_hitting_it_stops_and_activates_the_linked_object()
	{
		GameObject cog = null;
		Blower linked = null;
		Level(() =>
		{
			cog = Piece("Cog", Vector3.zero, new Vector3(2, 2, 1), "Idle", "Move");
			cog.AddComponent<Rigidbody>().useGravity = false;
			var wheel = cog.AddComponent<CogWheel>();
			wheel.velocity = 5;
			// A limited blower starts off, so its zone turning on shows that the cog activated it.
			linked = Host.Box("Fan", new Vector3(8, -8, 0), Vector3.one).AddComponent<Blower>();
			linked.interactionLimit = InteractionLimit.limited;
			linked.blowZone = Host.Box("Wind", new Vector3(8, -5, 0), Vector3.one, true).GetComponent<Collider>();
			wheel.objectTrigerred = linked.gameObject;
		});
		Animation anim = cog.GetComponentInChildren<Animation>();
		Rigidbody body = cog.GetComponent<Rigidbody>();
		Player.Frame(Step);
		Vector2 at = Host.ScreenPoint(cog.transform.position);
		Player.Touch(at, TouchPhase.Began);
		// Holds the touch for ten tagged steps: Began at 0, Stationary at 1 to 9, Ended at 10.
		for (int i = 1; i < 10; i++) Player.Touch(at, TouchPhase.Stationary, default, i);
		Player.Touch(at, TouchPhase.Ended, default, 10);
		Player.Frames(5, Step);
		Assert.True(anim.IsPlaying("Move") && cog.GetComponent<AudioSource>().isPlaying);
		float spin = body.angularVelocity.z;
		Player.Frames(5, Step);
		// Spin is positive and still rising while the wheel keeps turning.
		Assert.True(spin > 0 && body.angularVelocity.z > spin);
		Player.Frame(Step);
		Assert.True(anim.IsPlaying("Idle"));
		// Frames of half a fixed step: a tap's Began (frame 1), then a held touch's Ended (frame 5)
		// fall on frames with no fixed step.
		Player.Tap(at);
		Player.Touch(at, TouchPhase.Began, default, 3);
		Player.Touch(at, TouchPhase.Ended, default, 4);
		Player.Frame(Step / 2);
		Assert.True(anim.IsPlaying("Move"));
		Player.Frames(5, Step / 2);
		Assert.True(anim.IsPlaying("Idle"));

		// The ball falls onto the wheel while moving right; the hit must turn the linked blower on
		// and leave the ball at rest.
		Rigidbody ball = Ball(new Vector3(-0.5f, 3, 0)).GetComponent<Rigidbody>();
		ball.velocity = new Vector3(1, 0, 0);
		Assert.True(Player.RunUntil(() => linked.blowZone.enabled, 2, Step));
		Assert.Equal(Vector3.zero, ball.velocity);
	}

	[Fact]
	public void ConveyorBelt_pushes_a_ball_on_it_along_X_and_goes_idle_when_it_leaves()
	{
		GameObject belt = null, ball = null;
		Level(() =>
		{
			// A belt 10 wide, centred at the origin, with Idle, Move and Touch clips.
			belt = Piece("Belt", Vector3.zero, new Vector3(10, 1, 1), "Idle", "Move", "Touch");
			var conveyor = belt.AddComponent<ConveyorBelt>();
			conveyor.velocity = 10;
			conveyor.touchClip = Sound(0.2f);
			ball = Ball(new Vector3(-3, 2, 0));
		});
		Animation anim = belt.GetComponentInChildren<Animation>();
		AudioSource sound = belt.GetComponent<AudioSource>();
		Player.Frame(Step);
		// A tap on the belt plays Touch.
		Player.Tap(Host.ScreenPoint(new Vector3(3, 0, 0)));
		Player.Frames(2, Step);
		Assert.True(anim.IsPlaying("Touch"));

		// The ball landing on the belt is expected to switch it to Move.
		Assert.True(Player.RunUntil(() => anim.IsPlaying("Move"), 1, Step));
		Player.Frames(20, Step);
		Assert.True(ball.GetComponent<Rigidbody>().velocity.x > 3 && ball.transform.position.y > 0.9f && sound.isPlaying);
		Assert.True(Player.RunUntil(() => ball.transform.position.y < 0, 3, Step));
		// The ball leaves past x 5.5, beyond the belt's right end at 5; the belt then returns to
		// Idle and its sound stops.
		Assert.True(ball.transform.position.x > 5.5f && anim.IsPlaying("Idle"));
		Assert.False(sound.isPlaying);
	}

	static Crate CrateScene(out Rigidbody ball)
	{
		Crate crate = null;
		GameObject b = null;
		Level(() =>
		{
			// With gravity off, only the hits move the bodies.
			Physics.gravity = Vector3.zero;
			GameObject go = Host.Box("Crate", Vector3.zero, Vector3.one);
			go.AddComponent<Rigidbody>();
			go.AddComponent<MeshRenderer>();
			go.AddComponent<AudioSource>();
			crate = go.AddComponent<Crate>();
			crate.contactSound = Sound(0.5f);
			crate.debrisParticle = Player.Prefab(new GameObject("Debris"));
			crate.debrisParticleExplode = Player.Prefab(new GameObject("Boom"));
			b = Ball(new Vector3(-3, 0, 0));
		});
		ball = b.GetComponent<Rigidbody>();
		return crate;
	}

	/// <summary>
	/// Stops the crate, puts the ball 2 to its left moving right at the given speed, and waits
	/// until contact has slowed the ball.
	/// </summary>
	static void Hit(Rigidbody ball, Crate crate, float speed)
	{
		crate.GetComponent<Rigidbody>().velocity = Vector3.zero;
		ball.transform.position = crate.transform.position + Vector3.left * 2;
		ball.velocity = Vector3.right * speed;
		Assert.True(Player.RunUntil(() => ball.velocity.x < speed, 1, Step));
	}

	[Fact]
	public void Crate_is_worn_by_the_speed_of_each_hit_and_breaks_on_the_hit_that_wears_it_out()
	{
		Crate crate = CrateScene(out Rigidbody ball);
		Hit(ball, crate, 4);
		// Durability starts at 10, and a hit at speed 4 leaves 10 − 4 = 6.
		Assert.Equal(6, crate.durability, 3);
		Assert.True(crate.GetComponent<Renderer>().enabled && crate.GetComponent<AudioSource>().isPlaying);
		// A speed of 7 is more than the 6 left, so this hit breaks the crate and makes it
		// kinematic.
		Hit(ball, crate, 7);
		Assert.False(crate.GetComponent<Renderer>().enabled || crate.GetComponent<Collider>().enabled);
		Assert.True(crate.GetComponent<Rigidbody>().isKinematic && GameObject.Find("Debris(Clone)"));
	}

	[Theory]
	[InlineData("Restart")]
	[InlineData("EndActive")]
	public void Crate_broken_by_a_tap_comes_back_whole_where_it_started(string method)
	{
		Crate crate = CrateScene(out Rigidbody ball);
		// One hit first wears the crate to 6, so the later check of 10 shows a full reset.
		Hit(ball, crate, 4);
		Player.Tap(Host.ScreenPoint(crate.transform.position));
		Player.Frames(2, Step);
		Assert.False(crate.GetComponent<Renderer>().enabled);
		Assert.True(GameObject.Find("Boom(Clone)"));
		// Both messages restore durability 10, put the crate back at the origin and re-enable its
		// renderer, collider and physics.
		crate.SendMessage(method);
		Assert.Equal(10, crate.durability);
		Assert.Equal(Vector3.zero, crate.transform.position);
		Assert.True(crate.GetComponent<Renderer>().enabled && crate.GetComponent<Collider>().enabled && !crate.GetComponent<Rigidbody>().isKinematic);
	}

	[Fact]
	public void Flipper_raises_its_paddle_on_a_downward_swipe_that_began_on_it_and_lowers_it_otherwise()
	{
		Flipper flipper = null;
		FlipperPaddle paddle = null;
		Level(() =>
		{
			GameObject go = Host.Box("Flipper", Vector3.zero, Vector3.one);
			Host.Animations(go, 1, "Move");
			flipper = go.AddComponent<Flipper>();
			flipper.flipper = paddle = Host.Box("Paddle", new Vector3(5, 5, 0), Vector3.one).AddComponent<FlipperPaddle>();
		});
		Player.Frame(Step);
		Vector2 on = Host.ScreenPoint(Vector3.zero), off = Host.ScreenPoint(paddle.transform.position);
		// Each row is a touch and whether the paddle should then be up: a swipe that did not begin
		// on the flipper does nothing, a hold on the flipper alone does nothing, a drag from it
		// moving down 5 raises the paddle, a drag of 0.5 lowers it, 5 raises it again, and Ended
		// lowers it.
		var touches = new (Vector2 at, TouchPhase phase, float dy, bool up)[]
		{
			(off, TouchPhase.Moved, -5, false), (on, TouchPhase.Stationary, 0, false), (off, TouchPhase.Moved, -5, true),
			(off, TouchPhase.Moved, -0.5f, false), (off, TouchPhase.Moved, -5, true), (off, TouchPhase.Ended, 0, false),
		};
		foreach (var t in touches)
		{
			Player.Touch(t.at, t.phase, new Vector2(0, t.dy));
			Player.Frame(Step);
			// A raised paddle is at 45° about Z, and a lowered one at 0.
			Assert.Equal(t.up ? 45 : 0, paddle.transform.localEulerAngles.z, 1);
		}
		// A drag whose Ended falls on a frame with no fixed step ends too: a later swipe off the flipper raises nothing.
		Player.Touch(on, TouchPhase.Stationary);
		Player.Touch(on, TouchPhase.Ended, default, 1);
		Player.Touch(off, TouchPhase.Moved, new Vector2(0, -5), 2);
		Player.Frame(Step);
		Player.Frames(2, Step / 2);
		Assert.Equal(0, paddle.transform.localEulerAngles.z, 1);
		// Activate raises the paddle and plays Move, and EndActive lowers it again.
		flipper.SendMessage("Activate");
		Assert.Equal(45, paddle.transform.localEulerAngles.z, 1);
		Assert.True(flipper.GetComponent<Animation>().IsPlaying("Move"));
		flipper.SendMessage("EndActive");
		Assert.Equal(0, paddle.transform.localEulerAngles.z, 1);
	}
}
