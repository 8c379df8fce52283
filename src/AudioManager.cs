using UnityEngine;

/// <summary>
/// Kept across scene loads. Plays the background music and the effects, as the settings allow.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance { get; private set; }

    [SerializeField] AudioSource musicSource = null;
    [SerializeField] AudioSource effectsSource = null;
    [SerializeField] AudioClip menuBackground = null;
    [SerializeField] AudioClip gameplayBackground = null;
    /// <summary>
    /// One clip per SoundEffect, in the enum's order.
    /// </summary>
    [SerializeField] AudioClip[] effects = null;

    bool music = true;

    public bool Sound { get; set; } = true;
    public bool Voice { get; set; } = true;

    /// <summary>
    /// Off stops the music; on starts the current background again.
    /// </summary>
    public bool Music
    {
        get { return music; }
        set
        {
            music = value;
            if (music)
            {
                musicSource.Play();
            }
            else
            {
                musicSource.Stop();
            }
        }
    }

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void PlayEffect(SoundEffect effect, float volume = 1)
    {
        if (Sound)
        {
            effectsSource.PlayOneShot(effects[(int)effect], volume);
        }
    }

    public void PlayRestartButtonEffect(float volume)
    {
        PlayEffect(SoundEffect.ButtonSound, volume);
    }

    public void PlayMenuBackground()
    {
        PlayBackground(menuBackground);
    }

    public void PlayGameplayBackground()
    {
        PlayBackground(gameplayBackground);
    }

    public void StopBackground()
    {
        musicSource.Stop();
    }

    void PlayBackground(AudioClip clip)
    {
        musicSource.clip = clip;
        musicSource.loop = true;
        if (music)
        {
            musicSource.Play();
        }
    }
}
