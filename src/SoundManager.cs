using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public AudioSource audioSource;
    public AudioClip gameButton;
    public AudioClip checkPoint;

    void Awake()
    {
        instance = this;
    }

    public void PlayGameButton()
    {
        // PlayOneShot lets the clip overlap whatever the source is already playing.
        audioSource.PlayOneShot(gameButton);
    }

    public void PlayCheckPoint()
    {
        audioSource.PlayOneShot(checkPoint);
    }
}
