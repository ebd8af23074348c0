/*
 * Central audio service. Init preloads listed clips, imports the music and sound holders from XML,
 * builds a name-to-resource-path map, and may switch music off when device music is playing.
 * Playback goes through the two holders, and loaded clips can be cached by name. Coroutines fade
 * mixer parameters every 0.03 s of real time, so the fades also run when time scale is zero.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour
{
    public AudioClip kakHitClip = null, kakaLaserDead = null;
	public AudioClipHolder musicHolder   = null; 
	public AudioClipHolder soundHolder   = null;
	public AudioMixer mainMixer = null;
    public List<AudioClip> clipsForPreloadWhenStart;

	[HideInInspector] public Dictionary<string, string> clipFiles = new Dictionary<string, string>();
	[HideInInspector] public Dictionary<string, AudioClip> 		audioClipsCache = new Dictionary<string, AudioClip>();

	public static SoundManager Instance;


	public void Init() {
		Debug.Log("Init Sound Manager");
		Instance = this;


        foreach (var aAudioClip in clipsForPreloadWhenStart)
            aAudioClip.LoadAudioData();

		musicHolder.ImportSoundsFromXML();
        soundHolder.ImportSoundsFromXML();

        LoadClipNames();

        SetMusicSettingByIpodMusic();
	}




    /// <summary>
    /// Reads both sound and music elements from the sound holder's XML. Path sfx with file hit.wav
    /// gives sfx/hit, and a node without a path gives /hit. Each node needs name and file
    /// attributes, and a repeated name keeps the last entry.
    /// </summary>
    private void LoadClipNames()
    {
        var doc = new XmlDocument();
        doc.LoadXml(soundHolder.xmlForImport.text);

        var sounds = doc.GetElementsByTagName("sound");

        foreach (XmlNode node in sounds)
        {
            var path = string.Empty;
            if (node.Attributes["path"] != null)
                path = node.Attributes["path"].Value;

            clipFiles[node.Attributes["name"].Value] = path + "/" + Path.GetFileNameWithoutExtension(node.Attributes["file"].Value);
        }

        sounds = doc.GetElementsByTagName("music");

        foreach (XmlNode node in sounds)
        {
            var path = string.Empty;
            if (node.Attributes["path"] != null)
                path = node.Attributes["path"].Value;

            clipFiles[node.Attributes["name"].Value] = path + "/" + Path.GetFileNameWithoutExtension(node.Attributes["file"].Value);
        }
    }

	public void FlushCache() {
		foreach(AudioClip clip in audioClipsCache.Values) {
			Resources.UnloadAsset(clip);
		}
		audioClipsCache.Clear();
	}

	public AudioClip GetClipFromCache(string name) {
		if (audioClipsCache.ContainsKey(name)) {
			return audioClipsCache[name];
		}
		return null;
	}

    /// <summary>
    /// The first clip stored under a name is kept, and later puts with that name are ignored.
    /// </summary>
    public void PutClipInCache(string name, AudioClip clip)
    {
        if (audioClipsCache.ContainsKey(name))
            return;

        audioClipsCache[name] = clip;
    }

    /// <summary>
    /// A name absent from clipFiles throws KeyNotFoundException, and the loaded clip is not cached
    /// here.
    /// </summary>
    public AudioClip LoadAudioClip(string _name)
    {
        return Resources.Load<AudioClip>(clipFiles[_name]);
	}



#region ACTIONS


	public void InstantMuteMaster() {
		this.mainMixer.SetFloat("masterVolume", Constants.MIN_VOLUME);
	}

	public void InstantUnMuteMaster() {
		this.mainMixer.SetFloat("masterVolume", 0f);
	}

	/// <summary>
	/// Each fade stops both fade coroutines first, so only one runs at a time. A stopped fade never
	/// calls its callback, and a new call replaces the stored callback for its direction.
	/// </summary>
	public void FadeOutMaster(Action _afterFadeOut = null) {
		tempAfterFadeOut = _afterFadeOut;
		StopCoroutine("FadingOutMaster");
		StopCoroutine("FadingInMaster");
		StartCoroutine("FadingOutMaster");
	}

	public void FadeInMaster(Action _afterFadeIn = null) {
		tempAfterFadeIn = _afterFadeIn;
		StopCoroutine("FadingOutMaster");
		StopCoroutine("FadingInMaster");
		StartCoroutine("FadingInMaster");
	}

	Action tempAfterFadeOut = null, tempAfterFadeIn = null;
	/// <summary>
	/// Lowers master volume by 5 per tick until it reaches MIN_VOLUME, then calls the stored
	/// callback.
	/// </summary>
	IEnumerator FadingOutMaster() {
		float masterVolume = 0f;
		this.mainMixer.GetFloat("masterVolume", out masterVolume);
		while (masterVolume > Constants.MIN_VOLUME) {
			masterVolume -= 5f;
			this.mainMixer.SetFloat("masterVolume", masterVolume);
			yield return new WaitForSecondsRealtime(0.03f);
		}
		if (tempAfterFadeOut != null) {
			tempAfterFadeOut();
		}
	}

	/// <summary>
	/// Starting from -20, four steps of +5 reach 0 in about 0.12 s before the callback runs.
	/// </summary>
	IEnumerator FadingInMaster() {
		float masterVolume = 0f;
		this.mainMixer.GetFloat("masterVolume", out masterVolume);
		while (masterVolume < 0f) {
			masterVolume += 5f;
			this.mainMixer.SetFloat("masterVolume", masterVolume);
			yield return new WaitForSecondsRealtime(0.03f);
		}
		if (tempAfterFadeIn != null) {
			tempAfterFadeIn();
		}
	}

	/// <summary>
	/// Turning the filter on first sets the cutoff to 10000, so the sweep always starts from there.
	/// </summary>
	public void SetActiveLowPassForMusic(bool pActive) {
		StopCoroutine("FadingInLowPassFilter");
		StopCoroutine("FadingOutLowPassFilter");
		if (pActive) {
			this.mainMixer.SetFloat("musicLowPassFreq", 10000f);
			StartCoroutine("FadingInLowPassFilter");
		}else {
			StartCoroutine("FadingOutLowPassFilter");
		}
	}

	/// <summary>
	/// From 10000, steps of 700 run while the cutoff is above 1000: after 12 steps it is 1600, and
	/// the 13th leaves it at 900.
	/// </summary>
	IEnumerator FadingInLowPassFilter() {
		float freq = 0f;
		this.mainMixer.GetFloat("musicLowPassFreq", out freq);
		while (freq > 1000f) {
			freq -= 700f;
			this.mainMixer.SetFloat("musicLowPassFreq", freq);
			yield return new WaitForSecondsRealtime(0.03f);
		}
	}

	IEnumerator FadingOutLowPassFilter() {
		float freq = 0f;
		this.mainMixer.GetFloat("musicLowPassFreq", out freq);
		while (freq < 22000f) {
			freq += 200f;
			this.mainMixer.SetFloat("musicLowPassFreq", freq);
			yield return new WaitForSecondsRealtime(0.03f);
		}
	}

	/// <summary>
	/// With music off, the mixer is set to MIN_VOLUME and the source stops. With music on, the
	/// source resumes only if it is not playing, and the volume is set to 0.
	/// </summary>
	public void SetMusicActivity() {
		float volume = 0f;
		if ( !JKPlayerPrefs.Instance.GetBool(Constants.MUSIC_OPTION_KEY) ) {
			volume = Constants.MIN_VOLUME;
			musicHolder.musicFader.audioSource.Stop();
		}else {
			if (!musicHolder.musicFader.audioSource.isPlaying) {
				musicHolder.musicFader.audioSource.Play();
			}
		}
		mainMixer.SetFloat("musicMixerVolume", volume);
	}

	public void SetSoundsActivity() {
		float volume = 0f;
		if ( !JKPlayerPrefs.Instance.GetBool(Constants.SOUNDS_OPTION_KEY) ) {
			volume = Constants.MIN_VOLUME;
		}
		mainMixer.SetFloat("soundsMixerVolume", volume);
	}

	/// <summary>
	/// Only parts 1 and 2 play anything, and part 1 always plays music_0. In part 2, numbers above
	/// 5 drop by 5 once, so 7 plays music_2 and 12 plays music_7. With withoutChecking true, a clip
	/// already named music_N is not restarted.
	/// </summary>
	public void PlayMusic(int pMusicNumber, bool withoutChecking = true) {
		if ( MainFile.Instance.part == 2 ) {
			if (pMusicNumber > 5) { pMusicNumber -= 5; }
			string musicName = "music_" + pMusicNumber.ToString();
			if ( musicHolder.musicFader.audioSource.clip != null && musicHolder.musicFader.audioSource.clip.name == musicName && withoutChecking ) {
				return;
			}

			musicHolder.PlaySound(musicName, true, true);
		}else if ( MainFile.Instance.part == 1 ) {
			musicHolder.PlaySound("music_0", true, true);
		}
	}

	public void StopMusic(Action actionAfter = null, bool withFade = true) {
		musicHolder.StopMusic(withFade, actionAfter);
	}

	/// <summary>
	/// This is read when the stop finishes, so the last number set before then is the one played.
	/// </summary>
	int nextMusicNumber = -1;
	public void StopMusicAndPlayAfter(int pNewMusic) {
		nextMusicNumber = pNewMusic;
		StopMusic(StartMusicAfter);
	}

	void StartMusicAfter() {
		PlayMusic(nextMusicNumber);
	}

	public AudioClipData PlaySound( string pName, bool loop = false, bool withFade = false, bool putInCache = true) {
        return soundHolder.PlaySound(pName, loop, withFade, null, putInCache);
	}

	public void StopSound(AudioClipData pClipData, bool withFade = true, Action actionAfter = null, bool killClipAfterStop = true) {
		if (pClipData == null) { return; }
		soundHolder.StopSound(pClipData, withFade, actionAfter, killClipAfterStop);
	}

	/// <summary>
	/// Init calls this without withSetState, so only the stored option changes. With it, the mixer
	/// and any open options box are updated as well.
	/// </summary>
	public void SetMusicSettingByIpodMusic(bool withSetState = false) {
		if (JNIController.IsIpodMusicPlaying()) {
			JKPlayerPrefs.Instance.SetBool(Constants.MUSIC_OPTION_KEY, false);
			if ( withSetState ) {
				this.SetMusicActivity();
				if (OptionsBox.Instance != null) {
					OptionsBox.Instance.Init();
				}
			}
		}
	}

#endregion


}
