// Replacement for the app framework's AudioManager: music and sounds by name on AudioSources of a framework-owned
// GameObject "AudioManager". A clip is a blank placeholder clip of that name (the game ships no sounds).
// Nothing is heard: the sources hold what plays and how loud, and their Play writes it to the log.
using System.Collections.Generic;
using UnityEngine;

public static class AudioManager
{
    static GameObject s_root;
    static AudioSource s_music, s_sound;
    static float s_musicVolume = 1f;
    static readonly Dictionary<string, AudioClip> s_clips = new Dictionary<string, AudioClip>();

    public static float s_SoundVolume = 1f;

    // Setting it sets the volume of the music playing.
    public static float s_MusicVolume
    {
        get { return s_musicVolume; }
        set { s_musicVolume = value; if (s_music) s_music.volume = value; }
    }

    static AudioManager()
    {
        Engine.Resetting += () => { s_root = null; s_music = s_sound = null; s_musicVolume = s_SoundVolume = 1f; s_clips.Clear(); };
    }

    public static AudioClip GetAudioClip(string name)
    {
        AudioClip clip;
        if (!s_clips.TryGetValue(name, out clip)) s_clips[name] = clip = new AudioClip { name = name };
        return clip;
    }

    // The one music source: the clip replaces the music playing.
    public static AudioSource PlayMusic2D(string name, bool isLoop)
    {
        if (!s_music) s_music = Source();
        Play(s_music, name, isLoop, s_musicVolume);
        return s_music;
    }

    // pitch: the engine's AudioSource has none, so it is not kept.
    public static void PlaySound2D(string name, float pitch, bool isLoop)
    {
        if (!s_sound) s_sound = Source();
        Play(s_sound, name, isLoop, s_SoundVolume);
    }

    public static void PlaySound2D(string name, float delay)
    {
        Timer.DelayCallBack(delay, o => PlaySound2D(name, 1f, false));
    }

    static AudioSource Source()
    {
        if (!s_root) s_root = new GameObject("AudioManager");
        return s_root.AddComponent<AudioSource>();
    }

    static void Play(AudioSource source, string name, bool isLoop, float volume)
    {
        source.clip = GetAudioClip(name);
        source.loop = isLoop;
        source.volume = volume;
        source.Play();
    }
}
