using UnityEngine;

/// <summary>
/// Plays the menu music and the button click. Kept across scenes, so the music carries on.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;
    public AudioSource musicSource, clickSource;
    public AudioClip music, click;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
    }

    public void PlayMusic()
    {
        // Already looping after the first menu visit.
        if (musicSource.isPlaying)
        {
            return;
        }
        musicSource.clip = music;
        musicSource.loop = true;
        musicSource.Play();
    }

    public void PlayClick()
    {
        clickSource.PlayOneShot(click);
    }
}
