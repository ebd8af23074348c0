using UnityEngine;

public class SoundPreloader : MonoBehaviour
{
    public AudioClip[] clips;

    public void LoadSounds()
    {
    }

    public void UnloadSounds()
    {
    }


}
