using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Playing a level and its special boxes, then the board rules they rest on.</summary>
public class BoardTests
{
    static Game G { get { return Game.GetInstence(); } }

    /// <summary>Levels 1-8 open (super mode as asked), then the level started from the map as a player does.</summary>
    static GameRun Level(int lv, int seed = 1, int superMode = 0)
    {
        GameRun run = new GameRun(seed, start: false);
        GameRun.StartOnMap("PlayerInfo", "ClearStage", 8, "SP_MODE", "SP_MODE", superMode);
        UnityEngine.Random.InitState(seed);            // as the host's "seed N": the board depends on the level's start only
        GameRun.EnterLevel(lv);
        return run;
    }

    /// <summary>
    /// The click parameter is "x|y": Tap(1, 4) sends "1|4".
    /// </summary>
    static void Tap(int x, int y) { GameRun.Click("star_btn_click", x + "|" + y); }

    /// <summary>
    /// x outer, y inner; callers that compare sets go through Cells, which sorts, so this order
    /// never matters there.
    /// </summary>
    static IEnumerable<int[]> All() { for (int x = 0; x < G.mapw; x++) for (int y = 0; y < G.maph; y++) yield return new[] { x, y }; }

    /// <summary>
    /// Sorted as text so two sets compare equal whatever order they were found in: {2|3, 1|4} gives
    /// "1|4 2|3".
    /// </summary>
    static string Cells(IEnumerable<int[]> cells) { return string.Join(" ", cells.Select(c => c[0] + "|" + c[1]).OrderBy(s => s)); }

    /// <summary>
    /// A cell of id 0 is empty, so "" means every cell of the board holds something.
    /// </summary>
    static string Empty() { return Cells(All().Where(c => GameRun.Cell(c[0], c[1]) == 0)); }

    /// <summary>
    /// Both corners are inclusive: Rect(1, 2, 3, 4) is the 3x3 square from 1|2 to 3|4.
    /// </summary>
    static string Rect(int x0, int y0, int x1, int y1) { return Cells(All().Where(c => c[0] >= x0 && c[0] <= x1 && c[1] >= y0 && c[1] <= y1)); }

    static int Count(int id) { return All().Count(c => GameRun.Cell(c[0], c[1]) == id); }

    /// <summary>
    /// Counts down as boxes of that id are broken; 0 once that target is met.
    /// </summary>
    static int Target(int id) { return G.need_break_cubes[id]; }

    /// <summary>The face the board shows on an egg: its colour and the size class of its group (_0 small, _2 five, _3 six to eight, _1 nine up).</summary>
    static string Face(int x, int y)
    {
        Box b = BoxManager.GetInstance().all_box[x, y];
        // An egg whose face icon is hidden gives "", so it never matches a size class such as
        // "10002_3".
        return b.GetGameObject("img_face_icon").activeSelf ? b.GetGameObject("img_Sprite").GetComponent<SpriteRenderer>().sprite.name : "";
    }

    /// <summary>The eggs of the group at x|y (test's own search, to pick cells to tap).</summary>
    static List<int[]> Group(int x, int y)
    {
        List<int[]> g = new List<int[]> { new[] { x, y } };
        int team = G.all_box_data[x, y].Data.GetInt("eliminateTeam");
        // The bound is re-read each pass, so cells added below are searched in turn: a flood fill
        // from x|y.
        for (int i = 0; i < g.Count; i++)
            foreach (int[] n in Near(g[i][0], g[i][1]))
                if (GameRun.Cell(n[0], n[1]) / 10000 == 1 && G.all_box_data[n[0], n[1]].Data.GetInt("eliminateTeam") == team && !g.Any(c => c[0] == n[0] && c[1] == n[1])) g.Add(n);
        return g;
    }

    static IEnumerable<int[]> Near(int x, int y)
    {
        // Distance 1 along rows and columns: the four side neighbours, fewer at the edges;
        // diagonals don't count.
        return All().Where(c => Math.Abs(c[0] - x) + Math.Abs(c[1] - y) == 1);
    }

