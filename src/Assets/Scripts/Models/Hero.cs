using System;
using System.Collections.Generic;

[Serializable]
public class Hero
{
    /// <summary>
    /// 无限玩体会
    /// </summary>
    public bool is_unlimit_power = false;

    /// <summary>
    /// 是否为vip
    /// </summary>
    public bool is_vip = false;

    /// <summary>
    /// 账号
    /// </summary>
    public string account = string.Empty;

    /// <summary>
    /// 用户ID
    /// </summary>
    public string mid = string.Empty;

    /// <summary>
    /// 通话key
    /// </summary>
    public string keys = string.Empty;

    /// <summary>
    /// 昵称
    /// </summary>
    public string nick = string.Empty;

    /// <summary>
    /// 头像
    /// </summary>
    public string head_pic = string.Empty;

    /// <summary>
    /// 体力值
    /// </summary>
    public int healthpower = 0;

    /// <summary>
    /// 最大体力
    /// </summary>
    public int maxhealthpower = 10;

    /// <summary>
    /// 通关主线关
    /// </summary>
    public int clear_stage = 0;

    /// <summary>
    /// 普通关卡总数
    /// </summary>
    public int max_normal_stage = 2000;

    /// <summary>
    /// 关卡星数records
    /// </summary>
    public Dictionary<int, int> stage_star = new Dictionary<int, int>();

    /// <summary>
    /// 道具数量ownitem
    /// </summary>
    public Dictionary<int, int> item = new Dictionary<int, int>();

    /// <summary>
    /// 激活龙窝
    /// </summary>
    public int active_dragon = 1;

    /// <summary>
    /// 龙窝
    /// </summary>
    public Dictionary<int, int> dragon = new Dictionary<int, int>();

    /// <summary>
    /// 已经看过新龙解锁
    /// </summary>
    public bool seeNewDragon = false;

    /// <summary>
    /// 体力重新计时的时间
    /// </summary>
    public int healthpower_rev_time = 20 * 60;

    /// <summary>
    /// 恢复体力时间
    /// </summary>
    public int heal_rem_time = -1;

    /// <summary>
    /// 恢复体力时间
    /// </summary>
    public int heal_rev_time = 0;

    /// <summary>
    /// 增加游戏次数的广告次数
    /// </summary>
    public int adNanguaCount = 1;

    /// <summary>
    /// Defaults to null, unlike the other strings, which start as string.Empty. Compare it with
    /// null in mind.
    /// </summary>
    public string ADHealthPowerDay;

    /// <summary>
    /// 看视频得体力今日剩余次数
    /// </summary>
    public int ADHealthPowerDayRem = 0;

    /// <summary>
    /// Also null by default, unlike the string.Empty fields.
    /// </summary>
    public string UnlimitCountDay;

    /// <summary>
    /// 无限商城今日剩余 次数
    /// </summary>
    public int UnlimitCountDayRem = 0;

    /// <summary>
    /// 看视频体力的等待CD
    /// </summary>
    public int ADPlayCD = 0;

    /// <summary>
    /// 快速玩次数总CD
    /// </summary>
    public int ADPlayCD_ONE = 600;

    /// <summary>
    /// 测试看的东西
    /// </summary>
    public int test_dragon_id = 0;
    public int test_dragon_lv = 0;
    /// <summary>
    /// Defaults to 1, so a new Hero counts as having already chosen.
    /// </summary>
    public int have_first_chose = 1;//0为未选择，1为已选择
    /// <summary>
    /// Defaults to 1, the limited-time type. Only 0, 1 and 2 are listed.
    /// </summary>
    public int unlimitStageType = 1;//无线玩体力类型 0：代表买了情侣无限 1：代表限时无限体力 2：代表年卡月卡条件无限体力

    /// <summary>
    /// In minutes, unlike the other timers here.
    /// </summary>
    public int unlimitStageType1_rev_time = 1;//限时无限体力计时时间,单位分钟
    public int unlimitStageType1_rev_time_start;
    public int unlimitStageType1_max_play = 1;//限时无限体力布兰奇关卡可玩次数

    public int exADGetLifeTime;//每日公益看视频次数
    public int exADGetLifeCount;//每日公益看视频剩余次数

    public int everyDayFreeEgg;//每日免费领取金蛋次数
    public int last_exADGetLifeTime;//更新公益看视频次数
    public int last_everyDayFreeEgg;//更新每日免费领取金蛋次数
    public int last_signday;//上次登录日期
    public string last_signday_string;//记录上次登录的日期为 2015-04-16
    public bool is_pingjia;//  今日是否点击商店评价游戏
    public bool WatchAdsEnterStage;
}
