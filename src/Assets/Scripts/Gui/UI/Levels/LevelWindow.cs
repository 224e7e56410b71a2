/*
 * Drives the level-select screen. OnOpen wires every button and measures item slot positions from
 * a throwaway pooled Level_Item. It then fills a ReusingScrollRect with one empty entry per page
 * of levels, scrolls toward the player's progress and may pop up the next level's info window.
 * Update runs every frame and relies on fields set in OnOpen (rsr, rectTran_bgImg, all_item_pos);
 * it counts down the diamond-ad and life-ad cooldowns copied from PlayerModel, reloads reward ads,
 * moves the background with the scroll content and refreshes the endless-mode timer. Global event
 * handlers added in OnOpen are removed in OnClose, which also disposes the scroll rect.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelWindow : UIWindowBase
{
    #region 成员变量

    /// <summary>
    /// Level to scroll to when the window opens; -1 makes Set_ScrollTo fall back to the player's
    /// cleared stage. It is static, so it keeps its value across window instances.
    /// </summary>
    public static int lastSelectLevel = -1;

    /// <summary>
    /// Assigned by GetScrollRect in OnOpen. Update and Set_ScrollTo read it without a null check,
    /// so they must not run before OnOpen.
    /// </summary>
    private ReusingScrollRect rsr;

    //视频广告cd
    private float adCDTime;

    //当前无限血量
    private float endLessTime = 0f;

    /// <summary>
    /// Fill image of the endless button. It is looked up lazily on the first Update_Endless pass
    /// that gets past the limitlv check, together with go_endLessTime and go_endLessCount.
    /// </summary>
    private Image endLessButtonFill;

    //地图 Item 初始化位置
    private Dictionary<int, Vector3> all_item_pos;

    private GameObject go_endLessTime;
    private GameObject go_endLessCount;

    //背景图
    private RectTransform rectTran_bgImg;

    //总共有几页
    private float maxPageBy2;

    /// <summary>
    /// Clear-stage threshold for endless mode. Below it, Btn_limited only alerts, Update_Endless
    /// does nothing and the lock image shows. RefreshEndlessInfo shows the button only for a clear
    /// stage strictly above it, unless the endLessTest setting is on.
    /// </summary>
    private int limitlv = 19;

    /// <summary>
    /// Set on each hero property change from item 109 equalling 99999. While true, Update_Endless
    /// zeroes the endless countdown every frame.
    /// </summary>
    private bool islimited = false;
    /// <summary>
    /// Cleared stage captured once in OnOpen. Update_Endless compares this snapshot with limitlv,
    /// so later progress made while the window is open does not change it.
    /// </summary>
    private int currlv = 0;
    /// <summary>
    /// Levels per scroll page. The page count is levelNum / pagenum + 1, so both 40 and 41 levels
    /// give 6 pages.
    /// </summary>
    private int pagenum = 8;
    /// <summary>
    /// Guards Btn_first_guid so repeated taps start level 1 only once, until OnClose resets it.
    /// </summary>
    private bool firstLevelStarted = false;
    /// <summary>
    /// Time.time of the previous background tap, used for the 0.2 s double-tap test in Btn_img_bg.
    /// </summary>
    private float lastBgClickTime;

    /// <summary>
    /// Countdown to the next reward-ad reload in LoadDiamondAD. Because it starts at 0, it fires on
    /// the first frame an ad is available, then every c_loadDiamondADCD (30) seconds.
    /// </summary>
    private float loadDiamondADTimer;
    private float c_loadDiamondADCD = 30f;

    /// <summary>
    /// Seconds left on the life-ad cooldown. InitAdGetLife seeds it and Update_ADGetLife counts it
    /// down.
    /// </summary>
    private float adCDTime_getLife;

    /// <summary>
    /// Keys into SetDataGenerate config, which RefreshEndlessInfo reads as booleans.
    /// </summary>
    private const string c_endLessOpen = "endLessOpen";
    private const string c_endLessTest = "endLessTest";

    #endregion

    #region 重写

    /// <summary>
    /// Undoes OnOpen: resets the first-level guard and MainMenuStatus.select_level, disposes the
    /// scroll rect and unregisters the three global event handlers that OnOpen added.
    /// </summary>
    public override void OnClose()
    {
        firstLevelStarted = false;
        MainMenuStatus.select_level = -1;
        if (rsr != null)
        {
            rsr.Dispose();
        }
        GlobalEvent.RemoveEvent(PlayerModel.PlayerModelEvents.hero_property_change, Hero_Property_Change);
        GlobalEvent.RemoveEvent(PlayerModel.PlayerModelEvents.event_get_newDragon, ShowDragonButton);
        GlobalEvent.RemoveEvent(AchievementModel.AchievementEvent.HaveAchievement, UpdateAchievementredpoint);
    }

    public override void OnOpen()
    {
        PlayAudio.PlayRandomBg("");
        AddOnClickListener("btn_shop", Btn_shop);
        AddOnClickListener("btn_little_dragon", Btn_little_dragon);
        AddOnClickListener("btn_prize", Btn_prize);
        AddOnClickListener("btn_setting", Btn_setting);
        AddOnClickListener("btn_ad", Btn_ad);
        AddOnClickListener("btn_adGetLife", Btn_adGetLife);
        AddOnClickListener("btn_sign", Btn_Sign);
        AddOnClickListener("btn_frist_charge", Btn_Frist_Charge);
        AddOnClickListener("btn_Hallowmas", Btn_Hallowmas);
        AddOnClickListener("btn_achievement", Btn_achievement);

        InitAdGetLife();
        RefreshEndlessInfo();
        AddOnClickListener("btn_limited", Btn_limited);

        AddOnClickListener("btn_new_guide", Btn_new_guide);
        AddOnClickListener("btn_limited_time", Btn_limited_time);
        AddOnClickListener("btn_vip", Btn_vip);
        AddOnClickListener("btn_limited_power", Btn_limited_power);
        AddOnClickListener("btn_super_gift", Btn_super_gift);


        AddOnClickListener("firstlevelguid_btn_0", Btn_first_guid);
        AddOnClickListener("btn_img_bg", Btn_img_bg);

        // The background is repositioned in Update in proportion to the scroll content's y.
        rectTran_bgImg = GetGameObject("btn_img_bg").GetComponent<RectTransform>();
        int levelNum = LevelInfo.GetAllNormalMapNum();
        int page = levelNum / pagenum + 1;
        // Parallax factor for the background. With 40 levels, page = 6 and maxPageBy2 = 2 / 18 ≈
        // 0.111, so Update places the background at 0.111 times the content's y.
        maxPageBy2 = 2f / (page * 3);

        currlv = PlayerModel.GetInstence().GetClearStage();
        // Page index of the player's progress, capped to the level count. A clear stage of 19 with
        // 40 levels gives 19 / 8 = 2.
        int top = Mathf.Min(currlv, levelNum) / pagenum;

        // Visibility follows progress: the first-level guide shows only before any clear, the lock
        // shows below limitlv, and the endless images show only above it.
        SetActive("lay_firstlevelguid", currlv < 1);
        SetActive("img_limited_lock", currlv < limitlv);
        SetActive("img_endLess", currlv > limitlv);
        SetActive("img_cd", currlv > limitlv);
        all_item_pos = new Dictionary<int, Vector3>();
        // A temporary pooled Level_Item is laid out only so that all_item_pos can take its item
        // positions, then it goes back to the pool. Set_ScrollTo indexes that dictionary, so this
        // must happen before the scroll call below.
        GameObject tmpItem = GameObjectManager.CreateGameObjectByPool("Level_Item");

        LevelReuseItem lri = tmpItem.transform.gameObject.GetComponent<LevelReuseItem>();

        lri.Init(0);
        lri.SetContent(top, null);

        all_item_pos = lri.all_item_pos;

        GameObjectManager.DestroyGameObjectByPool(tmpItem);

        rsr = GetScrollRect("lay_menu") as ReusingScrollRect;

        rsr.Init(UIEventKey, "Level_Item");

        // The scroll rect needs only the entry count here: one empty dictionary per page.
        List<Dictionary<string, object>> data = new List<Dictionary<string, object>>();
        for (int i = 0; i < page; ++i)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            data.Add(d);
        }
        rsr.SetData(data);

        // Must come after SetData and after all_item_pos has been captured.
        Set_ScrollTo(lastSelectLevel);

        // Opens the next level's info window unless GameStatus.view_curr_lv is -1. Btn_lv resets
        // it to -1 once a level is chosen.
        Show_Next_Level(GameStatus.view_curr_lv);
        GlobalEvent.AddEvent(PlayerModel.PlayerModelEvents.hero_property_change, Hero_Property_Change);
        GlobalEvent.AddEvent(PlayerModel.PlayerModelEvents.event_get_newDragon, ShowDragonButton);

        // Runs both handlers once so the initial state matches the model before any event arrives.
        Hero_Property_Change();
        ShowDragonButton();

        UpdateSignNew();

        UpdateADDiamondCD();

        LoadAddDiamondAD();

        GlobalEvent.AddEvent(AchievementModel.AchievementEvent.HaveAchievement, UpdateAchievementredpoint);
        UpdateAchievementredpoint();
    }

    #endregion

    private void Btn_first_guid(InputUIOnClickEvent inputEvent)
    {
        if (!firstLevelStarted)
        {
            ApplicationStatusManager.GetStatus<MainMenuStatus>().StartGameLevel(1);
            firstLevelStarted = true;
        }
    }

    /// <summary>
    /// Each package button opens the gift whose id Hero_Property_Change checks with GetPkgCanBuy to
    /// decide whether that button is shown.
    /// </summary>
    private void Btn_super_gift(InputUIOnClickEvent inputEvent)
    {
        AlterManager.GetInstence().OpenPakageGift(47);
    }

    private void Btn_limited_power(InputUIOnClickEvent inputEvent)
    {
        AlterManager.GetInstence().OpenPakageGift(45);
    }

    private void Btn_vip(InputUIOnClickEvent inputEvent)
    {
        AlterManager.GetInstence().OpenPakageGift(48);
    }

    private void Btn_limited_time(InputUIOnClickEvent inputEvent)
    {
        AlterManager.GetInstence().OpenPakageGift(43);
    }

    private void Btn_new_guide(InputUIOnClickEvent inputEvent)
    {
        AlterManager.GetInstence().OpenPakageGift(41);
    }
    private void Btn_Hallowmas(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenHallowmasWindow();
    }

    private void Btn_Frist_Charge(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenFirstChargeWindow();
    }

    private void Btn_achievement(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenAchievementWindow();
    }

    /// <summary>
    /// Below limitlv this only shows an alert. Otherwise it starts stage 5001 when PlayerModel
    /// allows entry, and refreshes the endless display either way.
    /// </summary>
    private void Btn_limited(InputUIOnClickEvent inputEvent)
    {
        if (PlayerModel.GetInstence().GetClearStage() < limitlv)
        {
            AlterManager.GetInstence().Alter("20关后解锁");
        }
        else
        {
            if (PlayerModel.GetInstence().CanEnterUnlimitStage())
            {
                ApplicationStatusManager.GetStatus<MainMenuStatus>().Level2StarGame(5001);
            }
            RefreshEndlessInfo();
        }
    }
    /// <summary>
    /// Handler for hero_property_change, also called directly from OnOpen. Each package button
    /// stays visible while GetPkgCanBuy reports its id can still be bought, and the new-prize
    /// marker shows at 25 or more dragon souls. btn_frist_charge is hidden on every call.
    /// </summary>
    private void Hero_Property_Change(params object[] args)
    {
        islimited = PlayerModel.GetInstence().GetItem(109) == 99999;
        SetActive("btn_frist_charge", false);
        SetActive("img_newprize", PlayerModel.GetInstence().GetDragonSoul() >= 25);
        SetActive("btn_new_guide", PlayerModel.GetInstence().GetPkgCanBuy("41"));
        SetActive("btn_limited_time", PlayerModel.GetInstence().GetPkgCanBuy("43"));
        SetActive("btn_vip", PlayerModel.GetInstence().GetPkgCanBuy("48"));
        SetActive("btn_limited_power", PlayerModel.GetInstence().GetPkgCanBuy("45"));
        SetActive("btn_super_gift", PlayerModel.GetInstence().GetPkgCanBuy("47"));
    }

    private void Btn_img_bg(InputUIOnClickEvent inputEvent)
    {
        Debug.Log($"{lastBgClickTime},{Time.time}");
        // Two taps within 0.2 s scroll back to the player's progress. The time is stored on every
        // tap, so a third quick tap counts as another double tap.
        if (Time.time - lastBgClickTime < 0.2f)
        {
            Set_ScrollTo();
        }
        lastBgClickTime = Time.time;
    }


    private void Btn_Sign(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenSignInWindow();
    }

    private void Btn_prize(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenDragonEggWindow();
    }

    private void Btn_little_dragon(InputUIOnClickEvent inputEvent)
    {
        // Hides the top and bottom bars while the dragon window is open. ShowTopAndBottom is
        // public so the bars can be restored from outside.
        HideTopAndBottom();
        UIManager.OpenUIWindow<DragonWindow>();
        ApplicationStatusManager.GetStatus<MainMenuStatus>().HideShopBarWindow();
        PlayerModel.GetInstence().SetSeeNewDragon();
        ShowDragonButton();
    }

    private void HideTopAndBottom()
    {
        GetGameObject("lay_top").SetActive(false);
        GetGameObject("lay_bottom").SetActive(false);
    }

    public void ShowTopAndBottom()
    {
        GetGameObject("lay_top").SetActive(true);
        GetGameObject("lay_bottom").SetActive(true);
    }

    //显示新的一关
    //参数args为当前关号 如果为-1则不处理 否则弹出下一关的关卡窗口
    private void Show_Next_Level(params object[] args)
    {
        // A Hallowmas level pending in BoxManager takes priority and opens that window instead.
        if (BoxManager.GetInstance().lvinfo != null && BoxManager.GetInstance().lvinfo.IsHallowmasLevel())
        {
            ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenHallowmasWindow();//进入万圣节
            return;
        }

        // args[0] must be a boxed int. Only its -1 value is checked; the level opened is always
        // the cleared stage + 1. For example, clear 7 opens level 8 through Btn_lv.
        int lv = (int)args[0];
        if (lv == -1)
        {
            return;
        }
        InputUIOnClickEvent inputEvent = new InputUIOnClickEvent();
        int currLv = PlayerModel.GetInstence().GetClearStage();
        int nextLv = currLv + 1;
        inputEvent.m_pram = nextLv.ToString();
        Btn_lv(inputEvent);
    }

    //点击关卡
    private void Btn_lv(InputUIOnClickEvent e)
    {
        // m_pram carries the level number as text. The highest enterable level is clear + 1,
        // capped to the map count: clear 5 gives 6, and clear 40 of 40 stays 40. Any higher level
        // is ignored. Setting view_curr_lv to -1 stops the next OnOpen from reopening this popup.
        int lv = int.Parse(e.m_pram);
        int clear = PlayerModel.GetInstence().GetClearStage();
        int max = LevelInfo.GetAllNormalMapNum();
        int maxOpenLv = clear + 1;
        maxOpenLv = maxOpenLv >= max ? max : maxOpenLv;
        //判断是否是可以进入的关卡
        if (lv > maxOpenLv)
        {
            return;
        }
        GameStatus.curr_lv = lv;
        GameStatus.view_curr_lv = -1;
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenLevelInformationWindow();
    }

    //滚动到指定关卡
    private void Set_ScrollTo(int lv = -1)
    {
        // Targets the level after lv (or after the clear stage), capped at the map count. Example
        // with clear 10 of 40: mlv = 11, row = ceil(11/8) = 2, y = 8 − (16 − 11) − 1 = 2, so the
        // offset uses slot 2 of page 2. Targets below 5 keep the default position.
        int mlv = lv == -1 ? PlayerModel.GetInstence().GetClearStage() : lv;
        mlv++;
        int max = LevelInfo.GetAllNormalMapNum();
        mlv = mlv > max ? max : mlv;
        int page = max / pagenum + 1;
        int row = (int)Mathf.Ceil(((float)mlv / (float)pagenum));
        int y = pagenum - (row * pagenum - mlv) - 1;
        y = y < 0 ? 0 : y;
        // The offset moves down row item heights, corrected by the slot's y relative to half an
        // item height. x is zeroed so only the vertical scroll changes.
        var v3 = Vector3.down * rsr.m_itemSize.y * row - Vector3.up * (all_item_pos[y].y - rsr.m_itemSize.y / 2);
        v3.x = 0;
        if (mlv >= 5)
        {
            rsr.SetPos(v3);
        }
    }

    //点击商店
    private void Btn_shop(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenShopingWindow();
    }


    private void Btn_setting(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenSettingWindow();
    }

    private void Btn_ad(InputUIOnClickEvent inputEvent)
    {
        // A reward ad plays only when the cooldown has elapsed and daily plays remain. The display
        // refresh below runs in both cases.
        if (PlayerModel.GetInstence().GetAdCd() <= 0 &&
            PlayerModel.hero.ADHealthPowerDayRem > 0)
        {
            ADMain.AddPlayAdTag();
            SDKManager.PlayAD(ADType.Reward, "tagAddDiamond");
        }
        else
        {
            Debug.LogError("---------cd： " + PlayerModel.GetInstence().GetAdCd() + " 次数 ：" + PlayerModel.hero.ADHealthPowerDayRem);
        }
        UpdateADDiamondCD();
    }

    /// <summary>
    /// Shows the remaining daily count and reseeds adCDTime, which Update then decrements each
    /// frame.
    /// </summary>
    public void UpdateADDiamondCD()
    {
        SetText("adNum", PlayerModel.hero.ADHealthPowerDayRem.ToString());

        adCDTime = PlayerModel.GetInstence().GetAdCd();
    }

    private void LoadAddDiamondAD()
    {
        SDKManager.LoadAD(ADType.Reward, "tagAddDiamond");
        SDKManager.LoadAD(ADType.Reward, "getADGift");
    }

    /// <summary>
    /// Called every frame from Update. The timer only runs while ADMain reports ads available; it
    /// then reloads both reward ad tags every 30 s.
    /// </summary>
    private void LoadDiamondAD()
    {
        if (ADMain.ADIsAvailable())
        {
            loadDiamondADTimer -= Time.deltaTime;
            if (loadDiamondADTimer < 0)
            {
                loadDiamondADTimer = c_loadDiamondADCD;
                LoadAddDiamondAD();
            }
        }
    }

    private void Btn_adGetLife(InputUIOnClickEvent inputEvent)
    {
        // The life ad plays only when the model's cooldown is exactly 0. The local countdown is
        // then reseeded either way.
        if (PlayerModel.GetInstence().GetexADGetLifeTime() == 0)
        {
            SDKManager.PlayAD(ADType.Reward, "tagGetLife");
        }
        InitAdGetLife();
    }

    public void InitAdGetLife()
    {
        // Shows the configured exADGetLifeCount value as "+N" and seeds the local cooldown from
        // PlayerModel.
        SetDataGenerate setDta = DataGenerateManager<SetDataGenerate>.GetData("exADGetLifeCount");
        int setnum = setDta.m_val;
        SetText("num_getLife", "+" + setnum);
        adCDTime_getLife = PlayerModel.GetInstence().GetexADGetLifeTime();
    }

    private void Update_ADGetLife()
    {
        var CD = GetGameObject("CD_getLife");
        var reday = GetGameObject("ready_adGetLife");
        var ad = GetGameObject(("ad_getLife"));

        // Below zero, the ready state shows and the ad icon follows ad availability. Otherwise the
        // remaining time is shown through ADMain.TimeToString.
        adCDTime_getLife -= Time.deltaTime;
        if (adCDTime_getLife < 0)
        {
            ad.SetActive(ADMain.ADIsAvailable());
            CD.SetActive(false);
            reday.SetActive(true);
            SetText("CDNum_getLife", "00:00");
            SetActive("CD_getLife", false);
        }
        else
        {
            ad.SetActive(true);
            CD.SetActive(true);
            reday.SetActive(false);
            SetText("CDNum_getLife", ADMain.TimeToString((int)adCDTime_getLife));
            SetActive("CD_getLife", true);
        }
    }

    private void ShowDragonButton(params object[] args)
    {
        // Both dragon buttons are hidden on every call; only the new-dragon marker depends on the
        // model.
        GetGameObject("btn_little_dragon").SetActive(false);
        GetGameObject("btn_prize").SetActive(false);
        GetGameObject("img_newDragon").SetActive(!PlayerModel.GetInstence().GetSeeNewDragon());
    }

    public void Update()
    {
        LoadDiamondAD();

        var CD = GetGameObject("CD");
        var reday = GetGameObject("adReward");
        var ad = GetGameObject(("ad"));

        adCDTime -= Time.deltaTime;

        // Background parallax using the maxPageBy2 factor from OnOpen.
        rectTran_bgImg.anchoredPosition3D = new Vector3(0, rsr.content.anchoredPosition3D.y * maxPageBy2, 0);

        if (adCDTime < 0)
        {
            ad.SetActive(ADMain.ADIsAvailable());
            CD.SetActive(false);
            reday.SetActive(true);
            SetText("CDNum", "00：00");
        }
        else
        {
            ad.SetActive(true);
            CD.SetActive(true);
            reday.SetActive(false);

            // Splits the remaining seconds for display: 125.7 becomes 125, giving M 2 and S 5,
            // shown as "02：05".
            int M = (int)adCDTime / 60;
            int S = (int)adCDTime % 60;

            SetText("CDNum", $"{M:00}：{S:00}");
        }

        Update_Endless();
        Update_ADGetLife();

        SetActive("img_Hallowmas", PlayerModel.GetInstence().GetNangua() > 0);
    }

    private void RefreshEndlessInfo()
    {
        // The button shows when endless mode is enabled in config and either the clear stage is
        // above limitlv or the test flag is on.
        SetActive("btn_limited", DataGenerateManager<SetDataGenerate>.GetData(c_endLessOpen).m_valBool &&
                                    (PlayerModel.GetInstence().GetClearStage() > limitlv || DataGenerateManager<SetDataGenerate>.GetData(c_endLessTest).m_valBool));

        // Time-type modes hide the count and seed endLessTime from the model. Count-type modes
        // show the count and zero the timer.
        if (GetGameObject("btn_limited").activeSelf)
        {
            //倒计时显示
            if (PlayerModel.GetInstence().GetUnlimitStageType() == PlayerModel.UnlimitType_TIME)
            {
                SetActive("txt_endLessNum", false);
                endLessTime = PlayerModel.GetInstence().GetUnlimitStageType_time();
            }
            else if (PlayerModel.GetInstence().GetUnlimitStageType() == PlayerModel.UnlimitType_COUNT)
            {
                SetActive("txt_endLessNum", true);
                endLessTime = 0;
            }
            //剩余次数
            SetText("txt_endLessNum", PlayerModel.GetInstence().unlimitStageType_max_play().ToString());
        }
    }

    private void Update_Endless()
    {
        // Does nothing below limitlv. While islimited is true, the timer is held at zero, so the
        // count view stays up.
        if (currlv < limitlv)
        {
            return;
        }

        if (islimited)
        {
            endLessTime = 0;
        }

        //刷新无限模式时间
        if (endLessTime > 0)
        {
            endLessTime -= Time.deltaTime;
        }

        if (endLessButtonFill == null)
        {
            endLessButtonFill = GetImage("img_endLessTime");
            go_endLessTime = GetGameObject("img_cd");
            go_endLessCount = GetGameObject("img_endLess");
        }
        // Once the time runs out it is clamped to 0 and the count view is shown. Otherwise the
        // time is shown and the button fills by the remaining fraction: 300 of 600 s gives 0.5.
        if (endLessTime <= 0)
        {
            endLessTime = 0;
            //没有无限模式时间显示次数
            go_endLessTime.SetActive(false);
            go_endLessCount.SetActive(true);
            SetActive("img_cd", false);
            endLessButtonFill.fillAmount = 0;

        }
        else
        {
            SetActive("img_cd", true);

            //有无限模式时间显示时间
            go_endLessTime.SetActive(true);
            if (PlayerModel.GetInstence().GetUnlimitStageType() == PlayerModel.UnlimitType_TIME)
            {
                go_endLessCount.SetActive(false);
            }

            SetText("txt_endlessTime", ADMain.TimeToString((int)endLessTime, false));
            endLessButtonFill.fillAmount = endLessTime / PlayerModel.GetInstence().GetUnlimitStageType_time_MAX();
        }

        //修改数字
        SetText("txt_endLessNum", PlayerModel.GetInstence().unlimitStageType_max_play().ToString());
    }

    public void UpdateSignNew()
    {
        SetActive("img_newSign", PlayerModel.GetInstence().GetCanSign());
    }

    private void UpdateAchievementredpoint(params object[] args)
    {
        SetActive("img_achievement", AchievementModel.HaveAchievement());
        SetActive("Effect_chengjiu", AchievementModel.HaveAchievement());
    }

    //确认签到是否打开
    //打开window后如果签到状态被改变了 调用此函数
    public void OpenSignWindow()
    {
        // Opens sign-in only while the model reports that signing is possible.
        if (PlayerModel.GetInstence().GetCanSign())
        {
            ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenSignInWindow();
        }

    }

    /// <summary>
    /// Static, so the first-charge popup opens at most once per run, and only while first_charge is
    /// still 0. Every later call falls through to the sign-in check.
    /// </summary>
    private static bool ischarge = false;
    public void OpenFirstChargeWindow()
    {
        if (PlayerModel.GetInstence().LoadInfo("first_charge") == 0 && ischarge == false)
        {
            ischarge = true;
            ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenFirstChargeWindow();
        }
        else
        {
            OpenSignWindow();
        }
    }
}