    /// <summary>Taps an egg group that touches a box of id (or, with touch false, none) and waits for the turn.</summary>
    static void TapGroup(int id, bool touch = true)
    {
        // The first cell in All order that is an egg in a group of two or more whose touching of
        // id matches touch; First throws if there is none. With id 0 and touch false it picks a
        // group with no empty neighbour.
        int[] cell = All().First(c => GameRun.Cell(c[0], c[1]) / 10000 == 1 && Group(c[0], c[1]).Count > 1
            && Group(c[0], c[1]).Any(g => Near(g[0], g[1]).Any(n => GameRun.Cell(n[0], n[1]) == id)) == touch);
        Tap(cell[0], cell[1]);
        // Long enough for the pop, the fall and the refill to finish before the next look at the
        // board.
        GameRun.Wait(3);
    }

    [Fact]
    public void PlayLevel_PopsGroupsAndCountsDownStepsAndTargets()
    {
        using (Level(1))
        {
            Assert.Equal(4, PlayerModel.GetInstence().GetHealthPower());
            Assert.Equal("10", GameRun.Text<GameUIWindow>("txt_step_num"));
            Assert.Equal("6", GameRun.Text<GameUIWindow>("tg_txt_num_0"));

            // No step is spent: the count stays at 10.
            Tap(1, 2);                                  // a lone egg only shakes
            Assert.NotEqual(0f, BoxManager.GetInstance().all_box[1, 2].transform.localEulerAngles.z);
            GameRun.Wait(1);
            Assert.Equal(10003, GameRun.Cell(1, 2));
            Assert.Equal("10", GameRun.Text<GameUIWindow>("txt_step_num"));

            Tap(1, 4);                                  // three red eggs pop, the eggs above fall, new ones drop
            GameRun.Wait(2);
            Assert.Equal("9", GameRun.Text<GameUIWindow>("txt_step_num"));
            Assert.Equal("3", GameRun.Text<GameUIWindow>("tg_txt_num_0"));
            // 10 points per egg: 3 eggs give 30, and the target drops from 6 to 3.
            Assert.Equal(30, G.now_score);
            Assert.True(GameRun.Window<GameUIWindow>().GetSlider("slider_score").value > 0);
            Assert.False(GameRun.Active<GameUIWindow>("xingxing_0"));
            Assert.Equal(new[] { 10001, 10002, 10002 }, new[] { GameRun.Cell(1, 4), GameRun.Cell(2, 4), GameRun.Cell(3, 4) });
            Assert.Equal("", Empty());

            Tap(0, 1);                                  // the other three: first star
            GameRun.Wait(1);
            // Another 3 x 10, so 60 in all, and the target of 10000 reaches 0.
            Assert.Equal(60, G.now_score);
            Assert.True(GameRun.Active<GameUIWindow>("xingxing_0"));
            Assert.Equal(0, Target(10000));
        }
    }

    [Fact]
    public void SpecialBoxes_GroupOfSevenMergesIntoASquareBomb()
    {
        using (Level(1))
        {
            Tap(1, 4);
            GameRun.Wait(2);
            // the green eggs joined in rows and columns show the 6-8 face; the green one only corner to corner does not
            Assert.Equal("2|3 2|4 3|4 4|4 5|2 5|3 5|4", Cells(All().Where(c => Face(c[0], c[1]) == "10002_3")));
            Assert.Equal("10002_0", Face(3, 2));

            Tap(2, 3);
            GameRun.Wait(2);
            // Tapping one of the seven merges them into a square bomb at the tapped cell and
            // spends a step (9 to 8).
            Assert.Equal(20002, GameRun.Cell(2, 3));
            Assert.Equal("8", GameRun.Text<GameUIWindow>("txt_step_num"));

            Tap(2, 3);                                  // the bomb clears its 3x3 square
            // Checked before waiting: the square is empty at once and refilled only after the
            // wait.
            Assert.Equal(Rect(1, 2, 3, 4), Empty());
            GameRun.Wait(2);
            Assert.Equal("", Empty());
            Assert.Equal("7", GameRun.Text<GameUIWindow>("txt_step_num"));

            // Nothing is asserted afterwards; the call only has to run through without a callback.
            Game.BoxData[] magic = { G.all_box_data[0, 0], G.all_box_data[1, 0] };
            BoxManager.GetInstance().TowOrMoreMagicBox(magic.ToList(), magic[0]);   // its callback is optional
            GameRun.Wait(2);
        }
    }

