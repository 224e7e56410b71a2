/*
 * Connects ad playback to game rewards and settings. Init subscribes OnADPlayed to
 * SDKManager.s_OnADPlayed, and the tag of each finished ad picks which PlayerModel reward runs.
 * The SetData and ADData tables decide whether ads play at all and how likely the settlement
 * interstitial is. AddPlayAdTag sets a flag that makes the next PlaySettleAd clear it and return
 * without playing.
 */
using UnityEngine;

/// <summary>
/// 广告：是否可用、插屏、激励视频看完后按tag发奖励
/// </summary>
public class ADMain
{
    //横幅广告高度（不显示横幅）
    public const int C_bannerHeight = 0;

    //看过激励视频，结算时不再弹插屏
    private static bool s_playAdTag = false;

    public static void Init()
    {
        SDKManager.s_OnADPlayed += OnADPlayed;
    }

    //广告看完：按tag发奖励
    private static void OnADPlayed(ADType type, string tag)
    {
        // Tags with no case here grant nothing, including the "tagSettle" that PlaySettleAd
        // passes.
        switch (tag)
        {
            case "tagAddDiamond":
                PlayerModel.GetInstence().ADComplate(ADAwardType.ADDDiamond);
                break;
            case "tagAddLife":
                PlayerModel.GetInstence().ADComplate(ADAwardType.ADContinueClick5);
                break;
            case "tagGetLife":
                PlayerModel.GetInstence().SetexADGetLife();
                break;
            case "tagOpenEgg":
                PlayerModel.GetInstence().SeteveryDayFreeEgg();
                UIManager.GetUI<DragonEggWindow>().OpenEgg();
                break;
            case "tagHallowmas":
                PlayerModel.GetInstence().WatchADAddNangua();
                break;
            case "getADGift":
                PlayerModel.GetInstence().HaveWatchAdsEnterStage();
                break;
        }
    }

    public static bool ADIsAvailable()
    {
        return DataGenerateManager<SetDataGenerate>.GetData("ADOpen").m_valBool;
    }

    //看广告进关卡时送的蛋数
    public static int GetADGiftNum()
    {
        return DataGenerateManager<SetDataGenerate>.GetData("ADGiftNum").m_val;
    }

    public static void AddPlayAdTag()
    {
        s_playAdTag = true;
    }

    //结算插屏
    public static void PlaySettleAd()
    {
        if (s_playAdTag)
        {
            s_playAdTag = false;
            return;
        }
        PlayADRandom(ADType.Interstitial, DataGenerateManager<ADDataGenerate>.GetData("Heyzap").m_SetBtn, "tagSettle");
    }

    //chance: 百分比
    public static void PlayADRandom(ADType type, int chance, string tag)
    {
        // Random.Range with ints excludes 100, so the roll is 0–99. A chance of 30 plays about 30%
        // of the time, 0 never plays, and 100 or more always plays while ads are open.
        if (ADIsAvailable() && Random.Range(0, 100) < chance)
        {
            SDKManager.PlayAD(type, tag);
        }
    }

    //秒 -> mm:ss，showHour 时 hh:mm:ss
    public static string TimeToString(int time, bool showHour = false)
    {
        if (showHour)
        {
            // 3725 s gives 01:02:05.
            return $"{time / 3600:00}:{time % 3600 / 60:00}:{time % 60:00}";
        }
        // 125 s gives 02:05. Minutes are not capped, so 6000 s gives 100:00.
        return $"{time / 60:00}:{time % 60:00}";
    }
}
