/*
 * Drives the game headlessly through GameRun and checks what the player would see. Most tests
 * build a run with `start: false`, seed saved records with StartOnMap as table, key and value
 * triples, then click named controls, wait simulated seconds and assert on window texts, active
 * flags and PlayerModel or AchievementModel state. PopGroup and Team find a tappable pair of
 * same-coloured eggs on Game's box grid. Under and Active search a window's object tree by name.
 * The level-data and achievement tests call the models directly instead of clicking.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The dragon den, endless mode, Halloween and achievements, and the rules under them.</summary>
public class DragonsAndModesTests
{
    /// <summary>Clicks a cell of a group of 2+ eggs of colour team `team` (any team if 0); false if none.</summary>
    static bool PopGroup(int team = 0)
    {
        // Scans x-major and compares each egg only with its right (x+1) and upper (y+1) neighbour.
        // Any two side-by-side eggs have one of them at +1 in x or y from the other, so those two
        // checks find every pair. Example: team-1 eggs at 2|3 and 2|4 are found at 2|3 and clicked
        // as "2|3".
        var b = Game.GetInstence().all_box_data;
        for (int x = 0; x < b.GetLength(0); x++)
            for (int y = 0; y < b.GetLength(1); y++)
            {
                // Team gives -1 for off-grid, empty or non-egg cells, so `t > 0` skips them and a
                // neighbour of -1 never equals t.
                int t = Team(b, x, y);
                if (t > 0 && (team == 0 || t == team) && (Team(b, x + 1, y) == t || Team(b, x, y + 1) == t))
                {
                    // Clicks only the first pair found and returns at once, so each call makes one
                    // move; the caller waits for the turn to settle.
                    GameRun.Click("star_btn_click", x + "|" + y);
                    return true;
                }
            }
        // False when no pair of the asked team exists; callers write `PopGroup(1) || PopGroup()`
        // to fall back to any team.
        return false;
    }

    /// <summary>
    /// Checks only the upper bounds, which is enough because PopGroup passes only x, x+1, y and y+1
    /// with x and y from zero. The bounds test runs before indexing and is_null runs before Data is
    /// read. Cells whose type is not 1 give -1.
    /// </summary>
    static int Team(Game.BoxData[,] b, int x, int y)
    {
        if (x >= b.GetLength(0) || y >= b.GetLength(1) || b[x, y].is_null || b[x, y].Data.GetInt("type") != 1) return -1;
        return b[x, y].Data.GetInt("eliminateTeam");
    }

    /// <summary>
    /// Depth-first: each child's own name is tested before its subtree is searched, so the first
    /// match in child order wins; null when nothing matches.
    /// </summary>
    static GameObject Under(GameObject root, string name)
    {
        foreach (Transform c in root.transform)
        {
            GameObject g = c.name == name ? c.gameObject : Under(c.gameObject, name);
            if (g != null) return g;
        }
        return null;
    }

    static bool Active<T>(string parent, string name) where T : UIWindowBase
    {
        // Uses activeInHierarchy, so a child under an inactive parent reads as hidden. A missing
        // name makes Under return null and this line throw.
        return Under(GameRun.Window<T>().GetGameObject(parent), name).activeInHierarchy;
    }

    static void OpenDragonDen()
    {
        // LevelWindow.ShowDragonButton always hides btn_little_dragon (first commit): shown here as a build showing it
        GameRun.Window<LevelWindow>().GetGameObject("btn_little_dragon").SetActive(true);
        // The wait lets the den window finish opening before the test reads its texts.
        GameRun.Click("btn_little_dragon");
        GameRun.Wait(1);
    }

    [Fact]
    public void DragonDen_ListsSelectsFightsAndRises()
    {
        using (new GameRun(1, start: false))
        {
            // Dragon 10000 at level 1, dragon 10002 at level 2, and 40 of item 1, which the den
            // shows as the soul count.
            GameRun.StartOnMap("player_dragon", "10000", 1, "player_dragon", "10002", 2, "player_item", "1", 40);
            OpenDragonDen();
            Assert.Null(UIManager.GetUI<ShopBarWindow>());
            Assert.True(Active<DragonWindow>("DragonHead2", "img_head") && !Active<DragonWindow>("DragonHead3", "img_head"));
            Assert.Equal("Red Dragon", GameRun.Text<DragonWindow>("txt_name"));
            Assert.Equal("40", GameRun.Text<DragonWindow>("txt_dragonSoulNum"));

            // The second argument is the index of the clicked list entry; entry 1 is the level-2
            // Blue Dragon, so its level-2 skill icon shows and the level-3 one does not.
            GameRun.Click("btn_bg", "1");
            Assert.Equal("Blue Dragon", GameRun.Text<DragonWindow>("txt_name"));
            Assert.True(GameRun.Active<DragonWindow>("img_icon2") && !GameRun.Active<DragonWindow>("img_icon3"));
            Assert.Equal("skill_10002_2", GameRun.Window<DragonWindow>().GetImage("img_icon2").sprite.name);
            GameRun.Click("btn_fight");
            Assert.Equal(10002, PlayerModel.hero.active_dragon);
            Assert.True(GameRun.Active<DragonWindow>("btn_fighted"));

            // Worked rise: level 1 costs 30, so 40 - 30 leaves 10 souls, and the next rise is
            // quoted at 60.
            GameRun.Click("btn_bg", "0");
            Assert.Equal("30", GameRun.Text<DragonWindow>("txt_riseNum"));
            GameRun.Click("btn_rise");
            Assert.Equal(2, PlayerModel.hero.dragon[10000]);
            Assert.Equal("10", GameRun.Text<DragonWindow>("txt_dragonSoulNum"));
            Assert.Equal("60", GameRun.Text<DragonWindow>("txt_riseNum"));
            Assert.True(GameRun.Active<DragonWindow>("img_star2"));

            // Closing the den waits a second, then expects the shop bar that was hidden while the
            // den was open to be back.
            GameRun.Click("btn_close");
            GameRun.Wait(1);
            Assert.Null(UIManager.GetUI<DragonWindow>());
            GameRun.Window<ShopBarWindow>();
        }
    }

    [Fact]
    public void DragonRise_LevelTwoCostsLvup2_ShortOfSoulOffersShop_LevelThreeIsMax()
    {
        using (new GameRun(1, start: false))
        {
            // Dragon 10001 at level 2 costs 60 to rise, one more than the 59 held, so the rise is
            // refused, the level stays 2 and an alert offers the shop.
            GameRun.StartOnMap("player_dragon", "10001", 2, "player_dragon", "10003", 3, "player_item", "1", 59);
            OpenDragonDen();
            Assert.Equal("60", GameRun.Text<DragonWindow>("txt_riseNum"));
            GameRun.Click("btn_rise");
            Assert.Equal(2, PlayerModel.hero.dragon[10001]);
            Assert.Equal(59, PlayerModel.GetInstence().GetDragonSoul());
            GameRun.Wait(1);
            Assert.Equal("not enough dragon soul, buy?", GameRun.Text<AlterWindow>("txt_content"));
            GameRun.Click("btn_ok");
            GameRun.Wait(1);
            Assert.Equal(ShoppingWindow.Shopping.props, ShoppingWindow.btn_idx);
            Assert.True(GameRun.Active<ShoppingWindow>("img_props_on"));
            GameRun.Click("btn_close");
            GameRun.Wait(1);

            // The assertions expect this call to bring the 59 souls up to exactly the 60 the rise
            // costs, leaving 0 and reaching the top level.
            PlayerModel.GetInstence().SetDragonSoul(1);
            GameRun.Click("btn_rise");
            Assert.Equal(3, PlayerModel.hero.dragon[10001]);
            Assert.Equal(0, PlayerModel.GetInstence().GetDragonSoul());
            Assert.True(GameRun.Active<DragonWindow>("btn_max"));

            GameRun.Click("btn_bg", "1");
            Assert.True(GameRun.Active<DragonWindow>("btn_max"));
            // Refused both for dragon 10003, already at level 3, and for 10005, which the player
            // was never given.
            Assert.False(PlayerModel.GetInstence().DragonLvUp(10003));
            Assert.False(PlayerModel.GetInstence().DragonLvUp(10005));
        }
    }

    [Fact]
    public void Endless_StartsAt5001AndScrollsStagesUntilTheLast()
    {
        using (new GameRun(3, start: false))
        {
            // Clearing stage 19 opens endless mode; endless play starts at level 5001.
            GameRun.StartOnMap("PlayerInfo", "ClearStage", 19);
            Assert.Equal("3", GameRun.Text<LevelWindow>("txt_endLessNum"));
            GameRun.Click("btn_limited");
            GameRun.Wait(2);
            Assert.Equal(5001, Game.GetInstence().now_lv);
            Assert.Equal(2, PlayerModel.GetInstence().unlimitStageType_max_play());
            // The bound of 20 moves keeps a stuck board from looping forever. Team 1 is tried
            // first, and any group is the fallback.
            for (int i = 0; i < 20 && Game.GetInstence().now_lv == 5001; i++)
            {
                Assert.True(PopGroup(1) || PopGroup());
                GameRun.Wait(2);
            }
            Assert.Equal(5002, Game.GetInstence().now_lv);
            // The next stage is expected to add 10 steps to whatever remained and to ask for 10
            // eggs of 10001.
            int left = Game.GetInstence().Players_max_click;
            GameRun.Wait(5);
            Assert.Equal(10, Game.GetInstence().need_break_cubes[10001]);
            Assert.Equal((left + 10).ToString(), GameRun.Text<GameUIWindow>("txt_step_num"));
            // Every cell of the 9x9 board must hold a box once the new stage has dropped in.
            for (int x = 0; x < 9; x++)
                for (int y = 0; y < 9; y++)
                    Assert.True(BoxManager.GetInstance().all_box[x, y] != null, x + "|" + y);
            // Plays until the game window closes; ending the last stage must return to the level
            // map rather than open the lost window.
            for (int i = 0; i < 20 && UIManager.GetUI<GameUIWindow>() != null; i++)
            {
                Assert.True(PopGroup(2) || PopGroup());
                GameRun.Wait(2);
            }
            GameRun.Wait(2);
            Assert.Null(UIManager.GetUI<LostWindow>());
            GameRun.Window<LevelWindow>();
        }
    }

    [Fact]
    public void EndlessEntry_LockedBefore19_LimitedByDailyCountOrCooldown()
    {
        using (new GameRun(1, start: false))
        {
            // With 18 stages cleared, entry is refused with an alert and no game window opens.
            GameRun.StartOnMap("PlayerInfo", "ClearStage", 18);
            GameRun.Click("btn_limited");
            GameRun.Wait(1);
            Assert.Equal("20关后解锁", GameRun.Text<AlterWindow>("txt_content"));
            Assert.Null(UIManager.GetUI<GameUIWindow>());

            PlayerModel pm = PlayerModel.GetInstence();
            Assert.Equal(PlayerModel.UnlimitType_COUNT, pm.GetUnlimitStageType());
            // In count mode three entries are allowed, and the fourth is refused.
            for (int i = 0; i < 3; i++)
            {
                Assert.True(pm.CanEnterUnlimitStage());
                pm.EnterUnlimitStage();
            }
            Assert.False(pm.CanEnterUnlimitStage());
            // The count survives a restart, and holding item 109 lifts the block.
            GameRun.Restart();                          // the day's count is kept
            pm = PlayerModel.GetInstence();
            Assert.False(pm.CanEnterUnlimitStage());
            pm.SetItem(109, 99999);
            Assert.True(pm.CanEnterUnlimitStage());
            pm.SetItem(109, -99999);

            // In time mode one entry starts a cooldown of about 1800 seconds; the range allows for
            // seconds passing during the test. Its start is stored in the PlayerInfo record, and
            // moving the start back by 1800 ends the cooldown.
            PlayerModel.hero.unlimitStageType = PlayerModel.UnlimitType_TIME;
            Assert.True(pm.CanEnterUnlimitStage());
            pm.EnterUnlimitStage();
            Assert.False(pm.CanEnterUnlimitStage());
            Assert.InRange(pm.GetUnlimitStageType_time(), 1790, 1800);
            Assert.Equal(PlayerModel.hero.unlimitStageType1_rev_time_start, RecordManager.GetIntRecord("PlayerInfo", "unlimitStageType1_rev_time_start"));
            PlayerModel.hero.unlimitStageType1_rev_time_start -= 1800;
            Assert.True(pm.CanEnterUnlimitStage());
        }
    }

    [Fact]
    public void EndlessLevel_ParsesDropDataByTime()
    {
        LevelInfo l = LevelInfo.GetLevelDataFromID(5001);
        Assert.True(l.IsEndlessLevel() && !l.IsHallowmasLevel());
        Assert.Equal(new[] { 10000, 10001, 10002, 10003 }, l.m_endlessDrop[0].ConvertAll(d => d.ID));
        Assert.Equal(new List<int> { 0 }, l.m_endlessDropTime);

        // Drop entries are split on "_", each read as time|ID|maxNum|weight. The "bad|1" entry
        // adds nothing. At time 0 there is one drop, 10000. At time 30 there are 20000 with maxNum
        // 2 and weight 5, then 10001 with weight 3. The times "30_0" come back in the order 0, 30.
        l = LevelInfo.GetLevelDataFromTxt(new TextAsset("levelID:5003\r\nendlessDropInfo:30|20000|2|5_0|10000|0|1_30|10001|0|3_bad|1\r\nendlessDropTime:30_0\r\n"));
        Assert.Equal(new List<int> { 0, 30 }, l.m_endlessDropTime);
        Assert.Single(l.m_endlessDrop[0]);
        List<DropInfo> at30 = l.m_endlessDrop[30];
        Assert.Equal(new[] { 20000, 10001 }, at30.ConvertAll(d => d.ID));
        Assert.Equal(2, at30[0].maxNum);
        Assert.Equal(5, at30[0].weight);
        Assert.Equal(3, at30[1].weight);
        Assert.False(LevelInfo.GetLevelDataFromID(7001).IsEndlessLevel());
    }

    [Fact]
    public void Halloween_CountsPagesAndEnteringCostsAPumpkin()
    {
        using (new GameRun(1, start: false))
        {
            // Item 106 is shown as the pumpkins (2) and item 107 as the candy (4). One star on
            // 7001 marks level 1 as passed, level 2 as current and level 3 as closed, and a closed
            // level shows no enter button.
            GameRun.StartOnMap("player_item", "106", 2, "player_item", "107", 4, "stage_star", "7001", 1);
            GameRun.Click("btn_Hallowmas");
            GameRun.Wait(1);
            Assert.Equal("2", GameRun.Text<HallowmasWindow>("txt_pumpkin"));
            Assert.Equal("4", GameRun.Text<HallowmasWindow>("txt_candy"));
            Assert.True(Active<HallowmasWindow>("HallowmasLevelItem_1", "img_status_passed"));
            Assert.True(Active<HallowmasWindow>("HallowmasLevelItem_2", "img_status_now"));
            Assert.True(Active<HallowmasWindow>("HallowmasLevelItem_3", "img_status_close"));
            Assert.False(Active<HallowmasWindow>("HallowmasLevelItem_3", "btn_levelEnter"));
            Assert.False(GameRun.Active<HallowmasWindow>("btn_last"));

            // On the second and last page only the first item slot is used, and the next button is
            // hidden.
            GameRun.Click("btn_next");
            Assert.Equal("万：11", Under(GameRun.Window<HallowmasWindow>().GetGameObject("HallowmasLevelItem_1"), "txt_levelNum").GetComponent<Text>().text);
            Assert.False(Active<HallowmasWindow>("HallowmasLevelItem_2", "HallowmasLevelItem"));
            Assert.False(GameRun.Active<HallowmasWindow>("btn_next"));
            GameRun.Click("btn_last");

            // Entering list item 1 starts level 7002 and spends one of the two pumpkins.
            GameRun.Click("btn_levelEnter", "1");
            GameRun.Wait(3);
            Assert.Equal(7002, Game.GetInstence().now_lv);
            Assert.Equal(1, PlayerModel.GetInstence().GetNangua());
        }
        using (new GameRun(1, start: false))            // level 10 reached: its page, the first, opens
        {
            // Stars on 7001 to 7009 make level 10 the current one; it sits on the first page, and
            // a next page exists.
            GameRun.StartOnMap(Enumerable.Range(7001, 9).SelectMany(lv => new object[] { "stage_star", lv.ToString(), 1 }).ToArray());
            GameRun.Click("btn_Hallowmas");
            GameRun.Wait(1);
            Assert.True(Active<HallowmasWindow>("HallowmasLevelItem_10", "img_status_now"));
            Assert.True(GameRun.Active<HallowmasWindow>("btn_next"));
        }
    }

    [Fact]
    public void Halloween_GiftOfPassedLevelOnce_NoPumpkinOffersItsShopTab()
    {
        using (new GameRun(1, start: false))
        {
            GameRun.StartOnMap("stage_star", "7001", 1);
            GameRun.Click("btn_Hallowmas");
            GameRun.Wait(1);
            // The gift of the unpassed level 2 gives nothing. The passed level's gift gives 20
            // diamonds at once and 5 candy after a delay, and a second claim changes neither.
            GameRun.Click("img_gift", "1");
            GameRun.Click("img_gift", "0");
            Assert.Equal(20, PlayerModel.GetInstence().GetDiamond());
            GameRun.Wait(3);
            Assert.Equal(5, PlayerModel.GetInstence().GetCandy());
            Assert.Equal("5", GameRun.Text<HallowmasWindow>("txt_candy"));
            GameRun.Click("img_gift", "0");
            GameRun.Wait(3.5f);
            Assert.Equal(20, PlayerModel.GetInstence().GetDiamond());
            Assert.Equal(5, PlayerModel.GetInstence().GetCandy());

            // With no pumpkins, entry opens an alert whose OK goes to the shop's pumpkin tab; the
            // shop button opens on the same tab.
            GameRun.Click("btn_levelEnter", "0");
            GameRun.Wait(1);
            Assert.Null(UIManager.GetUI<GameUIWindow>());
            Assert.Equal("南瓜不足!", GameRun.Text<AlterWindow>("txt_content"));
            GameRun.Click("btn_ok");
            GameRun.Wait(1);
            Assert.True(GameRun.Active<ShoppingWindow>("img_langua_on"));
            GameRun.Click("btn_close");
            GameRun.Click("btn_shop");
            GameRun.Wait(1);
            Assert.True(GameRun.Active<ShoppingWindow>("img_langua_on"));
            // The pumpkin offer spends all 20 diamonds from the gift for one pumpkin.
            GameRun.Click("btn_buy", "20");
            Assert.Equal(1, PlayerModel.GetInstence().GetNangua());
            Assert.Equal(0, PlayerModel.GetInstence().GetDiamond());
        }
    }

    [Fact]
    public void Achievements_ReachedRaisesRedPointAndIsClaimedOnce()
    {
        using (new GameRun(1, start: false))
        {
            // Purchase 11 in the shop must take the diamond achievement from 170 to its 200 goal,
            // which raises the red point on the map.
            GameRun.StartOnMap("player_item", "100", 300, "achievement", "rec_diamond", 170);
            Assert.False(GameRun.Active<LevelWindow>("img_achievement"));
            GameRun.Click("btn_shop");
            GameRun.Wait(1);
            GameRun.Click("btn_buy", "11");
            Assert.True(GameRun.Active<LevelWindow>("img_achievement"));
            GameRun.Click("btn_close");
            GameRun.Wait(3);

            GameRun.Click("btn_achievement");
            GameRun.Wait(1);
            List<Transform> rows = new List<Transform>();
            foreach (Transform t in GameRun.Window<AchievementWindow>().GetGameObject("lay_items").transform) rows.Add(t);
            // Third row, whose claim button carries id 5; the text shows its goal and progress.
            Text[] row5 = rows[2].GetComponentsInChildren<Text>();
            Assert.Equal("累计花费200钻石", row5[0].text);
            Assert.Equal("200/200", row5[1].text);
            Assert.Equal("0/100", rows[0].GetComponentsInChildren<Text>()[1].text);
            // Claiming gives 50 dragon souls, clears the red point and swaps the button for the
            // claimed label. The last click returns false, so a second claim is not possible.
            GameRun.Click("btn_get", "5");
            Assert.Equal(50, PlayerModel.GetInstence().GetDragonSoul());
            Assert.False(GameRun.Active<LevelWindow>("img_achievement"));
            Assert.False(Under(rows[2].gameObject, "btn_get").activeSelf);
            Assert.True(Under(rows[2].gameObject, "txt_got").activeSelf);
            Assert.False(Program.Click("btn_get", "5"));
        }
    }

    [Fact]
    public void Achievement_SumsOrKeepsMax_ClaimOnlyWhenReachedAndOnce()
    {
        using (new GameRun(1, start: false))
        {
            GameRun.StartOnMap();
            // Achievement 3 adds its values (60 + 40 = 100), while achievement 4 keeps its highest
            // value (2 stays after 1). Before either goal is reached, claiming gives nothing.
            AchievementModel.SetAchievementVal(4, "rec_endless_max_stage", 1);
            AchievementModel.SetAchievementVal(3, "rec_normal_step", 60);
            Assert.False(AchievementModel.HaveAchievement());
            AchievementModel.GetReward("3");
            Assert.Equal(0, PlayerModel.GetInstence().GetDiamond());

            AchievementModel.SetAchievementVal(4, "rec_endless_max_stage", 2);
            AchievementModel.SetAchievementVal(4, "rec_endless_max_stage", 1);
            AchievementModel.SetAchievementVal(3, "rec_normal_step", 40);
            Assert.Equal(2, AchievementModel.GetAchievementVal("4"));
            Assert.Equal(100, AchievementModel.GetAchievementVal("3"));
            Assert.True(AchievementModel.CanGet("3") && AchievementModel.CanGet("4"));

            // Each reward pays once: two claims of 3 give 50 diamonds, not 100. The red point
            // stays until 4 is claimed as well.
            AchievementModel.GetReward("3");
            AchievementModel.GetReward("3");
            Assert.Equal(50, PlayerModel.GetInstence().GetDiamond());
            Assert.True(AchievementModel.IsGot("3") && AchievementModel.HaveAchievement());
            AchievementModel.GetReward("4");
            Assert.False(AchievementModel.HaveAchievement());
        }
    }
}
