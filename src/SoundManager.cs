/*
 * Plays clips by integer index through a pool of AudioSource components added to its own
 * GameObject, and the first instance is kept across scene loads. Awake builds the pool, caches the
 * clip array from the assigned SoundParameters and reads the on/off setting from PlayerPrefs. Play
 * searches for a free source from a rotating index, and Stop finds sources by clip. Play refuses
 * to start sounds while the shared enabled flag is off, and the flag's setter mutes every pooled
 * source and saves the choice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour 
{
    /// <summary>
    /// Per-call options; a null argument means the shared default, with loop, unique and fade-in
    /// off and pitch and volume at 1.
    /// </summary>
    public class Parameters
    {
        public bool loop = false;
        public bool unique = false;
        public bool fadeIn = false;
        public float pitch = 1f;
        public float volume = 1f;
    }

    public static SoundManager Instance;
    public SoundParameters m_parameters;

    Parameters defaultParameters = new Parameters();
    /// <summary>
    /// Play and Stop loop over this count, which matches the pool length because the property
    /// setter rebuilds the pool.
    /// </summary>
    public int m_nbMaxAudioSources = 4;
    public const string PLAYER_PREF_SOUNDS = "SoundsEnabled";

    const float FADE_DURATION = 0.2f;
    List<AudioSource> m_sources = new List<AudioSource>();
    /// <summary>
    /// The position where Play starts looking for a free source. It moves only when the source
    /// there is busy.
    /// </summary>
    int m_indexNextSource = 0;
    AudioClip[] m_clips;
    /// <summary>
    /// Starts true, so Awake's assignment counts as a change only when the saved setting is off.
    /// </summary>
    bool m_soundEnabled = true;

    public int NbMaxAudioSources
    {
        get
        {
            return m_nbMaxAudioSources;
        }
        set
        {
            m_nbMaxAudioSources = value;
            InitAudioSources();
        }
    }

    public bool SoundsEnabled
    {
        get
        {
            return m_soundEnabled;
        }
        set
        {
            // Assigning the current value does nothing, so no PlayerPrefs write or mute pass
            // happens.
            if (m_soundEnabled != value)
            {
                m_soundEnabled = value;
                PlayerPrefs.SetInt(PLAYER_PREF_SOUNDS, value ? 1 : 0);
                PlayerPrefs.Save();

                for (int i = 0; i < m_sources.Count; ++i)
                {
                    m_sources[i].mute = !value;
                }
            }
        }
    }

    void Awake()
    {
        // A later duplicate destroys itself, and Instance keeps pointing at the first manager.
        if (Instance != null) 
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        // The pool must exist before SoundsEnabled is set so the setter can mute it, and
        // m_parameters must be assigned for GetSources to be reached.
        InitAudioSources();
        m_clips = m_parameters.GetSources();
        // With no saved key the default is 0, so on a first launch the flag flips from true to
        // false, 0 is saved and all sources are muted until something sets it on.
        SoundsEnabled = PlayerPrefs.GetInt(PLAYER_PREF_SOUNDS, 0) == 1;
    }

    void InitAudioSources()
    {
        // A resize replaces the old sources, and the new ones follow the sound setting.
        foreach (AudioSource old in m_sources)
        {
            Destroy(old);
        }
        m_sources.Clear();
        m_indexNextSource = 0;
        for (int i = 0; i < m_nbMaxAudioSources; ++i)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.mute = !m_soundEnabled;
            m_sources.Add(source);
        }
    }

    AudioClip GetClip(int clipIndex)
    {
        // Returning null makes Play and Stop do nothing.
        if (m_clips.Length == 0)
        {
            Debug.LogError("SoundManager ::: SoundParameters not affected or empty. See Tools > Sounds for more details.");
            return null;
        }

        // An index past the end is ignored silently, while a negative index is not checked and
        // throws on the array access.
        if (clipIndex >= m_clips.Length)
        {
            return null;
        }

        return m_clips[clipIndex];
    }

    public void Play(int clipIndex, Parameters parameters = null)
    {
        AudioClip clip = GetClip(clipIndex);
        if (clip != null)
        {
            Play(clip, parameters);
        }
    }

    void Play(AudioClip clip, Parameters parameters = null)
    {
        if (!m_soundEnabled)
        {
            return;
        }

        // With four sources and the index at 1, if sources 1 and 2 are busy and 3 is free, source
        // 3 plays and the index becomes 3.
        AudioSource source = m_sources[m_indexNextSource];
        if (source.isPlaying)
        {
            int i = m_indexNextSource;
            for (int c = 0; c < m_nbMaxAudioSources; ++c)
            {
                // if next source in line is free: yes!
                if (!m_sources[i].isPlaying)
                {
                    source = m_sources[i];
                    break;
                }
                // else, try next if available
                i = (i + 1) % m_nbMaxAudioSources;
            }
            // If every source is busy, i wraps back to where it started, and that busy source is
            // reused, cutting off what it was playing.
            m_indexNextSource = i;
        }

        if (source != null)
        {
            if (parameters == null)
            {
                parameters = defaultParameters;
            }

            // If unique, only play sound if we don't find the sound in play
            if (parameters.unique)
            {
                // A unique sound is skipped entirely when any source is already playing the same
                // clip.
                for (int c = 0; c < m_nbMaxAudioSources; ++c)
                {
                    if (m_sources[c].clip == clip && m_sources[c].isPlaying)
                        return;
                }
            }

            // The clip is set only once the sound will play, so a skipped unique sound leaves the
            // reused source's sound alone. Every Play sets loop, volume and pitch, so settings from
            // an earlier clip on a reused source don't carry over.
            source.clip = clip;
            source.loop = parameters.loop;
            source.volume = parameters.volume;
            source.pitch = parameters.pitch;
            source.Play();

            // Fading parameter
            if (parameters.fadeIn)
            {
                // The fade starts from the volume just set, so the sound ramps from silence up to
                // parameters.volume.
                StartCoroutine(StartWithFadeCoroutine(source, FADE_DURATION));
            }
        }
    }

    /// <summary>
    /// Every source currently playing the clip is stopped or faded, not just the first one found.
    /// </summary>
    public void Stop(int clipIndex, bool fade = false)
    {
        AudioClip clip = GetClip(clipIndex);
        if (clip != null)
        {
            for (int i = 0; i < m_nbMaxAudioSources; ++i)
            {
                if (m_sources[i].clip == clip && m_sources[i].isPlaying)
                {
                    if (fade)
                    {
                        StartCoroutine(StopWithFadeCoroutine(m_sources[i], FADE_DURATION));
                    }
                    else
                    {
                        m_sources[i].Stop();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses scaled Time.time. With a start volume of 0.8, halfway through the 0.2 second fade the
    /// volume is 0.4, and the source stops once the volume reaches 0.
    /// </summary>
    IEnumerator StopWithFadeCoroutine(AudioSource source, float duration)
    {
        float time = Time.time;
        float elapsed = Time.time - time;
        float startVolume = source.volume;
        while (elapsed < duration)
        {
            elapsed = Time.time - time;
            source.volume = startVolume * Mathf.Clamp01((1f - (elapsed / duration)));
            yield return null;
        }

        source.Stop();
    }

    /// <summary>
    /// The first frame sets the volume to 0. The last pass runs with elapsed at or past duration
    /// and restores the full start volume before the loop exits.
    /// </summary>
    IEnumerator StartWithFadeCoroutine(AudioSource source, float duration)
    {
        float time = Time.time;
        float elapsed = Time.time - time;
        float startVolume = source.volume;
        while (elapsed < duration)
        {
            elapsed = Time.time - time;
            source.volume = startVolume * Mathf.Clamp01((elapsed / duration));
            yield return null;
        }
    }
}
