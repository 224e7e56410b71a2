/*
 * Drives the level-failed screen. OnOpen reports the failure, stops the background music, shows
 * the settle ad, fills the level, score and remaining-cube labels, and wires three buttons. Retry
 * and back fade the window out, then wait for a timer before switching game state, so the fade
 * finishes first. Btn_next hands a purchase request to MainMenuStatus. The next-level event
 * handler stays registered from OnOpen until OnClose, and it skips the current stage and starts
 * the following one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LostWindow : UIWindowBase
{
    public LostWindow()
    {
    }

    public override void OnClose()
    {
        base.OnClose();
        // This must match the AddEvent in OnOpen; otherwise a closed window would still react to
        // the next-level event.
        GlobalEvent.RemoveEvent(GameStatus.GameEvents.event_4_nextlevel, new EventHandle(this.GotoNextLevel));
        base.RemoveAllListener();
    }

    public override void OnOpen()
    {
        // The handler fires when the skip purchase started by Btn_next reports success, so the
        // window can move straight on to the next level.
        GlobalEvent.AddEvent(GameStatus.GameEvents.event_4_nextlevel, new EventHandle(this.GotoNextLevel), false);
        PlayerModel.GetInstence().SendDataEvent("Game Fail", GameStatus.curr_lv);
        PlayAudio.StopBg();
        Debug.Log("LostWindow stop________BG sound!");
        ADMain.PlaySettleAd();
        PlayAudio.PlayFX("deathWait", 0f, 1f);
        base.AddOnClickListener("btn_close", new InputEventHandle<InputUIOnClickEvent>(this.Btn_back), null);
        base.AddOnClickListener("btn_retry", new InputEventHandle<InputUIOnClickEvent>(this.Btn_retry), null);
        base.AddOnClickListener("btn_next", new InputEventHandle<InputUIOnClickEvent>(this.Btn_next), null);
        // The level label is hidden on endless and Halloween levels, but the text below is still
        // written.
        base.SetActive("txt_lost_lv", (!BoxManager.GetInstance().lvinfo.IsEndlessLevel() && !BoxManager.GetInstance().lvinfo.IsHallowmasLevel()));
        base.SetText("txt_lost_lv", "关卡： " + GameStatus.curr_lv);
        base.SetText("txt_lost_score", Game.GetInstence().now_score.ToString());
        // This runs after the score text so that every label is filled before the entrance fade
        // plays.
        this.Need_break_cubes(new object[0]);
    }

    /// <summary>
    /// Marks the current stage as jumped, then starts the level after it. For example, with curr_lv
    /// 12 it jumps stage 12 and starts level 13.
    /// </summary>
    private void GotoNextLevel(params object[] args)
    {
        PlayerModel.GetInstence().JumpStage(GameStatus.curr_lv);
        ApplicationStatusManager.GetStatus<MainMenuStatus>().Level2StarGame(GameStatus.curr_lv + 1);
    }

    /// <summary>
    /// The incoming event is ignored. A fresh event with parameter "49" is passed to Buy, together
    /// with the two prompt strings shown in the purchase dialog.
    /// </summary>
    private void Btn_next(InputUIOnClickEvent inputEvent)
    {
        InputUIOnClickEvent inputUIOnClickEvent = new InputUIOnClickEvent();
        inputUIOnClickEvent.m_pram = "49";
        ApplicationStatusManager.GetStatus<MainMenuStatus>().Buy(inputUIOnClickEvent, "是否跳过本关?\n\n2元", "已有道具");
    }

    /// <summary>
    /// Fills up to three goal slots from the cubes still needed. All slots are hidden first, so
    /// unused slots stay hidden. On endless levels the method returns early and every slot stays
    /// hidden.
    /// </summary>
    private void Need_break_cubes(params object[] args)
    {
        Dictionary<int, int> needBreakCubes = Game.GetInstence().need_break_cubes;
        for (int i = 0; i < 3; i++)
        {
            base.SetActive("tg_item_" + i, false);
        }
        int index = 0;
        if (BoxManager.GetInstance().lvinfo.IsEndlessLevel())
        {
            return;
        }
        // Entries are shown in the dictionary's enumeration order. For example, {a:3, b:0, c:5,
        // d:1} gives slot 0 showing 3, slot 1 with its count hidden and the tubiao_01 mark, and
        // slot 2 showing 5; the fourth entry trips the index > 2 check and stops the loop.
        foreach (KeyValuePair<int, int> keyValuePair in needBreakCubes)
        {
            if (index > 2)
            {
                return;
            }
            base.SetActive("txt_num_" + index, keyValuePair.Value > 0);
            if (keyValuePair.Value <= 0)
            {
                UGUITool.set_icon(base.GetImage("img_red_cross_" + index), "tubiao_01", false);
            }
            else
            {
                UGUITool.set_icon(base.GetImage("img_red_cross_" + index), "tubiao_02", false);
            }
            base.SetActive("tg_item_" + index, true);
            // The cube id, as a string, is the key into the legend table; that row's "icon" column
            // names the sprite for the slot.
            SingleData lineFromKey = PlayerModel.GetInstence().GetLegenData().GetLineFromKey(keyValuePair.Key.ToString());
            base.SetText("txt_num_" + index, keyValuePair.Value.ToString());
            UGUITool.set_icon(base.GetImage("img_icon_" + index), lineFromKey.GetString("icon"), true);
            index++;
        }
    }

    /// <summary>
    /// The button animation plays first, and the decision waits 0.3 s so the animation can be seen.
    /// </summary>
    private void Btn_retry(InputUIOnClickEvent inputEvent)
    {
        base.GetGameObject("Effect_retry_pao").GetComponentInChildren<Animator>().Play("anniu_pao");
        Timer.DelayCallBack(0.3f, (object[] o) =>
        {
            // Halloween levels restart through their own path and skip the health check.
            if (BoxManager.GetInstance().lvinfo.IsHallowmasLevel())
            {
                ApplicationStatusManager.GetStatus<MainMenuStatus>().Level2StarGame4Halloween(GameStatus.curr_lv);
            }
            else if (PlayerModel.GetInstence().GetHealthPower() <= 0)
            {
                // With no health left, an alert is shown. Its confirm callback buys the item with
                // the returned id and then opens the shop, and the game is not restarted.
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
                // The retry is recorded only on this branch. The window then fades out, and 0.5 s
                // later the level restarts.
                PlayerModel.GetInstence().SendDataEvent("StageRetry", GameStatus.curr_lv);
                this.PlayCloseAnim();
                Timer.DelayCallBack(0.5f, delegate (object[] o2)
                {
                    ApplicationStatusManager.GetStatus<GameStatus>().Try_agin();
                }, new object[0]);
            }
        }, new object[0]);
    }

    private void Btn_back(InputUIOnClickEvent inputEvent)
    {
        // The 0.2 s fade ends before the 0.5 s timer switches to the main menu.
        this.PlayCloseAnim();
        Timer.DelayCallBack(0.5f, delegate (object[] o)
        {
            ApplicationStatusManager.GetStatus<GameStatus>().EnterMainMenuStatus();
        }, new object[0]);
    }

    public override void OnRefresh()
    {
    }

    /// <summary>
    /// The base EnterAnim starts only when the 0.2 s fade-in completes, so its completion callbacks
    /// run after the window is fully visible. The override itself just waits one frame.
    /// </summary>
    public override IEnumerator EnterAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, object[] objs)
    {
        AnimSystem.UguiAlpha(base.gameObject, 0f, 1f, 0.2f, 0f, InterpType.Default, true, false, RepeatType.Once, -1, delegate (object[] obj)
        {
            base.StartCoroutine(base.EnterAnim(l_animComplete, l_callBack, objs));
        }, null);
        yield return new WaitForEndOfFrame();
        yield break;
    }

    /// <summary>
    /// A null start value fades from the current alpha down to 0. The base ExitAnim, and with it
    /// the close completion, runs only after the fade ends.
    /// </summary>
    public override IEnumerator ExitAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, object[] objs)
    {
        AnimSystem.UguiAlpha(base.gameObject, null, 0f, 0.2f, 0f, InterpType.Default, true, false, RepeatType.Once, -1, delegate (object[] obj)
        {
            base.StartCoroutine(base.ExitAnim(l_animComplete, l_callBack, objs));
        }, null);
        yield return new WaitForEndOfFrame();
        yield break;
    }

    /// <summary>
    /// This is the same fade as ExitAnim but with no callback. Buttons use it when a timed state
    /// change does the actual leaving.
    /// </summary>
    private void PlayCloseAnim()
    {
        AnimSystem.UguiAlpha(base.gameObject, null, 0f, 0.2f, 0f, InterpType.Default, true, false, RepeatType.Once, -1, null, null);
    }

    private void LoadFBNativeAD()
    {
    }
}
