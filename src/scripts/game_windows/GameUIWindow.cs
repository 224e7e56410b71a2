/*
 * Runs the in-level HUD. OnInit creates and at once releases grid item widgets, pooled effect
 * objects and text windows, and loads three music clips. OnOpen starts the game, subscribes
 * handlers to global game and player events, fills the target, step or time, star and item-button
 * displays, and calls each handler once to draw the first state. OnClose removes the same
 * handlers. Item buttons live in the static game_add_btns list, and the chosen item id is kept in
 * GameStatus.use_item, which UseGoods sets and OnClose resets to -1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using System.Text;
using UnityEngine.SceneManagement;

public class GameUIWindow : UIWindowBase
{
	/// <summary>
	/// Score slider, looked up on the first open and reused on later opens.
	/// </summary>
	Slider start_slider;
	/// <summary>
	/// Ping-pong alpha tween on the selected item icon, kept so it can be stopped when the
	/// selection changes or clears.
	/// </summary>
	AnimData gimmick_backbg;
	/// <summary>
	/// Fade tween on img_flash_bg, shared by item selection and the dragon skill overlay so either
	/// path can stop the other's tween.
	/// </summary>
	AnimData flashTween;
	/// <summary>
	/// Ping-pong scale tween on the selected item icon.
	/// </summary>
	AnimData Scale;

	public override void OnInit()
	{
        List<UIBase> tmp = new List<UIBase>();

        // 81 passes over three prefabs gives 243 widgets, all destroyed in the next loop.
        for (int i = 0; i < 81; ++i)
        {
            UIBase tmp_uibase = CreateItem("box", "lay_add_btns");
            tmp.Add(tmp_uibase);
            tmp_uibase = CreateItem("front_box", "lay_add_btns");
            tmp.Add(tmp_uibase);
            tmp_uibase = CreateItem("back_box", "lay_add_btns");
            tmp.Add(tmp_uibase);
        }

        for (int i = 0; i < tmp.Count; ++i)
            DestroyItem(tmp[i]);

        tmp.Clear();

        // Loads mainMusic1 to mainMusic3; the loop bound 4 is exclusive.
        for (int i = 1; i < 4; ++i )
            AudioManager.GetAudioClip("mainMusic" + i);

        List<GameObject> tmp_go = new List<GameObject>();
        // 40 passes over five effects gives 200 pooled objects, returned to the pool with the true
        // flag.
        for (int i = 0; i < 40; ++i)
        {
            tmp_go.Add(GameObjectManager.CreateGameObjectByPool("Effect_xiaochubaozha"));
            tmp_go.Add(GameObjectManager.CreateGameObjectByPool("Effect_xiaochuheng"));
            tmp_go.Add(GameObjectManager.CreateGameObjectByPool("Effect_xiaochushu"));
            tmp_go.Add(GameObjectManager.CreateGameObjectByPool("Effect_baozha3x3"));
            tmp_go.Add(GameObjectManager.CreateGameObjectByPool("Effect_daojuchuxian"));
        }

        for (int i = 0; i < tmp_go.Count; ++i)
        {
            GameObjectManager.DestroyGameObjectByPool(tmp_go[i], true);
        }

        List<GameObject> tmp_go2 = new List<GameObject>();
        // Opens 20 ShowTextWindow instances and takes 20 ShowTexture objects; only the textures
        // are released below.
        for (int i = 0; i < 20; ++i)
        {
            UIManager.CreateUIWindow<ShowTextWindow>();
            tmp_go2.Add(GameObjectManager.CreateGameObjectByPool("ShowTexture"));
        }

        for (int i = 0; i < tmp_go2.Count; ++i)
        {
            GameObjectManager.DestroyGameObjectByPool(tmp_go2[i], true);
        }
    }

	public override void OnClose()
	{
        PlayerModel.GetInstence().isopengameui = false;
		base.OnClose();
		// Clears the item selection so no item stays armed after the window closes.
		GameStatus.use_item = -1;
		// Removals mirror every AddEvent in OnOpen. Level_Time and Step are both removed, although
		// each level subscribes only one of them.
		RemoveAllListener();
		CleanItem(false);
		GlobalEvent.RemoveEvent(PlayerModel.PlayerModelEvents.hero_property_change, Hero_Property_Change);
		GlobalEvent.RemoveEvent (GameStatus.GameEvents.event_4_level_time_change, Level_Time);
		GlobalEvent.RemoveEvent (GameStatus.GameEvents.event_4_start_change, Start_change);
		GlobalEvent.RemoveEvent (GameStatus.GameEvents.event_4_DragonSkillComplate, DragonSkillComplate);
		GlobalEvent.RemoveEvent (GameStatus.GameEvents.event_4_DragonSkillFaild, DragonSkillFaild);
		GlobalEvent.RemoveEvent (GameStatus.GameEvents.event_4_score_change, Score_change);
		GlobalEvent.RemoveEvent (PlayerModel.PlayerModelEvents.hero_dragonSoul_change, Hero_DragonSoul_Change);
		GlobalEvent.RemoveEvent (GameStatus.GameEvents.event_4_need_refreshTarget, Need_break_cubes);
		GlobalEvent.RemoveEvent(GameStatus.GameEvents.event_4_step, Step);
        GlobalEvent.RemoveEvent(GameStatus.GameEvents.event_4_DragonPower, DragonPower_Change);
		GlobalEvent.RemoveEvent (GameStatus.GameEvents.event_4_use_item, Use_Item_Ok);
	}

	public override IEnumerator EnterAnim (UIAnimCallBack l_animComplete, UICallBack l_callBack, params object[] objs)
	{
        // lay_top slides from the offset set in OnOpen to y = -35.83 over 0.7 s. The base
        // EnterAnim runs only in the completion callback, so the caller's callbacks fire after the
        // top bar arrives.
        AnimSystem.UguiMove(GetGameObject("lay_top"), null, new Vector3(0, -35.82996f, 0), 0.70f, 0, InterpType.OutCubic, false, RepeatType.Once, -1, delegate(object[] obj)
            {
                StartCoroutine(base.EnterAnim(l_animComplete, l_callBack, objs));
            });

        AnimSystem.UguiMove(GetGameObject("lay_bottom"), null, new Vector3(0, 0), 0.70f, 0, InterpType.OutCubic, false, RepeatType.Once);

		yield return new WaitForEndOfFrame ();
	}

	public override IEnumerator ExitAnim (UIAnimCallBack l_animComplete, UICallBack l_callBack, params object[] objs)
	{
		// Exit has no animation; completion is reported at once.
		l_animComplete(this, l_callBack, objs);
		yield return new WaitForEndOfFrame ();
	}

	public override void OnOpen()
	{
        PlayerModel.GetInstence().isopengameui = true;
		AddOnClickListener ("btn_pause", Btn_pause);
		AddOnClickListener ("img_flash_bg", UseGoods, "-1|-1");
		AddOnClickListener ("btn_useSkill", e => { Game.GetInstence ().SetDragonSkill (); ShowDarkBg (true); BoxManager.GetInstance ().DragonSkill (); });
		GlobalEvent.AddEvent (GameStatus.GameEvents.event_4_use_item, Use_Item_Ok);
		GlobalEvent.AddEvent (PlayerModel.PlayerModelEvents.hero_property_change, Hero_Property_Change);
		GlobalEvent.AddEvent (GameStatus.GameEvents.event_4_start_change, Start_change);
		GlobalEvent.AddEvent (GameStatus.GameEvents.event_4_score_change, Score_change);
		GlobalEvent.AddEvent (GameStatus.GameEvents.event_4_DragonSkillComplate, DragonSkillComplate);
		GlobalEvent.AddEvent (GameStatus.GameEvents.event_4_DragonSkillFaild, DragonSkillFaild);
		GlobalEvent.AddEvent (GameStatus.GameEvents.event_4_need_refreshTarget, Need_break_cubes);
		GlobalEvent.AddEvent (PlayerModel.PlayerModelEvents.hero_dragonSoul_change, Hero_DragonSoul_Change);
        GlobalEvent.AddEvent(GameStatus.GameEvents.event_4_DragonPower, DragonPower_Change);
		// The ?? keeps the slider found on the first open instead of looking it up again.
		start_slider = start_slider ?? GetSlider ("slider_score");
		start_slider.value = 0f;
		Game.GetInstence ().StartGame (this,GameStatus.curr_lv);

		//限时 限步物体
		if (BoxManager.GetInstance ().m_limit == LIMIT.TIME) 
		{
			// Time-limited levels show the time label and subscribe Level_Time. Level_Drop_Time
			// then shows the full remaining time in the banner once.
			PlayAudio.PlayTimeBg ();
			GetGameObject ("img_txt_step").SetActive (false);
			GetGameObject ("img_txt_time").SetActive (true);
			GlobalEvent.AddEvent (GameStatus.GameEvents.event_4_level_time_change, Level_Time);
			Level_Time (new object[0]);
			Level_Drop_Time ();
		}
		else 
		{
			// Step-limited levels show the step label and subscribe Step. Calling Step with empty
			// args draws the current count.
			PlayAudio.PlayRandomBg ("game");
			GetGameObject ("img_txt_step").SetActive (true);
			GetGameObject ("img_txt_time").SetActive (false);
			GlobalEvent.AddEvent(GameStatus.GameEvents.event_4_step, Step);
			Step (new object[0]);
		}

        // Endless levels show the limited-target images and hide the level background. Hallowmas
        // levels also hide it.
        if (BoxManager.GetInstance().lvinfo.IsEndlessLevel())
        {
            SetActive("img_tg_limited", true);
            SetActive("img_tg2_limited", true);
            SetActive("img_lvBg", false);
        }
        else
        {
            SetActive("img_tg_limited", false);
            SetActive("img_tg2_limited", false);
            SetActive("img_lvBg", !BoxManager.GetInstance().lvinfo.IsHallowmasLevel());
        }

        SetActive("lay_endLessFx", false);

		SetText ("txt_curr_lv", "关卡： " + GameStatus.curr_lv);
		Need_break_cubes (new object[0]);
		Start_change (new object[0]);

        // Screen positions of the step counter and the limited target are passed to BoxManager
        // under these same names as keys.
        Vector3 popPos = GetPosition("txt_step_num");
        BoxManager.GetInstance().SetUIPos("txt_step_num", popPos);
        popPos = GetPosition("img_tg_limited");
        BoxManager.GetInstance().SetUIPos("img_tg_limited", popPos);

        // Both bars are pushed 250 units off-screen so that EnterAnim slides them in.
        GetGameObject("lay_top").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 250f, 0);
        GetGameObject("lay_bottom").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -250f, 0);

        SetPosition("lay_add_btns", 0, 142);
        // The order of this dictionary sets each button's index. The index goes into the click
        // param as "index|itemId", for example "1|7" for the second entry with key 7.
        // Hero_Property_Change walks the same order to find each button again.
        Dictionary<int, int> dic = PlayerModel.GetInstence().GetAllItem(3);

        game_add_btns = new List<UIBase>();
        int index = 0;
		foreach (var a in dic)
		{
			UIBase btnItem = CreateItem ("GameUI_btn", "lay_add_btns");
			btnItem.RemoveAllListener ();
			btnItem.SetText ("txt_num", a.Value+"");
			// With zero or fewer in stock, the count is hidden and btn_add is shown instead; that
			// button opens the shop for the item key.
			btnItem.SetActive ("btn_add", a.Value <= 0);
			btnItem.SetActive ("txt_num", a.Value > 0);
			btnItem.AddOnClickListener ("img_icon", UseGoods, index + "|" + a.Key.ToString ());
			btnItem.AddOnClickListener ("btn_add", Btn_add, a.Key+"");
			game_add_btns.Add (btnItem);
			btnItem.SetPosition ("GameUI_btn", 0, 0);
            index++;
		}

        // Hides the score effects efx_01 to efx_06 until Score_change turns them on.
        for (int i = 1; i < 7; ++i)
        {
            SetActive("efx_0" + i, false);
        }

		// "-1|-1" starts the level with no item selected and the dark overlay off.
		InputUIOnClickEvent ee = new InputUIOnClickEvent ();
		ee.m_pram = "-1|-1";
		UseGoods (ee);

		Hero_Property_Change (new object[0]);
		Hero_DragonSoul_Change (new object[0]);

        DragonPower_Change(new object[0]);

		// Ordinary levels cost one health power. Hallowmas levels cost one AddNangua instead.
		// Endless levels cost neither.
		if(!BoxManager.GetInstance().lvinfo.IsEndlessLevel() && !BoxManager.GetInstance().lvinfo.IsHallowmasLevel())
		{
			PlayerModel.GetInstence ().ChangeHealthPower (-1);
		}

		if(BoxManager.GetInstance().lvinfo.IsHallowmasLevel())
		{
			PlayerModel.GetInstence().AddNangua(-1);
		}

		ShowTarget ();
    }

	void ShowTarget()
	{
		// The panel enters from x = 1060 over 0.7 s. The 2 s delay starts at the same moment, so
		// the panel rests about 1.3 s before leaving to x = -1060.
		AnimSystem.UguiMove(GetGameObject("lay_ShowTarget"), new Vector3(1060, 100, 0), new Vector3(0, 100, 0), 0.7f);
		Timer.DelayCallBack(2f, (a) => {
			AnimSystem.UguiMove(GetGameObject("lay_ShowTarget"), null, new Vector3(-1060, 100f, 0), 0.5f);
        });
	}

	void DragonSkillFaild(params System.Object[] args)
	{
		// With the default false, ShowDarkBg ends the dragon skill in BoxManager and hides the
		// overlay.
		ShowDarkBg ();
	}

	void DragonSkillComplate(params System.Object[] args)
	{
		// The skill is applied before the overlay is cleared.
		DragonManager.UseSkill ();
		ShowDarkBg ();
	}

	void Use_Item_Ok(params System.Object[] args)
	{
		// A finished item use clears the selection the same way OnOpen does.
		InputUIOnClickEvent ee = new InputUIOnClickEvent ();
		ee.m_pram = "-1|-1";
		UseGoods (ee);
	}

	void Hero_Property_Change(params System.Object[] args)
	{
		// Relies on GetAllItem(3) giving the same keys in the same order as in OnOpen, because
		// index moves through game_add_btns in step with the dictionary.
		int index = 0;
		Dictionary<int, int>dic = PlayerModel.GetInstence().GetAllItem(3);
		foreach (var a in dic)
		{
            game_add_btns[index].SetActive("btn_add", a.Value <= 0);
            game_add_btns[index].SetActive("txt_num", a.Value > 0);
			game_add_btns[index].SetText ("txt_num", a.Value.ToString ());
			SingleData s = PlayerModel.GetInstence().GetItemData ().GetLineFromKey (a.Key.ToString ());
			UGUITool.set_icon (game_add_btns[index].GetImage ("img_icon"), s.GetString ("icon"), true);
			index++;
		}
	}

	void Hero_DragonSoul_Change(params System.Object[] args)
	{
	}

	static List<UIBase>game_add_btns = null;
	/// <summary>
	/// Returns null when idx is at or beyond the button count. Being static, it lets other code
	/// reach a button without holding this window.
	/// </summary>
	public static UIBase Get_Bottom(int idx)
	{
		UIBase r = null;
		if (idx < game_add_btns.Count) 
		{
			r = game_add_btns [idx];
		}
		return r;
	}

	void Btn_add(InputUIOnClickEvent e)
	{
		// The param is the bare item key set in OnOpen.
		int itemcid = int.Parse (e.m_pram);
		Debug.Log ("add btn :-->" + itemcid);
		ShoppingWindow.btn_idx = ShoppingWindow.Shopping.props;
		// A shop line is preselected only when one exists for the item; the shop opens on the
		// props tab either way.
		SingleData shp = PlayerModel.GetInstence().GetShopIdUseItemId (itemcid);
		if (shp != null) 
			ShoppingWindow.set_shop_id = shp.GetInt ("id");
		ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenShopingWindow();
	}

	/// <summary>
	/// ison true shows the overlay at sorting order 6 and fades it from 0.6 to 1 over 0.3 s. false
	/// ends the skill, hides the overlay and stops the fade.
	/// </summary>
	void ShowDarkBg(bool ison = false)
	{
		if (ison==false) 
		{
			BoxManager.GetInstance ().DragonSkillUseEnd ();
		}

        SetActive("img_flash_bg", ison);
        GetCanvas("img_flash_bg").sortingOrder = 6;
        GetImage("img_flash_bg").color = Color.white;
        // With ison true and a fade already running, the fade is stopped and cleared without
        // returning, so the check below restarts it.
        if (flashTween != null || !ison)
        {
            AnimSystem.StopAnim(flashTween);
            flashTween = null;
            if (!ison) return;
        }

        if (flashTween == null )
        {
            flashTween = AnimSystem.UguiAlpha(GetGameObject("img_flash_bg"), 0.6f, 1.0f, 0.3f);
        }
    }


	void UseGoods(InputUIOnClickEvent e)
	{
		// The param is "buttonIndex|itemId". "-1|-1" means clear the selection.
		string[]ks=e.m_pram.Split ('|');
		int itemid = int.Parse (ks [1]);
		int btn_idx = int.Parse (ks [0]);
        PlayAudio.PlayFX("button");

		if(itemid == -1 && btn_idx == -1)
		{
			// Clearing also hides the overlay and cancels any pending dragon skill.
			ShowDarkBg ();
			Game.GetInstence ().CancelDragonSkill ();
		}

		if (btn_idx != -1) 
		{
			//判断是否存在这个物品并提示
			int itemNum = PlayerModel.GetInstence().GetItem (itemid);
			// With none in stock, the method alerts and returns before the selection or effects
			// change.
			if (itemNum <= 0) 
			{
				AlterManager.GetInstence ().Alter("您没有这个道具!");
				return;
			}
			SingleData sd = PlayerModel.GetInstence().GetItemData ().GetLineFromKey (itemid.ToString());
			SetText ("txt_tools_tips", sd.GetString ("des"));
		}

		// ShowUseItemFX runs before GameStatus.use_item is reassigned, so inside it use_item still
		// holds the previous value.
		ShowUseItemFX (btn_idx);
		GameStatus.use_item = itemid;
	}

    void ShowUseItemFX(int btn_idx)
	{
        // The overlay and tips show only while a button is selected. They use sorting order 2,
        // below the order 6 used for the dragon skill.
        SetActive("img_flash_bg", btn_idx != -1);
        SetActive("txt_tools_tips", btn_idx != -1);
        GetCanvas("img_flash_bg").sortingOrder = 2;

        // Resets the first five buttons, so game_add_btns needs at least five entries here.
        for (int i = 0; i < 5; ++i)
        {
            game_add_btns[i].SetScale("img_icon", 1, 1);
            game_add_btns[i].GetImage("img_icon").color = Color.white;
        }

        GetImage("img_flash_bg").color = Color.white;

        // Deselecting stops and forgets all three tweens so none keeps running on an icon.
        if (btn_idx == -1)
        {
            if (gimmick_backbg != null)
            {
                AnimSystem.StopAnim(gimmick_backbg);
            }
            if (flashTween != null)
            {
                AnimSystem.StopAnim(flashTween);
            }
            if (Scale != null)
            {
                AnimSystem.StopAnim(Scale);
            }

            gimmick_backbg = null;
            flashTween = null;
            Scale = null;

            return;
        }

        // The overlay fade starts only if none is running.
        if (flashTween == null)
        {
            flashTween = AnimSystem.UguiAlpha(GetGameObject("img_flash_bg"), 0.6f, 1.0f, 0.3f);
        }

        if (GameStatus.use_item != btn_idx)
        {
            if (gimmick_backbg != null)
            {
                AnimSystem.StopAnim(gimmick_backbg);
            }
                
            // The selected icon pulses alpha from 0.6 to 1 every 0.5 s and scale from 1 to 1.2
            // every 0.4 s, both ping-pong. Older tweens are stopped first so two never stack.
            gimmick_backbg = AnimSystem.UguiAlpha(game_add_btns[btn_idx].GetGameObject("img_icon"), 0.6f, 1.0f, 0.5f, 0, 
                InterpType.Default, false, false, RepeatType.PingPang);

            if (Scale != null)
            {
                AnimSystem.StopAnim(Scale);
            }

            Scale = AnimSystem.Scale(game_add_btns[btn_idx].GetGameObject("img_icon"), Vector2.one, Vector2.one * 1.2f, 0.4f, 
                InterpType.Default, false, RepeatType.PingPang);
        }
	}

	void Score_change(params System.Object[] args)
	{
		int nowstar = Game.GetInstence ().now_star;
        // Below three stars the bar shows 70% of the score fraction. For example, 0.5 with two
        // stars gives 0.35. At three stars the bar shows the full fraction.
        if (nowstar >= 3)
        {
            start_slider.value = Game.GetInstence ().now_score_per;
        }
        else
        {
            start_slider.value = Game.GetInstence().now_score_per * 0.7f;
        }
           

        // After 1 s, efx_0i turns on when the fraction is strictly above i/6. At 0.5, efx_01
        // (0.167) and efx_02 (0.333) are on, and efx_03 (exactly 0.5) stays off.
        Timer.DelayCallBack(1f, a => 
            {
                float n = Game.GetInstence ().now_score_per;
                for(int i = 1; i < 7; i++)
				{
                    SetActive("efx_0"+i, n > i / 6.0f);
				}
            });
	}

	void Start_change(params System.Object[] args)
	{
		int nowstar = Game.GetInstence ().now_star;
		// Stars light in order at one, two and three.
		SetActive ("xingxing_0", nowstar >= 1);
		SetActive ("xingxing_1", nowstar >= 2);
		SetActive ("xingxing_2", nowstar >= 3);
	}

	void Step(params System.Object[] args)
	{
		int maxstep = Game.GetInstence().Players_max_click;
		SetText ("txt_step_num", maxstep.ToString ());
		// The warning banner shows only when exactly 5 steps remain during play, not at every
		// lower count.
		if (maxstep == 5 && GameStatus.isGameing)
			Drop_Time_Clock (5);
	}

	void Level_Time(params System.Object[] args)
	{
		int maxtime = Game.GetInstence().Players_max_time;
		SetText ("txt_step_num", maxtime.ToString ());
		// The same exact-5 rule applies to time, with the time image in the banner.
		if (maxtime == 5 && GameStatus.isGameing)
			Drop_Time_Clock (5, false);
	}

	void Level_Drop_Time()
	{
		int maxtime = Game.GetInstence().Players_max_time;
		SetText ("txt_step_num", maxtime.ToString ());
		// Shows the banner once with the full remaining time, not only at 5.
		if (GameStatus.isGameing)
			Drop_Time_Clock (maxtime, false);
	}

	void Need_break_cubes(params System.Object[] args)
	{
		Dictionary<int, string> pos=new Dictionary<int, string> ();
		Dictionary<int, int>dic = Game.GetInstence().need_break_cubes;
		int index = 0;
		// All three slots are hidden first, so endless levels return with every slot hidden.
		for (int i = 0; i < 3; i++) 
		{
			SetActive ("tg_item_"+i, false);
            SetActive("tg2_item_" + i, false);
			SetActive ("tg_bg_"+i, false);
		}
		index = 0;

        if (BoxManager.GetInstance().lvinfo.IsEndlessLevel())
        {
            return;
        }

		foreach(var a in dic)
		{
			// Only the first three targets in dictionary order are shown; any more are skipped.
			if (index > 2)
				break;
			SetActive ("tg_item_" + index, true);
            SetActive("tg2_item_" + index, true);
			SetActive ("tg_bg_"+index, false);//特殊底板
			SingleData sda = PlayerModel.GetInstence ().GetLegenData ().GetLineFromKey (a.Key.ToString ());
			SetText ("tg_txt_num_" + index, a.Value.ToString ());
            SetText("tg2_txt_num_" + index, a.Value.ToString ());

			SetActive ("tg_txt_num_" + index, a.Value > 0);
            SetActive("tg2_txt_num_" + index, a.Value > 0);
			// A target at zero or fewer shows its tick in place of a count.
			SetActive ("tg_img_ok_" + index, a.Value <= 0);
			int num = sda.GetInt ("ID");
			// Targets that have a face get the face overlay on both target rows.
			if(BoxManager.GetInstance().GetFace(num))
			{
				SetActive ("tg_img_icon_"+index+"_face", true);
                SetActive("tg2_img_icon_" + index + "_face", true);
				UGUITool.set_icon (GetImage ("tg_img_icon_" + index + "_face"),
					BoxManager.GetInstance ().GetFaceStr (num, 0), true);
                UGUITool.set_icon(GetImage("tg2_img_icon_" + index + "_face"),
                    BoxManager.GetInstance().GetFaceStr(num, 0), true);
			}
			else
			{
				SetActive ("tg_img_icon_"+index+"_face", false);
                SetActive("tg2_img_icon_" + index + "_face", false);
			}
			UGUITool.set_icon (GetImage ("tg_img_icon_"+index), sda.GetString ("icon"), true);
            UGUITool.set_icon(GetImage("tg2_img_icon_" + index), sda.GetString("icon"), true);
			pos.Add (a.Key, "tg_item_" + index);
			index++;
		}

		// Slot positions are read 0.5 s later, keyed by cube key, and handed to BoxManager.
		Timer.DelayCallBack (0.5f, (obj) => 
			{
				Dictionary<int, Vector3> thepos=new Dictionary<int, Vector3> ();
				foreach(var a in pos)
				{
					Vector3 popos =GetPosition (a.Value);
					thepos.Add (a.Key, popos);
				}
				BoxManager.GetInstance ().SetCubsPos (thepos);
			});


	}

	void Drop_Time_Clock(int time = 5, bool isStep = true)
	{
        if (BoxManager.GetInstance().lvinfo.IsEndlessLevel())
        {
            return;
        }

		// isStep picks the step image or the time image for the banner.
		SetActive ("bg_time_up", true);
		SetActive ("img_time_up", !isStep);
		SetActive ("img_times_up", isStep);
        SetText("txt_time_up", time.ToString());
        GameObject aniobj = GetGameObject("bg_time_up");
        // The banner is placed at y = 1500, and any running animation on it is stopped, so
        // repeated calls restart cleanly.
        SetPosition("bg_time_up", 0, 1500f);

        AnimSystem.StopAnim(aniobj);

        AnimSystem.UguiAlpha(aniobj, 0f, 1f, 0.1f);
        AnimSystem.Move(aniobj, aniobj.transform.localPosition, Vector3.zero, 0, 1, true, 
            InterpType.OutExpo);

		// After 2.4 s the banner fades out over 0.2 s and slides 1000 units left.
		Timer.DelayCallBack (2.4f, (a) => 
			{
                AnimSystem.UguiAlpha(aniobj, 1f, 0f, 0.2f);
                AnimSystem.Move(aniobj, aniobj.transform.localPosition, aniobj.transform.localPosition + Vector3.left * 1000f, 0, 0.5f, true,
                    InterpType.Default);
			});
	}

	void Btn_pause(InputUIOnClickEvent e)
	{
		// Pausing is refused while the board is scrolling.
		if (BoxManager.GetInstance ().isScrolling) 
		{
			AlterManager.GetInstence ().Alter("滚动中...");
			return;
		}
		PlayerModel.GetInstence().SendDataEvent ("GamePause", GameStatus.curr_lv);
		ApplicationStatusManager.GetStatus<GameStatus>().OpenGamePause();
		ADDataGenerate data = DataGenerateManager<ADDataGenerate>.GetData("Heyzap");
		// After opening the pause screen, an interstitial ad is requested with the settings read
		// from the ad data above.
		ADMain.PlayADRandom(ADType.Interstitial, data.m_SetBtn, "tagGamePause");
	}

	void DragonPower_Change(params object[] args)
	{
	}

    public void PlayEndLessFX()
    {
        GameObject go = GetGameObject("lay_endLessFx");

        // Turning the object off and then on makes components under lay_endLessFx run their enable
        // logic again on every call.
        go.SetActive(false);
        go.SetActive(true);
    }
}
