/*
 * Plays sound effects and looping background music through AudioManager, and fades the music
 * volume in and out. A lazily created GameObject hosts the single PlayAudio component, and its
 * Update performs the fades. Every play call reads Instance first, which makes sure that host
 * exists. Switching tracks is a two-phase handoff: PlayOnBg flags a fade-down on the current
 * source, and 1.5 s later it drops that source and starts the new track fading up toward the music
 * volume.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = System.Random;

public class PlayAudio : MonoBehaviour
{
    private static float s_musicValue = 0.5f;
    private static GameObject go;

    private static PlayAudio instance;
    public static PlayAudio Instance
    {
        get
        {
            if (instance == null)
            {
                go = new GameObject();
                go.name = "PlayAudio";
                instance = go.AddComponent<PlayAudio>();
            }

            return instance;
        }

        set { instance = value; }
    }

    public static void Clean()
    {
        if (Instance != null)
        {
            instance = null;
            DestroyImmediate(go);
        }
    }

    /// <summary>
    /// 播放一个2D特效
    /// </summary>
    /// <param name="songFX">声音名</param>
    /// <param name="delay">延时</param>
    public static void PlayFX(string songFX, float delay = 0f, float pitch = 1f)
    {
        if (songFX != null)
            if (Instance != null)
            {
                // With a nonzero delay the other PlaySound2D overload is called with only the name
                // and the delay.
                if (delay == 0)
                {
                    AudioManager.PlaySound2D(songFX, pitch, false);
                }
                else
                {
                    AudioManager.PlaySound2D(songFX, delay);
                }
            }
    }

    /// <summary>
    /// 播放一个随机的音效
    /// </summary>
    /// <param name="songFX"></param>
    /// <param name="num"></param>
    /// <param name="delay"></param>
    public static void PlayFXRandom(string songFX, int num, float delay = 0)
    {
        if (songFX != null)
            if (Instance != null)
            {
                // Range(int, int) excludes the upper bound, so for num = 3 rd is 1..299, and (rd -
                // 1) / 100 gives a suffix of 0, 1 or 2 that is appended to the name.
                int rd = UnityEngine.Random.Range(1, (100 * num));
                rd = ((rd - 1) / 100);
                songFX += rd;
                AudioManager.PlaySound2D(songFX, delay);
            }
    }

    /// <summary>
    /// 播放随机背景音乐
    /// </summary>
    /// <param name="bgName"></param>
    public static void PlayRandomBg(string bgName)
    {
        // Range(0, 1500) yields 0..1499; dividing by 500 and adding 1 picks mainMusic1, mainMusic2
        // or mainMusic3 with equal chance.
        int rd = UnityEngine.Random.Range(0, 1500);
        rd = (rd / 500) + 1;
        bgName = "mainMusic" + rd;
        PlayOnBg(bgName);
    }

    /// <summary>
    /// 播放限时背景音乐
    /// </summary>
    public static void PlayTimeBg()
    {
        PlayOnBg("bgm_time");
    }

    private const float c_downTime = 1.5f;
    private const float c_downSpeed = 0.4f;
    private const float c_upSpeed = 0.2f;

    private static AudioSource s_bgAudioSource;
    private static bool s_isDown = false;

    /// <summary>
    /// 停止背景音乐
    /// </summary>
    public static void StopBg()
    {
        // The fade-down runs at 0.4 per second in Update; after 1.5 s the source is silenced and
        // released even if the fade has not reached zero.
        s_isDown = true;
        Timer.DelayCallBack(c_downTime, o =>
        {
            if (s_bgAudioSource != null)
            {
                s_bgAudioSource.volume = 0f;
                s_bgAudioSource = null;
            }
        });
    }

    /// <summary>
    /// 播放背景音乐
    /// </summary>
    /// <param name="bgName"></param>
    public static void PlayOnBg(string bgName, bool stop = false)
    {
        if (bgName != null && Instance != null)
        {
            if (s_bgAudioSource == null)
            {
                s_bgAudioSource = AudioManager.PlayMusic2D(bgName, true);
                // A new track starts at a fifth of the music volume and rises 0.2 per second, so
                // at 0.5 it reaches full level after (0.5 - 0.1) / 0.2 = 2 s.
                s_bgAudioSource.volume = s_musicValue * c_upSpeed;
                s_isDown = false;
            }
            else
            {
                s_isDown = true;
                if (!stop)
                {
                    Timer.DelayCallBack(c_downTime, o =>
                    {
                        // Clearing the reference makes the recursive call take the fresh-start
                        // branch instead of fading again.
                        s_bgAudioSource = null;
                        PlayOnBg(bgName);
                    });
                }
                else
                {
                    StopBg();
                }
            }
        }
    }

    /// <summary>
    /// 设置音乐音量
    /// </summary>
    /// <param name="value"></param>
    public static void SetMusicValue(float value)
    {
        AudioManager.s_MusicVolume = value;
        s_musicValue = value;
    }

    /// <summary>
    /// 设置音效音量
    /// </summary>
    /// <param name="value"></param>
    public static void SetSoundValue(float value)
    {
        AudioManager.s_SoundVolume = value;
    }

    public void Update()
    {
        if (s_bgAudioSource == null)
            return;

        // The fade-up stops once the volume reaches s_musicValue, so SetMusicValue changes the
        // target of a running fade.
        if (s_isDown)
            s_bgAudioSource.volume -= Time.deltaTime * c_downSpeed;
        else if (s_bgAudioSource.volume < s_musicValue)
            s_bgAudioSource.volume += Time.deltaTime * c_upSpeed;
    }
}
