// Stand-in for the SuperpoweredSDK audio player: keeps its position, volume and whether it plays; plays no sound.
using UnityEngine;

public class SuperpoweredSDK : MonoBehaviour
{
    public static SuperpoweredSDK instance;
    public float position;
    public float volume = 1;
    public bool isPlaying;
    public float fadeInTime;

    void Awake()
    {
        instance = this;
    }

    public void SetPosition(float position, bool play)
    {
        this.position = position;
        isPlaying = play;
    }

    public void SetVolume(float volume)
    {
        this.volume = volume;
    }

    /// <summary>Plays on, fading in over the given seconds.</summary>
    public void SmoothPlay(float fadeInTime)
    {
        this.fadeInTime = fadeInTime;
        isPlaying = true;
    }
}
