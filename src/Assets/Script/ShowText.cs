/*
 * Queues and plays score, goal and collection animations on a ShowTextWindow for board cells.
 * ShowNum looks up the box at the cell's grid coordinates and opens the window itself, while the
 * other methods take a window that is already open. Goal animations share a static counter. Each
 * ShowAchievedGoalsAnim call is delayed by the counter times 0.08 s and then bumps it.
 * ClearContinuousNum must follow a batch, so that the target refresh fires after the last
 * animation and the counter restarts at zero.
 */
using UnityEngine;

public class ShowText : MonoBehaviour
{
    /// <summary>
    /// Number of goal animations queued since the last ClearContinuousNum; it sets the start delay
    /// of the next one.
    /// </summary>
    private static int s_continuousNum = 0;
    private const float c_perTime = 0.08f;

    public static void ShowNum(int score, Game.BoxData boxData)
    {
        // all_back_box is indexed [X, Y]; an empty cell logs an error and no animation is shown.
        Box box = BoxManager.GetInstance().all_back_box[boxData.X, boxData.Y];
        if (box == null)
        {
            Debug.LogError("box 为空！x：" + boxData.X + "y:" + boxData.Y);
            return;
        }

        Vector3 spawnPosition = box.transform.position;
        ShowTextWindow window = UIManager.OpenUIWindow<ShowTextWindow>();
        window.PlayShowNumAnim(score, spawnPosition, Vector3.one);
    }

    public static void ShowTxt(string txt, Vector3 position)
    {
    }

    public static void ShowAchievedGoalsAnim(ShowTextWindow showTextWindow, Game.BoxData boxData, float time)
    {
        var legendDataGenerate = DataGenerateManager<LegendDataGenerate>.GetData(boxData.Data.GetString("coll"));
        Game.BoxData newBoxData = new Game.BoxData();
        newBoxData.Data = boxData.Data;
        newBoxData.X = boxData.X;
        newBoxData.Y = boxData.Y;

        // The element order is the contract with PlayAchievedGoalsAnim, which reads the ID at 0,
        // the new BoxData at 1, the time at 2 and the window at 3.
        object[] obj ={
                            boxData.Data.GetString("ID"),
                             newBoxData,
                             time,
                             showTextWindow
                      };

        // Stagger example: the first call in a batch starts at 0 s, the second at 0.08 s and the
        // third at 0.16 s.
        Timer.DelayCallBack(s_continuousNum * c_perTime, PlayAchievedGoalsAnim, obj);
        ++s_continuousNum;
    }

    private static void PlayAchievedGoalsAnim(params object[] arg)
    {
        ShowTextWindow showTextWindow = (ShowTextWindow)arg[3];
        // arg[2] was boxed as a float, so the (float) unboxing cast only succeeds because time is
        // declared float.
        showTextWindow.PlayAchievedGoalsAnim((string)arg[0], (Game.BoxData)arg[1], (float)arg[2]);
    }

    public static void ClearContinuousNum()
    {
        // The counter is read before it is reset, so with three queued goal animations the refresh
        // event fires 0.24 + 0.8 = 1.04 s from now.
        Timer.DelayCallBack(s_continuousNum * c_perTime + 0.8f, o =>
        {
            GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_need_refreshTarget);
        });
        s_continuousNum = 0;
    }

    /// <summary>
    /// 播放龙魂动画
    /// </summary>
    /// <param name="showTextWindow"></param>
    /// <param name="boxData"></param>
    /// <param name="time"></param>
    public static void PlayDragonSoulAnim(ShowTextWindow showTextWindow, Game.BoxData boxData, float time)
    {
        var newBoxData = CopyBoxData(boxData);

        showTextWindow.PlayDragonSoulAnim(newBoxData, time, Vector3.zero, "Effect_longhunfeixing");

        // The dragon-soul change event is raised once the animation's time has elapsed, so
        // listeners react after it plays.
        Timer.DelayCallBack(time, o =>
        {
            GlobalEvent.DispatchEvent(PlayerModel.PlayerModelEvents.hero_dragonSoul_change);
        });
    }

    /// <summary>
    /// 聚魂动画
    /// </summary>
    /// <param name="showTextWindow"></param>
    /// <param name="boxData"></param>
    /// <param name="time"></param>
    public static void PlayGatherTimeAnim(ShowTextWindow showTextWindow, Game.BoxData boxData, float time)
    {
        Game.BoxData newBoxData = CopyBoxData(boxData);

        showTextWindow.PlayGatherTimeAnim(newBoxData, time);

        Timer.DelayCallBack(time, o =>
        {
        });
    }

    /// <summary>
    /// 播放钻石聚波动画
    /// </summary>
    /// <param name="showTextWindow"></param>
    /// <param name="boxData"></param>
    /// <param name="time"></param>
    public static void PlayGatherDiamondAnim(ShowTextWindow showTextWindow, Game.BoxData boxData, float time)
    {
        Game.BoxData newBoxData = CopyBoxData(boxData);

        showTextWindow.PlayGatherDiamondAnim(newBoxData, time);

        Timer.DelayCallBack(time, o =>
        {
        });
    }

    /// <summary>
    /// 转动能量动画
    /// </summary>
    /// <param name="showTextWindow"></param>
    /// <param name="boxData"></param>
    /// <param name="time"></param>
    public static void PlayDragonPowerAnim(ShowTextWindow showTextWindow, Game.BoxData boxData, float time)
    {
        Game.BoxData newBoxData = CopyBoxData(boxData);

        showTextWindow.PlayDragonPowerAnim(newBoxData, time);

        //转动后刷新能量
        Timer.DelayCallBack(time, o =>
        {
            GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_DragonPower);
        });
    }
    public static void PlayGatherPumpkinAnim(ShowTextWindow showTextWindow, Game.BoxData boxData, float time)
    {
        Game.BoxData newBoxData = CopyBoxData(boxData);

        showTextWindow.PlayGatherpumpkinAnim(newBoxData, time);
    }
    public static void PlayGatherCandyAnim(ShowTextWindow showTextWindow, Game.BoxData boxData, float time)
    {
        Game.BoxData newBoxData = CopyBoxData(boxData);

        showTextWindow.PlayGatherCandyAnim(newBoxData, time);
    }

    /// <summary>
    /// Builds a new BoxData carrying the same Data, X and Y, so the animation gets its own BoxData
    /// instance rather than the caller's.
    /// </summary>
    private static Game.BoxData CopyBoxData(Game.BoxData boxData)
    {
        var legendDataGenerate = DataGenerateManager<LegendDataGenerate>.GetData(boxData.Data.GetString("coll"));
        Game.BoxData newBoxData = new Game.BoxData();
        newBoxData.Data = boxData.Data;
        newBoxData.X = boxData.X;
        newBoxData.Y = boxData.Y;
        return newBoxData;
    }
}
