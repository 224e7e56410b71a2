/*
 * Holds the player's saved state and the rules that change it. One shared instance loads settings
 * and records into the static Hero, caches config tables on first use, and exposes getters and
 * setters for items, stamina, stages, dragons, sign-in, ads and shop purchases. Nearly every
 * setter writes its new value through RecordManager at once and dispatches a PlayerModelEvents
 * event so listeners can refresh. InitStage must run before anything reads hero, because it
 * creates the Hero, reads settings and restores records; InitData then catches stamina up and
 * registers HealthTimer with Timer. Cooldowns compare whole-second stamps from GetTimeStap, and
 * SetItem is the hub most rewards and costs pass through.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



//玩家信息
public class PlayerModel
{

    

    /// <summary>
    /// Events sent through GlobalEvent: hero_property_change after many stored values change,
    /// event_4_time_health from the stamina timer, the two evil events from NotiItem for items 106
    /// and 107, and event_get_newDragon from AddDragon.
    /// </summary>
    public enum PlayerModelEvents
    {
        hero_property_change,
        show_next_level,    //显示下一级END
        event_4_item_change,//物品改变
        event_4_time_health,

        event_4_evil_nangua,
        event_4_evil_tangguo,

        hero_dragonSoul_change,
        event_get_newDragon,
    }


    /// <summary>
    /// The four isopen flags are public fields set from outside this class; CanShowPop is the only
    /// reader here.
    /// </summary>
    public bool isopenshop;
    
    public bool isopenegg;

    public bool isopengameui;

    public bool isopenfirstcharge;

    /// <summary>
    /// Values compared with hero.unlimitStageType: type 1 reopens the stage after a cooldown in
    /// seconds, type 2 allows a daily count of entries.
    /// </summary>
    public const int UnlimitType_TIME = 1;
    public const int UnlimitType_COUNT = 2;

    /// <summary>
    /// A popup may show only when none of the four windows is flagged open; isopenshop alone being
    /// true already gives false.
    /// </summary>
    public bool CanShowPop()
    {
        return !(isopenegg || isopenshop || isopengameui || isopenfirstcharge);
    }

    




    /// <summary>
    /// Created when the class is first used; other instances can still be built with the public
    /// constructor, but they all share the static hero.
    /// </summary>
    private static readonly PlayerModel _inst = new PlayerModel();

    public static PlayerModel GetInstence()
    {
        return _inst;
    }

    /// <summary>
    /// Shared by every PlayerModel instance and null until SetHero runs, so any method that reads
    /// hero before InitStage throws NullReferenceException.
    /// </summary>
    public static Hero hero = null;

    public PlayerModel()
    {
        
    }

    public void SetHero()
    {
        // Keeps an existing Hero, so a second call does not wipe state that is already loaded.
        PlayerModel.hero = PlayerModel.hero ?? new Hero();
    }

    /// <summary>
    /// Each table field is filled by its getter on first call and reused after that; nothing in
    /// this class clears them.
    /// </summary>
    private DataTable boxdatas;
    private DataTable souldatas;
    private DataTable itemdatas;
    private DataTable dragondatas;
    private DataTable shopdatas;



    public LevelInfo GetLevelInfo(int lv)
    {
        return LevelInfo.GetLevelDataFromID(lv);
    }

    public DataTable GetLegenData()
    {
        // The ?? means DataManager is asked only while the field is still null.
        boxdatas = boxdatas ?? DataManager.GetData("LegendData");

        return boxdatas;
    }
    public DataTable GetDragonSoulData()
    {
        souldatas = souldatas ?? DataManager.GetData("dragonsoul");

        return souldatas;
    }
    public DataTable GetItemData()
    {
        itemdatas = itemdatas ?? DataManager.GetData("item");

        return itemdatas;
    }
    public DataTable GetDragonData()
    {
        dragondatas = dragondatas ?? DataManager.GetData("dragon");

        return dragondatas;
    }
    public DataTable GetShopData()
    {
        shopdatas = shopdatas ?? DataManager.GetData("shop");

        return shopdatas;
    }

    /// <summary>
    /// Builds a list of distinct effect names referenced by every LegendData row, in the order they
    /// are first seen; null single names are skipped, and Contains keeps each name once.
    /// </summary>
    public List<string> GetFx4config()
    {
        List<string> fx4config = new List<string>();
        DataTable t = GetLegenData();
        List<string> ids = t.TableIDs;
        for (int i = 0, imax = ids.Count; i < imax; i++)
        {
            SingleData s = t.GetLineFromKey(ids[i]);

            string beforFx = s.GetString("beforFx");
            string dieFx = s.GetString("dieFx");
            string flyFx = s.GetString("flyFx");
            string hitFx = s.GetString("hitFx");
            string[] specialdieFx = s.GetStringArray("specialdieFx");
            string showFx = s.GetString("showFx");
            string holdFx = s.GetString("holdFx");

            if (beforFx != null && !fx4config.Contains(beforFx))
            {
                fx4config.Add(beforFx);
            }
            if (dieFx != null && !fx4config.Contains(dieFx))
            {
                fx4config.Add(dieFx);
            }
            // Each entry of the specialdieFx array is added unless the list already holds it.
            for (int z = 0; z < specialdieFx.Length; z++)
            {
                if (specialdieFx.Length > 0 && specialdieFx[0] != null && !fx4config.Contains(specialdieFx[z]))
                {
                    fx4config.Add(specialdieFx[z]);
                }
            }
            if (flyFx != null && !fx4config.Contains(flyFx))
            {
                fx4config.Add(flyFx);
            }
            if (hitFx != null && !fx4config.Contains(hitFx))
            {
                fx4config.Add(hitFx);
            }
            if (showFx != null && !fx4config.Contains(showFx))
            {
                fx4config.Add(showFx);
            }
            if (holdFx != null && !fx4config.Contains(holdFx))
            {
                fx4config.Add(holdFx);
            }
        }
        return fx4config;
    }


    /// <summary>
    /// Linear scan in TableIDs order that returns the first row whose backkey column ends with
    /// buyid, or null if none does; because it is a suffix match, a buyid of "10" also matches a
    /// value ending in "110".
    /// </summary>
    public SingleData GetShopId(string buyid, string backkey = "pay_id")
    {
        SingleData ret = null;
        DataTable t = GetShopData();
        List<string> ids = t.TableIDs;
        for (int i = ids.Count, j = 0; j < i; j++)
        {
            SingleData s = t.GetLineFromKey(ids[j]);
            string pay_id = s.GetString(backkey);
            if (pay_id.EndsWith(buyid))
            {
                ret = s;
                break;
            }

        }

        return ret;
    }

    /// <summary>
    /// Same scan as GetShopId but on the integer item column; the first matching row in TableIDs
    /// order wins, and null means no row sells that item.
    /// </summary>
    public SingleData GetShopIdUseItemId(int itemid)
    {
        SingleData ret = null;
        DataTable t = GetShopData();
        List<string> ids = t.TableIDs;
        for (int i = ids.Count, j = 0; j < i; j++)
        {
            SingleData s = t.GetLineFromKey(ids[j]);
            int item = s.GetInt("item");
            if (item == itemid)
            {
                ret = s;
                break;
            }

        }

        return ret;
    }

    /// <summary>
    /// Maps each target id of level lv to its required count, reading the parallel list pair that
    /// fits the target type; a repeated id keeps the later count, and any other target type returns
    /// an empty dictionary.
    /// </summary>
    public Dictionary<int, int> GetTarget(int lv)
    {
        Dictionary<int,int> targetinfo = new Dictionary<int, int>();
        LevelInfo level_info = GetLevelInfo(lv);
        //GameTarget
        GameTarget gt = level_info.m_gameTarget;
        LIMIT limit = level_info.m_limit;

        if (gt.m_targetType == TARGET.COLOR)
        {
            for (int i = 0; i < gt.m_eliminateTeam.Count; i++)
            {
                targetinfo[gt.m_eliminateTeam[i]] = gt.m_eliminateNum[i];
            }
        }
        else if (gt.m_targetType == TARGET.BREAK)
        {
            for (int i = 0; i < gt.m_breakType.Count; i++)
            {
                targetinfo[gt.m_breakType[i]] = gt.m_breakNum[i];
            }
        }
        else if (gt.m_targetType == TARGET.GATHER)
        {
            for (int i = 0; i < gt.m_gatherType.Count; i++)
            {
                targetinfo[gt.m_gatherType[i]] = gt.m_gatherNum[i];
            }
        }

        return targetinfo;
    }

    /// <summary>
    /// A limit of 0 means no cap; otherwise the purchase counter that PayBack saves must stay below
    /// the limit, so limit 1 with one recorded buy gives false.
    /// </summary>
    public bool GetPkgCanBuy(string shopid)
    {
        SingleData s = GetShopData().GetLineFromKey(shopid);
        int limitinfo = s.GetInt("limit");
        int num = LoadInfo(shopid);

        return (num < limitinfo || limitinfo == 0);
    }

    /// <summary>
    /// Handles a payment result and ignores failures. It finds the shop row by matching buyid
    /// against the column named by e.stortype, logs it, bumps that row's purchase counter, marks
    /// first_charge, and then either raises the next-level event for shop "49" or grants the goods
    /// through PopGoods.
    /// </summary>
    public void PayBack(PayEvent e)
    {
        //成功
        if (e.isOK)
        {
            string buyid = e.buyid;

            SingleData s = GetShopId(buyid,e.stortype);

            if (s != null)
            {
                SendDataEvent("现金购买", s.GetString("item_name") + ":" + s.GetString("cost"));

                string shopid = s.GetString("id");
                int limit = s.GetInt("limit");
                int buyinfo = LoadInfo(shopid);
                // This counter is the value GetPkgCanBuy compares with the row's limit.
                SaveInfo(shopid, buyinfo + 1);
                SaveInfo("first_charge", 1);
                if (shopid == "49")
                {
                    GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_nextlevel);
                }
                else
                {
                    PopGoods(shopid);
                }
            }
        }
    }

    /// <summary>
    /// BuyItem calls ok with the shop id on success and calls cancel with no argument when the
    /// player cannot pay.
    /// </summary>
    public delegate void buyfun(string error = null);



    /// <summary>
    /// 无限关卡类型 1 无限次数 2 有限次数
    /// </summary>
    /// <returns></returns>
    public int GetUnlimitStageType()
    {

        return hero.unlimitStageType;
    }

    public int GetUnlimitStageType_time_MAX()
    {
        return hero.unlimitStageType1_rev_time;
    }

    /// <summary>
    /// Seconds left on the unlimited-stage cooldown, floored at zero: with a cooldown of 3600 and
    /// an entry 1000 seconds ago it returns 2600.
    /// </summary>
    public int GetUnlimitStageType_time()
    {
        int ret = 0;

        int now = GetTimeStap();

        ret = now - hero.unlimitStageType1_rev_time_start;

        ret = hero.unlimitStageType1_rev_time - ret;

        if (ret < 0)
        {
            ret = 0;
        }

        return ret;
    }

    /// <summary>
    /// A count of exactly 99999 of item 109 bypasses every rule; otherwise type 1 needs the
    /// cooldown at zero, type 2 needs daily entries left, and any other type returns false.
    /// </summary>
    public bool CanEnterUnlimitStage()
    {
        if (GetItem(109) == 99999)
        {
            return true;
        }

        if (hero.unlimitStageType == UnlimitType_TIME)
        {
            if (GetUnlimitStageType_time() == 0)
            {
                Debug.Log("CanEnterUnlimitStage  true -- ");
                return true;
            }
        }
        else if (hero.unlimitStageType == UnlimitType_COUNT)
        {
            if (hero.UnlimitCountDayRem > 0)
            {
                Debug.Log("CanEnterUnlimitStage  true -- ");
                return true;
            }
        }
        Debug.Log("CanEnterUnlimitStage  false -- ");
        return false;
    }

    public int unlimitStageType_max_play()
    {
        return hero.UnlimitCountDayRem;
    }

    /// <summary>
    /// Copies the "val" column of fixed SetData rows into hero and DayMAXAdHealth; InitStage calls
    /// SetHero first because every line here writes into hero.
    /// </summary>
    public void ReadSeting()
    {
        DataTable t = DataManager.GetData("SetData");
        SingleData s_maxhealthpower = t.GetLineFromKey("maxhealthpower");
        SingleData s_healthpower_rev_time = t.GetLineFromKey("healthpower_rev_time");
        SingleData s_ADPlayCD_ONE = t.GetLineFromKey("ADPlayCD_ONE");
        SingleData s_DayMAXAdHealth = t.GetLineFromKey("DayMAXAdHealth");

        SingleData s_unlimitStageType = t.GetLineFromKey("unlimitStageType");
        SingleData s_unlimitStageType1_rev_time = t.GetLineFromKey("unlimitStageType1_rev_time");
        SingleData s_unlimitStageType1_max_play = t.GetLineFromKey("unlimitStageType1_max_play");

        SingleData s_exADGetLifeTime = t.GetLineFromKey("exADGetLifeTime");
        SingleData s_everyDayFreeEgg = t.GetLineFromKey("everyDayFreeEgg");

        SingleData s_exADGetLifeCount = t.GetLineFromKey("exADGetLifeCount");
        SingleData s_adNanguaCount = t.GetLineFromKey("adNanguaCount");

        hero.maxhealthpower = s_maxhealthpower.GetInt("val");
        hero.healthpower_rev_time = s_healthpower_rev_time.GetInt("val");
        hero.ADPlayCD_ONE = s_ADPlayCD_ONE.GetInt("val");
        DayMAXAdHealth = s_DayMAXAdHealth.GetInt("val");

        hero.unlimitStageType = s_unlimitStageType.GetInt("val");
        hero.unlimitStageType1_rev_time = s_unlimitStageType1_rev_time.GetInt("val");
        hero.unlimitStageType1_max_play = s_unlimitStageType1_max_play.GetInt("val");

        hero.exADGetLifeTime = s_exADGetLifeTime.GetInt("val");
        hero.everyDayFreeEgg = s_everyDayFreeEgg.GetInt("val");

        hero.exADGetLifeCount = s_exADGetLifeCount.GetInt("val");
        hero.adNanguaCount = s_adNanguaCount.GetInt("val");
    }

    /// <summary>
    /// Load order matters: settings come before records because defaults such as full HealthPower
    /// and the daily refills read values that ReadSeting sets.
    /// </summary>
    public void InitStage()
    {
        this.SetHero();
        this.ReadSeting();
        // Sets the same base that the field initializer already set, so GetTimeStap stamps stay
        // comparable with saved ones.
        this.startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(2017, 06, 01));



        // Items 301 to 306 are zeroed before saved items load, so they always exist in the
        // dictionary and a saved value still overrides them.
        hero.item[301] = 0;
        hero.item[302] = 0;
        hero.item[303] = 0;
        hero.item[304] = 0;
        hero.item[305] = 0;
        hero.item[306] = 0;

        
        // Every normal level index from 0 up to the count starts at 0 stars, then saved records
        // overwrite; record keys are parsed as ints, so a non-numeric key throws FormatException.
        int levelCount = LevelInfo.GetAllNormalMapNum();
        for (int i = 0; i < levelCount; i++)
            hero.stage_star[i] = 0;

        RecordTable t1 = RecordManager.GetData("stage_star");
        foreach (string s in t1.Keys)
            hero.stage_star[int.Parse(s)] = t1[s].GetInt();


        RecordTable t2 = RecordManager.GetData("player_item");
        foreach (string s in t2.Keys)
        {
            hero.item[int.Parse(s)] = t2[s].GetInt();
        }



        RecordTable t3 = RecordManager.GetData("player_dragon");
        foreach (string s in t3.Keys)
        {
            hero.dragon[int.Parse(s)] = t3[s].GetInt();
        }

        hero.clear_stage = RecordManager.GetIntRecord("PlayerInfo", "ClearStage");

        hero.is_unlimit_power = RecordManager.GetBoolRecord("PlayerInfo", "is_unlimit_power", false);
        hero.is_vip = RecordManager.GetBoolRecord("PlayerInfo", "is_vip", false);

        // A fresh player starts at full stamina, and HealthTime defaults to -1, the marker for no
        // regen timer running.
        hero.healthpower = RecordManager.GetIntRecord("PlayerInfo", "HealthPower", hero.maxhealthpower);
        this.Set_heal_rev_time(RecordManager.GetIntRecord("PlayerInfo", "HealthTime", -1));

        hero.ADHealthPowerDay = RecordManager.GetStringRecord("PlayerInfo", "ADHealthPowerDay", "0");
        hero.ADHealthPowerDayRem = RecordManager.GetIntRecord("PlayerInfo", "ADHealthPowerDayRem");
        hero.UnlimitCountDay = RecordManager.GetStringRecord("PlayerInfo", "UnlimitCountDay", "0");
        hero.UnlimitCountDayRem = RecordManager.GetIntRecord("PlayerInfo", "UnlimitCountDayRem");

        hero.active_dragon = RecordManager.GetIntRecord("PlayerInfo", "active_dragon");

        hero.seeNewDragon = RecordManager.GetBoolRecord("PlayerInfo", "seeNewDragon");

        hero.unlimitStageType1_rev_time_start = RecordManager.GetIntRecord("PlayerInfo", "unlimitStageType1_rev_time_start");
        hero.have_first_chose = RecordManager.GetIntRecord("PlayerInfo", "have_first_chose", 0);
        hero.last_exADGetLifeTime = RecordManager.GetIntRecord("PlayerInfo", "last_exADGetLifeTime", 0);
        hero.last_everyDayFreeEgg = RecordManager.GetIntRecord("PlayerInfo", "last_everyDayFreeEgg", 0);
        hero.last_signday = RecordManager.GetIntRecord("PlayerInfo", "last_signday", 0);
        hero.last_signday_string = RecordManager.GetStringRecord("PlayerInfo", "last_signday_string", "0");
        hero.is_pingjia = RecordManager.GetBoolRecord("PlayerInfo", "is_pingjia", false);


        // A nonzero test dragon id replaces the active dragon in memory only; it is not saved
        // here.
        if (hero.test_dragon_id != 0)
        {
            hero.active_dragon = hero.test_dragon_id;
        }



        
        //ADPlayCD
        hero.ADPlayCD = RecordManager.GetIntRecord("PlayerInfo", "ADPlayCD");

        //ADHealthPowerDay

        if (hero.ADHealthPowerDay != DateTime.Now.ToString("d"))
        {
            hero.ADHealthPowerDay = DateTime.Now.ToString("d");
            RecordManager.SaveRecord("PlayerInfo", "ADHealthPowerDay", hero.ADHealthPowerDay);
            hero.ADHealthPowerDayRem = DayMAXAdHealth;
            RecordManager.SaveRecord("PlayerInfo", "ADHealthPowerDayRem", hero.ADHealthPowerDayRem);
        }

        // Same daily reset for the unlimited stage, refilling its remaining entries to
        // unlimitStageType1_max_play.
        if (hero.UnlimitCountDay != DateTime.Now.ToString("d"))
        {
            hero.UnlimitCountDay = DateTime.Now.ToString("d");
            RecordManager.SaveRecord("PlayerInfo", "UnlimitCountDay", hero.UnlimitCountDay);
            hero.UnlimitCountDayRem = hero.unlimitStageType1_max_play;
            RecordManager.SaveRecord("PlayerInfo", "UnlimitCountDayRem", hero.UnlimitCountDayRem);
        }


        hero.account = RecordManager.GetStringRecord("PlayerInfo", "Account");
        hero.mid = RecordManager.GetStringRecord("PlayerInfo", "Mid");



        // Tells listeners that the whole hero has just been loaded.
        GlobalEvent.DispatchEvent(PlayerModel.PlayerModelEvents.hero_property_change);

        // Each call of InitStage adds another GameQuit subscription.
        ApplicationManager.s_OnApplicationQuit += GameQuit;

        // Loads the three most used tables into their caches now instead of on first use.
        GetInstence().GetShopData();
        GetInstence().GetItemData();
        GetInstence().GetLegenData();
        
       
        
       
    }

    /// <summary>
    /// Meant to run after InitStage: it first credits stamina earned while the game was closed,
    /// then registers HealthTimer with Timer under the name health_limit_time.
    /// </summary>
    internal void InitData()
    {
        InitPower();
       
        Timer.AddTimer(1, false, -1, "health_limit_time", HealthTimer);
    }



    public void GameQuit()
    {
        // Reports the seconds since the app started as the session length.
        SendDataEvent("GameTime", Time.realtimeSinceStartup);

    }


    /// <summary>
    /// The default of 5 is overwritten by ReadSeting from the DayMAXAdHealth setting.
    /// </summary>
    private int DayMAXAdHealth = 5;
    private int DayMAXLimit = 5;

    //时间戳时间基准
    private System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(2017, 06, 01));

    public int soul_rate = 9900;

    public void NotifiPower()
    {
        int timer = PlayerModel.hero.healthpower_rev_time * (PlayerModel.hero.maxhealthpower - PlayerModel.hero.healthpower) * 1000;
        if (timer > 0)
        {
        }
    }
	
	/// <summary>
	/// Only saves the value; hero.account is refreshed from the record on the next InitStage.
	/// </summary>
	public void SetAccount(string account = "")
    {
        RecordManager.SaveRecord("PlayerInfo", "Account", account);
    }
    public void SetMID(string mid = "")
    {
        RecordManager.SaveRecord("PlayerInfo", "Mid", mid);
    }
    //初始化体力
    void InitPower()
    {
        // A full bar never keeps a timer, so the catch-up below is skipped.
        if (hero.healthpower >= hero.maxhealthpower)
        {
            hero.heal_rev_time = -1;
            RecordManager.SaveRecord("PlayerInfo", "HealthTime", hero.heal_rev_time);
        }

        if (hero.heal_rev_time != -1)
        {
            int time_passed = GetTimeStap() - hero.heal_rev_time;

            if (time_passed > 0)
            {
                int get_health = (int)(Mathf.Floor(time_passed / hero.healthpower_rev_time));

                int get_health_power = hero.healthpower + get_health;

                if (get_health_power >= hero.maxhealthpower)
                {
                    this.ChangeHealthPower(hero.maxhealthpower - hero.healthpower);

                    this.Set_heal_rev_time(-1);
                }
                else
                {
                    this.ChangeHealthPower(get_health);

                    this.Set_heal_rev_time(hero.heal_rev_time + hero.healthpower_rev_time * get_health);
                }
            }
            else
            {
                // When no time has passed or the clock went back, the timer is dropped, and
                // ChangeHealthPower(0) restarts it at the current stamp because heal_rev_time is
                // now -1.
                if (hero.healthpower < hero.maxhealthpower)
                {
                    this.Set_heal_rev_time(-1);

                    this.ChangeHealthPower(0);
                }
            }
        }
    }

    /// <summary>
    /// Seconds until the extra ad life is available again, counted from the stamp SetexADGetLife
    /// saves and floored at zero.
    /// </summary>
    public int GetexADGetLifeTime()
    {
        int ret = 0;

        int now = GetTimeStap();

        ret = now - hero.last_exADGetLifeTime;

        ret = hero.exADGetLifeTime - ret;

        if (ret < 0)
        {
            ret = 0;
        }

        return ret;
    }
    /// <summary>
    /// Seconds until the free egg is available again, counted from the stamp SeteveryDayFreeEgg
    /// saves.
    /// </summary>
    public int GeteveryDayFreeEggTime()
    {
        int ret = 0;

        int now = GetTimeStap();

        ret = now - hero.last_everyDayFreeEgg;

        ret = hero.everyDayFreeEgg - ret;

        if (ret < 0)
        {
            ret = 0;
        }

        return ret;
    }


    public bool GetPingjia()
    {
        return hero.is_pingjia;

    }
    /// <summary>
    /// Grants 100 of item 100 and shows it; the saved flag is not checked here, so every call
    /// grants again.
    /// </summary>
    public void SetPingjia()
    {
        this.SetItem(100, 100);
        AlterManager.GetInstence().PopGoodsNobg("100", 100);
        hero.is_pingjia = true;
        RecordManager.SaveRecord("PlayerInfo", "is_pingjia", hero.is_pingjia);
    }
    /// <summary>
    /// Logs the ad reward and adds adNanguaCount of item 106.
    /// </summary>
    public void WatchADAddNangua()
    {
        SendDataEvent("WatchADAddNangua", hero.adNanguaCount);
        AddNangua(hero.adNanguaCount);
    }


    public int GetNangua()
    {
        return GetItem(106);
    }
    /// <summary>
    /// num is a delta passed to SetItem, so a negative value spends, and SetItem refuses any change
    /// that would go below zero.
    /// </summary>
    public void AddNangua(int num)
    {
        this.SetItem(106, num);
    }

    public int GetCandy()
    {
        return GetItem(107);
    }
    public void AddCandy(int num)
    {
        this.SetItem(107, num);
    }

    /// <summary>
    /// Reads the "CustonInfo" group, which holds shop purchase counters and the first_charge flag;
    /// a missing key reads as 0.
    /// </summary>
    public int LoadInfo(string info_name)
    {
        return RecordManager.GetIntRecord("CustonInfo", info_name, 0);
    }
    public void SaveInfo(string info_name, int info_val)
    {
        RecordManager.SaveRecord("CustonInfo", info_name, info_val);
    }
    /// <summary>
    /// Adds exLife stamina, shows it, and saves the current stamp that GetexADGetLifeTime counts
    /// its cooldown from.
    /// </summary>
    public void SetexADGetLife()
    {
        ChangeHealthPower(hero.exADGetLifeCount);
        hero.last_exADGetLifeTime = GetTimeStap();
        AlterManager.GetInstence().PopGoodsNobg("5", hero.exADGetLifeCount);
        RecordManager.SaveRecord("PlayerInfo", "last_exADGetLifeTime", hero.last_exADGetLifeTime);
        SendDataEvent("FreeeLifeAD2", 1);
    }
    /// <summary>
    /// Only stamps the cooldown; the egg reward itself is not granted here.
    /// </summary>
    public void SeteveryDayFreeEgg()
    {
        hero.last_everyDayFreeEgg = GetTimeStap();
        RecordManager.SaveRecord("PlayerInfo", "last_everyDayFreeEgg", hero.last_everyDayFreeEgg);
    }

    public int GetSignDay()
    {
        return hero.last_signday;
    }

    /// <summary>
    /// Signing is allowed once per calendar day, judged by comparing culture-formatted short date
    /// strings.
    /// </summary>
    public bool GetCanSign()
    {
        return hero.last_signday_string != DateTime.Now.ToString("d");
    }

    /// <summary>
    /// Saves today's date, advances the day counter, and grants the reward from the "sign" row
    /// whose key is the new counter.
    /// </summary>
    public void SetSign()
    {
        hero.last_signday_string = DateTime.Now.ToString("d");
        RecordManager.SaveRecord("PlayerInfo", "last_signday_string", hero.last_signday_string);

        hero.last_signday = hero.last_signday + 1;

        DataTable t = DataManager.GetData("sign");

        SingleData s = t.GetLineFromKey(hero.last_signday.ToString());

        this.SetItem(s.GetInt("item_id"), s.GetInt("item_num"));

        AlterManager.GetInstence().PopGoodsNobg(s.GetString("item_id"), s.GetInt("item_num"));

        // After the reward for day 28 the counter wraps to 0, so the next sign reads row 1 again.
        if (hero.last_signday == 28)
        {
            hero.last_signday = 0;
        }



        RecordManager.SaveRecord("PlayerInfo", "last_signday", hero.last_signday);

    }


    /// <summary>
    /// Every change of the regen start is saved at once; -1 means no timer is running.
    /// </summary>
    void Set_heal_rev_time(int val)
    {
        hero.heal_rev_time = val;
        RecordManager.SaveRecord("PlayerInfo", "HealthTime", hero.heal_rev_time);
    }

    void Set_Unlimit_rev_time(int val)
    {
        hero.unlimitStageType1_rev_time_start = val;
        RecordManager.SaveRecord("PlayerInfo", "unlimitStageType1_rev_time_start", hero.unlimitStageType1_rev_time_start);
    }

    /// <summary>
    /// Type 1 starts the cooldown at the current stamp and type 2 spends one daily entry; neither
    /// branch checks CanEnterUnlimitStage itself.
    /// </summary>
    public void EnterUnlimitStage()
    {
        if (hero.unlimitStageType == UnlimitType_TIME)
        {
            Set_Unlimit_rev_time(GetTimeStap());
        }
        else if (hero.unlimitStageType == UnlimitType_COUNT)
        {
            hero.UnlimitCountDayRem = hero.UnlimitCountDayRem - 1;
            RecordManager.SaveRecord("PlayerInfo", "UnlimitCountDayRem", hero.UnlimitCountDayRem);
        }
    }

    /// <summary>
    /// Runs on each Timer tick in three steps: start a timer if stamina is below max and none runs,
    /// clear it at max, then credit whole intervals. With an interval of 300 and a start at 1000, a
    /// stamp of 1200 gives no point and 100 seconds left, while a stamp of 1300 gives one point and
    /// restarts at 1300.
    /// </summary>
    public void HealthTimer(params object[] l_objs)
    {
        //没有计时从新计时
        if (hero.healthpower < hero.maxhealthpower && hero.heal_rev_time == -1)
        {
            Set_heal_rev_time(GetTimeStap());

        }
        //到达最大 清除计时
        if (hero.healthpower >= hero.maxhealthpower)
        {
            Set_heal_rev_time(-1);
            hero.heal_rem_time = -1;

            GlobalEvent.DispatchEvent(PlayerModel.PlayerModelEvents.event_4_time_health);
        }
        //计时执行
        if (hero.heal_rev_time != -1)
        {

            int time_passed = GetTimeStap() - hero.heal_rev_time;

            int get_health = (int)(Mathf.Floor(time_passed / hero.healthpower_rev_time));

            if (get_health > 0)
            {

                int get_health_power = hero.healthpower + get_health;

                if (get_health_power >= hero.maxhealthpower)
                {

                    this.ChangeHealthPower(hero.maxhealthpower - hero.healthpower);

                    this.Set_heal_rev_time(-1);
                }
                else
                {
                    this.ChangeHealthPower(get_health);

                    this.Set_heal_rev_time(hero.heal_rev_time + hero.healthpower_rev_time * get_health);
                }
                GlobalEvent.DispatchEvent(PlayerModel.PlayerModelEvents.event_4_time_health);
            }
            else
            {
                // Seconds until the next point, kept in heal_rem_time for listeners of
                // event_4_time_health.
                hero.heal_rem_time = hero.healthpower_rev_time - (GetTimeStap() - hero.heal_rev_time);
                if (hero.heal_rem_time <= 0)
                {
                    hero.heal_rem_time = 0;
                    Set_heal_rev_time(-1);
                    if (hero.healthpower < hero.maxhealthpower)
                    {
                        this.ChangeHealthPower(1);
                    }
                    GlobalEvent.DispatchEvent(PlayerModel.PlayerModelEvents.event_4_time_health);
                }
                else
                {
                    GlobalEvent.DispatchEvent(PlayerModel.PlayerModelEvents.event_4_time_health);
                }

            }


        }
    }


    public int GetClearStage()
    {
        return hero.clear_stage;

    }
    /// <summary>
    /// Marks stamina as unlimited for good: GetHealthPower then reports 99999 and ChangeHealthPower
    /// ignores every change.
    /// </summary>
    public void SetUnlimitPower()
    {
        Debug.Log("SetUnlimitPower ===");
        hero.is_unlimit_power = true;
        RecordManager.SaveRecord("PlayerInfo", "is_unlimit_power", hero.is_unlimit_power);
        GlobalEvent.DispatchEvent(PlayerModel.PlayerModelEvents.hero_property_change);
    }
    public void SetVIP()
    {
        Debug.Log("SetVIP  ====");
        hero.is_vip = true;
        RecordManager.SaveRecord("PlayerInfo", "is_vip", hero.is_vip);
    }



    /// <summary>
    /// 99999 is returned while unlimited; the stored stamina stays untouched.
    /// </summary>
    public int GetHealthPower()
    {
        if (hero.is_unlimit_power)
        {
            Debug.Log("GetHealthPower   99999");
            return 99999;
        }
        return hero.healthpower;


    }
    /// <summary>
    /// Gives the level at least one star and records it as cleared, under the same rules as
    /// SetStageStar and SetClearStage.
    /// </summary>
    public void JumpStage(int lv)
    {
        this.SetStageStar(lv, 1);
        this.SetClearStage(lv);
    }
    /// <summary>
    /// The cleared level only moves forward and must stay below max_normal_stage; with 5 cleared, a
    /// call with 3 is ignored.
    /// </summary>
    public void SetClearStage(int lv)
    {
        Debug.Log("SetClearStage -- " + lv);
        if (lv > hero.clear_stage && lv < hero.max_normal_stage)
        {
            Debug.Log("SetClearStage  YES --");
            hero.clear_stage = lv;
            RecordManager.SaveRecord("PlayerInfo", "ClearStage", lv);
        }
    }
    /// <summary>
    /// Applies a stamina delta, logging spends with the current level and gains with the amount.
    /// There is no upper clamp, so rewards can push stamina above max, and a result below zero
    /// stores nothing and reports no failure.
    /// </summary>
    public void ChangeHealthPower(int health)
    {
        Debug.Log("<color=red>ChangeHealthPower  -------</color> " +health);

        if (hero.is_unlimit_power)
        {
            return;
        }

        if (health < 0)
        {
            SendDataEvent("UseHealthPower", Game.GetInstence().now_lv);
        }

        if (health > 0)
        {
            SendDataEvent("GetHealthPower", health);
        }

        // With 1 stamina and a delta of -3 the total is -2, so nothing changes; callers must
        // compare GetHealthPower with the cost first.
        int health_power = hero.healthpower + health;

        if (health_power >= 0)
        {

            // Dropping below max starts the regen timer only if none is running, so the current
            // interval is not reset.
            if (health_power < hero.maxhealthpower && hero.heal_rev_time == -1)
            {
                Set_heal_rev_time(GetTimeStap());

            }

            hero.healthpower = health_power;

            RecordManager.SaveRecord("PlayerInfo", "HealthPower", hero.healthpower);

            GlobalEvent.DispatchEvent(PlayerModel.PlayerModelEvents.hero_property_change);
        }

        NotifiPower();
    }

    /// <summary>
    /// Whole seconds since startTime on the local clock; changing the device clock shifts every
    /// cooldown and regen timer.
    /// </summary>
    int GetTimeStap()
    {
        return (int)(DateTime.Now - startTime).TotalSeconds;
    }

    /// <summary>
    /// Items never seen read as 0.
    /// </summary>
    public int GetItem(int item_id)
    {
        if (hero.item.ContainsKey(item_id))
        {
            return hero.item[item_id];
        }
        return 0;
    }




    /// <summary>
    /// A nonzero test level replaces the level of every dragon id, owned or not.
    /// </summary>
    public int GetDragonLV(int dragon_id)
    {
        if (hero.test_dragon_lv != 0)
        {
            return hero.test_dragon_lv;
        }
        if (hero.dragon.ContainsKey(dragon_id))
        {
            return hero.dragon[dragon_id];
        }
        return 0;
    }

    /// <summary>
    /// Levels stop at 3; the cost is m_lvup1 from level 1 and m_lvup2 from level 2, paid in item 1.
    /// For example a level 2 dragon with m_lvup2 of 50 needs at least 50 of item 1, which SetItem
    /// then takes before the level rises.
    /// </summary>
    public bool DragonLvUp(int dragon_id)
    {
        if (hero.dragon.ContainsKey(dragon_id))
        {
            if (hero.dragon[dragon_id] < 3)
            {
                dragonGenerate d = DataGenerateManager<dragonGenerate>.GetData(dragon_id.ToString());

                int lvup_cost = d.m_lvup1;

                if (hero.dragon[dragon_id] == 2)
                {
                    lvup_cost = d.m_lvup2;
                }

                if (GetDragonSoul() >= lvup_cost)
                {
                    SetItem(1, -lvup_cost);
                    do_DragonLvUp(dragon_id);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Raises the level without any cost check, still capped at 3, and saves it under the dragon
    /// id.
    /// </summary>
    void do_DragonLvUp(int dragon_id)
    {
        if (hero.dragon.ContainsKey(dragon_id))
        {
            int new_lv = hero.dragon[dragon_id] + 1;
            if (new_lv <= 3)
            {
                hero.dragon[dragon_id] = new_lv;
                RecordManager.SaveRecord("player_dragon", dragon_id.ToString(), new_lv);
            }
        }
    }



    /// <summary>
    /// Only a dragon with a nonzero level can be made active; the game's dragon power resets only
    /// when the choice really changes.
    /// </summary>
    public bool SetActiveDragon(int dragon_id)
    {
        if (this.GetDragonLV(dragon_id) != 0)
        {
            if (hero.active_dragon != dragon_id)
            {
                Game.GetInstence().init_dragon_power();
            }
            hero.active_dragon = dragon_id;
            RecordManager.SaveRecord("PlayerInfo", "active_dragon", hero.active_dragon);
            return true;
        }
        return false;
    }

    public bool GetSeeNewDragon()
    {
        return hero.seeNewDragon;
    }

    public void SetSeeNewDragon()
    {
        hero.seeNewDragon = true;
        RecordManager.SaveRecord("PlayerInfo", "seeNewDragon", true);
    }


    /// <summary>
    /// A new dragon starts at level 1 and raises the new-dragon flag and event; a dragon already
    /// owned is left alone, with no event.
    /// </summary>
    public void AddDragon(int dragon_id)
    {
        if (!hero.dragon.ContainsKey(dragon_id))
        {
            hero.dragon[dragon_id] = 1;

            RecordManager.SaveRecord("player_dragon", dragon_id.ToString(), 1);

            SetSeeNewDragon();

            GlobalEvent.DispatchEvent(PlayerModel.PlayerModelEvents.event_get_newDragon);
        }
    }

    /// <summary>
    /// Applies an item delta. Some ids and table functions trigger effects instead of a stored
    /// count; all other items change a saved count that must not go below zero, and the result says
    /// whether the change was applied.
    /// </summary>
    public bool SetItem(int item_id, int num)
    {
        Debug.Log("SetITEM  " + item_id + " " + num);
        // A positive amount of item 108 switches on unlimited stamina and stores no count.
        if (item_id == 108 && num > 0)
        {
            this.SetUnlimitPower();
            return true;
        }

        // Item 112 sets VIP and then still falls through to the normal count update.
        if (item_id == 112)
        {
            this.SetVIP();
        }
        // -1 is the "no item" marker that ChoseItemLoot returns for a failed draw.
        if (item_id == -1)
        {
            return false;
        }

        // Routing by the item table: function 100 changes stamina by m_func_info times num, so 5
        // times 2 adds 10; 101 and 102 extend the game's revive clicks or time; type 2 grants the
        // dragon whose id is m_func and ignores num; function 10 moves the count onto item 100.
        itemGenerate i_obj = DataGenerateManager<itemGenerate>.GetData(item_id.ToString());

        if (i_obj.m_func == 100)
        {
            this.ChangeHealthPower(i_obj.m_func_info*num);
            NotiItem(item_id);
            return true;
        }
        else if (i_obj.m_func == 101)
        {

            Game.GetInstence().Revive_max_click(i_obj.m_func_info * num);
            NotiItem(item_id);
            return true;
        }
        else if (i_obj.m_func == 102)
        {
            Game.GetInstence().Revive_max_time(i_obj.m_func_info * num);
            NotiItem(item_id);
            return true;
        }
        else if (i_obj.m_type == 2)
        {
            this.AddDragon(i_obj.m_func);
            NotiItem(item_id);
            return true;
        }
        else if (i_obj.m_func == 10)
        {
            item_id = 100;

        }

        

        // The new total must stay at zero or above: holding 3 and passing -5 returns false and
        // stores nothing.
        if (hero.item.ContainsKey(item_id))
        {
            int new_num = hero.item[item_id] + num;
            if (new_num >= 0)
            {

                if (num < 0)
                {
                    SendDataEvent("ItemUse_" + item_id, -num);
                }
                else if (num > 0)
                {
                    SendDataEvent("ItemGet_" + item_id, num);
                }

                // Item 100 gets extra analytics, and its spends also feed achievement 5.
                if (item_id == 100)
                {
                    if (num < 0)
                    {

                        SendDataEvent("DiamondsUse", -num);

                        AchievementModel.SetAchievementVal(5,"rec_diamond", -num);
                    }
                    else if (num > 0)
                    {
                        SendDataEvent("DiamondsGet", num);
                    }
                }

                hero.item[item_id] = new_num;
                RecordManager.SaveRecord("player_item", item_id.ToString(), new_num);
                GlobalEvent.DispatchEvent(PlayerModel.PlayerModelEvents.hero_property_change);
                NotiItem(item_id);
                return true;
            }
            NotiItem(item_id);
            return false;
        }
        else
        {
            // A first-time item cannot start negative.
            if (num >= 0)
            {

                SendDataEvent("ItemGet_" + item_id, num);

                hero.item[item_id] = num;
                RecordManager.SaveRecord("player_item", item_id.ToString(), num);
                GlobalEvent.DispatchEvent(PlayerModel.PlayerModelEvents.hero_property_change);
                NotiItem(item_id);
                return true;
            }
            NotiItem(item_id);
            return false;
        }







    }
    /// <summary>
    /// Sends the item-specific event for 106 or 107 and then hero_property_change, which means
    /// successful SetItem calls send that event twice.
    /// </summary>
    void NotiItem(int item_id)
    {
        if (item_id == 106)
        {
            GlobalEvent.DispatchEvent(PlayerModel.PlayerModelEvents.event_4_evil_nangua);
        }
        if (item_id == 107)
        {
            GlobalEvent.DispatchEvent(PlayerModel.PlayerModelEvents.event_4_evil_tangguo);
        }
        GlobalEvent.DispatchEvent(PlayerModel.PlayerModelEvents.hero_property_change);
    }



    /// <summary>
    /// Same routing as SetItem without its special ids, the item 100 redirect, the achievement or
    /// its own events; stamina and dragon rewards still send the events that ChangeHealthPower and
    /// AddDragon raise.
    /// </summary>
    public bool SetItemNoEvent(int item_id, int num)
    {
        itemGenerate i_obj = DataGenerateManager<itemGenerate>.GetData(item_id.ToString());

        if (i_obj.m_func == 100)
        {
            this.ChangeHealthPower(i_obj.m_func_info * num);
            return true;
        }
        else if (i_obj.m_func == 101)
        {
            Game.GetInstence().Revive_max_click(i_obj.m_func_info * num);

            return true;
        }
        else if (i_obj.m_func == 102)
        {
            Game.GetInstence().Revive_max_time(i_obj.m_func_info * num);
            return true;
        }
        else if (i_obj.m_type == 2)
        {
            this.AddDragon(i_obj.m_func);
            return true;
        }


        if (hero.item.ContainsKey(item_id))
        {
            int new_num = hero.item[item_id] + num;
            if (new_num >= 0)
            {

                if (num < 0)
                {
                    SendDataEvent("ItemUse_" + item_id.ToString(), -num);
                }
                else if (num > 0)
                {
                    SendDataEvent("ItemGet_" + item_id.ToString(), num);
                }

                if (item_id == 100)
                {
                    if (num < 0)
                    {
                        SendDataEvent("DiamondsUse", -num);
                    }
                    else if (num > 0)
                    {
                        SendDataEvent("DiamondsGet", num);
                    }
                }

                hero.item[item_id] = new_num;
                RecordManager.SaveRecord("player_item", item_id.ToString(), new_num);

                return true;
            }
            return false;
        }
        else
        {
            if (num >= 0)
            {
                SendDataEvent("ItemGet_" + item_id.ToString(), num);
                hero.item[item_id] = num;
                RecordManager.SaveRecord("player_item", item_id.ToString(), num);
                return true;
            }
            return false;
        }





    }

    /// <summary>
    /// Returns every held item, zero counts included, whose type column in the item table equals
    /// type, with 3 as the default.
    /// </summary>
    public Dictionary<int, int> GetAllItem(int type = 3)
    {
        Dictionary<int, int> temp = new Dictionary<int, int>();
        int stop = hero.item.Count;
        foreach (var item in hero.item)
        {
            if (this.GetItemData().GetLineFromKey(item.Key.ToString()).GetInt("type") == type)
            {
                temp.Add(item.Key, item.Value);

            }
        }

        return temp;
    }



    /// <summary>
    /// Finds the highest level id from 7001 to 7099 that has stars and returns the next one,
    /// ignoring gaps: stars on 7001 and 7003 give 7004, and none gives c_minHallowmasLevelID plus
    /// one.
    /// </summary>
    public int GetPumpkinStageLv()
    {
        int ret = LevelInfo.c_minHallowmasLevelID;
        for (int i = 7001; i < 7100; i++)
        {
            if (GetStart(i) > 0)
            {
                ret = i;
            }

        }
        return ret + 1;
    }




    /// <summary>
    /// Levels with no record read as 0 stars.
    /// </summary>
    public int GetStart(int lv)
    {
        int ret = 0;
        if (hero.stage_star.ContainsKey(lv))
        {
            ret = hero.stage_star[lv];
        }
        return ret;
    }

    /// <summary>
    /// Stores only an improvement; an unrecorded level counts as -1, so even a star count of 0 gets
    /// saved once.
    /// </summary>
    public void SetStageStar(int lv, int star)
    {

        int star_current = -1;

        Debug.Log("<color=red>SetStageStar ============================</color> "+lv + " " + star);

        if (hero.stage_star.ContainsKey(lv))
        {
            star_current = hero.stage_star[lv];
        }

        if (star > star_current)
        {
            hero.stage_star[lv] = star;
            RecordManager.SaveRecord("stage_star", lv.ToString(), star);
        }

    }

    /// <summary>
    /// Reads the shop row's pay item and cost; the cost is taken first, and ok runs only when the
    /// granting SetItem returns true.
    /// </summary>
    public void BuyItem(string id, buyfun ok = null, buyfun cancel = null)
    {
        DataTable t = GetShopData();
        SingleData s = t.GetLineFromKey(id);

        bool pay_able = false;

        int pay_id = s.GetInt("pay");
        int cost_val = s.GetInt("cost");
        if (GetItem(pay_id) >= cost_val)
        {
            pay_able = true;
        }

        if (pay_able)
        {
            this.SetItem(pay_id, -cost_val);
            if (this.SetItem(s.GetInt("item"), s.GetInt("num")))
            {
                if (s.GetInt("item") == 100)
                {
                    SendDataEvent("DiamondsBuy", s.GetInt("num"));
                }

                if (ok != null)
                {
                    ok(id);
                }
            }
        }
        else
        {
            if (cancel != null)
            {
                cancel();
            }
        }
    }

    /// <summary>
    /// Applies the same daily reset as InitStage, then, while ad uses remain, starts the ad
    /// cooldown, spends one use and grants 10 of item 100 with a popup.
    /// </summary>
    void AdAddHealth()
    {

        if (hero.ADHealthPowerDay != DateTime.Now.ToString("d"))
        {
            hero.ADHealthPowerDay = DateTime.Now.ToString("d");
            RecordManager.SaveRecord("PlayerInfo", "ADHealthPowerDay", hero.ADHealthPowerDay);
            hero.ADHealthPowerDayRem = DayMAXAdHealth;
            RecordManager.SaveRecord("PlayerInfo", "ADHealthPowerDayRem", hero.ADHealthPowerDayRem);
        }

        if (hero.ADHealthPowerDayRem > 0)
        {

            hero.ADPlayCD = hero.ADPlayCD_ONE + GetTimeStap();

            RecordManager.SaveRecord("PlayerInfo", "ADPlayCD", hero.ADPlayCD);


            hero.ADHealthPowerDayRem = hero.ADHealthPowerDayRem - 1;

            RecordManager.SaveRecord("PlayerInfo", "ADHealthPowerDayRem", hero.ADHealthPowerDayRem);

            ADAddDiamond(10);

            AlterManager.GetInstence().PopGoodsNobg("100", 10, 2);
        }
    }


    public int GetDiamond()
    {
        return GetItem(100);
    }


    public int GetPower()
    {
        return GetHealthPower();
    }
    public int GetLittlePower()
    {
        return GetItem(102);
    }

    public int GetBigPower()
    {
        return GetItem(103);
    }
    public int GetDragonSoul()
    {
        return GetItem(1);
    }

    public void SetDragonSoul(int num)
    {
        SetItem(1, num);
    }


    /// <summary>
    /// Seconds until the ad cooldown set by AdAddHealth ends, or 0 once it has passed.
    /// </summary>
    public int GetAdCd()
    {

        int val = hero.ADPlayCD - GetTimeStap();


        if (val >= 0)
        {
            return val;
        }
        return 0;
    }


    public void RanDragonSoul(Game.BoxData fb_old)
    {
    }

    /// <summary>
    /// Plays the soul animation, then passes count to SetItem on item 1 as a delta.
    /// </summary>
    public void EggDragonSoul(Game.BoxData fb_old, int count)
    {
        ShowText.PlayDragonSoulAnim(Game.GetInstence().showTextWindow, fb_old, 1);
        this.SetDragonSoul(count);
    }

    /// <summary>
    /// Negative amounts are ignored, so this path can only add.
    /// </summary>
    void AddDiamond(int add_num)
    {
        if (add_num >= 0)
        {
            this.SetItem(100, add_num);
        }
    }

    public void ADAddDiamond(int add_num)
    {
        AddDiamond(add_num);
    }
    
    /// <summary>
    /// The diamond reward refreshes the level window's cooldown after granting; the continue reward
    /// adds 5 moves or 10 time units to match the current level's limit type.
    /// </summary>
    public void ADComplate(ADAwardType adt)
    {
        if (adt == ADAwardType.ADDDiamond)
        {
            SendDataEvent("FreeLife", Game.GetInstence().now_lv);
            AdAddHealth();
            UIManager.GetUI<LevelWindow>().UpdateADDiamondCD();

        }
        else if (adt == ADAwardType.ADContinueClick5)
        {

            if (Game.GetInstence().Players_max_type == LIMIT.CLICK)
            {
                SendDataEvent("AdsAddStep", Game.GetInstence().now_lv);
                GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_ADS_step);
                Game.GetInstence().Revive_max_click(5);
            }
            else if (Game.GetInstence().Players_max_type == LIMIT.TIME)
            {
                SendDataEvent("AdsAddTime", Game.GetInstence().now_lv);
                GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_ADS_step);
                Game.GetInstence().Revive_max_time(10);
            }
        }
    }





    /// <summary>
    /// Wraps every analytics event as a name and info pair in a dictionary for SDKManager.Log.
    /// </summary>
    public void SendDataEvent(string name, object infos)
    {
        Dictionary<string, object> para = new Dictionary<string, object>();
        para["name"] = name;
        para["info"] = infos;
        SDKManager.Log(name, para);
    }








    /// <summary>
    /// True only when every dragon id from 10000 to 10006 has a nonzero level; a nonzero test level
    /// makes it true.
    /// </summary>
    private bool have_all_dragon()
    {
        for (int i = 10000; i <= 10006; i++)
        {
            if (GetDragonLV(i) == 0)
            {
                return false;
            }
        }
        return true;






    }




    /// <summary>
    /// Draws a reward that costs dragon soul (item 1) from a row of the dragonsoul table. The first
    /// draw is fixed: item 201 priced from row "2", granted here if affordable. Later draws come
    /// from row "1" and are only returned; Lotto_Add_Item grants them.
    /// </summary>
    public item_info ChoseItemLoot(bool is_ad)
    {
        string data_line = string.Empty;
        item_info item = new item_info();
        item.item_id = -1;
        item.item_num = -1;


        ///首次
        if (hero.have_first_chose == 0)
        {
            data_line = "2";
            item.item_id = 201;

            item.need_soul = this.GetDragonSoulData().GetLineFromKey(data_line).GetInt("soulnum");
            item.item_num = 1;
            if (GetDragonSoul() >= item.need_soul)
            {
                this.SetItem(item.item_id, item.item_num);
                hero.have_first_chose = 1;
                RecordManager.SaveRecord("PlayerInfo", "have_first_chose", hero.have_first_chose);
            }

        }
        else
        {

            data_line = "1";
            bool have_all = false;

            // Up to 100 draws are tried; if each one hits a dragon the player already owns, the
            // last draw is kept.
            int max_do = 100;

            do
            {

                have_all = false;

                max_do--;



                item = do_ChoseItemLoot(data_line);

                // An id of 0 means no slot was hit, and the loop stops with that result.
                if (item.item_id == 0)
                {
                    break;
                }

                SingleData s = this.GetItemData().GetLineFromKey(item.item_id.ToString());


                if (s.GetInt("type") == 2)
                {
                    Debug.Log("item.vvv1 =========== " + item.item_id);
                    if (have_all_dragon())
                    {
                        Debug.Log("item.vvv2 =========== " + item.item_id);
                        have_all = true;
                    }
                    else
                    {
                        Debug.Log("item.vvv3 =========== " + item.item_id);
                        if (this.GetDragonLV(s.GetInt("func")) != 0)
                        {
                            Debug.Log("item.vvv4 =========== " + item.item_id);
                            have_all = true;
                        }
                    }
                }

                if (!have_all)
                {
                    break;

                }





            } while (max_do > 0);





        }
        // The price is read again from the chosen row; when the balance is short and is_ad is true
        // the deduction is still tried, but SetItem rejects it because the total would go below
        // zero.
        item.need_soul = this.GetDragonSoulData().GetLineFromKey(data_line).GetInt("soulnum");
        if (GetDragonSoul() >= item.need_soul)
        {
            this.SetItem(1, -item.need_soul);
        }
        else if (is_ad)
        {
            this.SetItem(1, -item.need_soul);
        }
        else
        {
            // -1 marks a draw the player cannot afford; SetItem returns false at once for that id.
            item.item_id = -1;
            item.item_num = -1;
        }






        return item;
    }

    /// <summary>
    /// Grants a drawn item through SetItem, with all its events and special routing.
    /// </summary>
    public void Lotto_Add_Item(item_info item)
    {
        this.SetItem(item.item_id, item.item_num);
    }
    public void Lotto_Add_Item_No_Event(item_info item)
    {
        this.SetItemNoEvent(item.item_id, item.item_num);
    }




    public void HaveWatchAdsEnterStage()
    {
        Debug.Log("HaveWatchAdsEnterStage =====");
        hero.WatchAdsEnterStage = true;
    }
    //轮盘
    private item_info do_ChoseItemLoot(string line_id)
    {


        item_info ret = new item_info();
        ret.item_id = 0;
        ret.item_num = 0;

        SingleData s = this.GetDragonSoulData().GetLineFromKey(line_id);
        int rand = RandomService.GetRand(1, 10001);

        int rate_do = 0;
        for (int i_do = 1; i_do < 21; i_do++)
        {
            if (s.GetInt("item_" + i_do) == 0)
            {
                break;
            }

            rate_do = rate_do + s.GetInt("itemrat_" + i_do);
            if (rand <= rate_do)
            {
                ret.item_id = s.GetInt("item_" + i_do);
                ret.item_num = s.GetInt("itemnum_" + i_do);
                break;
            }
        }

        return ret;


    }



    /// <summary>
    /// Volume settings live in the PlayerInfo group and read as 1 when never saved.
    /// </summary>
    private const string c_Sound = "SoundVolume";
    private const string c_Music = "MusicVolume";
    public void SaveSoundVolume(float value)
    {
        RecordManager.SaveRecord("PlayerInfo", c_Sound, value);
    }

    public float GetSoundVolume()
    {
        return RecordManager.GetFloatRecord("PlayerInfo", c_Sound, 1f);
    }

    public void SaveMusicVolume(float value)
    {
        RecordManager.SaveRecord("PlayerInfo", c_Music, value);
    }

    public float GetMusicVolume()
    {
        return RecordManager.GetFloatRecord("PlayerInfo", c_Music, 1f);
    }


    /// <summary>
    /// Result of a loot draw: item_id -1 marks failure and need_soul is the price read from the
    /// table.
    /// </summary>
    public class item_info
    {
        public int item_id;
        public int item_num;
        public int need_soul;
        public item_info()
        {
        }
    }



    /// <summary>
    /// Grants a shop row's goods. Each "id:num" entry in gain_items goes through SetItem and gets a
    /// popup shown 0.5 seconds later than the previous one, skipping item 112; empty entries are
    /// skipped, and a malformed entry throws. Rows with no entries grant their single item and num
    /// instead.
    /// </summary>
    public void PopGoods(string shopid)
    {

        DataTable t = GetShopData();
        SingleData s = t.GetLineFromKey(shopid);

        string[] s_info = s.GetStringArray("gain_items");
        int len = s_info.Length;
        if (len > 0)
        {
            // The first-charge window is closed before any goods are granted.
            ApplicationStatusManager.GetStatus<MainMenuStatus>().CloseFirstChargeWindow();
            GlobalEvent.DispatchEvent(PlayerModel.PlayerModelEvents.hero_property_change);
            for (int i = 0; i < len; i++)
            {
                string item_info = s_info[i];
                if (string.IsNullOrEmpty(item_info))
                {
                    continue;
                }
                string[] info_line = item_info.Split(':');
                int item = int.Parse(info_line[0]);
                int num = int.Parse(info_line[1]);
                this.SetItem(item, num);
                SendDataEvent("DiamondsBuy", num);
                if (item == 112)
                {
                    continue;
                }

                // item and num are declared inside the loop, so each delayed callback keeps its
                // own pair of values.
                Timer.DelayCallBack(i + 0.5f, (obj) =>
                  {

                      AlterManager.GetInstence().PopGoodsNobg(item.ToString(), num, 1);
                  });
            }
        }
        else
        {
            this.SetItem(s.GetInt("item"), s.GetInt("num"));
            SendDataEvent("DiamondsBuy", s.GetInt("num"));
            AlterManager.GetInstence().PopGoodsNobg(s.GetString("id"), 0);

        }




    }

}
