/*
 * Checks the sound manager and the idle animation chain. It compares the sound and music clip
 * counts with sounds.xml, switches music by room, and fades sounds in and out. It also checks
 * reuse and exhaustion of sound faders, and how idle animations are picked by frequency and
 * survive missing sequences. Idler builds an active JKGlass with given idle finals, which the two
 * animation tests sample frame by frame through X.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static ObjectsKit;

public class ObjectsSoundAnimTests
{
	[Fact]
	public void SoundsListImportedMusicPerRoomSoundPlayedStoppedAndItsFaderReused()
	{
		Play.Fresh();
		Play.Start();
		SoundManager sm = SoundManager.Instance;
		string list = FirstScene.AssetFile("sounds.xml").text;
		// Every <sound and <music entry in sounds.xml must give one clip; the regex counts opening
		// tags followed by a space.
		Assert.Equal(Regex.Matches(list, "<sound ").Count, sm.soundHolder.audioClips.Length);
		Assert.Equal(Regex.Matches(list, "<music ").Count, sm.musicHolder.audioClips.Length);
		// The ambient group lists repeats, so ambient_1 is expected twice.
		Assert.Equal(new[] { "ambient_1", "ambient_1", "ambient_2" }, sm.soundHolder.groupedSounds.Single(g => g.name == "ambient").array.OrderBy(s => s));

		AudioSource music = sm.musicHolder.musicFader.audioSource;
		Assert.Equal("music_0", music.clip.name); // the menu's
		Assert.True(music.isPlaying && music.loop);
		sm.StopMusicAndPlayAfter(7); // room 7 plays the second room's music
		// 1.5 s, 90 frames, for the menu music to give way to music_2 at full volume.
		Play.Seconds(1.5f);
		Assert.Equal("music_2", music.clip.name);
		Assert.True(music.isPlaying && music.volume == 1f);

		// The two true arguments ask for a looping sound that fades in: volume 0 at once and 1 a
		// second later.
		AudioClipData wind = sm.PlaySound("windMakersCycle", true, true);
		AudioSourceFader fader = wind.audioSourceFader;
		Assert.Equal("windMakersCycle", fader.audioSource.clip.name);
		Assert.Equal(0f, fader.audioSource.volume); // fades in
		Play.Seconds(1f);
		Assert.Equal(1f, fader.audioSource.volume);
		// StopSound fades out by default. The sound is still playing two frames later, and after a
		// second it is stopped with its clip cleared. The freed fader is then the one handed to
		// the next sound.
		sm.StopSound(wind);
		Play.Frames(2);
		Assert.True(fader.audioSource.isPlaying); // fading out
		Play.Seconds(1f);
		Assert.False(fader.audioSource.isPlaying);
		Assert.Null(fader.audioSource.clip);
		Assert.Same(fader, sm.PlaySound("drop").audioSourceFader);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void OneShotSoundsFreeTheirFadersAndAllBusyGivesNull()
	{
		Play.Fresh();
		Play.Start();
		SoundManager sm = SoundManager.Instance;
		// Seven looping winds plus the kakaHit one-shot take all eight faders, so the next request
		// gets null.
		List<AudioClipData> loops = Enumerable.Range(0, 7).Select(i => sm.PlaySound("windMakersCycle", true)).ToList();
		Assert.NotNull(sm.PlaySound("kakaHit"));
		Assert.Null(sm.PlaySound("drop")); // eight faders busy
		Play.Seconds(0.5f); // the short one-shot ends and frees its fader
		Assert.Equal("drop", sm.PlaySound("drop").name);
		// With false the sound stops without fading and its clip is cleared at once.
		sm.StopSound(loops[0], false); // at once
		Assert.Null(loops[0].audioSourceFader.audioSource.clip);
		sm.StopSound(null); // nothing to stop
		// No fader may hold a clip without playing it.
		Assert.All(sm.soundHolder.audioSourceFaders.Where(f => f.audioSource.clip != null), f => Assert.True(f.audioSource.isPlaying));

		sm.PlayMusic(3, true);
		Assert.Equal("music_0", sm.musicHolder.musicFader.audioSource.clip.name); // the fader stays with the playing music
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Builds and activates a JKGlass with only idle finals. It adds a child named 3 under the
	/// first child, whose renderer no frame uses.
	/// </summary>
	static JKGlass Idler(params AnimationFinal[] idle)
	{
		JKGlass g = Actor<JKGlass>("idler", new string[0], idle);
		Child(g.transform.GetChild(0).gameObject, "3").AddComponent<SpriteRenderer>();
		g.gameObject.SetActive(true);
		return g;
	}

	[Fact]
	public void IdleAnimationsPlayToTheirEndAndTheNextIsChosenByFrequency()
	{
		Play.Fresh();
		Play.Start();
		Sequences("idler", "blink:3", "look:2", "first:1");
		// each idler shuffles its own round, in which the rarer animation may also come last
		var idlers = Enumerable.Range(0, 30).Select(i => Idler(Final("blink", 2, "blink"), Final("look", 1, "look"))).ToList();
		var rounds = idlers.Select(a => new List<float>()).ToList();
		// Over 90 frames, each idler's X is recorded only when it changes, so each frame of a run
		// appears once.
		for (int i = 0; i < 90; i++)
		{
			Play.Frames(1);
			for (int k = 0; k < idlers.Count; k++)
				if (rounds[k].Count == 0 || rounds[k][^1] != X(idlers[k])) rounds[k].Add(X(idlers[k]));
		}
		// At least one idler must show look as the third start, the rarer animation last in its
		// round.
		Assert.Contains(rounds, r => r.Where(x => x == 10 || x == 20).ElementAtOrDefault(2) == 20);
		JKGlass actor = idlers[0];
		List<float> xs = rounds[0];

		// The first three starts, with their index, of blink (10) or look (20). Each blink run
		// must read 10, 11, 12 and each look run 20, 21, so every idle plays to its end.
		var starts = xs.Select((x, i) => (x, i)).Where(p => p.x == 10 || p.x == 20).Take(3).ToList();
		Assert.Equal(2, starts.Count(p => p.x == 10)); // one shuffled round: blink twice, look once
		Assert.Equal(1, starts.Count(p => p.x == 20));
		foreach (var s in starts)
			Assert.Equal(s.x == 10 ? new[] { 10f, 11f, 12f } : new[] { 20f, 21f }, xs.Skip(s.i).Take(s.x == 10 ? 3 : 2));
		Transform parts = actor.transform.GetChild(0);
		Assert.True(parts.GetChild(0).GetComponent<SpriteRenderer>().enabled);
		Assert.False(parts.GetChild(2).GetComponent<SpriteRenderer>().enabled); // not in the frames
		// The second part is expected at sorting order 1.
		Assert.Equal(1, parts.GetChild(1).GetComponent<SpriteRenderer>().sortingOrder);

		actor.StartNonIdleAnimation("regular", "noSuchAnimation"); // unknown: the idle chain goes on
		xs.Clear();
		// Ninety frames after the unknown request, the frame must still change.
		for (int i = 0; i < 90; i++) { Play.Frames(1); xs.Add(X(actor)); }
		Assert.Contains(xs, x => x != xs[0]);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SequencesMissingOrRepeatedKeepTheIdleChainGoing()
	{
		Play.Fresh();
		Play.Start();
		Sequences("idler", "blink:2", "first:1");
		// The first final names a missing sequence. The second plays blink three times, as the
		// asserts read its last argument, before first.
		JKGlass actor = Idler(Final("gone", 1, "noSuchSequence"), Final("blink", 1, "blink", 3));
		var xs = new List<float>();
		for (int i = 0; i < 60; i++) { Play.Frames(1); xs.Add(X(actor)); }
		Assert.Empty(Host.Exceptions); // no recursion on the missing one
		// runs drops consecutive equal frames. From the first 10, blink's two frames must come
		// three times, then first's frame 20.
		List<float> runs = xs.Where((x, i) => i == 0 || x != xs[i - 1]).ToList();
		Assert.Equal(new[] { 10f, 11f, 10f, 11f, 10f, 11f, 20f }, runs.Skip(runs.IndexOf(10)).Take(7)); // three times, then "first"
		// The clip reports 2 frames for blink and 0 for a sequence it does not have.
		Assert.Equal(2, actor.GetAnimationOfMovieClip().GetFrameCountOfAnimation("blink"));
		Assert.Equal(0, actor.GetAnimationOfMovieClip().GetFrameCountOfAnimation("noSuchSequence"));
	}
}
