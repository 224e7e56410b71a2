/*
 * Shows the Halloween stage map ten stages at a time, lets the player enter unlocked stages, and
 * lets them claim a one-time reward for each stage already passed. OnOpen wires the buttons and
 * the pumpkin and candy events, caches the reward table, and reads progress into maxLevel and the
 * starting page. UpdateLevelInfo then fills ten reused items through UpdateOneItem,
 * UpdateItemStatus and GetRewardData. Stage indices inside the window are zero-based and local;
 * adding c_minHallowmasLevelID plus one gives the absolute stage id. Claims are stored as player
 * info under c_giftData plus the one-based local stage number.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 万圣节窗口
/// </summary>
public class HallowmasWindow:UIWindowBase {
    
    #region 成员数据

    /// <summary>
    /// 关卡状态
    /// </summary>
    private enum ItemStatus {
        /// <summary>
        /// Passed means the one-based stage is below maxLevel, Now means it equals maxLevel, and
        /// NoOpen means it is above maxLevel; UpdateOneItem makes this comparison.
        /// </summary>
        Passed,
        Now,
        NoOpen
    }
    /// <summary>
    /// 万圣节奖励表
    /// </summary>
    private DataTable rewardDataTable;
    #endregion
    /// <summary>
    /// 所有万圣节关卡Item
    /// </summary>
    private List<UIBase> allHallowmasItems = new List<UIBase>( );
    /// <summary>
    /// 万圣节领取记录key
    /// </summary>
    private const string c_giftData = "Gift_";
    /// <summary>
    /// 万圣节关卡数量
    /// </summary>
    private int HallowmasLevelNum = -1;
    /// <summary>
    /// 当前达到的最高关数
    /// </summary>
    private int maxLevel = 1;
    /// <summary>
    /// 数字名称
    /// </summary>
    private string[] nums = new string[] { "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten" };
    /// <summary>
    /// 返回一个页数
    /// </summary>
    private int n_page = 0;

    public override void OnOpen () {
        AddOnClickListener("btn_close",new InputEventHandle<InputUIOnClickEvent>(Btn_Close));
        AddOnClickListener("btn_AD",new InputEventHandle<InputUIOnClickEvent>(Btn_AD));
        AddOnClickListener("btn_next",new InputEventHandle<InputUIOnClickEvent>(Btn_NextPage));
        AddOnClickListener("btn_last",new InputEventHandle<InputUIOnClickEvent>(Btn_LastPage));
        AddOnClickListener("btn_shop",new InputEventHandle<InputUIOnClickEvent>(Btn_Shopping));
        AddOnClickListener("btn_tree",new InputEventHandle<InputUIOnClickEvent>(Btn_Tree));
        // Both currency events go to PlayerInfo_Change, which refreshes the counters and progress
        // while keeping the page the player is viewing.
        GlobalEvent.AddEvent(PlayerModel.PlayerModelEvents.event_4_evil_nangua, PlayerInfo_Change);//当前已有的玩家信息
        GlobalEvent.AddEvent(PlayerModel.PlayerModelEvents.event_4_evil_tangguo, PlayerInfo_Change);
        // Order matters here: GetRewardData needs the table, and UpdatePlayerInfo sets maxLevel
        // and N_page, which UpdateLevelInfo reads when it builds the items.
        UpdateRewardData();//奖励表
        UpdatePlayerInfo( );//获取玩家已有信息
        UpdateLevelInfo();//初始化当前10个
        
    }
    public override void OnClose () {
        GlobalEvent.RemoveEvent(PlayerModel.PlayerModelEvents.event_4_evil_nangua, PlayerInfo_Change);
        GlobalEvent.RemoveEvent(PlayerModel.PlayerModelEvents.event_4_evil_tangguo, PlayerInfo_Change);
        // Destroying the items empties the list, so the next OnOpen creates fresh items instead of
        // reusing destroyed ones.
        ClearAllHallowmasLevel();//清楚所有的关卡对象
    }
    public override void OnRefresh () {
    }

    /// <summary>
    /// 窗口打开
    /// </summary>
    /// <param name="l_animComplete"></param>
    /// <param name="l_callBack"></param>
    /// <param name="objs"></param>
    /// <returns></returns>
    public override IEnumerator EnterAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, params object[] objs) {
        // Fades the whole window from alpha 0 to 1 over 0.5 seconds. The base EnterAnim, and with
        // it the framework's completion callbacks, starts only in the fade's completion callback.
        AnimSystem.UguiAlpha(gameObject, 0,1,0.5f,0, InterpType.Default, true, false, RepeatType.Once, -1, (obj) => { StartCoroutine(base.EnterAnim(l_animComplete,l_callBack,objs)); });
        // The coroutine itself ends after one frame; the rest of the opening is driven by the fade
        // callback.
        yield return new WaitForEndOfFrame();
    }
    /// <summary>
    /// 窗口关闭
    /// </summary>
    /// <param name="l_animComplete"></param>
    /// <param name="l_callBack"></param>
    /// <param name="objs"></param>
    /// <returns></returns>
    public override IEnumerator ExitAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, params object[] objs) {

        // A null start alpha fades from the current value down to 0, and the base ExitAnim runs
        // only once the fade is done.
        AnimSystem.UguiAlpha(gameObject, null, 0, 0.5f, 0, InterpType.Default, true, false, RepeatType.Once, -1, (obj) => { StartCoroutine(base.ExitAnim(l_animComplete,l_callBack,objs)); });
        yield return new WaitForEndOfFrame();
    }


    #region OnClick
    /// <summary>
    ///  窗口关闭
    /// </summary>
    private void Btn_Close(InputUIOnClickEvent inputEvent) {
        ApplicationStatusManager.GetStatus<MainMenuStatus>().CloseHallowmasWindow();
    }
    /// <summary>
    /// 广告
    /// </summary>
    private void Btn_AD(InputUIOnClickEvent inputEvent) {
        SDKManager.PlayAD(ADType.Reward, "tagHallowmas");
    }
    private void Btn_NextPage(InputUIOnClickEvent inputEvent) {
        // The N_page setter clamps the value, so pressing next on the last page leaves the page
        // unchanged; the list is still redrawn.
        N_page++;
        UpdateLevelInfo();
    }
    private void Btn_LastPage(InputUIOnClickEvent inputEvent) {
        N_page--;
        UpdateLevelInfo() ;
    }
    /// <summary>
    /// 商店按钮
    /// </summary>
    private void Btn_Shopping(InputUIOnClickEvent inputEvent) {
        // The shop reads this static tab selection when it opens, so it must be set before
        // OpenShopingWindow.
        ShoppingWindow.btn_idx = ShoppingWindow.Shopping.langua;
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenShopingWindow();
    }
    /// <summary>
    /// 感恩树
    /// </summary>
    private void Btn_Tree(InputUIOnClickEvent inputEvent) {
        PlayAudio.PlayFX("ghost", 0, 1);
    }
    #endregion

    /// <summary>
    /// 更新玩家信息（框架文本）
    /// </summary>
    private void UpdatePlayerInfo() {
        SetText("txt_pumpkin", PlayerModel.GetInstence().GetNangua().ToString());
        SetText("txt_candy", PlayerModel.GetInstence().GetCandy().ToString());
        // This is progress relative to the first Halloween stage. For example, a stored stage
        // level of c_minHallowmasLevelID + 15 gives maxLevel 15, so local stage 15 (index 14) is
        // the current one.
        maxLevel = PlayerModel.GetInstence().GetPumpkinStageLv() - LevelInfo.c_minHallowmasLevelID;
        // Integer division picks the page that holds the current stage: maxLevel 15 gives 14/10 =
        // 1, which shows stages 11–20, and maxLevel 10 gives page 0. Going through N_page also
        // clamps the value and sets the arrow buttons.
        N_page = (maxLevel-1)/10;//计算页数
    }
    /// <summary>
    /// 更新表格数据
    /// </summary>
    private void UpdateRewardData() {
        // The table is fetched once and reused. GetRewardData calls this method again before
        // reading, so the table is loaded by then.
        if (null == rewardDataTable)
            rewardDataTable = DataManager.GetData("reward");
    }
    /// <summary>
    /// 获取当前页
    /// </summary>
    public int N_page {
        get {return n_page; }
        set {
            // The count is loaded lazily because UpdatePlayerInfo can run this setter before
            // UpdateLevelInfo has fetched it.
            if (HallowmasLevelNum == -1) {
                HallowmasLevelNum = LevelInfo.GetAllHallowmasMapNum();
            }
            // The lower bound is applied first and the upper bound second, so a single page hides
            // both arrows and leaves the page at 0.
            if(value <= 0) {
                value = 0;
                GetGameObject("btn_last").SetActive(false);
            }
            else {
                GetGameObject("btn_last").SetActive(true);
            }
            // The last page index is (count − 1) / 10: 25 stages give pages 0–2, and 20 stages
            // give pages 0–1.
            if(value >= (HallowmasLevelNum - 1)/10) {
                value = (HallowmasLevelNum - 1)/10;
                GetGameObject("btn_next").SetActive(false);
            }
            else {

                GetGameObject("btn_next").SetActive(true);
            }
            n_page = value;
        }
    }

    /// <summary>
    /// 更新关卡信息
    /// </summary>
    private void UpdateLevelInfo () {
        if (HallowmasLevelNum == -1) {
            HallowmasLevelNum = LevelInfo.GetAllHallowmasMapNum();
        }
        //生成10个关卡Item
        for (int i = 0; i < 10;i++) {
            // Items are created on first need and then kept in the list, so later redraws and
            // paging only rebind the existing ones.
            if(allHallowmasItems.Count < i+1||allHallowmasItems[i] == null) {
                var item = CreateItem("HallowmasLevelItem", "HallowmasLevelItem_"+(i+1));
                allHallowmasItems.Add(item);
            }
            allHallowmasItems[i].transform.localPosition = Vector3.zero;    
            // The global local index is slot plus page times ten. For example, page 1, slot 3 is
            // local stage 13, displayed as 14.
            UpdateOneItem(allHallowmasItems[i], i + N_page*10,i);
            // Slots past the last stage are still updated but hidden. With 25 stages, page 2 shows
            // only slots 0–4.
            if(i + N_page*10 < HallowmasLevelNum) {
                allHallowmasItems[i].gameObject.SetActive(true);
            }
            else {
                allHallowmasItems[i].gameObject.SetActive(false);
            }
        } 
    }

   /// <summary>
   /// 更新单个关卡
   /// </summary>
   /// <param name="item"></param>
   /// <param name="localLevel">当前关卡数（0开始）</param>
    private void UpdateOneItem(UIBase item, int localLevel,int index) {
        //更新前面的状态，关卡号
        item.RemoveAllListener();
        // Old listeners are cleared first so a reused item does not keep handlers from a previous
        // page. The zero-based local stage travels as the click parameter string.
        item.AddOnClickListener("btn_levelEnter", new InputEventHandle<InputUIOnClickEvent>(Btn_EnterLevel), localLevel.ToString());
        item.AddOnClickListener("img_gift", new InputEventHandle<InputUIOnClickEvent>(Btn_GetGift), localLevel.ToString());
        item.SetText("txt_levelNum", "万：" + (localLevel + 1));
        // A short 0.1-second fade brings the item to full alpha on every redraw.
        AnimSystem.UguiAlpha(item.gameObject, null, 1, 0.1f, 0, InterpType.Default, true, false, RepeatType.Once, -1, null);
        //更新按钮状态
        if(localLevel+1 == maxLevel) {
            // The comparison uses one-based numbers. With maxLevel 3, local index 2 is Now,
            // indices 0 and 1 are Passed, and 3 and above are NoOpen.
            UpdateItemStatus(item,ItemStatus.Now,index+1);
        }
        else if(localLevel + 1 > maxLevel) {
            UpdateItemStatus(item, ItemStatus.NoOpen,index + 1);
        }
        else {
            UpdateItemStatus(item, ItemStatus.Passed, index + 1);
        }
        //更新关卡礼物
        GetRewardData(localLevel, item);
    }
    /// <summary>
    /// 更新物件Icon
    /// </summary>
    /// <param name="item"></param>
    private void UpdateItemStatus(UIBase item,ItemStatus status,int index) {
        // The enter button is hidden up front and shown again only for Passed and Now, so locked
        // stages cannot be entered.
        item.GetGameObject("btn_levelEnter").SetActive(false);
        // Unity's integer Random.Range excludes the upper bound, so a number from 1 to 4 is picked
        // anew on each redraw and stage icons can change when paging.
        var icon_No= Random.Range(1, 5);
        switch (status) {
            case ItemStatus.Passed:
                item.GetGameObject("img_status_passed").SetActive(true);
                item.GetGameObject("img_status_now").SetActive(false);
                item.GetGameObject("img_status_close").SetActive(false);
                UGUITool.set_icon(item.GetImage("img_status_passed"), "UI_guanka0"+icon_No);
                item.GetGameObject("btn_levelEnter").SetActive(true);
                break;
            case ItemStatus.Now:
                item.GetGameObject("img_status_passed").SetActive(false);
                item.GetGameObject("img_status_now").SetActive(true);
                item.GetGameObject("img_status_close").SetActive(false);
                UGUITool.set_icon(item.GetImage("img_status_now"), "UI_guanka0"+icon_No+"_0");
                item.GetGameObject("btn_levelEnter").SetActive(true);
                break;
            case ItemStatus.NoOpen:
                item.GetGameObject("img_status_passed").SetActive(false);
                item.GetGameObject("img_status_now").SetActive(false);
                item.GetGameObject("img_status_close").SetActive(true);
                UGUITool.set_icon(item.GetImage("img_status_close"), "UI_mubei_01");
                break;
        }
    }
    /// <summary>
    /// 奖励
    /// </summary>
    /// <param name="localLevel"></param>
    private void GetRewardData(int localLevel, UIBase item) {
        // The reward table is keyed by the absolute stage id as a string. For example, local index
        // 4 becomes c_minHallowmasLevelID + 5.
        var level = (localLevel + LevelInfo.c_minHallowmasLevelID + 1).ToString();
        UpdateRewardData();
        //表格里存在此关卡奖励
        if (rewardDataTable.ContainsKey(level)) {
            item.GetGameObject("img_gift").SetActive(true);
            // Scale is reset each time because a claimed gift on a reused item was shrunk to zero.
            item.GetGameObject("img_gift").transform.localScale = Vector3.one;
            // Gifts alternate facing: odd local indices keep normal scale and even ones are
            // mirrored horizontally.
            if(localLevel%2 == 1) {
                item.GetGameObject("img_gift").transform.localScale = new Vector3(1, 1, 1);
            }
            else {
                item.GetGameObject("img_gift").transform.localScale = new Vector3(-1, 1, 1);
            }
            rewardGenerate rewardData = DataGenerateManager<rewardGenerate>.GetData(level);
            //已达到的关数
            if (localLevel + 1 < maxLevel) {
                //可领取
                if (PlayerModel.GetInstence().LoadInfo(c_giftData + (localLevel+1).ToString()) == 0) {
                    // A claim value of 0 means not yet claimed, so a passed stage with an open
                    // reward gets its animation turned on.
                    item.GetGameObject("img_gift").GetComponent<Animator>().enabled = true;
                }
                //已领取
                else {
                    // A claimed gift is hidden by zero scale while its object stays active.
                    item.GetGameObject("img_gift").transform.localScale = Vector3.zero;
                }
            }
            else {
                // Gifts on the current and locked stages stay still, and Btn_GetGift refuses
                // claims for them too.
                item.GetGameObject("img_gift").GetComponent<Animator>().enabled = false;
            }
        }
        //没有则不显示图片
        else {
            item.GetGameObject("img_gift").SetActive(false);
        }
    }
    /// <summary>
    /// 进入万圣节关卡
    /// </summary>
    private void Btn_EnterLevel(InputUIOnClickEvent inputEvent) {
        // The parameter is the zero-based local index. For example, "4" starts stage
        // c_minHallowmasLevelID + 5, the same mapping as the reward key.
        int level = int.Parse(inputEvent.m_pram) + 1 + LevelInfo.c_minHallowmasLevelID;
        Debug.Log("进入万圣节关卡"+level);
        ApplicationStatusManager.GetStatus<MainMenuStatus>().Level2StarGame4Halloween(level);
    }
    /// <summary>
    /// 领取关卡礼物
    /// </summary>
    /// <param name="inputEvent"></param>
    private void Btn_GetGift(InputUIOnClickEvent inputEvent) {
        // Level is the one-based local number used in the claim key and the maxLevel check; level
        // is the absolute id used for the reward row.
        int Level = int.Parse(inputEvent.m_pram) + 1;
        int level = Level + LevelInfo.c_minHallowmasLevelID;
        Debug.Log(level - LevelInfo.c_minHallowmasLevelID + "----" + maxLevel);
        // Only unclaimed, strictly passed stages pay out. The current stage, where Level equals
        // maxLevel, is excluded.
        if(PlayerModel.GetInstence().LoadInfo(c_giftData + Level) == 0 && Level < maxLevel) {
            Debug.Log("领取关卡礼物"+level);
            // The claim flag is written before the items are granted, so a second tap finds it set
            // to 1.
            PlayerModel.GetInstence().SaveInfo(c_giftData + Level, 1);
            rewardGenerate rewardData = DataGenerateManager<rewardGenerate>.GetData(level.ToString());
            PlayerModel.GetInstence().SetItem(rewardData.m_item1,rewardData.m_num1);
            AlterManager.GetInstence().PopGoodsNobg(rewardData.m_item1.ToString(), rewardData.m_num1);
            PlayerModel.GetInstence().SetItem(rewardData.m_item2, rewardData.m_num2);
            // Both items are granted at once. Only the second popup is delayed by 3 seconds so the
            // two popups do not show together.
            Timer.DelayCallBack(3.0f,(object[] o)=> {
                AlterManager.GetInstence().PopGoodsNobg(rewardData.m_item2.ToString(), rewardData.m_num2);
            });
            // The redraw makes GetRewardData shrink the now-claimed gift to zero.
            UpdateLevelInfo();
        }
    }
    /// <summary>
    /// 清除所有关卡对象
    /// </summary>
    private void ClearAllHallowmasLevel() {
        for (int i = 0; i < allHallowmasItems.Count; i++) {
            DestroyItem(allHallowmasItems[i]);
        }
        allHallowmasItems.Clear();
    }
    /// <summary>
    /// 玩家信息变更回调
    /// </summary>
    private void PlayerInfo_Change(params object[] args) {
        // UpdatePlayerInfo moves the page back to the progress page, so the current page is saved
        // and then restored.
        int page = N_page;
        UpdatePlayerInfo();
        N_page = page;
    }

    private void Update() {
        // Availability is polled every frame, so the AD button appears and disappears as ads
        // become ready or not.
        bool isAD = ADMain.ADIsAvailable();
        GetGameObject("btn_AD").SetActive(isAD);
    }
}