    [Fact]
    public void GroupsMerge_BombKindFollowsGroupSize()
    {
        using (Level(2, seed: 28))
        {
            int colour = GameRun.Cell(0, 1);
            // Nine cells of the tapped colour show the nine-and-up face.
            Assert.Equal("0|1 0|2 0|3 1|1 1|3 1|4 2|3 2|4 2|5", Cells(All().Where(c => Face(c[0], c[1]) == colour + "_1")));
            Assert.Equal("4|1 5|1 5|2 6|1 6|2", Cells(All().Where(c => Face(c[0], c[1]).EndsWith("_2"))));
            Tap(0, 1);                                  // nine and more: the magic box of that colour
            GameRun.Wait(2);
            // colour + 10100: red 10000 becomes 20100, the magic box id that BombCombos looks for.
            Assert.Equal(1, Count(colour + 10100));
            Tap(5, 1);                                  // five: a row or column bomb
            GameRun.Wait(2);
            // Either kind of line bomb counts.
            Assert.Equal(1, Count(20000) + Count(20001));
        }
    }

    [Fact]
    public void PopAndRefill_ColumnsFallAndNewEggsDropIntoPlace()
    {
        using (Level(1))
        {
            // Columns 0-2, rows 0-5, before the tap.
            int[][] before = Enumerable.Range(0, 3).Select(x => Enumerable.Range(0, 6).Select(y => GameRun.Cell(x, y)).ToArray()).ToArray();
            Tap(0, 1);
            GameRun.Wait(2);
            for (int x = 0; x < 3; x++)
            {
                Assert.Equal(before[x][0], GameRun.Cell(x, 0));
                // Tap(0, 1) pops row 1 of columns 0-2: row 0 stays, rows 1-4 take what was one row
                // higher, and row 5 only has to hold an egg.
                for (int y = 1; y < 5; y++) Assert.Equal(before[x][y + 1], GameRun.Cell(x, y));
                Assert.Contains(GameRun.Cell(x, 5), new[] { 10000, 10001, 10002, 10003 });
            }
            foreach (int[] c in All())                  // every egg shown where its cell is, as what it is
            {
                Box box = BoxManager.GetInstance().all_box[c[0], c[1]];
                Assert.Equal(GameRun.Cell(c[0], c[1]), box.Data.GetInt("ID"));
                // Each box view must sit exactly on its back tile once the fall ends.
                Assert.Equal(BoxManager.GetInstance().all_back_box[c[0], c[1]].transform.localPosition, box.transform.localPosition);
            }
        }
    }

    [Fact]
    public void BombRanges_RowColumnAndSquare()
    {
        using (Level(4))
        {
            Assert.Equal(20000, GameRun.Cell(6, 3));
            Tap(6, 3);
            // Checked before waiting: 20000 clears its whole row, y = 3 for x 0-6.
            Assert.Equal(Rect(0, 3, 6, 3), Empty());
            GameRun.Wait(2);
            Assert.Equal(20001, GameRun.Cell(6, 5));
            Tap(6, 5);
            // 20001 clears its whole column, x = 6 for y 0-6.
            Assert.Equal(Rect(6, 0, 6, 6), Empty());
            GameRun.Wait(2);
            Assert.Equal(20002, GameRun.Cell(5, 1));
            Tap(5, 1);
            // 20002 clears the 3x3 around 5|1: x 4-6, y 0-2.
            Assert.Equal(Rect(4, 0, 6, 2), Empty());
        }
    }

