/*
 * Keeps one persistent AudioManager that plays looping background music on its own AudioSource,
 * and plays short sounds by id on a fixed pool of four sources or on a growable set of extra
 * sources. Ids resolve to AudioData through the registered localized collection first and the
 * assigned general collection second. Sounds started with Play are recorded in a list that Update
 * checks every frame, calling each record's end callback once its source has stopped. Background
 * changes fade volume in 0.01 steps inside coroutines, and several public calls stop all running
 * coroutines before starting a new fade.
 */
using System;
using System.Collections.Generic;
using Syvelix.BravaVo;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Multiplier for clip volumes and the fade-in target; at 1 it leaves values unchanged.
    /// </summary>
    private const float MAX_VOLUME = 1f;
    /// <summary>
    /// At most four sounds started with Play can overlap; while all four play, a fifth is dropped.
    /// </summary>
    private const int AudioPoolSize = 4;
    private readonly List<AudioSource> _audioSources = new List<AudioSource>();
    /// <summary>
    /// Sources for PlayWithDynamicAudioSource, created on demand and never removed, so this list
    /// only grows.
    /// </summary>
    private readonly List<AudioSource> _dynamicAudioSources = new List<AudioSource>();
    
    private LocalizedAudioDataCollection _localizedAudioDataCollection;
    private AudioDataCollection _audioDataCollection;
    /// <summary>
    /// Holds the sounds started through Play and is checked every frame in Update;
    /// _stoppedAudioList is scratch space for one Update pass.
    /// </summary>
    private readonly List<AudioSourceData> _playingAudioList = new List<AudioSourceData>();
    private readonly List<AudioSourceData> _stoppedAudioList = new List<AudioSourceData>();

    private AudioSource _backgroundAudioSource;

    public AudioClip DayBackgroundMusic;
    public AudioClip NightBackgroundMusic;
    public AudioClip ChinaBackgroundMusic;

    public AudioClip _loadingBackgroundMusic;

    private static AudioManager _instance;

    public AudioDataCollection AudioDataCollection
    {
        get { return _audioDataCollection; }
        set { _audioDataCollection = value; }
    }

    public static AudioManager Instance
    {
        get { return _instance; }
    }

    #region Unity Methods

    private void Awake()
    {
        // A second manager destroys its whole GameObject, so the first instance keeps its sources;
        // DontDestroyOnLoad carries that instance and every source on it across scene loads.
        if (_instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;

            _backgroundAudioSource = gameObject.AddComponent<AudioSource>();

            DontDestroyOnLoad(transform.gameObject);
            LoadPool();
        }
    }

    private void OnDestroy()
    {
        // Only the live instance clears the static field, so destroying a duplicate leaves the
        // reference intact.
        if (_instance == this)
            _instance = null;
    }

    private void Update()
    {
        // Finished sounds are collected first and removed after the loop; the loop walks a copy, as
        // an end notification may play another sound.
        foreach (AudioSourceData audioSourceData in _playingAudioList.ToArray())
        {
            // A record counts as finished when its source is gone, its clip is cleared or it has
            // stopped; a looping sound stays listed until it is stopped.
            if (!audioSourceData.IsPlaying())
            {
                audioSourceData.EndSoundNotification();
                _stoppedAudioList.Add(audioSourceData);
            }
        }

        foreach (AudioSourceData audioSourceData in _stoppedAudioList)
        {
            _playingAudioList.Remove(audioSourceData);
        }
        _stoppedAudioList.Clear();
    }

    #endregion
    
    private void LoadPool()
    {
        for (int i = 0; i < AudioPoolSize; i++)
        {
            AudioSource newAudioSource = gameObject.AddComponent<AudioSource>();
            _audioSources.Add(newAudioSource);
        }
    }
    
    public void PlayNight()
    {
        // The China skin uses one track for both day and night.
        if (SkinManager.Instance.CurrentSkin == SceneData.SkinType.China)
        {
            StartCoroutine(PlayBackgroundMusic(ChinaBackgroundMusic));
        } else {
            StartCoroutine(PlayBackgroundMusic(NightBackgroundMusic));
        }
    }

    public void PlayDay()
    {
        if (SkinManager.Instance.CurrentSkin == SceneData.SkinType.China)
        {
            StartCoroutine(PlayBackgroundMusic(ChinaBackgroundMusic));
        } else {
            StartCoroutine(PlayBackgroundMusic(DayBackgroundMusic));
        }
    }

    public void PlayLoading()
    {
        StartCoroutine(PlayBackgroundMusic(_loadingBackgroundMusic));
    }

    /// <summary>
    /// Does nothing when a clip with the same name is already playing; otherwise it fades out and
    /// stops the current track, then starts the new one looped from volume 0 and fades it in to 1.
    /// </summary>
    private System.Collections.IEnumerator PlayBackgroundMusic(AudioClip audioClip)
    {
        var isPlaying = _backgroundAudioSource.isPlaying;
        if (isPlaying && audioClip.name.Equals(_backgroundAudioSource.clip.name))
        {
            yield return null;
        }
        else
        {
            if (isPlaying)
            {
                // Yielding on the nested coroutine waits for the fade to finish before Stop runs.
                yield return StartCoroutine(VolumeFadeOut(0f));
                _backgroundAudioSource.Stop();
            }

            _backgroundAudioSource.loop = true;
            _backgroundAudioSource.clip = audioClip;
            GetComponent<AudioSource>().volume = 0f;
            _backgroundAudioSource.Play();
            yield return StartCoroutine(VolumeFadeIn(1f));
        }
    }

    public void StopBackground()
    {
        _backgroundAudioSource.Stop();
    }

    public void StopBackgroundWithFade()
    {
        // StopAllCoroutines here and in the two volume methods below also cancels a background
        // switch in progress and any fade started by StopWithFadeOut, leaving that source at its
        // partial volume.
        StopAllCoroutines();
        StartCoroutine(StopBackgroundWithFade(0f));
    }

    private System.Collections.IEnumerator StopBackgroundWithFade(float finalVolume)
    {
        yield return StartCoroutine(VolumeFadeOut(finalVolume));
        StopBackground();
    }

    public void DecreaseBackgroundVolumeWithFade(float volume)
    {
        StopAllCoroutines();
        StartCoroutine(VolumeFadeOut(volume));
    }

    public void IncreaseBackgroundVolumeWithFade(float volume)
    {
        StopAllCoroutines();
        StartCoroutine(VolumeFadeIn(volume));
    }

    public void PlayBackground()
    {
        if (!_backgroundAudioSource.isPlaying)
        {
            GetComponent<AudioSource>().volume = 0f;
            StartCoroutine(VolumeFadeIn(1f));
            _backgroundAudioSource.Play();
        }
    }

    /// <summary>
    /// Raises volume by 0.01 per step, each step waiting at least 0.01 s, so a fade from 0 to 1
    /// takes 100 steps and at least one second. With MAX_VOLUME at 1, both loop conditions stop at
    /// the same target, and a volume already at or above it changes nothing.
    /// </summary>
    public System.Collections.IEnumerator VolumeFadeIn(float volume)
    {
        var maxVolume = volume * MAX_VOLUME;
        while (GetComponent<AudioSource>().volume < volume &&
               GetComponent<AudioSource>().volume < maxVolume)
        {
            GetComponent<AudioSource>().volume += 0.01f;
            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// Lowers volume by 0.01 per step until it reaches the target or 0; going from 1 to 0.3 takes
    /// about 70 steps.
    /// </summary>
    public System.Collections.IEnumerator VolumeFadeOut(float volume)
    {
        while (GetComponent<AudioSource>().volume > volume &&
               GetComponent<AudioSource>().volume > 0f)
        {
            GetComponent<AudioSource>().volume -= 0.01f;
            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// Plays only when none of the four pooled sources is playing, whatever ids they hold.
    /// </summary>
    public void PlayIfUnique(string id)
    {
        if (!SoundPlaying())
        {
            Play(id);
        }
    }

    /// <summary>
    /// Entries are pruned only in Update, so a sound that ended since the last frame still counts
    /// as playing here.
    /// </summary>
    public void PlayIfDifferent(string id)
    {
        if (!SoundPlaying(id))
        {
            Play(id);
        }
    }
    
    public void Play(string id, bool loop = false)
    {
        Play(id, null, loop);
    }
    
    /// <summary>
    /// Takes the first idle pooled source. If no source is idle, the id is unknown or its clip is
    /// null, nothing plays and nothing is recorded, so endSoundNotification runs only for sounds
    /// that actually started. A found source gets its loop flag set before the lookup, even when
    /// the lookup then fails.
    /// </summary>
    public void Play(string id, Action<string> endSoundNotification, bool loop = false)
    {
        AudioSource targetAudioSource = GetAudioSource();
        
        if (targetAudioSource != null)
        {
            targetAudioSource.loop = loop;
            AudioData audioData = GetAudioDataById(id);
            if(audioData != null)
            {
                targetAudioSource.clip = audioData.Audio;
                if (targetAudioSource.clip != null)
                {
                    targetAudioSource.volume = audioData.Volume * MAX_VOLUME;
                    targetAudioSource.Play();
                    _playingAudioList.Add(new AudioSourceData(id, targetAudioSource, endSoundNotification));
                }
            }
        } 
    }

    /// <summary>
    /// Unlike Play, this uses a growable source, never loops and records nothing, so SoundPlaying,
    /// Stop and StopWithFadeOut cannot find the sound and SetMute does not mute it.
    /// </summary>
    public void PlayWithDynamicAudioSource(string id)
    {
        AudioSource targetAudioSource = GetDynamicAudioSource();

        if (targetAudioSource != null)
        {
            targetAudioSource.loop = false;
            AudioData audioData = GetAudioDataById(id);
            if (audioData != null)
            {
                targetAudioSource.clip = audioData.Audio;
                if (targetAudioSource.clip != null)
                {
                    targetAudioSource.volume = audioData.Volume * MAX_VOLUME;
                    targetAudioSource.Play();
                }
            }
        } 
    }

    /// <summary>
    /// Reuses the first idle dynamic source; otherwise it adds a new AudioSource to this
    /// GameObject.
    /// </summary>
    public AudioSource GetDynamicAudioSource()
    {
        foreach (AudioSource source in _dynamicAudioSources) 
        {
            if (!source.isPlaying)
            {
                return source;
            }
        }

        AudioSource newSource = gameObject.AddComponent<AudioSource>();
        _dynamicAudioSources.Add(newSource);
        return newSource;
    }

    public void StopWithFadeOut(string id, float fadeTime)
    {
        StartCoroutine(FadeOutAudioSource(id, fadeTime));
    }
    
    /// <summary>
    /// Volume falls linearly with elapsed frame time: a sound starting at 0.8 with fadeTime 2 is at
    /// 0.4 after one second. A fadeTime of zero or less skips the loop and stops at once. An id
    /// with no playing pooled source only logs a warning.
    /// </summary>
    private System.Collections.IEnumerator FadeOutAudioSource(string id, float fadeTime)
    {
        AudioSource audioSource = GetAudioSourceById(id);
        if (audioSource != null)
        {
            var currentTime = 0f;
            var initialVolume = audioSource.volume;
            while(currentTime < fadeTime)
            {
                audioSource.volume = initialVolume * (1f - currentTime / fadeTime); 
                currentTime += Time.deltaTime;
                yield return new WaitForSeconds(0.01f);
            }
            audioSource.Stop();
        }
        else
        {
            Debug.LogWarning("Could Not Stop Audio Clip: " + id);
        }
    }
    
    public void Stop(string id)
    {
        AudioSource audioSource = GetAudioSourceById(id);
        if (audioSource != null)
        {
            audioSource.Stop();
        }
    }
    
    /// <summary>
    /// Returns null rather than a new source when all four pooled sources are busy.
    /// </summary>
    public AudioSource GetAudioSource()
    {
        foreach (AudioSource source in _audioSources) 
        {
            if (!source.isPlaying)
            {
                return source;
            }
        }
        
        return null;
    }

    private bool SoundPlaying()
    {
        foreach (var source in _audioSources) 
        {
            if (source.isPlaying)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses ordinal string comparison, and a null id matches a null record id.
    /// </summary>
    public bool SoundPlaying(string id)
    {
        foreach (var source in _playingAudioList) 
        {
            if (String.Equals(source.Id, id))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// When both collections hold an id, the localized entry wins. A miss in both logs a message
    /// and returns null.
    /// </summary>
    public AudioData GetAudioDataById(string id)
    {
        AudioData audioData = null;
        
        if (audioData == null && _localizedAudioDataCollection != null)
        {
            audioData = _localizedAudioDataCollection.GetAudioDataById(id);
        }

        if (audioData == null && _audioDataCollection != null)
        {
            audioData = _audioDataCollection.GetAudioDataById(id);
        }

        if(audioData == null)
        {
            Debug.Log("Audio error. Clip not found: " + id);
        }

        return audioData;
    }
    
    /// <summary>
    /// Matches by clip name rather than id, and only among playing pooled sources, returning the
    /// first in pool order; two ids whose clips share a name resolve to the same source.
    /// </summary>
    private AudioSource GetAudioSourceById(string id)
    {
        AudioData audioData = GetAudioDataById(id);
        AudioClip audioClip = audioData != null ? audioData.Audio : null;
        AudioSource audioSource = null;
        if (audioClip != null)
        {
            foreach (AudioSource source in _audioSources) 
            {
                if (source != null && source.clip != null && source.clip.name.Equals(audioClip.name) && source.isPlaying)
                {
                    audioSource = source;
                    break;
                }
            }
        }

        return audioSource;
    }

    /// <summary>
    /// Covers only the background and the four pooled sources; dynamic sources keep their own mute
    /// state.
    /// </summary>
    public void SetMute(bool mute)
    {
        _backgroundAudioSource.mute = mute;

        foreach (AudioSource source in _audioSources)
        {
            source.mute = mute;
        }
    }

    /// <summary>
    /// A later registration replaces the earlier one. Unregistering clears the field only for the
    /// same collection, so removing an older collection cannot drop a newer one.
    /// </summary>
    public void RegisterLocalizedAudioDataCollection(LocalizedAudioDataCollection collection)
    {
        _localizedAudioDataCollection = collection;
    }

    public void UnregisterLocalizedAudioDataCollection(LocalizedAudioDataCollection collection)
    {
        if (_localizedAudioDataCollection == collection)
        {
            _localizedAudioDataCollection = null;
        }
    }
}
