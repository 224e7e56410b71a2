/*
 * Drives the settings panel for music and sound volume. OnOpen loads the saved volumes, applies
 * them, and binds two sliders and four step buttons. The buttons change the stored volume and
 * write it into the slider, and the slider's listener then applies the volume. Listeners are
 * cleared before they are added, so reopening the panel does not stack handlers. Closing saves the
 * volumes, slides the panel down off screen, and asks MainMenuStatus to close it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SettingWindow : UIWindowBase
{
    public SettingWindow()
    {
    }

    public override void OnClose()
    {
        base.RemoveAllListener();
    }

    public override void OnOpen()
    {
        // The saved volumes must be loaded before the sliders are set from musicvol and soundvol
        // below.
        this.GetAudioValue();
        PlayAudio.PlayFX("pop", 0f, 1f);
        base.AddOnClickListener("btn_close", new InputEventHandle<InputUIOnClickEvent>(this.Btn_close), null);
        base.AddOnClickListener("btn_exit", new InputEventHandle<InputUIOnClickEvent>(this.Btn_exit), null);
        Slider musicSlider = base.GetSlider("music_slider");
        musicSlider.value = this.musicvol;
        musicSlider.onValueChanged.RemoveAllListeners();
        // The slider is the single place where volume gets applied. The step buttons only set its
        // value and let this listener copy the value back and apply it.
        musicSlider.onValueChanged.AddListener(delegate (float v)
        {
            this.musicvol = musicSlider.value;
            PlayAudio.SetMusicValue(this.musicvol);
        });

        Slider soundSlider = base.GetSlider("sound_slider");
        soundSlider.value = this.soundvol;
        soundSlider.onValueChanged.RemoveAllListeners();
        soundSlider.onValueChanged.AddListener(delegate (float v)
        {
            this.soundvol = soundSlider.value;
            PlayAudio.SetSoundValue(this.soundvol);
        });
        Button musicAddButton = base.GetButton("btn_music_add");
        musicAddButton.onClick.RemoveAllListeners();
        musicAddButton.onClick.AddListener(delegate ()
        {
            // The guard stops stepping once the volume reaches 1. An overshoot such as 0.96 +
            // 0.0667 is handled by the slider, whose range limits its value; the listener then
            // copies that value back.
            if (this.musicvol < 1f)
            {
                this.musicvol += this.cvalue;
                musicSlider.value = this.musicvol;
            }
        });
        Button musicSubButton = base.GetButton("btn_music_sub");
        musicSubButton.onClick.RemoveAllListeners();
        musicSubButton.onClick.AddListener(delegate ()
        {
            if (this.musicvol > 0f)
            {
                this.musicvol -= this.cvalue;
                musicSlider.value = this.musicvol;
            }
        });
        Button soundAddButton = base.GetButton("btn_sound_add");
        soundAddButton.onClick.RemoveAllListeners();
        soundAddButton.onClick.AddListener(delegate ()
        {
            if (this.soundvol < 1f)
            {
                this.soundvol += this.cvalue;
                soundSlider.value = this.soundvol;
            }
        });
        Button soundSubButton = base.GetButton("btn_sound_sub");
        soundSubButton.onClick.RemoveAllListeners();
        soundSubButton.onClick.AddListener(delegate ()
        {
            if (this.soundvol > 0f)
            {
                this.soundvol -= this.cvalue;
                soundSlider.value = this.soundvol;
            }
        });
        // The root starts one screen height below its resting place, which is where EnterAnim
        // slides it up from.
        base.GetGameObject("root").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, -BoxManager.GetScreenWH().y, 0f);
    }

    private void Btn_exit(InputUIOnClickEvent inputEvent)
    {
        AndroidPay.Instance.SDKExit();
    }

    public void exitApp()
    {
        Debug.Log("=====>exit App");
    }

    private void Btn_close(InputUIOnClickEvent inputEvent)
    {
        // Saves the volumes from AudioManager's static fields rather than from this window's
        // fields.
        this.SaveAudioValue();
        // The slide down takes 0.4 s and the close call is delayed by the same 0.4 s, so the panel
        // is off screen before it is removed.
        AnimSystem.UguiMove(base.GetGameObject("root"), null, new Vector3(0f, -BoxManager.GetScreenWH().y, 0f), 0.4f, 0f, InterpType.InExpo, false, RepeatType.Once, -1, null, null);
        Timer.DelayCallBack(0.4f, delegate (object[] o)
        {
            ApplicationStatusManager.GetStatus<MainMenuStatus>().CloseSettingWindow();
        }, new object[0]);
    }

    public override IEnumerator EnterAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, object[] objs)
    {
        // The base EnterAnim runs only after the 0.5 s OutExpo slide up to the origin completes.
        AnimSystem.UguiMove(base.GetGameObject("root"), null, new Vector3(0f, 0f, 0f), 0.5f, 0f, InterpType.OutExpo, false, RepeatType.Once, -1, delegate (object[] obj)
        {
            base.StartCoroutine(base.EnterAnim(l_animComplete, l_callBack, objs));
        }, null);
        yield return new WaitForEndOfFrame();
        yield break;
    }

    private void SaveAudioValue()
    {
        PlayerModel.GetInstence().SaveSoundVolume(AudioManager.s_SoundVolume);
        PlayerModel.GetInstence().SaveMusicVolume(AudioManager.s_MusicVolume);
    }

    private void GetAudioValue()
    {
        float soundVolume = PlayerModel.GetInstence().GetSoundVolume();
        PlayAudio.SetSoundValue(soundVolume);
        this.soundvol = soundVolume;
        float musicVolume = PlayerModel.GetInstence().GetMusicVolume();
        PlayAudio.SetMusicValue(musicVolume);
        this.musicvol = musicVolume;
    }

    private float musicvol = 1f;

    private float soundvol = 1f;

    /// <summary>
    /// One step is about 1/15, so 15 presses of a step button take the volume from 0 to 1.
    /// </summary>
    private float cvalue = 0.06666667f;
}
