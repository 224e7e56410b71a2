/// <summary>
/// 关卡中状态
/// </summary>
public class GameStatus : IApplicationStatus
{
    public enum GameEvents
    {
        event_4_nextlevel,          //跳过本关
        event_4_ADS_step,           //看广告加步数
        event_4_need_refreshTarget,
        event_4_DragonPower,
        event_4_step,
        event_4_level_time_change,
        event_4_need_break_cubes,
        event_4_start_change,       //星级改变
        event_4_score_change,
        event_4_use_item,
        event_4_gameend,            //关卡结束
        event_4_DragonSkillComplate,
        event_4_DragonSkillFaild,
    }

    /// <summary>
    /// Level to play. MainMenuStatus.StartGameLevel sets it before entering this status, and
    /// Try_agin reuses it unchanged.
    /// </summary>
    public static int curr_lv = 1;
    //回到地图时要打开的关卡信息 -1为不打开
    public static int view_curr_lv = -1;
    //正在使用的道具 -1为没有
    public static int use_item = -1;
    /// <summary>
    /// Set only once loading has finished, and cleared by GameEnd or on exit. OpenGamePause checks
    /// it before stopping the level timer.
    /// </summary>
    public static bool isGameing = false;

    //过关后回到地图的等待时间
    private const float c_winWait = 1f;
    //暂停时停止了限时关卡的计时
    private bool m_pauseTime = false;

    public override void OnEnterStatus()
    {
        // Paired with the RemoveEvent in OnExitStatus, so the end handler is registered only while
        // this status is active.
        GlobalEvent.AddEvent(GameEvents.event_4_gameend, GameEnd);
        LoadManager.GetInstance().ShowLoading(PlayerModel.GetInstence().GetFx4config(), () =>
        {
            // Runs after the loading screen finishes, so the game window and the dragon appear
            // only then.
            isGameing = true;
            UIManager.OpenUIWindow<GameUIWindow>();
            int dragon = PlayerModel.hero.active_dragon;
            // The active dragon is set up only if the player has it at level 1 or higher. Its
            // table row is looked up by the dragon id as text.
            if (PlayerModel.GetInstence().GetDragonLV(dragon) > 0)
            {
                DragonManager.InitDragon(DataGenerateManager<dragonGenerate>.GetData(dragon.ToString()).m_mold);
            }
        });
    }

    public override void OnExitStatus()
    {
        GlobalEvent.RemoveEvent(GameEvents.event_4_gameend, GameEnd);
        isGameing = false;
        m_pauseTime = false;
        // Pending timers are destroyed by name so that neither a level-limit tick nor the
        // one-second win wait fires after leaving, for example when the player restarts during the
        // win wait.
        Timer.DestroyTimer("game_limit_time");
        Timer.DestroyTimer("auto_unlock_check");
        Timer.DestroyTimer("game_win_wait");
        UIManager.CloseUIWindow<PauseWindow>();
        UIManager.CloseUIWindow<LostWindow>();
        UIManager.CloseUIWindow<ChooseChangeToWindow>();
        UIManager.CloseUIWindow<GameUIWindow>();
        UIManager.CloseUIWindow<ShowTextWindow>();
        DragonManager.Dispose();
    }

    /// <summary>
    /// 关卡结束：目标全部完成为过关，回到地图并打开下一关；否则打开失败窗口
    /// </summary>
    private void GameEnd(params object[] args)
    {
        isGameing = false;
        BoxManager.GetInstance().GameEnd();
        // Any remaining target means a loss: the lost window opens and the status does not change.
        // At zero the level is won.
        if (Game.GetInstence().ALL_TARGET_COUNT > 0)
        {
            UIManager.OpenUIWindow<LostWindow>();
            return;
        }
        // Endless levels return with -1, so no level info opens on the map. Other levels reopen
        // their own level number.
        view_curr_lv = BoxManager.GetInstance().lvinfo.IsEndlessLevel() ? -1 : curr_lv;
        // A single timer of c_winWait (one second) runs before the switch to the map.
        Timer.AddTimer(c_winWait, false, 1, "game_win_wait", (o) =>
        {
            ApplicationStatusManager.EnterStatus<MainMenuStatus>();
        });
    }

    /// <summary>
    /// 重玩本关
    /// </summary>
    public void Try_agin()
    {
        ApplicationStatusManager.EnterStatus<GameStatus>();
    }

    public void EnterMainMenuStatus()
    {
        view_curr_lv = -1;
        ApplicationStatusManager.EnterStatus<MainMenuStatus>();
    }

    public void OpenGamePause()
    {
        UIManager.OpenUIWindow<PauseWindow>();
        // Only time-limited levels still in play stop their timer. Move-limited levels need
        // nothing.
        m_pauseTime = isGameing && Game.GetInstence().Players_max_type == LIMIT.TIME;
        if (m_pauseTime)
        {
            Timer.DestroyTimer("game_limit_time");
        }
    }

    public void CloseGamePause()
    {
        UIManager.CloseUIWindow<PauseWindow>();
        if (m_pauseTime)
        {
            // Reached only when OpenGamePause destroyed game_limit_time.
            Game.GetInstence().Add_max_time(0);
        }
        m_pauseTime = false;
    }

    public void CloseChooseChangeToWindow()
    {
        UIManager.CloseUIWindow<ChooseChangeToWindow>();
    }
}
