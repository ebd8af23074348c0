/*
 * Fades one AudioSource in and out using unscaled time. FadeInSound starts playback at volume 0,
 * or at full volume when instant, and Update raises it toward the target. FadeOutSound makes
 * Update lower the volume to zero. StopNow then stops playback, clears the clip when asked, and
 * runs the stored callback once.
 */
using System;
using UnityEngine;

public class AudioSourceFader : MonoBehaviour
{
    public AudioSource audioSource;

    /// <summary>
    /// Volume moves by 2.0 per unscaled second, so a fade from 1 to 0 takes 0.5 s and one from 0.4
    /// takes 0.2 s.
    /// </summary>
    private const float FADE_TIME = 0.5f;
    private bool fading = false;
    private bool fadingOut = false;
    private float targetVolume;
    private bool killClip;
    private Action actionAfterStop;

    /// <summary>
    /// A source assigned before Awake is kept; otherwise the object's own source is used, or one is
    /// added.
    /// </summary>
    void Awake()
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
    }

    public void FadeInSound(bool instant, float volume)
    {
        targetVolume = volume;
        fadingOut = false;
        fading = !instant;
        // A new fade-in drops the callback of an earlier fade-out, so that callback never runs.
        actionAfterStop = null;
        audioSource.volume = instant ? volume : 0f;
        audioSource.Play();
    }

    public void FadeOutSound(bool instant = false, Action actionAfter = null, bool killClipAfterStop = true)
    {
        actionAfterStop = actionAfter;
        killClip = killClipAfterStop;
        fadingOut = true;
        fading = true;
        // When instant, the stop and the callback both happen before this method returns.
        if (instant)
        {
            StopNow();
        }
    }

    // Unscaled time: the game pauses with timeScale 0 and sounds still fade then.
    void Update()
    {
        if (fading)
        {
            float step = Time.unscaledDeltaTime / FADE_TIME;
            if (fadingOut)
            {
                audioSource.volume = Math.Max(0f, audioSource.volume - step);
                if (audioSource.volume <= 0f)
                {
                    StopNow();
                }
            }
            else
            {
                audioSource.volume = Math.Min(targetVolume, audioSource.volume + step);
                // The fade-in ends once the target is reached; a target of 0 ends it on the first
                // frame.
                fading = audioSource.volume < targetVolume;
            }
        }
        else if (audioSource.clip != null && !audioSource.loop && !audioSource.isPlaying)
        {
            // A finished one-shot sound frees the fader for GetFreeAudioFader.
            audioSource.clip = null;
        }
    }

    private void StopNow()
    {
        fading = false;
        audioSource.Stop();
        if (killClip)
        {
            audioSource.clip = null;
        }
        // The callback is cleared before it is invoked, so it runs once even if it starts another
        // fade-out.
        Action action = actionAfterStop;
        actionAfterStop = null;
        if (action != null)
        {
            action();
        }
    }
}
