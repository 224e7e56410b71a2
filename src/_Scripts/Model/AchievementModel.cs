/*
 * Tracks achievement progress and claims in the achievement record. Each counter is stored under
 * its row's key column and is either kept at its maximum or summed, depending on the row's max
 * flag. A claim flag per achievement id sits beside the counters. CanGet compares a counter with
 * the row's target, and GetReward turns one claimable achievement into items.
 */
using UnityEngine;

/// <summary>
/// 成就：表 achievement 每行一个成就（统计项 key、max 取最大值否则累加、目标 target、奖励 item_id/item_num），
/// 记录 achievement 存统计值和领取状态
/// </summary>
public class AchievementModel
{
    public enum AchievementEvent
    {
        HaveAchievement,//有可领取的成就
    }

    private const string c_record = "achievement";
    private const string c_got = "got_";

    /// <summary>
    /// Loaded from DataManager on the first GetData call and reused afterwards.
    /// </summary>
    private static DataTable datas;

    public static DataTable GetData()
    {
        datas = datas ?? DataManager.GetData("achievement");
        return datas;
    }

    public static void SetAchievementVal(int id, string key, int value)
    {
        int val = RecordManager.GetIntRecord(c_record, key, 0);
        // With a stored value of 8 and a value of 5, a max row keeps 8 while a summing row stores
        // 13. The id only picks this rule; the counter changed is the one named by key.
        val = GetData().GetLineFromKey(id.ToString()).GetBool("max") ? Mathf.Max(val, value) : val + value;
        RecordManager.SaveRecord(c_record, key, val);
        // Fired if any achievement is claimable, not only this one.
        if (HaveAchievement())
        {
            GlobalEvent.DispatchEvent(AchievementEvent.HaveAchievement);
        }
    }

    public static int GetAchievementVal(string id)
    {
        return RecordManager.GetIntRecord(c_record, GetData().GetLineFromKey(id).GetString("key"), 0);
    }

    public static bool IsGot(string id)
    {
        return RecordManager.GetBoolRecord(c_record, c_got + id, false);
    }

    //达成且未领取
    public static bool CanGet(string id)
    {
        return !IsGot(id) && GetAchievementVal(id) >= GetData().GetLineFromKey(id).GetInt("target");
    }

    public static bool HaveAchievement()
    {
        foreach (string id in GetData().TableIDs)
        {
            if (CanGet(id))
            {
                return true;
            }
        }
        return false;
    }

    //领取奖励（只能领一次）
    public static void GetReward(string id)
    {
        if (!CanGet(id))
        {
            return;
        }
        // Marked as got before the items are granted.
        RecordManager.SaveRecord(c_record, c_got + id, true);
        SingleData s = GetData().GetLineFromKey(id);
        PlayerModel.GetInstence().SetItem(s.GetInt("item_id"), s.GetInt("item_num"));
        AlterManager.GetInstence().PopGoods(s.GetString("item_id"), s.GetInt("item_num"), 2);
        GlobalEvent.DispatchEvent(AchievementEvent.HaveAchievement);
    }
}
