/// <summary>
/// 主菜单（关卡地图）状态
/// </summary>
public class MainMenuStatus : IApplicationStatus
{
    public static int select_level = -1;

    public override void OnEnterStatus()
    {
        UIManager.OpenUIWindow<LevelWindow>();
        UIManager.OpenUIWindow<ShopBarWindow>();
        // The first-charge offer opens on map entry only when CanShowPop allows it.
        if (PlayerModel.GetInstence().CanShowPop())
        {
            UIManager.GetUI<LevelWindow>().OpenFirstChargeWindow();
        }
    }

    public override void OnExitStatus()
    {
        UIManager.CloseUIWindow<LevelInformationWindow>();
        UIManager.CloseUIWindow<HallowmasWindow>();
        UIManager.CloseUIWindow<FirstChargeWindow>();
        UIManager.CloseUIWindow<SignInWindow>();
        UIManager.CloseUIWindow<ShopBarWindow>();
        UIManager.CloseUIWindow<LevelWindow>();
    }

    #region 开始关卡
    /// <summary>
    /// 进入GameStatus.curr_lv关卡
    /// </summary>
    public void StartGame()
    {
        ApplicationStatusManager.EnterStatus<GameStatus>();
    }

    public void StartGameLevel(int lv)
    {
        // GameStatus reads curr_lv while loading, so it has to be set before the status switch.
        GameStatus.curr_lv = lv;
        StartGame();
    }

    /// <summary>
    /// 从其他界面直接进入关卡（普通关卡需要体力）
    /// </summary>
    public void Level2StarGame(int lv)
    {
        // Levels below LevelInfo.c_minEndlessLevelID need health power above zero, and endless
        // levels skip the check. With 0 power on a normal level, only the alert shows and no level
        // starts.
        if (lv < LevelInfo.c_minEndlessLevelID && PlayerModel.GetInstence().GetHealthPower() <= 0)
        {
            // Read in the order of AlterWindow.SetContent's parameters, this shows two buy options
            // for shop ids 8 and 9, with a cancel button. The chosen id is bought, and only
            // BuyItem's failure callback opens the shop.
            AlterManager.GetInstence().Alter("体力不足!", null, 0, null, null, (int id) =>
            {
                PlayerModel.GetInstence().BuyItem(id.ToString(), null, (string str) => { OpenShopingWindow(); });
            }, 0, 0, 8, 9, false, "确定", "取消");
            return;
        }
        StartGameLevel(lv);
    }

    /// <summary>
    /// 进入万圣节关卡（需要南瓜）
    /// </summary>
    public void Level2StarGame4Halloween(int lv)
    {
        // Halloween levels check pumpkins instead of health power, and start with at least one.
        if (PlayerModel.GetInstence().GetNangua() <= 0)
        {
            AlterManager.GetInstence().Alter("南瓜不足!", null, 0, () =>
            {
                // The shop reads this static tab when it opens and resets it to props when it
                // closes, so it must be set before OpenShopingWindow.
                ShoppingWindow.btn_idx = ShoppingWindow.Shopping.langua;
                OpenShopingWindow();
            }, () => { });
            return;
        }
        StartGameLevel(lv);
    }
    #endregion

    #region 窗口
    public void OpenLevelInformationWindow()
    {
        UIManager.OpenUIWindow<LevelInformationWindow>();
    }

    public void CloseLevelInformationWindow()
    {
        UIManager.CloseUIWindow<LevelInformationWindow>();
    }

    public void OpenShopingWindow()
    {
        UIManager.OpenUIWindow<ShoppingWindow>();
    }

    public void OpenSettingWindow()
    {
        UIManager.OpenUIWindow<SettingWindow>();
    }

    public void CloseSettingWindow()
    {
        UIManager.CloseUIWindow<SettingWindow>();
    }

    public void OpenHallowmasWindow()
    {
        UIManager.OpenUIWindow<HallowmasWindow>();
    }

    public void CloseHallowmasWindow()
    {
        UIManager.CloseUIWindow<HallowmasWindow>();
    }

    public void OpenFirstChargeWindow()
    {
        UIManager.OpenUIWindow<FirstChargeWindow>();
    }

    public void CloseFirstChargeWindow()
    {
        UIManager.CloseUIWindow<FirstChargeWindow>();
    }

    public void OpenAchievementWindow()
    {
        UIManager.OpenUIWindow<AchievementWindow>();
    }

    public void OpenSignInWindow()
    {
        UIManager.OpenUIWindow<SignInWindow>();
    }

    public void OpenDragonEggWindow()
    {
        UIManager.OpenUIWindow<DragonEggWindow>();
    }

    public void CloseDragonEggWindow()
    {
        UIManager.CloseUIWindow<DragonEggWindow>();
    }

    public void HideShopBarWindow()
    {
        UIManager.CloseUIWindow<ShopBarWindow>();
    }

    public void ShowShopBarWindow()
    {
        UIManager.OpenUIWindow<ShopBarWindow>();
    }

    public void CloseLimitedTimeWindow()
    {
        UIManager.CloseUIWindow<LimitedTimeWindow>();
    }
    #endregion

    /// <summary>
    /// 现金购买：确认后支付，结果交给PlayerModel.PayBack
    /// </summary>
    /// <param name="e">m_pram 为商店id</param>
    public void Buy(InputUIOnClickEvent e, string confirmText, string alreadyOwnedText)
    {
        string shopid = e.m_pram;
        // A package that GetPkgCanBuy rejects only gets the already-owned alert, and no payment
        // starts.
        if (!PlayerModel.GetInstence().GetPkgCanBuy(shopid))
        {
            AlterManager.GetInstence().Alter(alreadyOwnedText);
            return;
        }
        AlterManager.GetInstence().Alter(confirmText, null, 0, () =>
        {
            // Payment starts only from the confirm action, and AndroidPay hands its result to
            // PlayerModel.PayBack.
            AndroidPay.Instance.Pay(shopid, PlayerModel.GetInstence().PayBack);
        }, () => { });
    }
}
