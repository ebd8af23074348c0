/*
 * Keeps a table of named sounds and a pool of audio source faders, and plays clips by name through
 * them. ImportSoundsFromXML fills audioClips and groupedSounds. GetClipBySoundName and
 * GetGroupedSound look entries up by name. PlaySound takes the first pooled fader whose source has
 * no clip and gets the clip from SoundManager's cache or loads it. It records that fader on the
 * returned AudioClipData so StopSound fades the same fader out. Music always goes through
 * musicFader, loops, and is loaded without the cache.
 */
using UnityEngine;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System;

[System.Serializable]
public class AudioClipHolder : MonoBehaviour
{
    public string nodeNameForSound;
    public AudioSourceFader musicFader;

    //AudioClipData holds real AudioClip name and link to AudioSourceFader
    public AudioClipData[] audioClips;
    public AudioSourceFader[] audioSourceFaders;
    public SoundsGroup[] groupedSounds;

    public TextAsset xmlForImport;
    private List<AudioClipData> importArray = new List<AudioClipData>();

    public string GetGroupedSound(string pKey)
    {
        foreach (var group in groupedSounds)
        {
            if (group.name == pKey)
            {
                // Names are repeated by frequency, so with a at freq 3 and b at freq 1 the array
                // is [a,a,a,b] and a comes back three times in four, since the int Range excludes
                // its upper bound.
                return group.array[UnityEngine.Random.Range(0, group.array.Length)];
            }
        }
        // Reached when no group has the key.
        return null;
    }

    public AudioClipData GetClipBySoundName(string pName)
    {
        foreach (var clipData in audioClips)
        {
            if (clipData.name == pName)
            {
                return clipData;
            }
        }
        return null;
    }

    /// <summary>
    /// A fader counts as free while its source holds no clip; null means every fader is busy.
    /// </summary>
    public AudioSourceFader GetFreeAudioFader()
    {
        foreach (var fader in audioSourceFaders)
        {
            if (fader.audioSource.clip == null)
            {
                return fader;
            }
        }
        return null;
    }

    public void PlayMusic(string pName)
    {
        var clipData = GetClipBySoundName(pName);
        clipData.audioSourceFader = musicFader;
        musicFader.audioSource.clip = SoundManager.Instance.LoadAudioClip(pName);
        musicFader.audioSource.loop = true;
        musicFader.FadeInSound(false, clipData.volume);
    }

    public void StopMusic(bool withFade, Action actionAfter)
    {
        musicFader.FadeOutSound(!withFade, actionAfter, true);
    }

    /// <summary>
    /// Returns null without playing when no fader is free; with putInCache false a freshly loaded
    /// clip is not stored, so the next call loads it again.
    /// </summary>
    public AudioClipData PlaySound(string pName, bool pLoop, bool withFadeIn = false, AudioClipData pacd = null, bool putInCache = true)
    { 
        var freeAudioFader = GetFreeAudioFader();

        if (freeAudioFader != null)
        {
            var clipData = GetClipBySoundName(pName);
            clipData.audioSourceFader = freeAudioFader;
            var audioClip = SoundManager.Instance.GetClipFromCache(pName);
            if (audioClip == null)
            {
                audioClip = SoundManager.Instance.LoadAudioClip(pName);
                if (putInCache)
                {
                    SoundManager.Instance.PutClipInCache(pName, audioClip);
                }
            }

            freeAudioFader.audioSource.clip = audioClip;
            freeAudioFader.audioSource.loop = pLoop;
            freeAudioFader.FadeInSound(!withFadeIn, clipData.volume);
            return clipData;
        }
        return null;
    }

    public void StopSound(AudioClipData pClipData, bool withFade, Action actionAfter, bool killClipAfterStop)
    {
        pClipData.audioSourceFader.FadeOutSound(!withFade, actionAfter, killClipAfterStop);
    }

    public void ImportSoundsFromXML()
    {
        // Clearing first keeps entries from an earlier import out of the new table.
        importArray.Clear();
        XmlDocument soundsXML = new XmlDocument();
        soundsXML.LoadXml(xmlForImport.text);
        var soundsNodeList = soundsXML.GetElementsByTagName(nodeNameForSound);
        List<SoundsGroup> groups = new List<SoundsGroup>();
        foreach (XmlNode node in soundsNodeList)
        {
            string nodeName = node.Attributes["name"].Value;
            string nodeFile = node.Attributes["file"].Value;
            // Only the bare name is kept, e.g. sounds/rain.ogg becomes rain.
            nodeFile = Path.GetFileNameWithoutExtension(nodeFile);
            // Volume defaults to 1 and is parsed with the invariant culture, so 0.5 reads the same
            // in any locale.
            string volume = "1";
            if (node.Attributes["volume"] != null)
            {
                volume = node.Attributes["volume"].Value;
            }
            var clipData = new AudioClipData((float)Convert.ToDouble(volume, CultureInfo.InvariantCulture), null, node.Attributes["name"].Value);
            importArray.Add(clipData);

            if (node.Attributes["isAmbient"] != null)
            {
                SoundsGroup group;
                group.name = nodeName;

                List<string> groupSoundNames = new List<string>();
                // Each child adds its name freq times, which weights the random pick in
                // GetGroupedSound.
                foreach (XmlNode childNode in node)
                {
                    string soundName = childNode.Attributes["name"].Value;
                    int frequency = Convert.ToInt32(childNode.Attributes["freq"].Value);
                    for (var i = 0; i < frequency; i++)
                    {
                        groupSoundNames.Add(soundName);
                    }
                }
                group.array = groupSoundNames.ToArray();
                groups.Add(group);
            }
            groupedSounds = groups.ToArray();
        }
        audioClips = importArray.ToArray();
    }
}
