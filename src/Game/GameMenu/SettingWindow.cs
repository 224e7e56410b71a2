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
        this.GetAudioValue();
        PlayAudio.PlayFX("pop", 0f, 1f);
        base.AddOnClickListener("btn_close", new InputEventHandle<InputUIOnClickEvent>(this.Btn_close), null);
        base.AddOnClickListener("btn_exit", new InputEventHandle<InputUIOnClickEvent>(this.Btn_exit), null);
        Slider slider = base.GetSlider("music_slider");
        slider.value = this.musicvol;
        slider.onValueChanged.RemoveAllListeners();
        slider.onValueChanged.AddListener(delegate (float v)
        {
            this.musicvol = slider.value;
            PlayAudio.SetMusicValue(this.musicvol);
        });

        Slider slider2 = base.GetSlider("sound_slider");
        slider2.value = this.soundvol;
        slider2.onValueChanged.RemoveAllListeners();
        slider2.onValueChanged.AddListener(delegate (float v)
        {
            this.soundvol = slider2.value;
            PlayAudio.SetSoundValue(this.soundvol);
        });
        Button button = base.GetButton("btn_music_add");
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(delegate ()
        {
            if (this.musicvol < 1f)
            {
                this.musicvol += this.cvalue;
                slider.value = this.musicvol;
            }
        });
        Button button2 = base.GetButton("btn_music_sub");
        button2.onClick.RemoveAllListeners();
        button2.onClick.AddListener(delegate ()
        {
            if (this.musicvol > 0f)
            {
                this.musicvol -= this.cvalue;
                slider.value = this.musicvol;
            }
        });
        Button button3 = base.GetButton("btn_sound_add");
        button3.onClick.RemoveAllListeners();
        button3.onClick.AddListener(delegate ()
        {
            if (this.soundvol < 1f)
            {
                this.soundvol += this.cvalue;
                slider2.value = this.soundvol;
            }
        });
        Button button4 = base.GetButton("btn_sound_sub");
        button4.onClick.RemoveAllListeners();
        button4.onClick.AddListener(delegate ()
        {
            if (this.soundvol > 0f)
            {
                this.soundvol -= this.cvalue;
                slider2.value = this.soundvol;
            }
        });
        RectTransform component = base.GetGameObject("root").GetComponent<RectTransform>();
        component.anchoredPosition3D = new Vector3(0f, -BoxManager.GetScreenWH().y, 0f);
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
        this.SaveAudioValue();
        AnimSystem.UguiMove(base.GetGameObject("root"), null, new Vector3(0f, -BoxManager.GetScreenWH().y, 0f), 0.4f, 0f, InterpType.InExpo, false, RepeatType.Once, -1, null, null);
        Timer.DelayCallBack(0.4f, delegate (object[] o)
        {
            ApplicationStatusManager.GetStatus<MainMenuStatus>().CloseSettingWindow();
        }, new object[0]);
    }

    public override IEnumerator EnterAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, object[] objs)
    {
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
        float num = PlayerModel.GetInstence().GetSoundVolume();
        PlayAudio.SetSoundValue(num);
        this.soundvol = num;
        float num2 = PlayerModel.GetInstence().GetMusicVolume();
        PlayAudio.SetMusicValue(num2);
        this.musicvol = num2;
    }

    private float musicvol = 1f;

    private float soundvol = 1f;

    private float cvalue = 0.06666667f;
}
