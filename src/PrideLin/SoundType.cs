namespace PrideLin
{
    /// <summary>
    /// Which table an audio id names: a single sound or a sound event.
    /// </summary>
    public enum SoundType
    {
        sound,
        soundEvent
    }
}
