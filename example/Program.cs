// The start: does the engine's part for the game's first scene (the GameManager object), then runs
// frames of 1/60 s until the game asks for the main menu scene.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public static class FirstScene
{
	// Lays out the first scene as its data holds it: GameManager with its SoundManager, Purchaser and files.
	public static GameObject LayOut()
	{
		TextAsset sounds = AssetFile("sounds.xml");
		GameObject gm = new GameObject("GameManager");
		// The object stays inactive while its components are filled in, so their Awake methods run
		// only at SetActive(true) below, when every field set here is already in place.
		gm.SetActive(false);
		SoundManager soundManager = gm.AddComponent<SoundManager>();
		soundManager.mainMixer = new AudioMixer();
		soundManager.clipsForPreloadWhenStart = new System.Collections.Generic.List<AudioClip>();
		// Both holders read the same sounds.xml and are told apart by node name; the music holder
		// gets 1 fader, the sound holder 8.
		soundManager.musicHolder = Holder(gm, "music", sounds, 1);
		soundManager.soundHolder = Holder(gm, "sound", sounds, 8);
		// Index 0 exists because the music holder was built with exactly one fader.
		soundManager.musicHolder.musicFader = soundManager.musicHolder.audioSourceFaders[0];
		GameManager manager = gm.AddComponent<GameManager>();
		manager.soundManager = soundManager;
		manager.commonFont = new Font();
		manager.arialFont = new Font();
		manager.debugLanguage = LanguagesList.System;
		manager.creditsFile = AssetFile("credits.xml");
		gm.AddComponent<Purchaser>();
		gm.SetActive(true);
		return gm;
	}

	/// <summary>
	/// Builds a child named after the node, holding an AudioClipHolder and one grandchild per
	/// fader; for node "sound" with 8 faders these are soundFader0 to soundFader7.
	/// </summary>
	static AudioClipHolder Holder(GameObject parent, string node, TextAsset sounds, int faders)
	{
		GameObject go = new GameObject(node);
		go.transform.SetParent(parent.transform);
		AudioClipHolder holder = go.AddComponent<AudioClipHolder>();
		holder.nodeNameForSound = node;
		holder.xmlForImport = sounds;
		holder.audioSourceFaders = new AudioSourceFader[faders];
		for (int i = 0; i < faders; i++)
		{
			GameObject f = new GameObject(node + "Fader" + i);
			f.transform.SetParent(go.transform);
			holder.audioSourceFaders[i] = f.AddComponent<AudioSourceFader>();
			// The AudioSource is assigned before the fader's deferred Awake runs, so Awake keeps
			// it rather than looking one up.
			holder.audioSourceFaders[i].audioSource = f.AddComponent<AudioSource>();
		}
		return holder;
	}

	public static TextAsset AssetFile(string name)
	{
		// Reads from the Assets folder under Host.ProjectFolder; File.ReadAllText throws if the
		// file is missing.
		return new TextAsset(File.ReadAllText(Path.Combine(Host.ProjectFolder, "Assets", name)));
	}

	public static void Main(string[] args)
	{
		// The first argument is the data folder; without one, a "data" folder beside the
		// executable is used and created if absent.
		string data = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data");
		Directory.CreateDirectory(data);
		Host.Reset(Path.GetFullPath(data));
		// The first scene is made active before LayOut, so the new GameManager object belongs to
		// it.
		Host.SetActiveScene(MainFile.Instance.initScene);
		LayOut();
		// At most 600 steps of 1/60 s, which is 10 s of game time; it stops earlier once the
		// active scene is the main menu.
		for (int frame = 0; frame < 600 && SceneManager.GetActiveScene().name != MainFile.Instance.mainMenuScene; frame++)
			Host.Step(1f / 60f);
		Console.WriteLine("Active scene: " + SceneManager.GetActiveScene().name);
		Console.WriteLine("Times the game started: " + JKPlayerPrefs.Instance.GetInt("TIMES_GAME_STARTED_KEY"));
	}
}
