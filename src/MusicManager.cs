using UnityEngine;

/// <summary>
/// Loops the menu or the round music on its own AudioSource, muted while sounds are off.
/// </summary>
public class MusicManager : MonoBehaviour
{
    public static MusicManager instance;
    public AudioClip menuMusic;
    public AudioClip gameMusic;

    AudioSource source;

    void Awake()
    {
        instance = this;
        source = gameObject.AddComponent<AudioSource>();
        source.loop = true;
    }

    void Update()
    {
        source.mute = !SoundManager.Instance.SoundsEnabled;
    }

    public void PlayMenu()
    {
        Play(menuMusic);
    }

    public void PlayStartGame()
    {
        Play(gameMusic);
    }

    void Play(AudioClip clip)
    {
        source.mute = !SoundManager.Instance.SoundsEnabled;
        if (source.clip == clip && source.isPlaying)
        {
            return;
        }
        source.clip = clip;
        source.Play();
    }
}
