/*
 * Shows the player's dragons in seven head slots, plus a 3D model of the selected one, its name,
 * skill stars, upgrade cost and the dragon soul count. InitDragonHead fills the slots in the order
 * of PlayerModel.hero.dragon and selects the active dragon. Head clicks, level-ups and the initial
 * fill all go through UpdateDragon. It rebuilds the pooled model only when the ID differs from
 * lastDragonID, then refreshes the text through UpdateDragonInfo. The soul-change subscription
 * made in OnOpen is released by Dispose when the close button is pressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

public class DragonWindow : UIWindowBase
{
    /// <summary>
    /// Placement of the spawned model under root. UpdateDragon applies it together with the
    /// rotation below and a uniform scale of 480.
    /// </summary>
    private static Vector3 c_dragonPos = new Vector3(16, -218, -138);
    private static Vector3 c_dragonRote = new Vector3(11, 236.6f, 17.47f);
    private static int allDragonNum = 7;

    private DragonHead[] dragonHead;
    private int nowSelectHead;
    private GameObject dragon;
    /// <summary>
    /// ID of the dragon whose model is shown, 0 for none. UpdateDragon compares against it to
    /// choose between a full rebuild and a text-only refresh.
    /// </summary>
    private int lastDragonID;

    private Vector3 fightDocfrom1Pos = new Vector3(0f, -2000f, -450f);
    private Vector3 fightDocfrom2Pos = new Vector3(0f, -1080, -450f);
    private Vector3 fightDocToPos = new Vector3(0f, 322f, -450f);

    private string c_content = "not enough dragon soul, buy?";

    public override void OnOpen()
    {
        AddOnClickListener("btn_close", Btn_close);
        AddOnClickListener("btn_fight", Btn_fight);
        AddOnClickListener("btn_rise", Btn_rise);

        GlobalEvent.AddEvent(PlayerModel.PlayerModelEvents.hero_dragonSoul_change, Hero_DragonSoul_Change);

        InitDragonHead();
        Hero_DragonSoul_Change();
		// Root starts 1060 units up so that EnterAnim can slide it down into place.
		GetGameObject ("root").GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (0, 1060, 437f);
    }
    public override void OnRefresh()
    {

    }

	public override IEnumerator EnterAnim (UIAnimCallBack l_animComplete, UICallBack l_callBack, object[] objs)
	{
		// The base EnterAnim starts only when the slide ends, so its callbacks run after the
		// window is in place.
		AnimSystem.UguiMove (GetGameObject ("root"), null, new Vector3 (0, 0, 437f), 0.5f, 0, InterpType.OutExpo, false, RepeatType.Once, -1, obj=>{
			StartCoroutine(base.EnterAnim (l_animComplete, l_callBack, objs));
		});
		AnimSystem.UguiAlpha (GetGameObject ("BG"), 0, 1, 0.2f);
        yield return new WaitForEndOfFrame();
    }
	public override IEnumerator ExitAnim (UIAnimCallBack l_animComplete, UICallBack l_callBack, object[] objs)
	{
		AnimSystem.UguiMove (GetGameObject ("root"), null,  new Vector3 (-1160, 0, 437f), 0.2f, 0, InterpType.Default, false, RepeatType.Once, -1);
		// The base exit runs from the fade's completion callback, after the 0.2 s fade and slide.
		AnimSystem.UguiAlpha (GetGameObject ("BG"), null	, 0, 0.2f, 0, InterpType.Default, true, false, RepeatType.Once, -1, o=>{
			StartCoroutine(base.ExitAnim (l_animComplete, l_callBack, objs));
		});
        yield return new WaitForEndOfFrame();
    }
    void Btn_close(InputUIOnClickEvent inputEvent)
    {
        // Dispose drops the soul-change listener and returns the model to the pool before the
        // window closes.
        Dispose();
        UIManager.GetUI<LevelWindow>().ShowTopAndBottom();
        UIManager.CloseUIWindow<DragonWindow>();
        ApplicationStatusManager.GetStatus<MainMenuStatus>().ShowShopBarWindow();
    }

    void InitDragonHead()
    {
        dragonHead = new DragonHead[allDragonNum];
        for (int i = 0; i < allDragonNum; i++)
        {
            string headName = "DragonHead" + (i + 1);
            dragonHead[i] = GetGameObject(headName).GetComponent<DragonHead>();
            dragonHead[i].Init(UIID);
            dragonHead[i].AddOnClickListener("btn_bg", ClickHead, i.ToString());
            dragonHead[i].Select(false);
            dragonHead[i].UpdateIcon(null);
        }

        GetGameObject("img_light").SetActive(false);
        GetGameObject("btn_fighted").SetActive(false);

        UpdateDragonInfo(null, "none", 0);

        var headIndex = 0;

        var defaultNum = 0;

        var defaultHeadID = 0;
        // If no entry is the active dragon, the first entry's ID is shown and nowSelectHead is 0,
        // but no slot is marked selected.
        foreach (var dIt in PlayerModel.hero.dragon)
        {
            if (headIndex == 0)
            {
                defaultHeadID = dIt.Key;//选中界面上的第一个
                defaultNum = 0;
            }

            var dragonGen = DataGenerateManager<dragonGenerate>.GetData(dIt.Key.ToString());

            dragonHead[headIndex].UpdateIcon(dragonGen.m_head, dIt.Key);
            if (dIt.Key == PlayerModel.hero.active_dragon)
            {
                defaultNum = headIndex;
                GetGameObject("img_light").SetActive(true);
                GetGameObject("btn_fighted").SetActive(true);
                dragonHead[headIndex].Select(true);
                defaultHeadID = dIt.Key;
            }

            ++headIndex;
        }

        // UpdateDragon hides the light and the fight badge; UpdateDragonInfo then shows them again
        // when the shown dragon is the active one.
        UpdateDragon(defaultHeadID);
        nowSelectHead = defaultNum;
        return;
    }

    void ClickHead(InputUIOnClickEvent inputEvent)
    {
        // The previous slot is deselected by its old index before the parsed click parameter
        // replaces it.
        dragonHead[nowSelectHead].Select(false);
        nowSelectHead = int.Parse(inputEvent.m_pram);
        dragonHead[nowSelectHead].Select(true);
        UpdateDragon(dragonHead[nowSelectHead].GetHeadID());
        nowSelectHead = int.Parse(inputEvent.m_pram);
    }

    void Btn_fight(InputUIOnClickEvent inputEvent)
    {
        int activeID = dragonHead[nowSelectHead].GetHeadID();
        PlayerModel.GetInstence().SetActiveDragon(activeID);

        // Only a nonzero ID shows the badge and plays the fight banner. The banner rises from y
        // -2000 to -1080 in 0.2 s, then after a 1 s delay rises to 322 over 1 s, while fading from
        // 1 to 0 over 2 s.
        if (activeID != 0)
        {
            UIManager.GetUI<DragonWindow>().GetGameObject("img_light").SetActive(true);
            UIManager.GetUI<DragonWindow>().GetGameObject("btn_fighted").SetActive(true);

            AnimSystem.UguiMove(GetGameObject("img_fightDoc"), fightDocfrom1Pos, fightDocfrom2Pos, 0.2f, 0, InterpType.Default, false, RepeatType.Once, -1, o =>
            {
                AnimSystem.UguiMove(GetGameObject("img_fightDoc"), fightDocfrom2Pos, fightDocToPos, 1f, 1f, InterpType.Default, false, RepeatType.Once, -1);
            });
            AnimSystem.AlphaTo(GetGameObject("img_fightDoc"), 1f, 0f, 2f, 0, InterpType.Default, false, RepeatType.Once, -1, true);
        }
    }

    void Btn_rise(InputUIOnClickEvent inputEvent)
    {
        var dragonID = dragonHead[nowSelectHead].GetHeadID();
        var isSuccess = PlayerModel.GetInstence().DragonLvUp(dragonID);
        if (isSuccess == true)
        {
            // lastDragonID equals the shown dragon, so UpdateDragon takes its early branch: the
            // model stays and only the level text, cost and stars are refreshed.
            UpdateDragon(lastDragonID);

            var effect = GetGameObject("Effect_Loongshengji");
            // Switching the effect off and on again makes it play from the start even if it is
            // still active.
            effect.SetActive(false);
            effect.SetActive(true);
            effect.transform.localScale = Vector3.one;
            effect.transform.position = new Vector3(-0.0027f, 0, 0.0902f);

            // The event makes Hero_DragonSoul_Change refresh the displayed soul count.
            GlobalEvent.DispatchEvent(PlayerModel.PlayerModelEvents.hero_dragonSoul_change);
        }
        else
        {
            // On failure the player is offered the shop, opened on its props tab; the cancel
            // action does nothing.
            AlterManager.GetInstence().Alter(c_content, null, 0, () =>
            {
                ShoppingWindow.btn_idx = ShoppingWindow.Shopping.props;
                ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenShopingWindow();
            }, () => { },
            null, 0, 0, 0, 0, false, "确定", "取消");
        }
    }

    void UpdateDragon(int dragonID)
    {
        var first_name = string.Empty;
        var dragonLvl = 0;

        // For the same ID only the text is refreshed, and for ID 0 nothing changes.
        if (lastDragonID == dragonID)
        {
            if (dragonID != 0)
            {
                var dragonGen = DataGenerateManager<dragonGenerate>.GetData(dragonID.ToString());
                first_name = dragonGen.m_dec;
                dragonLvl = PlayerModel.hero.dragon[dragonID];
                UpdateDragonInfo(dragonID.ToString(), first_name, dragonLvl);
            }
            return;
        }

        if (dragon != null)
        {
            GameObjectManager.DestroyGameObjectByPool(dragon);
            dragon = null;
        }

        // ID 0 gets no model. The text below still receives "0", which UpdateDragonInfo treats as
        // no dragon: the name is empty and, at level 0, no stars are shown.
        if (dragonID == 0)
        {

        }
        else
        {
            dragonGenerate d = DataGenerateManager<dragonGenerate>.GetData(dragonID.ToString());
            var myDragonName = d.m_mold;
            dragon = GameObjectManager.CreateGameObjectByPool(myDragonName);
            dragon.transform.eulerAngles = c_dragonRote;

			Debug.Log("================");
			Debug.Log(myDragonName + "==myDragonName===" + dragon);

			dragon.GetComponent<Animator>().Play("Breath Fire End");

            dragon.transform.parent = GetGameObject("root").transform;
            dragon.transform.localPosition = c_dragonPos;
            dragon.transform.localScale = Vector3.one * 480;

			first_name = d.m_dec;
			dragonLvl = PlayerModel.hero.dragon[dragonID];
        }
        // lastDragonID must be set before UpdateDragonInfo, whose active-dragon check reads it.
        lastDragonID = dragonID;

        GetGameObject("img_light").SetActive(false);
        GetGameObject("btn_fighted").SetActive(false);

        UpdateDragonInfo(dragonID.ToString(), first_name, dragonLvl);
    }

    void UpdateDragonInfo(string dragonID, string name, int level)
    {
        dragonGenerate dragonGen = null;
        // null or "0" means no dragon: the cost text is cleared, no table row is read, and the
        // skill icon name stays "jineng".
        if ((dragonID != null) && (dragonID != "0"))
        {
            dragonGen = DataGenerateManager<dragonGenerate>.GetData(dragonID);
            GetGameObject("btn_max").SetActive(false);

			// Levels 1 and 2 show the next upgrade cost from m_lvup1 or m_lvup2; level 3 shows the
			// max badge instead.
			if (level == 1)
			{
				SetText("txt_riseNum", dragonGen.m_lvup1.ToString());
			}
			else if (level == 2)
			{
				SetText("txt_riseNum", dragonGen.m_lvup2.ToString());
			}
			else if (level == 3)
			{
				GetGameObject("btn_max").SetActive(true);
			}
        }
        else
        {
            SetText("txt_riseNum", string.Empty);
        }

        SetText("txt_name", name);

        for (var i = 0; i < 3; ++i)
        {
            GameObject star = GetGameObject("img_star" + (i + 1));
            GameObject icon = GetGameObject("img_icon" + (i + 1));
            var skillIconName = "jineng";
            if (dragonGen != null)
            {
                switch (i)
                {
				case 0:skillIconName = dragonGen.m_skill1;
					break;
				case 1:skillIconName = dragonGen.m_skill2;
					break;
				case 2:skillIconName = dragonGen.m_skill3;
					break;
				}
			}
            
			// Stars and skill icons show for the first level slots. Level 2 shows stars and skills
			// 1 and 2 and hides slot 3; level 0 hides all three.
			if (i < level)
            {
                star.SetActive(true);
                icon.SetActive(true);
				UGUITool.set_icon(GetImage("img_icon" + (i + 1)), skillIconName, false);
            }
			else {
                star.SetActive(false);
                icon.SetActive(false);
			}
        }

        if ((lastDragonID != 0) &&(lastDragonID == PlayerModel.hero.active_dragon))
        {
            GetGameObject("img_light").SetActive(true);
            GetGameObject("btn_fighted").SetActive(true);
        }
    }

    void Dispose()
    {
        GlobalEvent.RemoveEvent(PlayerModel.PlayerModelEvents.hero_dragonSoul_change, Hero_DragonSoul_Change);
        dragonHead = null;
        lastDragonID = 0;
        if (dragon != null)
        {
            GameObjectManager.DestroyGameObjectByPool(dragon);
            dragon = null;
        }
    }

    void Hero_DragonSoul_Change(params object[] args)
    {
		SetText("txt_dragonSoulNum", PlayerModel.GetInstence().GetDragonSoul().ToString());
    }
}
