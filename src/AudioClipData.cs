//AudioClipData holds real AudioClip name, its volume and link to AudioSourceFader
[System.Serializable]
public class AudioClipData
{
    public string name;
    public float volume;
    public AudioSourceFader audioSourceFader;

    public AudioClipData(float volume, AudioSourceFader fader, string name)
    {
        this.volume = volume;
        this.audioSourceFader = fader;
        this.name = name;
    }
}