    [Fact]
    public void BombCombos_SideBySideBombsCombineAndChain()
    {
        using (Level(4))
        {
            Tap(1, 1);                                  // row + column bomb side by side: row and column at once
            GameRun.Wait(0.2f);                         // but the square bomb they hit stays until it goes off
            Assert.Equal(Cells(All().Where(c => (c[0] == 1 || c[1] == 1) && !(c[0] == 5 && c[1] == 1))), Empty());
            Assert.Equal(20002, GameRun.Cell(5, 1));
            GameRun.Wait(0.15f);                        // then the square bomb it hit in the row
            // After 0.35 s in all, the square bomb's x 4-6, y 0-2 around 5|1 is empty too.
            Assert.Equal(Cells(All().Where(c => c[0] == 1 || c[1] == 1 || c[0] >= 4 && c[1] <= 2)), Empty());
            GameRun.Wait(3);

            int[] magic = All().First(c => GameRun.Cell(c[0], c[1]) == 20100);
            // A row bomb sits right above the magic box, so tapping the box combines the two.
            Assert.Equal(20000, GameRun.Cell(magic[0], magic[1] + 1));
            List<int[]> reds = All().Where(c => GameRun.Cell(c[0], c[1]) == 10000).ToList();
            Tap(magic[0], magic[1]);                    // magic box + bomb: the eggs of the magic box's colour turn to line bombs
            GameRun.Wait(0.2f);
            Assert.Equal(0, Count(10000));
            // Each former red is now empty or a line bomb; id / 10 == 2000 covers 20000-20009, so
            // at least one is still a bomb.
            Assert.All(reds, c => Assert.Contains(GameRun.Cell(c[0], c[1]), new[] { 0, 20000, 20001 }));
            Assert.Contains(reds, c => GameRun.Cell(c[0], c[1]) / 10 == 2000);
            GameRun.Wait(5);                            // and every bomb on the board goes off
            // id / 100 == 200 covers 20000-20099: no bomb of any kind is left.
            Assert.DoesNotContain(All(), c => GameRun.Cell(c[0], c[1]) / 100 == 200);
        }
        using (Level(1, superMode: 1))                  // super mode: every group merges, two into a line bomb, more into a square one
        {
            Tap(1, 4);
            GameRun.Wait(2);
            // In super mode the three red eggs already make a square bomb.
            Assert.Equal(20002, GameRun.Cell(1, 4));
            Tap(0, 3);
            GameRun.Wait(2);
            Assert.Contains(GameRun.Cell(0, 3), new[] { 20000, 20001 });
            Assert.Equal(20002, GameRun.Cell(1, 3));    // fell beside it
            Tap(0, 3);                                  // square + line bomb: three rows and three columns
            GameRun.Wait(0.2f);
            // Three columns and three rows around the tapped 0|3: columns -1 to 1 cut to 0-1 at
            // the left edge, rows 2-4.
            Assert.Equal(Cells(All().Where(c => c[0] <= 1 || c[1] >= 2 && c[1] <= 4)), Empty());
        }
    }

    [Fact]
    public void MagicBox_ClearsEveryEggOfItsColour()
    {
        using (Level(4))
        {
            // The tapped 3|4 is added because the magic box empties with its colour.
            string blues = Cells(All().Where(c => GameRun.Cell(c[0], c[1]) == 10001).Append(new[] { 3, 4 }));
            int score = G.now_score;
            Tap(3, 4);
            Assert.Equal(blues, Empty());
            GameRun.Wait(2);
            // 50 for the magic box plus 10 per blue egg: with 6 blues, score + 50 + 60.
            Assert.Equal(score + 50 + 10 * (blues.Split(' ').Length - 1), G.now_score);
            Assert.Equal("", Empty());
        }
    }

    [Fact]
    public void Ice_SpreadsToANeighbourOnTurnsThatBreakNone()
    {
        using (Level(2))
        {
            Assert.Equal(3, Count(30000));
            TapGroup(30000, touch: false);
            Assert.Equal(4, Count(30000));              // one egg beside the ice froze
            // Spreading adds ice but leaves the target at 3.
            Assert.Equal(3, Target(30000));
            TapGroup(30000);                            // breaking ice: the target counts it, nothing spreads
            Assert.True(Target(30000) < 3);
            // Each broken ice lowers both count and target by one: with target 1, two broke and 4
            // - 2 = 2 are left.
            Assert.Equal(4 - (3 - Target(30000)), Count(30000));
        }
    }

    [Fact]
    public void EvilEggs_CountDownEachTurnThenHatchIntoTwo()
    {
        using (Level(7))
        {
            Assert.Equal(3, Count(30060));
            // Four turns in which no popped group touches an evil egg.
            for (int turn = 1; turn < 5; turn++) TapGroup(30060, touch: false);
            // The counter drops by one each turn: 5 - 4 = 1 after the fourth.
            Assert.All(All().Where(c => GameRun.Cell(c[0], c[1]) == 30060), c => Assert.Equal(1, G.all_box_data[c[0], c[1]].evilmoves));
            int[] evil = All().First(c => GameRun.Cell(c[0], c[1]) == 30060);
            Assert.Equal("1", BoxManager.GetInstance().all_box[evil[0], evil[1]].GetGameObject("txt_num").GetComponent<UnityEngine.UI.Text>().text);
            TapGroup(30060, touch: false);              // the fifth turn: each hatches into two new ones
            Assert.Equal(6, Count(30060));
            Assert.All(All().Where(c => GameRun.Cell(c[0], c[1]) == 30060), c => Assert.Equal(5, G.all_box_data[c[0], c[1]].evilmoves));
            TapGroup(30060);                            // broken beside a popped group, and counted
            Assert.True(Count(30060) < 6);
            // broken = 6 - Count; the target of 3 drops by each, floored at 0: with 2 broken,
            // Max(0, 3 - 2) = 1.
            Assert.Equal(Math.Max(0, 3 - (6 - Count(30060))), Target(30060));
        }
    }

