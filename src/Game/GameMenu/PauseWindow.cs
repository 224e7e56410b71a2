/*
 * Drives the in-game pause panel. It toggles music and sound between 0.9 and 0 and offers resume,
 * restart and exit to the menu. Toggle state lives in two instance fields that start true, and
 * OnOpen draws the icons from them rather than from the current volumes. The panel root is placed
 * one screen height up in OnOpen, EnterAnim slides it down to the origin, and both close paths
 * slide it left by one screen width while fading the background.
 */
using System.Collections;
using UnityEngine;

public class PauseWindow : UIWindowBase
{
    public PauseWindow()
    {
    }

    public override void OnClose()
    {
        base.OnClose();
        base.RemoveAllListener();
    }

    public override void OnOpen()
    {
        // Because iswin is true, the comparison below reduces to "not an endless level", so
        // restart is offered only on non-endless levels.
        bool iswin = true;
        PlayAudio.PlayFX("SE_012", 0f, 1f);
        base.AddOnClickListener("btn_close", new InputEventHandle<InputUIOnClickEvent>(this.Btn_close), null);
        base.AddOnClickListener("btn_playagin", new InputEventHandle<InputUIOnClickEvent>(this.Btn_palyeagin), null);
        base.AddOnClickListener("btn_exit", new InputEventHandle<InputUIOnClickEvent>(this.Btn_exit), null);
        base.AddOnClickListener("btn_music", new InputEventHandle<InputUIOnClickEvent>(this.Btn_music), null);
        base.AddOnClickListener("btn_sound", new InputEventHandle<InputUIOnClickEvent>(this.Btn_sound), null);
        base.SetActive("img_btn_music_not", !this.isonmusic);
        base.SetActive("img_btn_music_yes", this.isonmusic);
        base.SetActive("img_btn_sound_not", !this.isonsound);
        base.SetActive("img_btn_sound_yes", this.isonsound);
        base.SetActive("btn_playagin", (BoxManager.GetInstance().lvinfo.IsEndlessLevel() != iswin));
        // This puts the root one screen height above its resting place, which is the starting
        // point for EnterAnim's slide down to zero.
        base.GetGameObject("root").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, BoxManager.GetScreenWH().y, 0f);
    }

    /// <summary>
    /// Flips the sound flag, swaps the on/off icons, and applies either 0.9 or 0 as the sound
    /// volume. The previous volume is not remembered.
    /// </summary>
    private void Btn_sound(InputUIOnClickEvent e)
    {
        this.isonsound = !this.isonsound;
        base.SetActive("img_btn_sound_not", !this.isonsound);
        base.SetActive("img_btn_sound_yes", this.isonsound);
        if (this.isonsound)
        {
            PlayAudio.SetSoundValue(0.9f);
        }
        else
        {
            PlayAudio.SetSoundValue(0f);
        }
    }

    /// <summary>
    /// Works the same way as Btn_sound, but for music volume.
    /// </summary>
    private void Btn_music(InputUIOnClickEvent e)
    {
        this.isonmusic = !this.isonmusic;
        base.SetActive("img_btn_music_not", !this.isonmusic);
        base.SetActive("img_btn_music_yes", this.isonmusic);
        if (this.isonmusic)
        {
            PlayAudio.SetMusicValue(0.9f);
        }
        else
        {
            PlayAudio.SetMusicValue(0f);
        }
    }

    private void Btn_exit(InputUIOnClickEvent e)
    {
        // The 0.2 s close animation finishes before the 0.5 s timer leaves for the main menu.
        this.PlayCLoseAnim();
        Timer.DelayCallBack(0.5f, delegate (object[] o)
        {
            ApplicationStatusManager.GetStatus<GameStatus>().EnterMainMenuStatus();
        }, new object[0]);
    }

    /// <summary>
    /// The retry event is sent before any branch, so it is recorded even when the restart is
    /// blocked by low health or goes through the Halloween path.
    /// </summary>
    private void Btn_palyeagin(InputUIOnClickEvent e)
    {
        PlayerModel.GetInstence().SendDataEvent("StageRetry", GameStatus.curr_lv);
        if (BoxManager.GetInstance().lvinfo.IsHallowmasLevel())
        {
            ApplicationStatusManager.GetStatus<MainMenuStatus>().Level2StarGame4Halloween(GameStatus.curr_lv);
        }
        else if (PlayerModel.GetInstence().GetHealthPower() <= 0)
        {
            // With no health left, the restart is refused. Confirming the alert buys the chosen
            // item and then opens the shop.
            AlterManager.GetInstence().Alter("体力不足!", null, 0, null, null, delegate (int id)
            {
                PlayerModel.GetInstence().BuyItem(id.ToString(), null, delegate (string str)
                {
                    ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenShopingWindow();
                });
            }, 0, 0, 8, 9, false, "确定", "取消");
        }
        else
        {
            // The 0.3 s delay lets the 0.2 s slide-out finish before the level restarts.
            this.PlayCLoseAnim();
            Timer.DelayCallBack(0.3f, delegate (object[] o)
            {
                ApplicationStatusManager.GetStatus<GameStatus>().Try_agin();
            }, new object[0]);
        }
    }

    /// <summary>
    /// The pause window does not close itself; GameStatus handles resuming.
    /// </summary>
    private void Btn_close(InputUIOnClickEvent e)
    {
        ApplicationStatusManager.GetStatus<GameStatus>().CloseGamePause();
    }

    public override IEnumerator EnterAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, object[] objs)
    {
        // The root slides from its current place to the origin over 0.5 s with OutExpo. Only when
        // that slide completes does the base EnterAnim start, while the background fades in
        // alongside it.
        AnimSystem.UguiMove(base.GetGameObject("root"), null, new Vector3(0f, 0f, 0f), 0.5f, 0f, InterpType.OutExpo, false, RepeatType.Once, -1, delegate (object[] obj)
        {
            base.StartCoroutine(base.EnterAnim(l_animComplete, l_callBack, objs));
        }, null);
        AnimSystem.UguiAlpha(base.GetGameObject("BG"), 0f, 1f, 0.2f, 0f, InterpType.Default, true, false, RepeatType.Once, -1, null, null);
        yield return new WaitForEndOfFrame();
        yield break;
    }

    public override IEnumerator ExitAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, object[] objs)
    {
        // The root slides left by one screen width, and the base ExitAnim runs only when the slide
        // completes.
        AnimSystem.UguiMove(base.GetGameObject("root"), null, new Vector3(-BoxManager.GetScreenWH().x, 0f, 0f), 0.5f, 0f, InterpType.Default, false, RepeatType.Once, -1, delegate (object[] obj)
        {
            base.StartCoroutine(base.ExitAnim(l_animComplete, l_callBack, objs));
        }, null);
        AnimSystem.UguiAlpha(base.GetGameObject("BG"), null, 0f, 0.2f, 0f, InterpType.Default, true, false, RepeatType.Once, -1, null, null);
        yield return new WaitForEndOfFrame();
        yield break;
    }

    private void PlayCLoseAnim()
    {
        // This is the exit motion with no completion callback, at 0.2 s instead of 0.5 s, for
        // buttons that change state on a timer.
        AnimSystem.UguiMove(base.GetGameObject("root"), null, new Vector3(-BoxManager.GetScreenWH().x, 0f, 0f), 0.2f, 0f, InterpType.Default, false, RepeatType.Once, -1, null, null);
        AnimSystem.UguiAlpha(base.GetGameObject("BG"), null, 0f, 0.2f, 0f, InterpType.Default, true, false, RepeatType.Once, -1, null, null);
    }

    private bool isonmusic = true;

    private bool isonsound = true;
}
