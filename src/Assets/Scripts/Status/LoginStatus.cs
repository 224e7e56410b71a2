/*
 * First status: subscribes ad rewards, loads the player's stage and data, and applies the saved
 * music and sound volumes. It shows the healthy-game notice for
 * HealthyGameWindow.c_healthyGameTime and then swaps it for the login window. Both login paths end
 * in MainMenuStatus: Login after the SDK returns an account, Regist at once with a local guest id.
 */
using System;

/// <summary>
/// 登录状态（第一个状态）：加载玩家，健康游戏公告，登录窗口
/// </summary>
public class LoginStatus : IApplicationStatus
{
    public override void OnEnterStatus()
    {
        ADMain.Init();
        PlayerModel.GetInstence().InitStage();
        PlayerModel.GetInstence().InitData();
        PlayAudio.SetMusicValue(PlayerModel.GetInstence().GetMusicVolume());
        PlayAudio.SetSoundValue(PlayerModel.GetInstence().GetSoundVolume());

        UIManager.OpenUIWindow<HealthyGameWindow>();
        Timer.DelayCallBack(HealthyGameWindow.c_healthyGameTime, (o) =>
        {
            UIManager.CloseUIWindow<HealthyGameWindow>();
            UIManager.OpenUIWindow<LoginWindow>();
        });
    }

    public override void OnExitStatus()
    {
        UIManager.CloseUIWindow<LoginWindow>();
    }

    /// <summary>
    /// 账号登录
    /// </summary>
    public void Login()
    {
        SDKManager.Login((account) =>
        {
            PlayerModel.hero.account = account;
            PlayerModel.GetInstence().SetAccount(account);
            ApplicationStatusManager.EnterStatus<MainMenuStatus>();
        });
    }

    /// <summary>
    /// 游客登录
    /// </summary>
    public void Regist()
    {
        if (string.IsNullOrEmpty(PlayerModel.hero.mid))
        {
            // A guest keeps an existing mid. Only an empty one gets a new GUID in "N" form, which
            // is 32 hex digits without hyphens.
            PlayerModel.hero.mid = Guid.NewGuid().ToString("N");
        }
        PlayerModel.GetInstence().SetMID(PlayerModel.hero.mid);
        ApplicationStatusManager.EnterStatus<MainMenuStatus>();
    }
}
