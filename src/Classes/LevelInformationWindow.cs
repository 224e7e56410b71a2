/*
 * Shows one normal level before play: its number, earned stars, up to three break targets and up
 * to six owned props, with shortcuts into the shop. Btn_Start checks stamina, plays the start
 * animation and, a second later, either offers an ad gift box or starts the game. All three routes
 * into StartGame check and set gotogame, so each opening starts the game once. OnClose resets that
 * flag, the selected level and the subscriptions.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelInformationWindow : UIWindowBase {
    /// <summary>
    /// A value of -1 means no level is bound; OnClose sets it back to -1.
    /// </summary>
    public int currlv = -1;
    /// <summary>
    /// This flag makes repeated OnOpen calls do nothing until OnClose, and Btn_close acts only
    /// while it is set.
    /// </summary>
    bool isOpen = false;
    bool gotogame = false;
    /// <summary>
    /// This flag blocks repeated taps on the ad gift until its background fade completes.
    /// </summary>
    bool adPlayer = false;
    private Animator anim_boxUp;
    public override void OnClose() {
        gotogame = false;
        // Clearing the selection lets the level list accept the same level again, because
        // LevelReuseItem.Btn_lv ignores a click on the level equal to select_level.
        MainMenuStatus.select_level = -1;
        GlobalEvent.RemoveEvent(PlayerModel.PlayerModelEvents.hero_property_change, Set_Use_Item);
        RemoveAllListener();
        CleanItem();
        currlv = -1;
        isOpen = false;
    }

    public override void OnOpen() {
        if (isOpen) return;
        isOpen = true;
        // 音效
        PlayAudio.PlayFX("pop");
        currlv = GameStatus.view_curr_lv;

        #region 事件
        GlobalEvent.AddEvent(PlayerModel.PlayerModelEvents.hero_property_change, Set_Use_Item);
        AddOnClickListener("btn_close", new InputEventHandle<InputUIOnClickEvent>(Btn_close));
        AddOnClickListener("btn_start", new InputEventHandle<InputUIOnClickEvent>(Btn_Start));
        AddOnClickListener("btn_AD_Get", new InputEventHandle<InputUIOnClickEvent>(Btn_GetADGift));
        AddOnClickListener("btn_AD_Close", new InputEventHandle<InputUIOnClickEvent>(Btn_CloseADGift));
        anim_boxUp = GetGameObject("img_AD_BoxUp").GetComponent<Animator>();
        #endregion

        // A view_curr_lv of -1 means show GameStatus.curr_lv. LevelReuseItem.Btn_lv sets curr_lv
        // and sets view_curr_lv to -1 before opening this window.
        if(currlv == -1) {
            currlv = GameStatus.curr_lv;
        }
        else {
            currlv = GameStatus.view_curr_lv;
        }
        SetText("txt_lv", "关卡 " + currlv.ToString());
        Need_break_cubes();
        Set_Start();

        #region 使用道具
        int index = 0;
        Dictionary<int, int> items = PlayerModel.GetInstence().GetAllItem(3);
        foreach (KeyValuePair<int, int> item in items) {
            // Breaking once index is above 5 caps the list at slots 0–5. It walks the same
            // dictionary as Set_Use_Item, so button slots line up with the item slots.
            if (index > 5) {
                break;
            }
            // The item id is the click parameter that Use_Item parses.
            AddOnClickListener("own_btn_add_" + index, new InputEventHandle<InputUIOnClickEvent>(Use_Item), item.Key.ToString());
            index++;
        }
        #endregion

        // The method is also subscribed to hero_property_change, so the slots refresh after a
        // purchase in the shop.
        Set_Use_Item();

        adPlayer = false;
        GetGameObject("Effect_hezi").SetActive(false);

        // 确保宝箱在下方
        GetGameObject("ADGift").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, BoxManager.GetScreenWH().y - 100, 0);
        GetComponent<Animator>().Play("LevelInfoWindowOpen",0,0);
    }

    private void PlayCloseAni() {
        GetComponent<Animator>().Play("LevelInfoWindowClose", 0, 0);
    }

    private void PlayStartAni() {
        GetComponent<Animator>().Play("LevelInfoWindowStart", 0, 0);
    }

    #region 更新道具
    /// <summary>
    /// 更新道具数量
    /// </summary>
    private void Set_Use_Item(params object[] args) {

        // 获取道具
        Dictionary<int, int> items = PlayerModel.GetInstence().GetAllItem(3);

        // 隐藏全部道具
        int index = 0;
        for (index = 0; index < 6; index++) {
            SetActive("own_item_" + index, false);
        }
        // 判断全部道具，显示必要属性
        index = 0;
        foreach (KeyValuePair<int, int> item in items) {
            if (index > 5) {
                break;
            }
            SetActive("own_item_" + index, true);
            // An owned prop shows its count, and a prop with zero shows the add button, so only
            // empty slots lead to the shop.
            SetActive("own_txt_num_" + index, item.Value > 0);
            SetActive("own_btn_add_" + index, item.Value < 1);

            SingleData data = PlayerModel.GetInstence().GetItemData().GetLineFromKey(item.Key.ToString());
            SetText("own_txt_num_" + index, item.Value.ToString());
            UGUITool.set_icon(GetImage("own_img_icon_" + index), data.GetString("icon"));
            index++;
        }
    }
    /// <summary>
    /// 打开商店，定位道具
    /// </summary>
    /// <param name="e"></param>
    private void Use_Item(InputUIOnClickEvent e) {
        int itemId = int.Parse(e.m_pram);
        ShoppingWindow.btn_idx = ShoppingWindow.Shopping.props;
        // If no shop entry maps to the item, the shop opens on the props tab without a preselected
        // entry.
        SingleData data = PlayerModel.GetInstence().GetShopIdUseItemId(itemId);
        if (data != null) {
            ShoppingWindow.set_shop_id = data.GetInt("id");
        }
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenShopingWindow();
    }
    #endregion

    #region 开始关卡
    /// <summary>
    /// 更新星级
    /// </summary>
    private void Set_Start() {
        int index = 0;
        int stars = PlayerModel.GetInstence().GetStart(currlv);

        // 隐藏全部
        for (index = 0; index < 3; index++) {
            SetActive("start_on_" + index, false);
        }
        // 显示获得的
        for (index = 1; index < 4; index++) {
            // For example, 2 stars light slots 0 and 1. A count above 3 still lights at most three
            // slots.
            if (index > stars) {
                break;
            }
            SetActive("start_on_" + (index - 1), true);
        }
    }

    /// <summary>
    /// 需要打碎的东西
    /// </summary>
    private void Need_break_cubes() {
        Dictionary<int, int> targets = PlayerModel.GetInstence().GetTarget(currlv);

        // 隐藏全部
        int index = 0;
        for (index = 0; index < 3; index++) {
            SetActive("tg_item_" + index, false);
        }

        // 加载可用
        index = 0;
        foreach (KeyValuePair<int, int> item in targets) {
            // Only the first three targets get slots; the rest are not shown.
            if (index > 2) {
                break;
            }
            SetActive("tg_item_" + index, true);
            SingleData data = PlayerModel.GetInstence().GetLegenData().GetLineFromKey(item.Key.ToString());
            SetText("tg_txt_num_" + index, item.Value.ToString());
            UGUITool.set_icon(GetImage("tg_img_icon_" + index), data.GetString("icon"));
            int id = data.GetInt("ID");
            // A face overlay is shown only for targets that BoxManager reports as having one,
            // using face sprite 0.
            if (BoxManager.GetInstance().GetFace(id)) {
                // 显示表情贴图
                SetActive("tg_img_icon_" + index + "_face", true);
                UGUITool.set_icon(GetImage("tg_img_icon_" + index + "_face"), BoxManager.GetInstance().GetFaceStr(id, 0));
            }
            else {
                SetActive("tg_img_icon_" + index + "_face", false);
            }
            index++;
        }
    }
    #endregion

    #region 按钮方法
    /// <summary>
    /// 点击开始
    /// </summary>
    private void Btn_Start(InputUIOnClickEvent inputEvent) {
        // With no stamina an alert appears instead. Its callback buys the item whose id it
        // receives, and the purchase callback opens the shop.
        if(PlayerModel.GetInstence().GetHealthPower() <= 0) {
            AlterManager.GetInstence().Alter("体力不足!", null, 0, null, null, (int id) => {
                PlayerModel.GetInstence().BuyItem(id.ToString(), null, (string str)=> {
                    ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenShopingWindow();
                });
            }, 0, 0, 8, 9, false, "确定", "取消");
        }
        else {
            PlayStartAni();
            GetGameObject("Effect_anniu_pao").GetComponentInChildren<Animator>().Play("anniu_pao");
            // The 1-second delay lets the start animation play before the level is committed and
            // the gift step runs.
            Timer.DelayCallBack(1, (object[] o)=> {
                GameStatus.curr_lv = currlv;
                anim_boxUp.Play("AninmClip_hezi");
                ShowADGift();
            });
        }
    }
    /// <summary>
    /// 点击关闭
    /// </summary>
    private void Btn_close(InputUIOnClickEvent inputEvent) {
        if (isOpen) {
            ApplicationStatusManager.GetStatus<MainMenuStatus>().CloseLevelInformationWindow();
        }
    }
    #endregion
    private void ShowADGift() {
        // Range(0, 1000) yields 0–999, so the test below 500 gives an even chance of offering the
        // gift whenever an ad is ready.
        if (ADMain.ADIsAvailable() && UnityEngine.Random.Range(0,1000)<500) {
            anim_boxUp.Play("AninmClip_hezi");
            AnimSystem.UguiMove(GetGameObject("ADGift"), null, new Vector3(0, 0, 0), 0.3f);
        }
        else {
            // This flag ensures StartGame runs only once even if several routes reach it.
            if (gotogame) {
                return;
            }
            gotogame = true;
            ApplicationStatusManager.GetStatus<MainMenuStatus>().StartGame();
        }
    }
    private void Btn_GetADGift(InputUIOnClickEvent inputEven) {
        if (adPlayer) return;
        adPlayer = true;
        // The sequence is: fly-away animation, then after 1 second the panel slides out and the
        // background fades. When the fade ends the flag is unlocked and the rewarded ad plays.
        anim_boxUp.Play("AninmClip_hezifeizou");
        GetGameObject("Effect_hezi").SetActive(true);
        Timer.DelayCallBack(1, (object[] o) => {
            AnimSystem.UguiMove(GetGameObject("ADGift"), null, new Vector3(-BoxManager.GetScreenWH().y, 0, 0), 0.2f);
            AnimSystem.UguiAlpha(GetGameObject("BG"), null, 0, 0.2f, 0, InterpType.Default, true, false, RepeatType.Once, -1, (o2) => {
                adPlayer = false;
                ADMain.AddPlayAdTag();
                SDKManager.PlayAD(ADType.Reward, "getADGift");
                // Two seconds after the ad starts, the game is started only if GameStatus has not
                // already become the current status.
                Timer.DelayCallBack(2, (o3) => {
                    // 尚未进入战斗时开始游戏
                    if (ApplicationStatusManager.s_currentAppStatus != ApplicationStatusManager.GetStatus<GameStatus>()) {
                        if (gotogame) {
                            return;
                        }
                        gotogame = true;
                        ApplicationStatusManager.GetStatus<MainMenuStatus>().StartGame();
                    }
                });
            });
        });
    }
    private void Btn_CloseADGift(InputUIOnClickEvent inputEven) {
        // The game starts in the slide's completion callback, once the panel is out of view.
        AnimSystem.UguiMove(GetGameObject("ADGift"), null, new Vector3(-BoxManager.GetScreenWH().y, 0, 0), 0.2f,0,InterpType.Default,false,RepeatType.Once,-1,(o)=> {
            if (gotogame) {
                return;
            }
            gotogame = true;
            ApplicationStatusManager.GetStatus<MainMenuStatus>().StartGame();
        });
    }
}
