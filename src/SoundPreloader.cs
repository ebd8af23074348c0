/*
 * Loads or unloads the audio data of every clip in the clips array on request.
 */
using UnityEngine;

public class SoundPreloader : MonoBehaviour
{
    public AudioClip[] clips;

    public void LoadSounds()
    {
        foreach (var clip in clips)
        {
            clip.LoadAudioData();
        }
    }

    public void UnloadSounds()
    {
        foreach (var clip in clips)
        {
            clip.UnloadAudioData();
        }
    }


}
