/*
 * Checks single objects outside a level: glass that cracks where a heavy body hits it and then
 * breaks into pieces, a trampoline, a moving plank that turns at static bodies, a kaka killer, and
 * a screen fader callback. Each test builds its objects after Play.Start and drives collisions
 * through Hit or SendMessage.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static ObjectsKit;

public class ObjectsTests
{
	/// <summary>
	/// Twelve names, crack_1 to crack_12.
	/// </summary>
	static string[] Cracks => Enumerable.Range(1, 12).Select(i => "crack_" + i).ToArray();

	[Fact]
	public void GlassCracksWhereHeavyHitsItThenBreaksIntoPieces()
	{
		Play.Fresh();
		Play.Start();
		// Each crack gets a three-frame sequence, with first last.
		Sequences("glass", Cracks.Select(c => c + ":3").Append("first:1").ToArray());
		JKGlass glass = Actor<JKGlass>("glass", Cracks);
		glass.gameObject.tag = "glass";
		glass.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(2, 1);
		glass.widthMovieClip = 2; glass.heightMovieClip = 1;
		// The piece is named 5001 under the glass's first child. It stays kinematic, with its
		// collider disabled, until the glass breaks.
		JKPiece piece = Child(glass.transform.GetChild(0).gameObject, "5001").AddComponent<JKPiece>();
		piece.sr = piece.gameObject.AddComponent<SpriteRenderer>();
		piece.rb = piece.gameObject.AddComponent<Rigidbody2D>();
		piece.rb.bodyType = RigidbodyType2D.Kinematic;
		piece.colliderPiece = piece.gameObject.AddComponent<PolygonCollider2D>();
		piece.colliderPiece.enabled = false;
		// These decide when the broken piece is removed; the test allows it 30 s.
		piece.disappearSpeed = 0.2f; piece.delayBeforeDisappear = 3f;
		glass.glassPieces = new[] { piece };
		glass.gameObject.SetActive(true);
		Collider2D heavy = Body<BoxCollider2D>("stone", "dynamic", new Vector2(0.5f, -1), "heavy");
		Collider2D light = Body<BoxCollider2D>("box", "dynamic", new Vector2(0.5f, -1));

		// Two frames in, the heavy hit falls in the half second the glass ignores.
		Play.Frames(2);
		Hit(glass, heavy, new Vector2(0.5f, -0.3f));
		Assert.Equal("idle", glass.currentAnimation.name); // not breakable in its first half second
		// 0.6 s, 36 frames, ends that window. A light box then changes nothing, and the heavy
		// stone cracks the glass.
		Play.Seconds(0.6f);
		Hit(glass, light, new Vector2(0.5f, -0.3f));
		Assert.Equal("idle", glass.currentAnimation.name);
		Hit(glass, heavy, new Vector2(0.5f, -0.3f));
		// With the glass of width 2 at the origin, x 0.5 lies 1.5 from its left edge, which is
		// 0.75 of the width and inside the fourth fifth. y -0.3 is below the centre.
		Assert.Equal("crack_11", glass.currentAnimation.name); // lower side, fourth fifth
		Assert.Contains(SoundManager.Instance.soundHolder.audioSourceFaders, f => f.audioSource.clip?.name == "glassesCracking");

		// Once the glass is destroyed, within a second, its piece must show, collide, be dynamic
		// and move.
		Play.Until(() => glass == null, 1f);
		Assert.True(piece.sr.enabled && piece.colliderPiece.enabled);
		Assert.Equal(RigidbodyType2D.Dynamic, piece.rb.bodyType);
		Assert.NotEqual(Vector2.zero, piece.rb.velocity);
		Play.Until(() => piece == null, 30f);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TrampolineJumpsPlankTurnsAndKakaKillerKillsKaka()
	{
		Play.Fresh();
		Play.Start();
		Sequences("batut", "jump:4", "first:1");
		JKBatut batut = Actor<JKBatut>("batut", new[] { "jump" });
		batut.gameObject.SetActive(true);
		GameObject plankObject = new GameObject("plank");
		plankObject.SetActive(false);
		plankObject.AddComponent<Rigidbody2D>();
		plankObject.AddComponent<BoxCollider2D>().isTrigger = true;
		JKMovingPlank plank = plankObject.AddComponent<JKMovingPlank>();
		plank.speed = 2f; plank.horizontal = true;
		plankObject.SetActive(true);
		GameObject killerObject = new GameObject("kakaKiller") { layer = LayerMask.NameToLayer("kakaKiller") };
		killerObject.AddComponent<SpriteRenderer>();
		killerObject.AddComponent<BoxCollider2D>();
		killerObject.AddComponent<JKKakaKiller>();
		JKKaka kaka = Kaka(new Vector2(3, 0));
		Collider2D wall = Body<BoxCollider2D>("wall", "static", new Vector2(3, 0));
		Collider2D box = Body<BoxCollider2D>("box", "dynamic", new Vector2(0, 1));
		Play.Frames(2);

		// A static wall does not set off the trampoline, which leaves no animation name. A dynamic
		// box does, showing jump's frame 10 at once and 11 three frames later.
		Hit(batut, wall, Vector2.zero);
		Assert.Null(batut.currentAnimation.name);
		Hit(batut, box, Vector2.zero);
		Assert.Equal("jump", batut.currentAnimation.name);
		Assert.Equal(10f, X(batut));
		Assert.Contains(SoundManager.Instance.soundHolder.audioSourceFaders, f => f.audioSource.clip?.name == "trampoline");
		Play.Frames(3);
		Assert.Equal(11f, X(batut));

		// speed 2 and horizontal give (2, 0). Touching the dynamic box keeps that velocity, and
		// the static wall turns it to (-2, 0).
		Assert.Equal(new Vector2(2, 0), plankObject.GetComponent<Rigidbody2D>().velocity);
		plank.SendMessage("OnTriggerEnter2D", box);
		Assert.Equal(new Vector2(2, 0), plankObject.GetComponent<Rigidbody2D>().velocity);
		plank.SendMessage("OnTriggerEnter2D", wall);
		Assert.Equal(new Vector2(-2, 0), plankObject.GetComponent<Rigidbody2D>().velocity);

		// The killer hides its sprite and makes its collider a trigger. It moves the kaka to the
		// piece layer and removes it within three frames, while the box survives.
		Assert.False(killerObject.GetComponent<SpriteRenderer>().enabled);
		Assert.True(killerObject.GetComponent<Collider2D>().isTrigger);
		killerObject.SendMessage("OnTriggerEnter2D", box);
		killerObject.SendMessage("OnTriggerEnter2D", kaka.colliderKaka);
		Assert.Equal(LayerMask.NameToLayer("piece"), kaka.gameObject.layer);
		Play.Frames(3);
		Assert.True(kaka == null);
		Assert.True(box != null);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ScreenFaderCallsTheCallbackOfItsOwnFadeOnce()
	{
		Play.Fresh();
		int calls = 0;
		// A 0.1 s fade inside 0.5 s, 30 frames, must call back once, and the later FadeIn with no
		// callback must not call it again.
		EasyFader.FadeOut(Color.black, 0.1f, (EasyFader.CallbackObj)(o => calls++));
		Play.Seconds(0.5f);
		Assert.Equal(1, calls);
		EasyFader.FadeIn(Color.black, 0.1f); // a later fade with no callback
		Play.Seconds(0.5f);
		Assert.Equal(1, calls);
		Assert.Empty(Host.Exceptions);
	}
}
