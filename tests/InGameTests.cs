/*
 * Plays whole levels through GameRun and checks items, the dragon skill, winning, losing, pause
 * and the guide. Each test builds a run with start false, has save records written before the game
 * starts, enters a level, then clicks board cells and buttons by name and asserts on Game fields,
 * player records and window texts. Helpers read the board from Game's all_box_data grid, find
 * groups of same-id eggs by flood fill, and pop them until a condition holds. Many clicks are
 * followed by a Wait so that timed game steps can run; asserts placed before that Wait check the
 * state just after the click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Items, the dragon skill, winning, losing, pause and the guide, and the rules they rest on.</summary>
public class InGameTests
{
    /// <summary>
    /// Looked up on every use, not cached, so after a retry or play-again it reads whatever
    /// instance Game.GetInstence returns at that moment.
    /// </summary>
    static Game G { get { return Game.GetInstence(); } }

    /// <summary>Records first (table, key, value ...), start, log in, open level lv's information and start it
    /// (past the AD gift box if it shows).</summary>
    static void Play(int lv, params object[] records)
    {
        // The run must be built with start false: StartOnMap writes the records and only then
        // calls Program.Start, so the game loads them as an existing save.
        GameRun.StartOnMap(records);
        GameRun.EnterLevel(lv);
        // Fails here, with the window's name, if the level did not open, rather than at a later
        // click.
        GameRun.Window<GameUIWindow>();
    }

    /// <summary>The board's egg ids, x-major (index = x * rows + y), 0 for an empty cell.</summary>
    static int[] Ids() { return G.all_box_data.Cast<Game.BoxData>().Select(b => b.is_null ? 0 : b.Data.GetInt("ID")).ToArray(); }

    /// <summary>"x|y" of a group of 2+ same eggs whose colour and cells ok accepts.</summary>
    static string Group(Func<int, List<int[]>, bool> ok)
    {
        // Dimension 0 is x and dimension 1 is y, matching GameRun.Cell's [x, y] indexing.
        int w = G.all_box_data.GetLength(0), h = G.all_box_data.GetLength(1);
        for (int x = 0; x < w; x++)
            for (int y = 0; y < h; y++)
            {
                int id = GameRun.Cell(x, y);
                // Only non-empty boxes whose "type" is 1 can seed a group; neighbours are then
                // matched by id alone.
                if (id == 0 || G.all_box_data[x, y].Data.GetInt("type") != 1) continue;
                // g is both the flood-fill queue and the visited list: i walks it while cells are
                // appended. For example, seed 0|1 with the same id at 1|1 and 1|2 grows g to three
                // cells, and the loop stops when no unvisited neighbour matches.
                var g = new List<int[]> { new[] { x, y } };
                for (int i = 0; i < g.Count; i++)
                    foreach (var n in new[] { new[] { g[i][0] + 1, g[i][1] }, new[] { g[i][0] - 1, g[i][1] }, new[] { g[i][0], g[i][1] + 1 }, new[] { g[i][0], g[i][1] - 1 } })
                        if (n[0] >= 0 && n[0] < w && n[1] >= 0 && n[1] < h && GameRun.Cell(n[0], n[1]) == id && !g.Any(c => c[0] == n[0] && c[1] == n[1])) g.Add(n);
                // Single cells never count; the first group in x-then-y scan order that ok accepts
                // wins, and its seed is returned in the "x|y" form the board click takes.
                if (g.Count > 1 && ok(id, g)) return x + "|" + y;
            }
        // null when no group passes; Win then falls back to AnyGroup through ??.
        return null;
    }

    /// <summary>
    /// The 2-second wait lets the pop finish before the next board read.
    /// </summary>
    static void Pop(string cell) { GameRun.Click("star_btn_click", cell); GameRun.Wait(2); }

    /// <summary>Pops the groups pick names until done.</summary>
    static void PopUntil(Func<bool> done, Func<string> pick)
    {
        // At most 16 pops, so a board that never meets the condition ends the loop and the Assert
        // fails the test.
        for (int i = 0; i < 16 && !done(); i++) Pop(pick());
        Assert.True(done());
    }

    static string AnyGroup() { return Group((id, g) => true); }

    /// <summary>Pops target eggs until the level is won, then waits for the map.</summary>
    static void Win()
    {
        // Groups whose id is still in need_break_cubes are preferred; when none exists any group
        // is popped so the board changes.
        PopUntil(() => G.ALL_TARGET_COUNT == 0, () => Group((id, g) => G.need_break_cubes.ContainsKey(id)) ?? AnyGroup());
        // Polls in one-second waits, up to 30, for MainMenuStatus; it asserts nothing, so callers
        // check what follows.
        for (int i = 0; i < 30 && !(ApplicationStatusManager.s_currentAppStatus is MainMenuStatus); i++) GameRun.Wait(1);
    }

    static void ToLost() { PopUntil(() => UIManager.GetUI<LostWindow>() != null, AnyGroup); }

    [Fact]
    public void UseItem_RowBombCountAndShop()
    {
        using (new GameRun(1, false))
        {
            // One item 302 is saved before the start, so its bottom button holds exactly one.
            Play(1, "player_item", "302", 1);
            GameRun.Click("img_icon", "1|302");
            Assert.Equal(302, GameStatus.use_item);
            // left and reds are read before the click, so the drop in the target count can be
            // compared with the number of id 10000 eggs in row 1.
            int left = G.need_break_cubes[10000], reds = Enumerable.Range(0, 6).Count(x => GameRun.Cell(x, 1) == 10000);
            Assert.Equal(10000, GameRun.Cell(0, 1));
            GameRun.Click("star_btn_click", "0|1");     // on a target egg: each red egg of the row counts once
            Assert.All(Enumerable.Range(0, 6), x => Assert.True(G.all_box_data[x, 1].is_null));
            Assert.Equal(left - reds, G.need_break_cubes[10000]);
            // The item is spent at the click itself, before any wait.
            Assert.Equal(0, PlayerModel.GetInstence().GetItem(302));
            GameRun.Wait(2);
            // With none left the slot shows btn_add and hides txt_num; its icon then gives the
            // alert and resets use_item to -1, while btn_add opens the shop on set_shop_id 12.
            UIBase btn = GameUIWindow.Get_Bottom(1);
            Assert.True(btn.GetGameObject("btn_add").activeSelf);
            Assert.False(btn.GetGameObject("txt_num").activeSelf);
            GameRun.Click("img_icon", "1|302");
            Assert.Equal("您没有这个道具!", GameRun.Text<AlterWindow>("txt_content"));
            Assert.Equal(-1, GameStatus.use_item);
            GameRun.Click("btn_ok");
            GameRun.Click("btn_add", "302");
            GameRun.Window<ShoppingWindow>();
            Assert.Equal(12, ShoppingWindow.set_shop_id);
        }
    }

    [Fact]
    public void DragonSkill_PowerFromEggsThenSkillElseFails()
    {
        using (new GameRun(1, false))
        {
            // Dragon 10004 is owned and also saved as active_dragon before the game starts.
            Play(1, "player_dragon", "10004", 1, "PlayerInfo", "active_dragon", 10004);
            // Non-10000 groups are popped until dragon_power reaches 10.
            PopUntil(() => G.dragon_power >= 10, () => Group((id, g) => id != 10000));
            int steps = G.Players_max_click, n = 0;
            GameRun.Click("btn_useSkill");
            Assert.True(GameRun.Active<GameUIWindow>("img_flash_bg"));
            GameRun.Click("star_btn_click", "3|3");
            GameRun.Wait(4.5f);
            // At full power the skill click adds two steps and empties the power.
            Assert.Equal(steps + 2, G.Players_max_click);
            Assert.Equal(0, G.dragon_power);
            Assert.False(GameRun.Active<GameUIWindow>("img_flash_bg"));
            // n takes the size of the group accepted (below 5); after the pop power equals it,
            // e.g. a group of 3 gives power 3.
            Pop(Group((id, g) => id != 10000 && (n = g.Count) < 5));
            Assert.Equal(n, G.dragon_power);
            GameRun.Click("btn_useSkill");
            GameRun.Click("star_btn_click", "3|3");
            // The pop cost one step, leaving steps + 1; the skill click below 10 power changes
            // neither steps nor power, and the flash stays off.
            Assert.Equal(steps + 1, G.Players_max_click);
            Assert.Equal(n, G.dragon_power);
            Assert.False(GameRun.Active<GameUIWindow>("img_flash_bg"));
        }
    }

    [Fact]
    public void WinLevel_BonusGiftStarsAndNextLevel()
    {
        using (new GameRun(1, false))
        {
            Play(1);
            // Id 10000 groups are popped first so steps are still left once ALL_TARGET_COUNT
            // reaches 0.
            PopUntil(() => G.ALL_TARGET_COUNT == 0, () => Group((id, g) => id == 10000) ?? AnyGroup());
            int left = G.Players_max_click, score = G.now_score;
            Assert.True(left > 0);
            Win();
            // The steps left are used up after the win and the score rises above its value at the
            // last pop.
            Assert.Equal(0, G.Players_max_click);
            Assert.True(G.now_score > score);
            // A first clear gives 10 diamonds and 10 dragon soul, records ClearStage 1 and the
            // star count, then the map shows level 2's information.
            Assert.Equal(10, PlayerModel.GetInstence().GetDiamond());
            Assert.Equal(10, PlayerModel.GetInstence().GetDragonSoul());
            Assert.Equal(1, RecordManager.GetIntRecord("PlayerInfo", "ClearStage"));
            Assert.Equal(G.now_star, RecordManager.GetIntRecord("stage_star", "1"));
            Assert.True(G.now_star > 0);
            Assert.Equal("关卡 2", GameRun.Text<LevelInformationWindow>("txt_lv"));
        }
    }

    [Fact]
    public void LoseLevel_TargetsLeftSkipUnpaidRetryCostsHealth()
    {
        using (new GameRun(1, false))
        {
            // ClearStage 7 lets level 8 be chosen from the map.
            Play(8, "PlayerInfo", "ClearStage", 7);
            Assert.Equal(4, PlayerModel.GetInstence().GetHealthPower());
            ToLost();
            // LostWindow shows how many 10004 targets are left.
            Assert.Equal(G.need_break_cubes[10004].ToString(), GameRun.Text<LostWindow>("txt_num_0"));
            // GameRun sets m_testPaid false, so confirming the price alert leaves ClearStage at 7
            // and LostWindow open.
            GameRun.Click("btn_next");
            Assert.Equal("是否跳过本关?\n\n2元", GameRun.Text<AlterWindow>("txt_content"));
            GameRun.Click("btn_ok");
            GameRun.Wait(1);
            Assert.Equal(7, PlayerModel.GetInstence().GetClearStage());
            GameRun.Window<LostWindow>();
            // Retry closes LostWindow, takes one health (4 to 3) and starts a game showing 3
            // steps.
            GameRun.Click("btn_retry");
            GameRun.Wait(3);
            Assert.Null(UIManager.GetUI<LostWindow>());
            Assert.Equal(3, PlayerModel.GetInstence().GetHealthPower());
            Assert.Equal("3", GameRun.Text<GameUIWindow>("txt_step_num"));
        }
    }

    [Fact]
    public void Pause_TogglesStopsTimeCloseResumesPlayAgainExit()
    {
        using (new GameRun(1, false))
        {
            Play(5, "PlayerInfo", "ClearStage", 4, "player_item", "301", 1);
            GameRun.Click("btn_pause");
            // The timer is read with the pause open; 3 seconds later it has not moved.
            int time = G.Players_max_time;
            GameRun.Wait(3);
            Assert.Equal(time, G.Players_max_time);
            // Each of these buttons sets its volume to 0; a second music click sets music back to
            // 0.9.
            GameRun.Click("btn_music");
            GameRun.Click("btn_sound");
            Assert.Equal(0f, AudioManager.s_MusicVolume);
            Assert.Equal(0f, AudioManager.s_SoundVolume);
            Assert.True(GameRun.Active<PauseWindow>("img_btn_music_not"));
            GameRun.Click("btn_music");
            Assert.Equal(0.9f, AudioManager.s_MusicVolume);
            // Closing the pause lets the timer run again.
            GameRun.Click("btn_close");
            GameRun.Wait(3);
            Assert.Null(UIManager.GetUI<PauseWindow>());
            Assert.True(G.Players_max_time < time);
            time = G.Players_max_time;
            // Play again restarts the timer above its last value and takes one health.
            GameRun.Click("btn_pause");
            GameRun.Click("btn_playagin");
            GameRun.Wait(3);
            Assert.True(G.Players_max_time > time);
            Assert.Equal(3, PlayerModel.GetInstence().GetHealthPower());
            GameRun.Click("img_icon", "0|301");         // the game screen opened again answers an item used once
            // Console.Error is swapped only around the board click and restored in finally even if
            // Click throws; exactly one "[sound] button " line must be logged.
            System.IO.TextWriter err = Console.Error;
            System.IO.StringWriter log = new System.IO.StringWriter();
            Console.SetError(log);
            try { GameRun.Click("star_btn_click", "2|2"); }
            finally { Console.SetError(err); }
            Assert.Single(log.ToString().Split('\n'), l => l.StartsWith("[sound] button "));
            // Exit returns to the map's LevelWindow and closes the game screen.
            GameRun.Click("btn_pause");
            GameRun.Click("btn_exit");
            GameRun.Wait(1);
            GameRun.Window<LevelWindow>();
            Assert.Null(UIManager.GetUI<GameUIWindow>());
        }
    }

    [Fact]
    public void Guide_MaskAndSpecialImageUntilStepDone()
    {
        using (new GameRun(1, false))
        {
            Play(1);
            Win();
            // After the first win of level 1 the map shows the guide with its mask and a 240 by
            // 240 special image.
            GuideWindow guide = GameRun.Window<GuideWindow>();
            Assert.True(guide.m_mask.activeInHierarchy);
            Assert.True(guide.m_specialImage.gameObject.activeInHierarchy);
            Assert.Equal(new Vector2(240, 240), guide.m_specialImage.GetComponent<RectTransform>().sizeDelta);
            GameRun.Click("mask");
            Assert.Null(UIManager.GetUI<GuideWindow>());
            // guide was kept from before the click, so its image can still be checked once the
            // window is closed.
            Assert.False(guide.m_specialImage.gameObject.activeSelf);
        }
    }

    static int Item(int id) { return PlayerModel.GetInstence().GetItem(id); }

    /// <summary>
    /// The item button is given as "slot|item id"; no wait separates picking the item from clicking
    /// the cell.
    /// </summary>
    static void UseItem(string button, string cell) { GameRun.Click("img_icon", button); GameRun.Click("star_btn_click", cell); }

    [Fact]
    public void Items_EachEffectRange_PaintCancelKeepsCount()
    {
        using (new GameRun(1, false))
        {
            // ClearStage 19 opens level 20; one each of items 301 and 303 to 306 is saved.
            Play(20, "PlayerInfo", "ClearStage", 19, "player_item", "301", 1, "player_item", "303", 1, "player_item", "304", 1, "player_item", "305", 1, "player_item", "306", 1);
            int[] before = Ids();
            UseItem("0|301", "2|2");
            Assert.Equal(50000, GameRun.Cell(2, 2));
            // Item 301 turns 2|2 into 50000 and changes no other cell.
            Assert.Equal(1, before.Zip(Ids(), (a, b) => a != b).Count(d => d));
            GameRun.Wait(2);
            UseItem("2|303", "3|1");
            // Item 303 empties all six cells of column x 3; the count of 6 also needs every other
            // cell to be filled.
            Assert.Equal(6, Ids().Count(i => i == 0));
            Assert.All(Enumerable.Range(0, 6), y => Assert.Equal(0, GameRun.Cell(3, y)));
            GameRun.Wait(2);
            int t = Array.IndexOf(Ids(), 10004);
            // t is a flat index into Ids with 6 rows per column, so x = t / 6 and y = t % 6; e.g.
            // t 14 gives 2|2.
            UseItem("3|304", t / 6 + "|" + t % 6);
            Assert.Equal(20104, GameRun.Cell(t / 6, t % 6));
            GameRun.Wait(2);
            int egg = GameRun.Cell(1, 1);
            UseItem("4|305", "1|1");
            // Closing the colour chooser keeps item 305, leaves the egg and resets use_item to -1.
            GameRun.Click("btn_close");
            Assert.Equal(1, Item(305));
            Assert.Equal(egg, GameRun.Cell(1, 1));
            Assert.Equal(-1, GameStatus.use_item);
            GameRun.Wait(0.5f);
            UseItem("4|305", "1|1");
            // egg_0's parameter is read before the click; the cell then takes that id.
            string paint = GameRun.Window<ChooseChangeToWindow>().GetGameObject("egg_0").GetComponent<UIClickListener>().m_pram;
            GameRun.Click("egg_0");
            Assert.Equal(int.Parse(paint), GameRun.Cell(1, 1));
            GameRun.Wait(2);
            before = Ids();
            UseItem("5|306", "0|0");
            GameRun.Wait(3);
            // Item 306 moves eggs around: the same ids in sorted order, but not in the same cells.
            Assert.Equal(before.OrderBy(i => i), Ids().OrderBy(i => i));
            Assert.NotEqual(before, Ids());
            Assert.All(new[] { 301, 303, 304, 305, 306 }, i => Assert.Equal(0, Item(i)));
            // Every item is used up and each of their slots shows btn_add.
            Assert.All(new[] { 0, 2, 3, 4, 5 }, i => Assert.True(GameUIWindow.Get_Bottom(i).GetGameObject("btn_add").activeSelf));
        }
    }

    [Fact]
    public void Items_NeverOwned_AddShownAlertThenBoardClickPops()
    {
        using (new GameRun(1, false))
        {
            Play(1);
            Assert.True(GameUIWindow.Get_Bottom(0).GetGameObject("btn_add").activeSelf);
            Assert.False(GameUIWindow.Get_Bottom(0).GetGameObject("txt_num").activeSelf);
            GameRun.Click("img_icon", "0|301");
            Assert.Equal("您没有这个道具!", GameRun.Text<AlterWindow>("txt_content"));
            GameRun.Click("btn_ok");
            Pop(AnyGroup());
            // With no item picked the board click pops as usual: steps read 9 and use_item stays
            // -1.
            Assert.Equal(9, G.Players_max_click);
            Assert.Equal(-1, GameStatus.use_item);
        }
    }

    [Fact]
    public void DragonSkill_WrongTargetFailsKeepsPower_CrateBreaks()
    {
        using (new GameRun(1, false))
        {
            // The level-1 dragon 10000 is owned and active on level 2.
            Play(2, "PlayerInfo", "ClearStage", 1, "PlayerInfo", "active_dragon", 10000, "player_dragon", "10000", 1);
            // Only groups below row 1 are popped, so the crates in row 0 stay for the skill.
            PopUntil(() => G.dragon_power >= 10, () => Group((id, g) => g.All(c => c[1] > 1)));
            int crates = G.need_break_cubes[30001], power = G.dragon_power;
            GameRun.Click("btn_useSkill");
            // On 3|4 the skill fails: power is kept and the flash stays off.
            GameRun.Click("star_btn_click", "3|4");
            Assert.Equal(power, G.dragon_power);
            Assert.False(GameRun.Active<GameUIWindow>("img_flash_bg"));
            GameRun.Wait(1);
            // First x in row 0, across 7 columns, holding a 30001 crate.
            string crate = Enumerable.Range(0, 7).Where(x => GameRun.Cell(x, 0) == 30001).Select(x => x + "|0").First();
            GameRun.Click("btn_useSkill");
            GameRun.Click("star_btn_click", crate);
            GameRun.Wait(2);
            // On a crate the skill costs 10 power and one crate comes off the target count.
            Assert.Equal(power - 10, G.dragon_power);
            Assert.Equal(crates - 1, G.need_break_cubes[30001]);
        }
        using (new GameRun(1, false))                   // level 2 skill: the crate clicked counts, then its square goes off
        {
            Play(2, "PlayerInfo", "ClearStage", 1, "PlayerInfo", "active_dragon", 10000, "player_dragon", "10000", 2);
            // The level-2 skill needs 20 power.
            PopUntil(() => G.dragon_power >= 20, () => Group((id, g) => g.All(c => c[1] > 1)));
            int crates = G.need_break_cubes[30001];
            // The clicked 30001 crate stands between two 30000 cells, yet only it comes off the
            // count.
            Assert.Equal(new[] { 30000, 30001, 30000 }, new[] { GameRun.Cell(1, 0), GameRun.Cell(2, 0), GameRun.Cell(3, 0) });
            GameRun.Click("btn_useSkill");
            GameRun.Click("star_btn_click", "2|0");
            GameRun.Wait(4);
            Assert.Equal(crates - 1, G.need_break_cubes[30001]);
        }
    }

    [Fact]
    public void Win_Again_NoGiftHigherStarsKept()
    {
        using (new GameRun(1, false))
        {
            // Level 1 already cleared, with 1 star saved.
            Play(1, "PlayerInfo", "ClearStage", 1, "stage_star", "1", 1);
            Win();
            // A replay gives no diamonds, saves the higher star count and leaves ClearStage at 1.
            Assert.Equal(0, PlayerModel.GetInstence().GetDiamond());
            Assert.True(G.now_star > 1);
            Assert.Equal(G.now_star, RecordManager.GetIntRecord("stage_star", "1"));
            Assert.Equal(1, PlayerModel.GetInstence().GetClearStage());
        }
    }

    [Fact]
    public void Lose_RetryWithoutHealthAlerts_SkipPaidJumps_BackToMap()
    {
        using (new GameRun(1, false))
        {
            // Health is saved as 1, too low for a retry.
            Play(8, "PlayerInfo", "ClearStage", 7, "PlayerInfo", "HealthPower", 1);
            ToLost();
            // Retry alerts low health; cancel returns to LostWindow.
            GameRun.Click("btn_retry");
            GameRun.Wait(1);
            Assert.Equal("体力不足!", GameRun.Text<AlterWindow>("txt_content"));
            GameRun.Click("btn_cancel");
            GameRun.Window<LostWindow>();
            // With m_testPaid true the skip goes through: ClearStage 8, 1 star recorded for level
            // 8, then the low-health alert shows again.
            AndroidPay.Instance.m_testPaid = true;
            GameRun.Click("btn_next");
            GameRun.Click("btn_ok");
            Assert.Equal(8, PlayerModel.GetInstence().GetClearStage());
            Assert.Equal(1, RecordManager.GetIntRecord("stage_star", "8"));
            Assert.Equal("体力不足!", GameRun.Text<AlterWindow>("txt_content"));
            GameRun.Click("btn_cancel");
            // Cancelling and closing LostWindow leads back to LevelWindow.
            GameRun.Click("btn_close");
            GameRun.Wait(1);
            GameRun.Window<LevelWindow>();
            Assert.Null(UIManager.GetUI<LostWindow>());
        }
    }
}