    [Fact]
    public void Candy_BoxBrokenBesideAPopGivesCandy()
    {
        using (new GameRun())
        {
            GameRun.ToMap();
            UnityEngine.Random.InitState(1);
            PlayerModel.GetInstence().AddNangua(1);
            ApplicationStatusManager.GetStatus<MainMenuStatus>().Level2StarGame4Halloween(7001);
            GameRun.Wait(4);
            Assert.Equal(5, Count(30070));
            int candy = PlayerModel.GetInstence().GetCandy();
            TapGroup(30070);
            // Each candy box broken lowers its target (from 4) by one and gives one candy.
            Assert.Equal(5 - Count(30070), 4 - Target(30070));
            Assert.Equal(candy + 5 - Count(30070), PlayerModel.GetInstence().GetCandy());
        }
    }

    [Fact]
    public void Bubbles_BreakWithTheEggBelowAndTheMakerSpreadsThree()
    {
        using (Level(6))
        {
            // A bubble is a front cell that is set and whose is_null is false.
            Func<int> bubbles = () => All().Count(c => G.all_front_data[c[0], c[1]] != null && !G.all_front_data[c[0], c[1]].is_null);
            Assert.Equal(4, bubbles());
            Tap(5, 5);
            GameRun.Wait(3);
            Assert.Equal(3, bubbles());
            Assert.Equal(4, Target(30004));
            TapGroup(30006);                            // the bubble maker breaks and blows three bubbles
            Assert.Equal(0, Count(30006));
            // 3 left, plus 3 blown by the maker, minus those broken this turn (4 - target).
            Assert.Equal(3 + 3 - (4 - Target(30004)), bubbles());
        }
    }

    [Fact]
    public void Target_GemsReachingTheBottomRowAreGathered()
    {
        using (Level(3))
        {
            Assert.Equal(30050, GameRun.Cell(1, 2));
            int diamonds = PlayerModel.GetInstence().GetDiamond();
            // The gem at 1|2 drops to the bottom row and is gathered: one left to gather and two
            // more diamonds.
            Tap(1, 0);                                  // the pair below the gem
            GameRun.Wait(3);
            Assert.Equal(1, Target(30050));
            Assert.Equal(diamonds + 2, PlayerModel.GetInstence().GetDiamond());
            Assert.Equal("1", GameRun.Text<GameUIWindow>("tg_txt_num_0"));
        }
    }

    [Fact]
    public void Limits_StepsOrSecondsRunOutAndTheLevelIsLost()
    {
        using (Level(8))
        {
            // Three turns use up level 8's steps; groups touching an empty cell are skipped.
            for (int i = 0; i < 3; i++) TapGroup(0, touch: false);
            Assert.Equal("0", GameRun.Text<GameUIWindow>("txt_step_num"));
            GameRun.Window<LostWindow>();
        }
        using (Level(5))
        {
            int left = G.Players_max_time;
            GameRun.Wait(20);
            // Level 5 counts seconds in txt_step_num: after 20 s it shows left - 20.
            Assert.Equal((left - 20).ToString(), GameRun.Text<GameUIWindow>("txt_step_num"));
            Assert.Null(UIManager.GetUI<LostWindow>());
            // left - 19 more brings the total to left + 1 seconds, one past the limit.
            GameRun.Wait(left - 19);
            GameRun.Window<LostWindow>();
        }
    }

    [Fact]
    public void Reshuffle_ABoardWithoutMovesIsShuffled()
    {
        using (Level(5))                                // its file has no two same eggs side by side
        {
            // The board shown has at least one group of two to tap.
            Assert.Contains(All(), c => Group(c[0], c[1]).Count > 1);
            // 36 eggs, 9 of each of four colours: shuffling keeps the counts of the file.
            Assert.All(new[] { 10000, 10001, 10002, 10003 }, id => Assert.Equal(9, Count(id)));
            foreach (int[] c in All())
                Assert.Equal(GameRun.Cell(c[0], c[1]), BoxManager.GetInstance().all_box[c[0], c[1]].Data.GetInt("ID"));
        }
    }
}
