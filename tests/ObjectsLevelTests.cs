/*
 * Plays level scenes frame by frame and checks level objects. It covers a bomb that fuses,
 * explodes, pushes bodies, kills the orange and throws pieces, and a laser that reflects on glass
 * and kills the dressed orange and a kaka. It also covers a ventilator whose wind and sound stop
 * under the pause menu, a birdie, rain and fall dust, and bombs setting off other bombs. Each test
 * starts from Play.Fresh and Play.Start and builds its objects inside Level. It then drives time
 * with Play.Frames, Play.Seconds or Play.Until, and ends by asserting that Host recorded no
 * exceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static ObjectsKit;

public class ObjectsLevelTests
{
	/// <summary>
	/// Builds a bomb actor whose animation named fitil plays the vzryvaetsy sequence and whose boom
	/// plays boom, with a blast reach of radius 2. Its piece prefab carries the renderer, body,
	/// collider, holder and JKPiece that the asserts on the thrown pieces read. Callers place the
	/// rest of the scene and then activate it.
	/// </summary>
	static JKBomb Bomb(Vector2 at)
	{
		Sequences("bomb", "vzryvaetsy:4", "boom:8", "first:1");
		JKBomb bomb = Actor<JKBomb>("bomb", new[] { "fitil=vzryvaetsy", "boom" });
		bomb.tag = "bomb";
		bomb.gameObject.layer = LayerMask.NameToLayer("dynamic");
		bomb.transform.position = at;
		bomb.gameObject.AddComponent<CircleCollider2D>().radius = 0.3f;
		bomb.gameObject.AddComponent<Rigidbody2D>();
		// JKMCProp gets an empty but non-null array of raycast points.
		bomb.gameObject.AddComponent<JKMCProp>().pointsForRaycast = new Vector2[0];
		bomb.radius = 2f; bomb.heightPhysics = 1f; bomb.force = 281f; bomb.pieceCount = 2;
		bomb.bombPiecePrefab = Prefab("bombPiece", p =>
		{
			p.AddComponent<SpriteRenderer>(); p.AddComponent<Rigidbody2D>(); p.AddComponent<CircleCollider2D>();
			p.AddComponent<HDSpriteHolder>(); p.AddComponent<JKPiece>();
		});
		return bomb;
	}

	[Fact]
	public void BombHitInALevelFusesExplodesPushesKillsTheOrangeAndThrowsItsPieces()
	{
		// Fresh restores statics and gives a new saves folder. Start runs the first scene until
		// the main menu is active, so Level builds on a started game.
		Play.Fresh();
		Play.Start();
		JKBomb bomb = null;
		Collider2D crate = null;
		Level(l =>
		{
			// 1.5 units from the orange at x 3, inside the bomb's radius of 2, so the orange is in
			// reach of both the fuse fright and the blast.
			bomb = Bomb(new Vector2(1.5f, -3.5f)); // the orange stands at (3, -3.5)
			// The crate sits 1.5 units left of the bomb, also inside the radius, so the blast has
			// to push it toward negative x.
			crate = Body<BoxCollider2D>("crate", "dynamic", new Vector2(0, -3.5f));
			bomb.gameObject.SetActive(true);
		});
		// Seconds(0.6) runs ceil(0.6 * 60) = 36 frames of 1/60 s, past the first half second in
		// which the bomb ignores hits.
		Play.Seconds(0.6f);
		Hit(bomb, crate, new Vector2(1.2f, -3.5f));
		Assert.True(bomb.isFitiled);
		Assert.Equal("fitil", bomb.currentAnimation.name);
		Assert.Contains(SoundManager.Instance.soundHolder.audioSourceFaders, f => f.audioSource.clip?.name == "bombsFitil");
		Assert.Equal(OrangeState.SCARE_BOMB, LevelScene.Orange.orangeState); // in reach: frightened until its fear animation ends
		// Until fails the test if the orange is not idle again within 0.4 s, that is 24 frames.
		Play.Until(() => LevelScene.Orange.orangeState == OrangeState.IDLE, 0.4f);

		// The fuse must burn out within a second, after which the boom sequence plays.
		Play.Until(() => bomb.isBlowed, 1f);
		Assert.Equal("boom", bomb.currentAnimation.name);
		Assert.False(LevelScene.Level.orangeIsDead); // the push comes at the boom's sixth frame
		Play.Until(() => LevelScene.Level.orangeIsDead, 1f);
		Assert.Equal(OrangeState.DEAD, LevelScene.Orange.orangeState);
		Assert.True(crate.GetComponent<Rigidbody2D>().velocity.x < 0); // pushed away from the bomb
		JKPiece[] pieces = bomb.bombPieces.ToArray();
		// Each of the pieceCount 2 pieces must be active, dynamic and moving upward.
		Assert.All(pieces, p => Assert.True(p.gameObject.activeSelf && p.rb.bodyType == RigidbodyType2D.Dynamic && p.rb.velocity.y > 0));
		// Once blown, the bomb itself moves to the piece layer.
		Assert.Equal(LayerMask.NameToLayer("piece"), bomb.gameObject.layer);
		// A destroyed Unity object compares equal to null, so this waits for the bomb's removal.
		Play.Until(() => bomb == null, 1f);
		// Up to 480 frames for the level to be lost after the orange's death.
		Play.Until(() => LevelScene.Level.levelLost, 8f); // the orange flies up as an angel
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void LaserReflectsOnGlassKillsTheDressedOrangeWhoseCapDropsAndItsBeamsKillKaka()
	{
		Play.Fresh();
		Play.Start();
		// Dresses the orange through the wardrobe keys with a cap and glasses and no body or
		// subject. USE_GARDEROB_ORANGE_IN_LEVELS_KEY turns this dressing on in levels.
		foreach (var (key, value) in new[] { ("CAP_FOR_ORANGE_KEY", "cap3_garderob"), ("BODY_FOR_ORANGE_KEY", ""), ("GLASSES_FOR_ORANGE_KEY", "glasses2_garderob"), ("SUBJECT_FOR_ORANGE_KEY", "") })
			JKPlayerPrefs.Instance.SetString(key, value);
		JKPlayerPrefs.Instance.SetBool("USE_GARDEROB_ORANGE_IN_LEVELS_KEY", true);
		// The asserts compare these very sprite objects by reference, so they prove the cap and
		// glasses came from the registered spritesHolderCommonLevels_SD holder under their
		// _staticMovieClip names.
		Sprite cap = new Sprite { name = "cap3_staticMovieClip" }, glasses = new Sprite { name = "glasses2_staticMovieClip" };
		Resources.Register("spritesHolderCommonLevels_SD", Prefab("spritesHolderCommonLevels_SD", p =>
			p.AddComponent<HDTextureAndSpritesHolder>().sprites = new[] { cap, glasses, new Sprite { name = "blank" } }));
		JKLaser laser = null;
		Level(l =>
		{
			// The laser starts at (-6, 0) heading along +x. The glass at (3, 0.3), turned 45
			// degrees, sends the beam down onto the orange, so two beams are expected.
			laser = Laser(new Vector2(-6, 0), new Vector2(1, 0));
			JKGlass glass = Actor<JKGlass>("glass", new string[0]); // a mirror turned by 45 degrees above the orange
			glass.tag = "glass"; glass.gameObject.layer = LayerMask.NameToLayer("static");
			glass.transform.position = new Vector3(3, 0.3f, 0); glass.transform.eulerAngles = new Vector3(0, 0, 45);
			glass.gameObject.AddComponent<BoxCollider2D>();
			glass.glassPieces = new JKPiece[0];
			laser.gameObject.SetActive(true); glass.gameObject.SetActive(true);
		});
		Play.Frames(1);
		// Part finds the orange's dressed parts by name under its first child. The cap is looked
		// up globally instead, because once it falls it is no longer under that child.
		Transform parts = LevelScene.Orange.transform.GetChild(0);
		GameObject Part(string n) => parts.Cast<Transform>().First(t => t.name == n).gameObject;
		GameObject capPart = GameObject.Find("1000"); // dressed, and perhaps already fallen off
		Assert.Same(cap, capPart.GetComponent<SpriteRenderer>().sprite);
		Assert.Same(glasses, Part("3000").GetComponent<SpriteRenderer>().sprite);
		Assert.False(Part("2000").activeSelf); // no body, no subject
		Assert.False(Part("4000").activeSelf);

		Play.Until(() => LevelScene.Level.orangeIsDead, 1f);
		Assert.Equal(OrangeState.DEAD, LevelScene.Orange.orangeState);
		Assert.NotSame(parts, capPart.transform.parent); // the cap falls off
		Assert.Equal(RigidbodyType2D.Dynamic, capPart.GetComponent<Rigidbody2D>().bodyType);
		// Five more frames show that the falling cap keeps its sprite.
		Play.Frames(5);
		Assert.Same(cap, capPart.GetComponent<SpriteRenderer>().sprite);
		var beams = GameObject.FindGameObjectsWithTag("laserBeam");
		Assert.Equal(2, beams.Length); // to the mirror, then down

		// A kaka at the origin lies on the first, horizontal beam. Touching that beam must make it
		// kinematic and remove it within three frames.
		JKKaka kaka = Kaka(new Vector2(0, 0));
		Hit(beams[0].transform, kaka.colliderKaka, Vector2.zero);
		Assert.Equal(RigidbodyType2D.Kinematic, kaka.kakaRigidBody.bodyType);
		Play.Frames(3);
		Assert.True(kaka == null);

		// between two mirrors the beam bounces on until its twenty beams are used
		foreach (float y in new[] { 1.5f, 3.5f })
		{
			// Two static glass-tagged bodies, 4 wide, at y 1.5 and 3.5. The new laser starts
			// between them at y 2.5 and heads almost straight up, so its beam bounces from one to
			// the other.
			BoxCollider2D mirror = Body<BoxCollider2D>("mirror", "static", new Vector2(-6, y), "glass");
			mirror.size = new Vector2(4, 0.2f); mirror.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
		}
		Laser(new Vector2(-7.5f, 2.5f), new Vector2(0.05f, 1)).gameObject.SetActive(true);
		Play.Frames(2);
		// The two earlier beams plus twenty for the bouncing laser, the cap the test expects.
		Assert.Equal(beams.Length + 20, GameObject.FindGameObjectsWithTag("laserBeam").Length);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Builds an inactive laser; end receives the direction, not an end point. Beams carry the
	/// laserBeam layer and tag that the test counts by. The sparkle nests sparkle/1 with a sprite
	/// holder, a clip controller on its first child and one final static animation.
	/// </summary>
	static JKLaser Laser(Vector2 start, Vector2 direction)
	{
		Sequences("laser", "static:2", "first:1");
		JKLaser laser = Actor<JKLaser>("laser", new[] { "static" });
		laser.start = start; laser.end = direction;
		laser.beamPrefab = Prefab("beam", p =>
		{
			p.layer = LayerMask.NameToLayer("laserBeam"); p.tag = "laserBeam";
			JKBeam beam = p.AddComponent<JKBeam>();
			beam.sr = p.AddComponent<SpriteRenderer>(); beam.beam1SpriteName = "beam1"; beam.beam2SpriteName = "beam2";
			p.AddComponent<BoxCollider2D>();
		});
		laser.laserSparklePrefab = Prefab("sparkle", p =>
		{
			Child(Child(p, "sparkle"), "1").AddComponent<HDSpriteHolder>();
			p.transform.GetChild(0).gameObject.AddComponent<AnimationMovieClipController>();
			p.AddComponent<JKLaserSpark>().groupsFinalAnimations = new[] { new GroupsAnimations("unic", 0, new[] { Final("static", 1, "static") }) };
		});
		return laser;
	}

	/// <summary>
	/// Reads an exposed parameter of the main mixer; the success flag GetFloat returns is dropped.
	/// </summary>
	static float Mixer(string name) { SoundManager.Instance.mainMixer.GetFloat(name, out float v); return v; }

	[Fact]
	public void VentilatorBlowsBodiesAndPauseStopsActorsItsSoundAndLowersTheMusic()
	{
		Play.Fresh();
		Play.Start();
		JKVentilator vent = null;
		Rigidbody2D box = null, heavy = null;
		LevelControllerCO2 level = Level(l =>
		{
			Sequences("ventilator", "static:3", "first:1");
			vent = Actor<JKVentilator>("ventilator", new[] { "static" });
			vent.windForce = 100f; vent.zVeter = "z_1";
			// Five rays along +x from x -8 to -2 at heights 0 to 4. The box at (-4, 0) lies on the
			// first ray. The stone at (-4, 1) lies on the second, but it is tagged heavy and must
			// stay still.
			vent.rays = Enumerable.Range(0, 5).Select(i => new VentilatorRay(new Vector2(-8, i), new Vector2(-2, i))).ToArray();
			vent.veterPrefab = Prefab("veter", p => p.AddComponent<JKVeter>().sr = p.AddComponent<SpriteRenderer>());
			box = Body<BoxCollider2D>("box", "dynamic", new Vector2(-4, 0)).GetComponent<Rigidbody2D>();
			heavy = Body<BoxCollider2D>("stone", "dynamic", new Vector2(-4, 1), "heavy").GetComponent<Rigidbody2D>();
			vent.gameObject.SetActive(true);
		});
		LevelScene.UntilDrops();
		Assert.True(box.velocity.x > 0); // blown along its ray
		Assert.Equal(Vector2.zero, heavy.velocity);
		// soplyasArray holds the free puffs: 60 when all are back, as the end of the test checks,
		// and fewer while some are in the air.
		Assert.True(vent.soplyasArray.Count < 60); // wind puffs out
		AudioSource wind = SoundManager.Instance.soundHolder.audioSourceFaders.Single(f => f.audioSource.clip?.name == "windMakersCycle").audioSource;
		Assert.True(wind.isPlaying && wind.loop);
		Assert.Equal(0f, Mixer("musicMixerVolume"));

		// After the pause button and 30 frames, the actor's clip, the box's velocity and the wind
		// loop must all be frozen or stopped, and the music low-passed.
		LevelScene.Click(level.levelUIController.pauseButton);
		Play.Frames(30);
		Assert.True(vent.GetAnimationOfMovieClip().isPaused);
		// x and v are sampled here and must not change over ten paused frames.
		float x = X(vent), v = box.velocity.x;
		Play.Frames(10);
		Assert.Equal(x, X(vent));
		Assert.Equal(v, box.velocity.x);
		Assert.False(wind.isPlaying);
		Assert.True(Mixer("musicLowPassFreq") <= 1000f);
		PauseController pause = level.pauseBoxController.GetComponent<PauseController>();
		// Each handler reads its toggle, so isOn is set before the call. Off drives the mixer
		// volume to -80 and on brings it back to 0.
		pause.musicButton.isOn = false; pause.MusicHandler();
		pause.soundButton.isOn = false; pause.SoundHandler();
		Assert.Equal(-80f, Mixer("musicMixerVolume"));
		Assert.Equal(-80f, Mixer("soundsMixerVolume"));
		pause.musicButton.isOn = true; pause.MusicHandler();
		Assert.Equal(0f, Mixer("musicMixerVolume"));
		Assert.True(SoundManager.Instance.musicHolder.musicFader.audioSource.isPlaying);

		LevelScene.Click(level.pauseBoxController.CloseButton);
		// Fails after 3 s, 180 frames, if the pause box is not destroyed.
		Play.Until(() => level.pauseBoxController == null, 3f);
		Play.Until(() => Mixer("musicLowPassFreq") >= 22000f, 5f); // the low-pass lifts
		Assert.False(vent.GetAnimationOfMovieClip().isPaused);
		Assert.NotEqual(v, box.velocity.x);
		Assert.Contains(SoundManager.Instance.soundHolder.audioSourceFaders, f => f.audioSource.clip?.name == "windMakersCycle" && f.audioSource.isPlaying);

		// at ten frames a second every puff still fades out and goes back to the pool
		Play.Frames(120, 0.1f);
		vent.gameObject.SetActive(false);
		Play.Frames(30, 0.1f);
		Assert.Equal(60, vent.soplyasArray.Count);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void BirdieFliesAndFleesRainFallsAndHardFallsRaiseDust()
	{
		Play.Fresh();
		Play.Start();
		JKBirdie birdie = null;
		JKRain rain = null;
		FallObjectsController fall = null;
		LevelControllerCO2 level = Level(l =>
		{
			((RectTransform)l.levelUIController.birdiePosition).anchoredPosition = new Vector2(-576, 200); // the left edge
			Sequences("birdie", "static:2", "first:1");
			birdie = Actor<JKBirdie>("birdie", new[] { "static" });
			birdie.speed = 0.2f; birdie.transform.position = new Vector3(0, 3, 0);
			Sequences("rain", "rain:3", "first:1");
			rain = Actor<JKRain>("rain", new[] { "rain" });
			fall = Body<BoxCollider2D>("crate", "dynamic", new Vector2(-2, -3.5f)).gameObject.AddComponent<FallObjectsController>();
			fall.soundName = "objectFall";
			birdie.gameObject.SetActive(true); rain.gameObject.SetActive(true);
		});
		Play.Frames(2);
		// The rain is expected tilted by 21 degrees, to three decimal places.
		Assert.Equal(21f, rain.transform.eulerAngles.z, 3);
		// The left-edge anchor must place the birdie more than 7 units from the centre.
		float edge = Mathf.Abs(birdie.transform.position.x);
		Assert.True(edge > 7f);
		// Samples the rain's X on 12 frames and keeps the distinct values sorted. They must be
		// exactly the three frames of its rain sequence, read as 10 to 12 for the first listed
		// sequence.
		var xs = Enumerable.Range(0, 12).Select(i => { Play.Frames(1); return X(rain); }).Distinct().OrderBy(x => x);
		Assert.Equal(new[] { 10f, 11f, 12f }, xs); // the rain loops

		Collider2D ground = GameObject.Find("ground").GetComponent<Collider2D>();
		// pylControllers is a pool: the dust puff taken for a hard fall lowers its count by one.
		int puffs = level.pylControllers.Count;
		Hit(fall, ground, new Vector2(-2, -4)); // too early after the start
		Play.Seconds(2f);
		Hit(fall, ground, new Vector2(-2, -4), 2f); // too soft
		Assert.Equal(puffs, level.pylControllers.Count);
		Hit(fall, ground, new Vector2(-2, -4));
		Assert.Equal(puffs - 1, level.pylControllers.Count);
		Assert.Contains(SoundManager.Instance.soundHolder.audioSourceFaders, f => f.audioSource.clip?.name == "objectFall");
		Hit(fall, ground, new Vector2(-2, -4)); // once in 1.2 s
		Assert.Equal(puffs - 1, level.pylControllers.Count);

		float start = birdie.transform.position.x;
		// Up to 300 s, 18000 frames, for the birdie to start moving.
		Play.Until(() => birdie.transform.position.x != start, 300f); // a one in four chance every nine seconds
		Play.Seconds(1f);
		float flown = birdie.transform.position.x;
		// It has to fly toward the other side. For example, from a start x of -8, the sign of
		// start is -1, so flown - start must be positive.
		Assert.Equal(-System.Math.Sign(start), System.Math.Sign(flown - start)); // across the sky
		level.CloudEndsWaiting(); // the cloud comes: the birdie turns back and hurries
		Assert.Equal(-1, System.Math.Sign(birdie.transform.localScale.x));
		Play.Seconds(0.5f);
		// In half a second it must gain more than 0.6 on x, which is three times its speed of 0.2.
		Assert.True(birdie.transform.position.x > flown + 0.2f * 3);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void BombIgnoresPiecesAndHelmetsAndItsBlastFiresBombsAndBreaksGlassInReach()
	{
		Play.Fresh();
		Play.Start();
		JKBomb first = null, second = null, far = null;
		JKGlass glass = null;
		Level(l =>
		{
			// The second bomb is 1.5 from the first, inside the radius of 2, and so is the glass
			// 1.5 above it. The far bomb is about 6.3 from the first and 7.1 from the second, out
			// of reach of both.
			first = Bomb(new Vector2(-4, -3.5f)); second = Bomb(new Vector2(-2.5f, -3.5f)); far = Bomb(new Vector2(-7, 2));
			Sequences("glass", "first:1");
			glass = Actor<JKGlass>("glass", new string[0]);
			glass.tag = "glass"; glass.transform.position = new Vector3(-4, -2, 0);
			glass.gameObject.AddComponent<BoxCollider2D>(); glass.glassPieces = new JKPiece[0];
			foreach (var o in new MonoBehaviour[] { first, second, far, glass }) o.gameObject.SetActive(true);
		});
		// A body on the piece layer just above the first bomb; its hit must not fuse the bomb.
		Collider2D piece = Body<CircleCollider2D>("piece", "piece", new Vector2(-4, -3));
		Play.Frames(2);
		// A hit from its own collider two frames after start falls in the first half second.
		Hit(first, first.GetComponent<Collider2D>(), Vector2.zero);
		Assert.False(first.isFitiled); // not in its first half second
		Play.Seconds(0.6f);
		Hit(first, piece, Vector2.zero);
		Assert.False(first.isFitiled);
		// The second bomb's collider fuses the first, whose blast must then set off the second and
		// break the glass.
		Hit(first, second.GetComponent<Collider2D>(), Vector2.zero);
		Play.Until(() => second.isBlowed, 2f); // in its reach
		Assert.True(glass == null);
		Assert.False(far.isFitiled || far.isBlowed);
		// The helmet notification must make the far bomb static and deaf to the box's hit.
		NotificationCenter.getI.postNotification("USE_HELMET_NOTIFY", LevelScene.Level); // as the helmet button does
		Hit(far, Body<BoxCollider2D>("box", "dynamic", new Vector2(-7, 3)), Vector2.zero);
		Assert.False(far.isFitiled);
		Assert.Equal(RigidbodyType2D.Static, far.GetComponent<Rigidbody2D>().bodyType);
		Assert.Empty(Host.Exceptions);
	}
}
