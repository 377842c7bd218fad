/*
 * Plays sound effects and one looping background track through audio sources that it creates as
 * child objects. Init builds a pool of numberOfSources effect sources plus one backing source.
 * PlayClip, PlayBacking and both mute methods call Init when the backing source is still null, so
 * they work even before Start. PlayClip only queues a clip on the next pool source, and Update
 * starts everything queued once per frame. PlayBacking switches tracks through a fade-out, fade-in
 * coroutine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class SoundManager : Singleton<SoundManager>
{

    /// <summary>
    /// Size of the effect pool. Once every source has been used, a new clip takes over the source
    /// used longest ago and cuts off what it was playing.
    /// </summary>
    public int numberOfSources;

    [Serializable]
    public struct Clip
    {
        public string name;
        public AudioClip clip;
    }

    public Clip[] clips;

    AudioSource backingSource;
    AudioSource[] sources;

    /// <summary>
    /// Index of the next pool source, which wraps around: with 3 sources it goes 0, 1, 2, 0.
    /// </summary>
    int sourceID;

    [SerializeField]
    AudioClip defaultBacking;

    void Start()
    {
        if (backingSource == null)
        {
            Init();
        }

        if (defaultBacking)
        {
            PlayBacking(defaultBacking);
        }
    }

    void Init()
    {
        _pending = new Dictionary<string, AudioSource>();

        sources = new AudioSource[numberOfSources];
        for (int i = 0; i < sources.Length; i++)
        {
            var go = new GameObject(string.Format("Source {0}", i));

            go.transform.SetParent(transform);

            sources[i] = go.AddComponent<AudioSource>();
            sources[i].playOnAwake = false;
            sources[i].loop = false;
        }

        var musicGO = new GameObject("Background music");

        musicGO.transform.SetParent(transform);

        backingSource = musicGO.AddComponent<AudioSource>();
        backingSource.playOnAwake = false;
        backingSource.loop = true;
    }

    /// <summary>
    /// Maps a clip id to the source that will play it. PlayClip fills it and Update empties it each
    /// frame.
    /// </summary>
    Dictionary<string, AudioSource> _pending;

    public void PlayClip(string id)
    {
        if (string.IsNullOrEmpty(id) || clips == null)
        {
            return;
        }

        if (backingSource == null)
        {
            Init();
        }

        for (int i = 0; i < clips.Length; i++)
        {
            if (clips[i].name == id)
            {
                // A second request for the same id in the same frame is skipped, so one clip never
                // takes two sources at once.
                if (!_pending.ContainsKey(id))
                {
                    var s = sources[sourceID];
                    s.clip = clips[i].clip;
                    _pending[id] = s;
                    sourceID = (sourceID + 1) % sources.Length;
                }
                return;
            }
        }

        Debug.LogWarning(string.Format("Couldn't find SFX clip: {0}", id));
    }

    public void PlayBacking(AudioClip clip)
    {
        if (backingSource == null)
        {
            Init();
        }

        // A request is dropped, not queued, if the clip is already set or a fade is still running.
        if (backingSource.clip == clip || backingTransition)
        {
            return;
        }

        StartCoroutine(FadeRoutine(clip));
    }

    /// <summary>
    /// Does nothing until Init has run, because unlike the other methods it does not create the
    /// sources.
    /// </summary>
    public void ToggleBacking(bool play)
    {
        if (!backingSource)
        {
            return;
        }

        if (play && !backingSource.isPlaying)
        {
            backingSource.Play();
        }
        else if (!play && backingSource.isPlaying)
        {
            backingSource.Pause();
        }
    }

    bool backingTransition;
    const float fadeTime = 0.25f;
    /// <summary>
    /// Fades the current volume linearly down to 0 over fadeTime, switches the clip, then fades
    /// back up to the starting volume. With v = 0.8, at timer = 0.125 the volume is 0.4 going down.
    /// </summary>
    IEnumerator FadeRoutine(AudioClip clip)
    {
        backingTransition = true;
        var v = backingSource.volume;
        var timer = 0f;
        while(timer <= fadeTime)
        {
            backingSource.volume = Mathf.Lerp(v, 0, timer / fadeTime);
            timer += Time.deltaTime;
            yield return null;
        }
        // Forces silence before the switch, since the last loop step can leave the volume a little
        // above 0.
        backingSource.volume = 0;
        timer = 0;

        backingSource.Stop();
        backingSource.clip = clip;
        backingSource.Play();

        while (timer <= fadeTime)
        {
            backingSource.volume = Mathf.Lerp(0, v, timer / fadeTime);
            timer += Time.deltaTime;
            yield return null;
        }
        // Ends on the starting volume, because the last loop step can stop short of it.
        backingSource.volume = v;
        backingTransition = false;
    }

    public void MuteBacking(bool b)
    {
        if(backingSource == null)
        {
            Init();
        }
        backingSource.mute = b;
    }
    
    public void MuteSFX(bool b)
    {
        if (backingSource == null)
        {
            Init();
        }

        for(int i =0; i < sources.Length; i++)
        {
            sources[i].mute = b;
        }
    }

    /// <summary>
    /// Starts every source queued this frame, with looping turned off.
    /// </summary>
    void Update()
    {
        foreach(var kvp in _pending)
        {
            kvp.Value.loop = false;
            kvp.Value.Play();
        }
        _pending.Clear();
    }
}
