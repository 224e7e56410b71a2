/*
 * Runs the logic of a tile-clearing board game as a single shared object. It keeps the board in
 * three grids: all_box_data for the active layer, all_back_data marking which cells exist, and
 * all_front_data for the front layer. At level start these grids are copied from BoxManager's view
 * objects. A tap goes BoxClick → Click, which routes to item use, a dragon skill, a group clear or
 * merge, or a bomb/magic chain. Each path removes cells logically with
 * DelBoxData/DelBoxDataNotShow, asks BoxManager to animate, then refills with FallDownBox. The
 * turn ends through ContinueComp → Compcomp2 → FirstLineAutoDEL → IceSpread → CompFinish, which
 * checks win and limits, rebuilds connected groups with PreCompBox and unlocks input; can_click
 * plus a 3 s auto-unlock timer gate input while callbacks are pending.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Game
{

    /// <summary>
    /// Created once when the type initializes. Every caller, including FindConnectColor inside this
    /// class, reaches board state through GetInstence, so only one board exists at a time.
    /// </summary>
    private static readonly Game _inst = new Game();

    public static Game GetInstence()
    {

        return _inst;
    }

    /// <summary>
    /// Counter behind the connected-group ids. PreCompBox resets it to 0, and SetLinkPointGroup
    /// increments it before storing, so the first group of each pass gets id 1 and -1 can mean "not
    /// grouped yet".
    /// </summary>
    private int save_index;                                  //连接组-保存连接组
    /// <summary>
    /// Group id → list of connected boxes. It is cleared and rebuilt on every PreCompBox, so an id
    /// read before a rebuild may point at a different group, or at none, afterwards.
    /// </summary>
    private Dictionary<int, List<BoxData>> all_link_group = new Dictionary<int, List<BoxData>>(); //连接组-所有连接组
    /// <summary>
    /// Overwritten at every game start from the SP_MODE record (0 → false, anything else → true).
    /// When true, every group of two or more is merged rather than cleared. send_stage_end and
    /// send_stage_end_lose also do nothing while it is true.
    /// </summary>
    private bool is_super_mode = true;

    private bool dragon_skill_test = true;

    /// <summary>
    /// Gates game_print only; the direct Debug.Log and Debug.LogError calls elsewhere still write.
    /// </summary>
    private bool game_debug = false;

    /// <summary>
    /// Assigned only by IncLvinfo; the limit logic below reads Players_max_type instead.
    /// </summary>
    public LIMIT m_limit = LIMIT.TIME;
    public int[] Y_min = new int[9];
    public int[] Y_max = new int[9];
    /// <summary>
    /// Board size used as the bound of every grid loop. Game_TARGET_INIT sets it (9×9 for endless
    /// levels, BoxManager's size otherwise), and copy_all_box sizes the arrays from it, so it must
    /// be set before the arrays are rebuilt.
    /// </summary>
    public int mapw = 9;
    public int maph = 9;

    /// <summary>
    /// Values of the "bombAndMagicBox" column that GetBombRange tests besides 101, 102 and 103.
    /// super_bomb hits the row and the column, and super_bombX3 hits three rows and three columns.
    /// </summary>
    const int super_bomb = 105;
    const int super_bombX3 = 106;

    /// <summary>
    /// super_tnt hits the 5×5 square around the bomb. It is the only range that also skips cells
    /// where all_back_data is false.
    /// </summary>
    const int super_tnt = 104;

    /// <summary>
    /// Selects every non-empty cell of the board in GetBombRange.
    /// </summary>
    const int all_clear = 150;

    const int magic_change_tnt = 151;
    const int magic_change_bomb = 152;
    /// <summary>
    /// Matches the "type" column value that Click, PreCompBox, GetMoreBombCompType and
    /// cps_Boom_comp compare against for magic boxes.
    /// </summary>
    public enum BoxState { MAGIC = 3 }

    /// <summary>
    /// Logical state of one cell. X and Y should equal the cell's array index; check_boxdata logs
    /// an error when they differ. target_x and target_y carry a destination for move animations.
    /// is_null marks an empty cell while Data keeps the last row, which later checks still read.
    /// </summary>
    public class BoxData
    {
        private int x;
        private int y;
        /// <summary>
        /// Destination used by move lists (FallDownBox, ReSetAllBox, ReSelectBox), where X/Y hold
        /// the source cell instead.
        /// </summary>
        public int target_x;
        public int target_y;
        /// <summary>
        /// True for an empty cell. Removal only flips this flag, so Data still holds the removed
        /// box's row afterwards.
        /// </summary>
        public bool is_null;
        /// <summary>
        /// Marks a bomb as already detonated in the current chain. BombComp clears it for every
        /// cell, and All_comp_bomb_clear tests it.
        /// </summary>
        public bool is_comp;
        /// <summary>
        /// EraseBoxData clears it for boxes swallowed by a combo, so cps_Boom_comp does not fire
        /// them on their own. SetAllComp re-arms it for every type-2 box at each click.
        /// </summary>
        public bool can_bomb = true;
        /// <summary>
        /// Set false when DelBoxData or DelBoxDataNotShow removes the box. Newly created boxes
        /// start with it set to true.
        /// </summary>
        public bool is_socore = true;
        /// <summary>
        /// Lets IceSpread lower evilmoves at most once per pass. reset_can_evil re-arms it at the
        /// start of every Click.
        /// </summary>
        public bool can_evilmoves = true;
        /// <summary>
        /// Connected-group id from PreCompBox; -1 after ResetBoxLink. Click uses it to fetch the
        /// whole group.
        /// </summary>
        public int link_index;
        /// <summary>
        /// Set by CPS_Magic_Box_Auto_Info and DragonSkill_10001. CheckAutoBomb finds the first
        /// flagged cell, and GET_CPS_Magic_Box_Auto_Info clears the flag on the box it returns.
        /// </summary>
        public bool auto_bomb;
        /// <summary>
        /// Countdown copied from the row's "evilmoves" column. IceSpread lowers it once per turn
        /// and empties the cell when it reaches 0.
        /// </summary>
        public int evilmoves;
        public SingleData Data;
        DataTable boxdatas;

        public BoxData()
        {

        }

        public int X
        {
            get
            {
                return x;
            }
            set
            {
                x = value;
            }
        }

        public int Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
            }
        }

        /// <summary>
        /// Replaces Data with the legend-table row keyed by id's string form; X, Y and is_null are
        /// left untouched for the caller to set. Every later Data.GetInt on this box relies on that
        /// row existing.
        /// </summary>
        public void SetData(int id)
        {
            boxdatas = PlayerModel.GetInstence().GetLegenData();
            Data = PlayerModel.GetInstence().GetLegenData().GetLineFromKey(id.ToString());
        }
    }

    /// <summary>
    /// Copy of GameStatus.use_item taken at click time; -1 means the action was not an item use.
    /// ContinueComp restores rem_box only when it is not -1.
    /// </summary>
    private int use_item = -1;
    /// <summary>
    /// Set when every target reaches zero (Game_TARGET_BREAK) or when time runs out. CompFinish
    /// reads it to start the level end.
    /// </summary>
    private bool stage_clear = false;
    /// <summary>
    /// Guard so the end-of-stage event is dispatched once. Revive and Add functions reset it so the
    /// stage can end again later.
    /// </summary>
    private bool is_send_stage_clear = false;
    /// <summary>
    /// Active-layer grid indexed [x, y]. It starts 0×0 and is sized by copy_all_box, so any grid
    /// method called before a game start indexes out of range.
    /// </summary>
    public BoxData[,] all_box_data = new BoxData[0, 0];
    /// <summary>
    /// Snapshot used by try_reset_box to restore the board between shuffle attempts. It is filled
    /// lazily by SaveBackupBoxData.
    /// </summary>
    public BoxData[,] all_box_data_backup = new BoxData[0, 0];
    /// <summary>
    /// True where a playable cell exists. FallDownBox passes over false cells, and get_y_pos only
    /// lands boxes on true ones.
    /// </summary>
    public bool[,] all_back_data = new bool[0, 0];
    /// <summary>
    /// Front-layer grid. Entries can stay null where no front object was ever created, so readers
    /// test for null before is_null.
    /// </summary>
    public BoxData[,] all_front_data = new BoxData[0, 0];
    public int needcolornum = 2;
    /// <summary>
    /// Input gate. Change it only through set_can_click so that can_click_time and the auto-unlock
    /// deadline stay in step.
    /// </summary>
    bool can_click = true;
    float can_click_time = 0;
    /// <summary>
    /// Set once the end-of-level bonus begins. send_stage_comp uses it to choose between the win
    /// path and the lose path, and in time mode Game_LIMIT_CHECK counts down Players_max_click only
    /// while it is set.
    /// </summary>
    bool start_fall = false;

    /// <summary>
    /// Caches win_give_item_check's answer once per game, so it is computed before SetStageStar
    /// changes the stored stars.
    /// </summary>
    bool this_time_give_item_check = false;
    bool this_time_give_item = false;

    /// <summary>
    /// Arms the next Click to run DragonSkill instead of a normal move. The returned value is the
    /// level ChoseDragonSkill would pick now, with 0 meaning the power is too low.
    /// </summary>
    public int SetDragonSkill()
    {

        is_dragon_skill = true;
        return ChoseDragonSkill();
    }

    public void CancelDragonSkill()
    {
        is_dragon_skill = false;
    }

    /// <summary>
    /// Consumed by Click, which clears it before calling DragonSkill, so a failed skill attempt has
    /// to be armed again.
    /// </summary>
    bool is_dragon_skill = false;

    /// <summary>
    /// Index into m_endlessDropTime of the next threshold to reach; reset to 0 by both start
    /// methods.
    /// </summary>
    int now_unlimit_lv = 0;
    int now_unlimit_pass_time = 0;
    int now_unlimit_key = 0;
    List<DropInfo> now_unlimit_group = new List<DropInfo>();
    List<DropInfo> copy_unlimit_group = new List<DropInfo>();
    /// <summary>
    /// Counts calls. When the count reaches the threshold at now_unlimit_lv, it switches
    /// now_unlimit_group to the drop list stored under that threshold and advances to the next
    /// threshold. Example: with thresholds [10, 25], the 10th call selects m_endlessDrop[10] and
    /// the 25th selects m_endlessDrop[25]; later calls change nothing.
    /// </summary>
    private void unlimit_check()
    {
        now_unlimit_pass_time += 1;
        if (now_unlimit_lv < BoxManager.GetInstance().lvinfo.m_endlessDropTime.Count)
        {
            if (now_unlimit_pass_time >= BoxManager.GetInstance().lvinfo.m_endlessDropTime[now_unlimit_lv])
            {
                now_unlimit_key = BoxManager.GetInstance().lvinfo.m_endlessDropTime[now_unlimit_lv];
                now_unlimit_group = BoxManager.GetInstance().lvinfo.m_endlessDrop[now_unlimit_key];
                now_unlimit_lv += 1;
            }
        }
    }

    /// <summary>
    /// Builds fresh DropInfo copies so that is_maxNum can be marked per draw without writing into
    /// the level's own drop data.
    /// </summary>
    private void CopyendlessDrop()
    {
        copy_unlimit_group.Clear();
        // The working list is taken from the drop list stored under key 0 on every call, replacing
        // whatever now_unlimit_group held before.
        now_unlimit_group = BoxManager.GetInstance().lvinfo.m_endlessDrop[0];
        for (int i = 0; i < now_unlimit_group.Count; i++)
        {
            DropInfo d = new DropInfo();
            d.ID = now_unlimit_group[i].ID;
            d.maxNum = now_unlimit_group[i].maxNum;
            d.weight = now_unlimit_group[i].weight;
            d.is_maxNum = false;
            copy_unlimit_group.Add(d);
        }
    }


    /// <summary>
    /// Weighted random ID from the endless drop list. Entries whose current board count is below
    /// maxNum, or whose maxNum is 0, are eligible and add their weight. The draw walks cumulative
    /// weights and returns the first entry whose running total is ≥ rand. Example: eligible weights
    /// A=2 and B=3 give total 50000; rand 15000 ≤ 20000 picks A, and rand 35000 ≤ 50000 picks B.
    /// With nothing chosen, 10000 is returned.
    /// </summary>
    private int GetUnlimitBoxID()
    {
        CopyendlessDrop();
        int countsMax = 0;
        bool go_out = false;
        for (int i = 0; i < copy_unlimit_group.Count; i++)
        {
            int count = GetItemCount(copy_unlimit_group[i].ID);
            if (count < copy_unlimit_group[i].maxNum || copy_unlimit_group[i].maxNum == 0)
            {
                copy_unlimit_group[i].is_maxNum = false;
                go_out = true;
                countsMax += copy_unlimit_group[i].weight;
            }
            else
            {
                copy_unlimit_group[i].is_maxNum = true;
            }
        }
        // Weights are scaled by 10000 here and again in the running total below, so both stay in
        // the same units.
        countsMax *= 10000;
        // With no eligible entry, the editor logs and returns 10000 at once. Elsewhere countsMax
        // stays 0, every entry is marked is_maxNum, and the walk below finds nothing, so the final
        // fallback returns 10000 too.
        if (!go_out)
        {
            if (Application.isEditor)
            {
                for (int ik = 0; ik < 5; ik++)
                {
                    Debug.LogError("配置有问题! " + now_unlimit_lv + " " + now_unlimit_key);
                    Debug.Log("配置有问题! " + now_unlimit_lv + " " + now_unlimit_key);
                    return 10000;
                }
            }
        }
        int rand = RandomService.GetRand(0, countsMax);
        int cur_count = 0;
        for (int i = 0; i < copy_unlimit_group.Count; i++)
        {
            if (!copy_unlimit_group[i].is_maxNum)
            {
                cur_count += copy_unlimit_group[i].weight * 10000;
                // Uses ≤, so a rand exactly on a running total goes to the entry that completes
                // that total.
                if (rand <= cur_count)
                {
                    return copy_unlimit_group[i].ID;
                }
            }
        }
        Debug.LogError("随机出问题 ! " + now_unlimit_lv + " " + now_unlimit_key);
        Debug.Log("随机出问题 ! " + now_unlimit_lv + " " + now_unlimit_key);
        return 10000;
    }


    /// <summary>
    /// Cumulative thresholds out of 10000 used by GetRandBoxID. The first four are built as running
    /// sums in set_boshi_longhun_rate.
    /// </summary>
    private int rate_baoshi;
    private int rate_longhun5;
    private int rate_longhun1;
    private int rate_nangua;
    /// <summary>
    /// Plain chance out of 10000, used in Game_TARGET_BREAK for candy drops from boxes with
    /// evilmoves.
    /// </summary>
    private int rate_tangguo;
    /// <summary>
    /// Read as raw values and used directly as thresholds by GetRandCandyNum, so the table must
    /// list them in ascending order for every band to be reachable.
    /// </summary>
    private int rate_candy3;
    private int rate_candy4;
    private int rate_candy5;
    private int rate_candy6;
    private int rate_candy7;
    private int rate_candy8;

    /// <summary>
    /// Loads the drop rates from the "SetData" table. The first four become running sums. Example:
    /// values 100, 50, 200, 300 give thresholds 100, 150, 350, 650, so a draw of 120 falls in the
    /// second band. Must run before the first refill of a game; both start methods call it before
    /// any fall.
    /// </summary>
    private void set_boshi_longhun_rate()
    {
        DataTable psdt = DataManager.GetData("SetData");
        SingleData baoshi_rate = psdt.GetLineFromKey("rate_baoshi");
        SingleData longhun5_rate = psdt.GetLineFromKey("rate_longhun5");
        SingleData longhun1_rate = psdt.GetLineFromKey("rate_longhun1");
        SingleData nangua_rate = psdt.GetLineFromKey("rate_nangua");
        SingleData tangguo_rate = psdt.GetLineFromKey("rate_tangguo");

        SingleData candy3_rate = psdt.GetLineFromKey("sugar3");
        SingleData candy4_rate = psdt.GetLineFromKey("sugar4");
        SingleData candy5_rate = psdt.GetLineFromKey("sugar5");
        SingleData candy6_rate = psdt.GetLineFromKey("sugar6");
        SingleData candy7_rate = psdt.GetLineFromKey("sugar7");
        SingleData candy8_rate = psdt.GetLineFromKey("sugar8");

        rate_baoshi = baoshi_rate.GetInt("val");
        rate_longhun5 = rate_baoshi + longhun5_rate.GetInt("val");
        rate_longhun1 = rate_longhun5 + longhun1_rate.GetInt("val");
        rate_nangua = rate_longhun1 + nangua_rate.GetInt("val");
        rate_tangguo = tangguo_rate.GetInt("val");

        rate_candy3 = candy3_rate.GetInt("val");
        rate_candy4 = candy4_rate.GetInt("val");
        rate_candy5 = candy5_rate.GetInt("val");
        rate_candy6 = candy6_rate.GetInt("val");
        rate_candy7 = candy7_rate.GetInt("val");
        rate_candy8 = candy8_rate.GetInt("val");
    }

    /// <summary>
    /// Chooses the ID for each box created by a refill. A draw below one of the four cumulative
    /// thresholds returns the matching ID; the fourth band is skipped on Hallowmas levels.
    /// Otherwise each supplement drop still short of its Num gets a roughly even chance, in list
    /// order, if RVCheck allows it. Everything else goes to GlobalRand. Example: with thresholds
    /// 100/150/350/650, a=120 returns 30052 and a=400 returns 30081.
    /// </summary>
    private int GetRandBoxID()
    {
        //30050 宝石
        //30052 龙魂5
        //30051 龙魂1
        //30081 瓜
        int a = RandomService.GetRand(0, 10000);
        if (BoxManager.GetInstance().lvinfo.IsEndlessLevel())
        {
            // Pushes the draw past every threshold, so endless levels never take the four fixed
            // bands.
            a = 10000000;
        }
        if (a < rate_baoshi)
        {
            return 30050;
        }
        if (a < rate_longhun5)
        {
            return 30052;
        }
        if (a < rate_longhun1)
        {
            return 30051;
        }
        if ((a < rate_nangua) && !BoxManager.GetInstance().lvinfo.IsHallowmasLevel())
        {
            return 30081;
        }
        // Both outcomes of this check end in GlobalRand; it only decides whether supplement drops
        // get a chance first.
        if (BoxManager.GetInstance().lvinfo.m_gameTarget.m_supplementDrop.Count > 0)
        {
            for (int i = 0; i < BoxManager.GetInstance().lvinfo.m_gameTarget.m_supplementDrop.Count; i++)
            {
                int count = GetItemCount(BoxManager.GetInstance().lvinfo.m_gameTarget.m_supplementDrop[i].ID);
                if (count < BoxManager.GetInstance().lvinfo.m_gameTarget.m_supplementDrop[i].Num)
                {
                    // Each short supplement entry passes this gate independently, so earlier
                    // entries in the list are tried first.
                    if ((RandomService.GetRand(0, 100) > 50))
                    {

                        if (RVCheck(BoxManager.GetInstance().lvinfo.m_gameTarget.m_supplementDrop[i].ID))
                        {
                            Debug.Log("lvinfo 11111  " + BoxManager.GetInstance().lvinfo.m_gameTarget.m_supplementDrop[i].ID);
                            return BoxManager.GetInstance().lvinfo.m_gameTarget.m_supplementDrop[i].ID;
                        }
                    }
                }
            }
            return GlobalRand();
        }
        return GlobalRand();
    }







    /// <summary>
    /// Remaining count per target key. Game_TARGET_INIT fills it and Game_TARGET_BREAK counts it
    /// down, stopping at zero.
    /// </summary>
    public Dictionary<int, int> need_break_cubes = new Dictionary<int, int>();

    /// <summary>
    /// Endless levels get res_need_break_cubes, an empty dictionary that nothing in Game adds to;
    /// other levels get the live target counts.
    /// </summary>
    public Dictionary<int, int> get_need_break_cubes()
    {
        if (BoxManager.GetInstance().lvinfo.IsEndlessLevel())
        {
            return res_need_break_cubes;
        }
        return need_break_cubes;
    }

    private Dictionary<int, int> res_need_break_cubes = new Dictionary<int, int>();

    private List<Box> FallInitbox = new List<Box>();

    /// <summary>
    /// Returns false only when the key is a tracked target whose remaining count is 0 or less. Keys
    /// that are not targets pass, so supplement drops stop only for targets that are already
    /// finished.
    /// </summary>
    private bool RVCheck(int the_key)
    {
        if (need_break_cubes.ContainsKey(the_key))
        {
            if (need_break_cubes[the_key] > 0)
            {
                return true;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Counts non-empty cells whose data ID equals id by scanning the whole board. Each random draw
    /// calls it once per drop entry.
    /// </summary>
    private int GetItemCount(int id)
    {
        int count = 0;
        for (int x = 0; x < mapw; x++)
        {
            for (int y = 0; y < maph; y++)
            {
                if (!all_box_data[x, y].is_null)
                {
                    if (all_box_data[x, y].Data.GetInt("ID") == id)
                    {
                        count += 1;
                    }
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Uniform pick from the level's m_colorLimitBaseList, which must not be empty. RandomEggChange
    /// and the ad bonus in StartGame build IDs on top of this value.
    /// </summary>
    private int NormalRand()
    {
        int index = RandomService.GetRand(0, BoxManager.GetInstance().lvinfo.m_colorLimitBaseList.Count);
        return BoxManager.GetInstance().lvinfo.m_colorLimitBaseList[index];
    }

    /// <summary>
    /// Same weighted draw as GetUnlimitBoxID. Refills use it for every draw that misses the fixed
    /// bands, and Inc_CreateBox uses it for c_normal cells of the next endless map.
    /// </summary>
    private int GlobalRand()
    {
        CopyendlessDrop();
        int countsMax = 0;
        bool go_out = false;
        for (int i = 0; i < copy_unlimit_group.Count; i++)
        {
            int count = GetItemCount(copy_unlimit_group[i].ID);
            if (count < copy_unlimit_group[i].maxNum || copy_unlimit_group[i].maxNum == 0)
            {
                copy_unlimit_group[i].is_maxNum = false;
                go_out = true;
                countsMax += copy_unlimit_group[i].weight;
            }
            else
            {
                copy_unlimit_group[i].is_maxNum = true;
            }
        }
        countsMax *= 10000;
        if (!go_out)
        {
            if (Application.isEditor)
            {
                for (int ik = 0; ik < 5; ik++)
                {
                    Debug.LogError("配置有问题! " + now_unlimit_lv + " " + now_unlimit_key);
                    Debug.Log("配置有问题! " + now_unlimit_lv + " " + now_unlimit_key);
                    return 10000;
                }
            }
        }
        int rand = RandomService.GetRand(0, countsMax);
        int cur_count = 0;
        for (int i = 0; i < copy_unlimit_group.Count; i++)
        {
            if (!copy_unlimit_group[i].is_maxNum)
            {
                cur_count += copy_unlimit_group[i].weight * 10000;
                if (rand <= cur_count)
                {
                    return copy_unlimit_group[i].ID;
                }
            }
        }
        Debug.LogError("随机出问题 ! " + now_unlimit_lv + " " + now_unlimit_key);
        Debug.Log("随机出问题 ! " + now_unlimit_lv + " " + now_unlimit_key);
        return 10000;
    }

    /// <summary>
    /// Picks the ID of the special box a merge leaves behind. Outside super mode: 5 boxes give
    /// GetRand(20000, 20002), 6–8 give 20002, and 9 or more give a colored ID. Example: a group of
    /// 9 clicked on ID 10003 with secondarytype 0 gives 20103. In super mode a pair gives the
    /// random pick and larger groups give 20002.
    /// </summary>
    private int GetBombTypeID(int BoxCount, BoxData fb)
    {
        if (!is_super_mode)
        {
            if (BoxCount == 5)
            {
                return RandomService.GetRand(20000, 20002);
            }
            else if (BoxCount >= 6 && BoxCount < 9)
            {
                return 20002;
            }
            else
            {
                int color = 0;
                Debug.Log("GetBombTypeID ---");
                Debug.Log(fb.Data.GetInt("ID"));
                // Boxes with secondarytype 1 carry their base ID plus 10, so the 10 is taken off
                // before 10100 is added.
                if (fb.Data.GetInt("secondarytype") == 1)
                {
                    color = fb.Data.GetInt("ID") - 10;
                }
                else
                {
                    color = fb.Data.GetInt("ID");
                }
                // Time and moves eggs take the base from their "coll" column instead of their own
                // ID.
                if (fb.Data.GetInt("timeegg") > 0 || fb.Data.GetInt("movesegg") > 0)
                {
                    color = fb.Data.GetInt("coll");
                }
                return color + 10100;
            }
        }
        else
        {
            if (BoxCount == 2)
            {
                return RandomService.GetRand(20000, 20002);
            }
            else
            {
                return 20002;
            }
        }
    }

    /// <summary>
    /// Deadline 3 s after the last SetAutoUnlock. AutoUnlockCheck re-enables input once it has
    /// passed, even if no callback called set_can_click(true).
    /// </summary>
    float auto_unclock_time = 0;
    private void SetAutoUnlock()
    {
        auto_unclock_time = Time.realtimeSinceStartup + 3;
    }

    /// <summary>
    /// Timer-callback signature wrapper around check_boxdata.
    /// </summary>
    private void check_boxdata2(object[] l_objs)
    {
        check_boxdata();
    }

    /// <summary>
    /// Runs every second from the "auto_unlock_check" timer. It acts only while input is locked and
    /// the deadline has passed.
    /// </summary>
    private void AutoUnlockCheck(object[] l_objs)
    {
        if (!can_click)
        {
            if (Time.realtimeSinceStartup > auto_unclock_time)
            {
                game_print("<color=red>=====AutoUnlockCheckAutoUnlockCheck======</color>");
                set_can_click(true);
            }
        }
    }
    /// <summary>
    /// Level kind recorded at start, "endless" or "normal".
    /// </summary>
    string stage_type = string.Empty;
    /// <summary>
    /// Moves that removed a group, reported as an achievement value by game_win.
    /// </summary>
    int rec_normal_step = 0;
    /// <summary>
    /// Endless stages passed, set by NextEndlessStage and reported by send_stage_end_lose.
    /// </summary>
    int rec_endless_max_stage = 0;
    /// <summary>
    /// Break count per "coll" key, filled by Game_TARGET_BREAK and reported per key by game_win.
    /// </summary>
    Dictionary<string, int> rec_normal_coll = new Dictionary<string, int>();

    /// <summary>
    /// Order matters here. Flags and the limit timer are reset first, then rates and dragon limits
    /// are loaded. CreatMap builds the view, and Game_TARGET_INIT reads lvinfo and sets mapw/maph.
    /// Only then does copy_all_box mirror the view into the grids. After that come the bottom-row
    /// table, the optional ad bonus, try_reset_box to make sure a move exists, and PreCompBox to
    /// build the groups the first Click needs.
    /// </summary>
    public void StartGame(UIBase _lay_square, int lv = 1)
    {
        game_print("=========StartGame========");
        PlayerModel.GetInstence().SendDataEvent("StageEnter", lv);
        rec_normal_step = 0;
        rec_endless_max_stage = 0;
        rec_normal_coll = new Dictionary<string, int>();
        now_unlimit_lv = 0;
        bomb_is_auto_magic = false;
        stage_clear = false;
        is_clear = false;
        start_fall = false;
        this_time_give_item_check = false;
        this_time_give_item = false;
        time_end = false;
        delete_timer();
        set_can_click(true);
        set_send_stage_clear(false);
        set_boshi_longhun_rate();
        init_dragon();
        BoxManager.GetInstance().CreatMap(_lay_square, lv);
        if (showTextWindow)
        {
            UIManager.CloseUIWindow(showTextWindow);
        }
        showTextWindow = UIManager.OpenUIWindow<ShowTextWindow>();
        now_lv = lv;
        Game_TARGET_INIT();
        // Endless levels copy the board only for level 5001; later endless levels keep the grids
        // already in memory.
        if (BoxManager.GetInstance().lvinfo.IsEndlessLevel())
        {
            stage_type = "endless";
            PlayerModel.GetInstence().EnterUnlimitStage();
            if (now_lv == 5001)
            {
                copy_all_box();
            }
        }
        else
        {
            stage_type = "normal";
            copy_all_box();
        }
        check_boxdata();
        magic_count = 0;
        // A missing record (-1) is saved as 0, so the first run defaults to the non-super rules.
        int sp_mode = RecordManager.GetIntRecord("SP_MODE", "SP_MODE", -1);
        if (sp_mode == -1)
        {
            RecordManager.SaveRecord("SP_MODE", "SP_MODE", 0);
            sp_mode = 0;
        }
        if (sp_mode == 0)
        {
            is_super_mode = false;
        }
        else
        {
            is_super_mode = true;
        }
        // Repeating 1 s timer. Its name is what send_stage_end, send_stage_end_lose and
        // NextEndlessStage pass to DestroyTimer to stop it.
        Timer.AddTimer(1, false, 999999, "auto_unlock_check", AutoUnlockCheck);

        // Needs all_back_data from copy_all_box and the mapw set by Game_TARGET_INIT.
        first_line_init();
        if (PlayerModel.hero.WatchAdsEnterStage)
        {
            PlayerModel.GetInstence().SendDataEvent("WatchAdsEnterStage", lv);
            PlayerModel.hero.WatchAdsEnterStage = false;

            // Up to ADGiftNum random type-1 boxes; when fewer exist, all of them are returned.
            List<BoxData> rets = GetRandEGGS(ADMain.GetADGiftNum());
            if (rets.Count > 0)
            {
                for (int i = 0; i < rets.Count; i++)
                {
                    BoxData fb = new BoxData();
                    fb.X = rets[i].X;
                    fb.Y = rets[i].Y;
                    int id = 20000;
                    // A value of 3 gives a colored ID (NormalRand() + 10100); 0, 1 and 2 index the
                    // three fixed IDs in the list below.
                    int color = RandomService.GetRand(0, 4);
                    if (color == 3)
                    {
                        id = NormalRand();
                        id += 10100;
                    }
                    else
                    {
                        List<int> colors = new List<int>();
                        colors.Add(20000);
                        colors.Add(20001);
                        colors.Add(20002);
                        id = colors[color];
                    }
                    fb.SetData(id);
                    // The grid cell and a separate record for the view both get the new ID. The
                    // view box is then removed and rebuilt at the same cell.
                    all_box_data[fb.X, fb.Y].SetData(id);
                    BoxManager.GetInstance().RemoveBox(fb, Box.Layer.active);
                    BoxManager.GetInstance().CreateBoxOnAD(fb);
                }
            }
        }

        // Runs before PreCompBox, so a board without a move is shuffled before play starts.
        // try_reset_box ends the stage if ten shuffles all fail.
        try_reset_box();
        PreCompBox();

        GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_step);

        SDKManager.LoadAD(ADType.Reward, "tagAddLife");
    }

    /// <summary>
    /// Same as StartGame for the next endless level ID (endless_lv). It skips CreatMap, always runs
    /// copy_all_box, does not load the reward ad, and checks the grid and unlocks input once more
    /// at the end.
    /// </summary>
    public void StartGameEndless()
    {
        int lv = endless_lv;
        game_print("=========StartGame========");
        PlayerModel.GetInstence().SendDataEvent("StageEnter", lv);
        now_unlimit_lv = 0;
        bomb_is_auto_magic = false;
        stage_clear = false;
        is_clear = false;
        start_fall = false;
        this_time_give_item_check = false;
        this_time_give_item = false;
        time_end = false;
        delete_timer();
        set_can_click(true);
        set_send_stage_clear(false);
        set_boshi_longhun_rate();
        init_dragon();
        if (showTextWindow)
        {
            UIManager.CloseUIWindow(showTextWindow);
        }
        showTextWindow = UIManager.OpenUIWindow<ShowTextWindow>();
        now_lv = lv;
        Game_TARGET_INIT();
        copy_all_box();
        check_boxdata();
        magic_count = 0;
        int sp_mode = RecordManager.GetIntRecord("SP_MODE", "SP_MODE", -1);
        if (sp_mode == -1)
        {
            RecordManager.SaveRecord("SP_MODE", "SP_MODE", 0);
            sp_mode = 0;
        }
        if (sp_mode == 0)
        {
            is_super_mode = false;
        }
        else
        {
            is_super_mode = true;
        }
        Timer.AddTimer(1, false, 999999, "auto_unlock_check", AutoUnlockCheck);

        first_line_init();
        if (PlayerModel.hero.WatchAdsEnterStage)
        {
            PlayerModel.hero.WatchAdsEnterStage = false;

            List<BoxData> rets = GetRandEGGS(ADMain.GetADGiftNum());
            if (rets.Count > 0)
            {
                for (int i = 0; i < rets.Count; i++)
                {
                    BoxData fb = new BoxData();
                    fb.X = rets[i].X;
                    fb.Y = rets[i].Y;
                    int id = 20000;
                    int color = RandomService.GetRand(0, 4);
                    if (color == 3)
                    {
                        id = NormalRand();
                        id += 10100;
                    }
                    else
                    {
                        List<int> colors = new List<int>();
                        colors.Add(20000);
                        colors.Add(20001);
                        colors.Add(20002);
                        id = colors[color];
                    }
                    fb.SetData(id);
                    all_box_data[fb.X, fb.Y].SetData(id);
                    BoxManager.GetInstance().RemoveBox(fb, Box.Layer.active);
                    BoxManager.GetInstance().CreateBoxOnAD(fb);
                }
            }
        }

        try_reset_box();
        PreCompBox();

        Debug.Log("SCO STARGAME OK! =================");

        check_boxdata();
        set_can_click(true);

        GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_step);
    }

    /// <summary>
    /// Per column, the lowest y that has a cell. FirstLineAutoDEL reads it to find boxes that have
    /// reached the bottom; a column with no cells keeps 0.
    /// </summary>
    int[] all_first_line = new int[0];
    private void first_line_init()
    {
        all_first_line = new int[mapw];

        for (int i = 0; i < mapw; i++)
        {
            for (int j = 0; j < maph; j++)
            {
                if (all_back_data[i, j])
                {
                    all_first_line[i] = j;
                    break;
                }
            }
        }
    }

    bool is_clear = false;

    public int now_lv = 1;

    public ShowTextWindow showTextWindow;
    int magic_count = 0;

    private GameTarget GameWinTarget;

    /// <summary>
    /// Copies level settings into game state. It sets now_lv and the board size, resets score and
    /// stars, and clears and refills need_break_cubes from the level target. ALL_TARGET_COUNT
    /// becomes the number of target entries. Move-limited levels set Players_max_click;
    /// time-limited levels set Players_max_time and start the countdown.
    /// </summary>
    private void Game_TARGET_INIT()
    {
        now_LevelInfo = BoxManager.GetInstance().lvinfo;
        now_lv = now_LevelInfo.m_levelID;
        if (BoxManager.GetInstance().lvinfo.IsEndlessLevel())
        {
            mapw = 9;
            maph = 9;
        }
        else
        {
            mapw = BoxManager.GetInstance().mapw;
            maph = BoxManager.GetInstance().maph;
        }
        now_score = 0;
        now_star = 0;
        need_break_cubes.Clear();
        if (BoxManager.GetInstance().lvinfo.IsEndlessLevel() && now_lv != 5001)
        {
            GameWinTarget = now_LevelInfo.m_gameTarget;
            Players_max_type = now_LevelInfo.m_limit;
        }
        else
        {
            GameWinTarget = BoxManager.GetInstance().lvinfo.m_gameTarget;
            Players_max_type = BoxManager.GetInstance().lvinfo.m_limit;
        }
        if (Players_max_type == LIMIT.MOVE)
        {
            if (BoxManager.GetInstance().lvinfo.IsEndlessLevel())
            {
                if (now_lv == 5001)
                {
                    Players_max_click = BoxManager.GetInstance().lvinfo.m_limitValue;
                }
                else
                {
                    // Later endless stages add to the moves left. Example: 3 moves remaining plus
                    // m_limitValue 20 gives 23.
                    Players_max_click += now_LevelInfo.m_limitValue;
                }
                GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_step);
            }
            else
            {
                Players_max_click = BoxManager.GetInstance().lvinfo.m_limitValue;
                game_print("event_4_step ===");
                GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_step);
            }
        }
        else
        {
            Players_max_time = BoxManager.GetInstance().lvinfo.m_limitValue;
            game_print("event_4_level_time_change ===");
            GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_level_time_change);
            add_timer();
        }
        // Only one of the three target kinds is loaded. A level with another kind leaves
        // ALL_TARGET_COUNT and need_break_cubes empty, so Game_TARGET_BREAK skips the target
        // logic.
        if (GameWinTarget.m_targetType == TARGET.COLOR)
        {
            ALL_TARGET_COUNT = GameWinTarget.m_eliminateTeam.Count;
            for (int i = 0; i < GameWinTarget.m_eliminateTeam.Count; i++)
            {
                need_break_cubes[GameWinTarget.m_eliminateTeam[i]] = GameWinTarget.m_eliminateNum[i];
            }
        }
        else if (GameWinTarget.m_targetType == TARGET.BREAK)
        {
            ALL_TARGET_COUNT = GameWinTarget.m_breakType.Count;
            for (int i = 0; i < GameWinTarget.m_breakType.Count; i++)
            {
                need_break_cubes[GameWinTarget.m_breakType[i]] = GameWinTarget.m_breakNum[i];
            }
        }
        else if (GameWinTarget.m_targetType == TARGET.GATHER)
        {
            ALL_TARGET_COUNT = GameWinTarget.m_gatherType.Count;
            for (int i = 0; i < GameWinTarget.m_gatherType.Count; i++)
            {
                need_break_cubes[GameWinTarget.m_gatherType[i]] = GameWinTarget.m_gatherNum[i];
            }
        }
        GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_need_break_cubes);
    }

    /// <summary>
    /// The count argument is only logged; moves are set to exactly 5. Both end guards are reset so
    /// the stage can end again.
    /// </summary>
    public void Revive_max_click(int count)
    {
        GameStatus.isGameing = true;
        Players_max_click = 5;
        PlayerModel.GetInstence().SendDataEvent("StageRevive", now_lv);
        game_print("Add_max_click  ----- " + count + " " + Players_max_click);
        set_send_stage_clear(false);
        set_can_click(true);
        is_clear = false;
        GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_step);
    }

    /// <summary>
    /// The count argument is unused; time is set to exactly 10 s, the countdown restarts, and the
    /// timed background sound plays.
    /// </summary>
    public void Revive_max_time(int count)
    {
        GameStatus.isGameing = true;
        game_print("Add_max_time  -----");
        PlayerModel.GetInstence().SendDataEvent("StageRevive", now_lv);
        Players_max_time = 10;
        set_send_stage_clear(false);
        stage_clear = false;
        set_can_click(true);
        time_end = false;
        is_clear = false;
        add_timer();
        PlayAudio.PlayTimeBg();
        Debug.Log("Revive_max_time Play________BG sound!");
        GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_level_time_change);
    }

    /// <summary>
    /// Adds count to the moves left and reopens play by clearing the end guards.
    /// </summary>
    public void Add_max_click(int count)
    {
        Players_max_click += count;
        game_print("Add_max_click  ----- " + count + " " + Players_max_click);
        set_send_stage_clear(false);
        set_can_click(true);
        is_clear = false;
        GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_step);
    }

    /// <summary>
    /// Ignored once the level is decided (is_clear), so eggs broken during the end show do not add
    /// time.
    /// </summary>
    private void add_egg_time(int count)
    {
        if (is_clear)
        {
            return;
        }
        Players_max_time += count;
    }

    /// <summary>
    /// Same guard as add_egg_time. It also refreshes the move display.
    /// </summary>
    private void add_egg_move(int count)
    {
        if (is_clear)
        {
            return;
        }
        Players_max_click += count;
        GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_step);
    }

    /// <summary>
    /// Adds count seconds and restarts the countdown.
    /// </summary>
    public void Add_max_time(int count)
    {
        game_print("Add_max_time  -----");
        Players_max_time += count;
        set_send_stage_clear(false);
        stage_clear = false;
        set_can_click(true);
        is_clear = false;
        add_timer();
        GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_level_time_change);
    }

    /// <summary>
    /// Stops the level countdown by name. add_timer calls it first so that only one countdown runs.
    /// </summary>
    private void delete_timer()
    {
        game_print("delete_timer -----");

        Timer.DestroyTimer("game_limit_time");
    }
    private void add_timer()
    {
        delete_timer();
        game_print("add_timer -----");
        Timer.AddTimer(1, false, 999999, "game_limit_time", Game_TIMER_CHECK);
    }

    /// <summary>
    /// One tick of the level countdown. At zero with input free, the stage is marked clear and
    /// ended at once. If a chain is still running, time_end is set instead and Game_LIMIT_CHECK
    /// ends the stage when that move finishes. Example: Players_max_time 1 → c = 0 → timeout path.
    /// </summary>
    private void Game_TIMER_CHECK(object[] l_objs)
    {
        int c = Players_max_time - 1;
        if (c <= 0)
        {
            c = 0;
            Players_max_time = c;
            GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_level_time_change);
            if (can_click)
            {
                is_clear = true;
                stage_clear = true;
                game_print("时间用完 1。。。。。。。。");
                send_stage_comp();
            }
            else
            {
                game_print("时间用完 2。。。。。。。。");
                time_end = true;
            }
        }
        else
        {
            Players_max_time = c;
            GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_level_time_change);
        }
    }

    /// <summary>
    /// Called by CompFinish after a move that counts. Move mode subtracts one move and ends the
    /// stage at 0; example: 1 move left → c = 0 → send_stage_comp. Time mode subtracts from
    /// Players_max_click only during the bonus phase, and a pending time_end ends the stage here.
    /// </summary>
    private void Game_LIMIT_CHECK()
    {
        if (Players_max_type == LIMIT.MOVE)
        {
            int c = Players_max_click - 1;
            if (c <= 0)
            {
                Players_max_click = 0;
                game_print("部署用完。。。。。。。。");
                GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_step);
                is_clear = true;
                send_stage_comp();
            }
            else
            {
                Players_max_click = c;
                GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_step);
            }
        }
        else
        {
            if (start_fall)
            {
                int b = Players_max_click - 1;
                if (b <= 0)
                {
                    Players_max_click = 0;
                    game_print("部署用完2。。。。。。。。");
                    GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_step);
                    is_clear = true;
                    send_stage_comp();
                }
                else
                {
                    Players_max_click = b;
                    GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_step);
                }
            }
            if (time_end)
            {
                game_print("部署用完 3。。。。。。。。");
                is_clear = true;
                send_stage_comp();
            }
        }
    }

    /// <summary>
    /// Moves left. On a win in time mode, CompFinish copies the remaining seconds into it, so
    /// EndShowChange can spend them as bonus drops.
    /// </summary>
    public int Players_max_click;
    public int Players_max_time;
    public LIMIT Players_max_type;

    //目标建
    public int ALL_TARGET_COUNT = 0;

    public int now_score = 0;
    /// <summary>
    /// Progress-bar fraction from 0 to 1, recomputed in ScoreAdd.
    /// </summary>
    public float now_score_per = 0;
    public int now_star = 0;

    bool time_end = false;

    /// <summary>
    /// Adds to the level score and to this_time_score, which is shown per move by show_score. The
    /// star count is the highest threshold reached, checked from the third down. The bar is
    /// piecewise: 0–t0 maps to 0–0.25, t0–t1 to 0.25–0.5, t1–t2 to 0.5–0.75. Above t2 it is 0.75 +
    /// score/(1.5·t2)·0.25, capped at 1. Example with 1000/2000/3000: score 1500 → 1 star, 0.375;
    /// score 3000 → 3 stars, about 0.917.
    /// </summary>
    private void ScoreAdd(int the_score)
    {
        now_score += the_score;
        this_time_score += the_score;
        for (int i = 2; i > -1; i--)
        {
            if (now_score >= BoxManager.GetInstance().lvinfo.m_starsThreshold[i])
            {
                this.now_star = i + 1;
                // Dispatched on every call once any threshold is met, even when the star count did
                // not change.
                GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_start_change);
                break;
            }
        }
        if (now_star == 3)
        {
            now_score_per = 0.75f + now_score / (BoxManager.GetInstance().lvinfo.m_starsThreshold[2] * 1.5f) * 0.25f;
        }
        else if (now_star == 2)
        {
            now_score_per = 0.5f + 0.25f * (now_score - BoxManager.GetInstance().lvinfo.m_starsThreshold[1]) / (BoxManager.GetInstance().lvinfo.m_starsThreshold[2] - BoxManager.GetInstance().lvinfo.m_starsThreshold[1]);
        }
        else if (now_star == 1)
        {
            now_score_per = 0.25f + 0.25f * (now_score - BoxManager.GetInstance().lvinfo.m_starsThreshold[0]) / (BoxManager.GetInstance().lvinfo.m_starsThreshold[1] - BoxManager.GetInstance().lvinfo.m_starsThreshold[0]);
        }
        else
        {
            now_score_per = 0.25f * now_score / BoxManager.GetInstance().lvinfo.m_starsThreshold[0];
        }
        if (now_score_per > 1) now_score_per = 1;
        GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_score_change);
    }

    /// <summary>
    /// Staging grids for the next endless map. IncLvinfo and Inc_CreateBox fill them, and
    /// Endless_INFOMOVE copies them into the live grids.
    /// </summary>
    BoxData[,] INC_all_box_data = new BoxData[0, 0];
    bool[,] INC_all_back_data = new bool[0, 0];
    BoxData[,] INC_all_front_data = new BoxData[0, 0];

    Box FallInitbox1 = new Box();

    /// <summary>
    /// Runs once for every removed box, active or front. It grants the row's side rewards: pumpkin,
    /// candy, dragon soul and diamonds, time eggs only in time mode and move eggs only in move
    /// mode. Then, for each "coll" entry, it counts the key for achievements, adds its score and
    /// dragon power, and lowers the matching target.
    /// </summary>
    private void Game_TARGET_BREAK(BoxData fb_old)
    {
        string[] colls = fb_old.Data.GetStringArray("coll");

        if (fb_old.Data.GetInt("pumpkin") > 0)
        {
            ShowText.PlayGatherPumpkinAnim(showTextWindow, fb_old, 2);
            PlayerModel.GetInstence().AddNangua(fb_old.Data.GetInt("pumpkin"));
        }
        if (fb_old.Data.GetInt("candy") > 0)
        {
            if (fb_old.Data.GetInt("evilmoves") > 0)
            {
                // Candy from boxes that carry evilmoves drops only on a draw below rate_tangguo
                // out of 10000; for example, 2500 gives about one drop in four.
                if (RandomService.GetRand(0, 10000) < rate_tangguo)
                {
                    ShowText.PlayGatherCandyAnim(showTextWindow, fb_old, 2);
                    PlayerModel.GetInstence().AddCandy(fb_old.Data.GetInt("candy"));
                }
            }
            else
            {
                ShowText.PlayGatherCandyAnim(showTextWindow, fb_old, 2);
                PlayerModel.GetInstence().AddCandy(fb_old.Data.GetInt("candy"));
            }
        }
        if (fb_old.Data.GetInt("dragonsoul") > 0)
        {
            ShowText.PlayDragonSoulAnim(showTextWindow, fb_old, 2);
            PlayerModel.GetInstence().EggDragonSoul(fb_old, fb_old.Data.GetInt("dragonsoul"));
        }
        if (fb_old.Data.GetInt("moneyegg") > 0)
        {
            ShowText.PlayGatherDiamondAnim(showTextWindow, fb_old, 2);
            PlayerModel.GetInstence().ADAddDiamond(fb_old.Data.GetInt("moneyegg"));
        }
        if (fb_old.Data.GetInt("timeegg") > 0 && Players_max_type == LIMIT.TIME)
        {
            ShowText.PlayGatherTimeAnim(showTextWindow, fb_old, 2);
            add_egg_time(fb_old.Data.GetInt("timeegg"));
        }
        if (fb_old.Data.GetInt("movesegg") > 0 && Players_max_type == LIMIT.MOVE)
        {
            ShowText.PlayGatherTimeAnim(showTextWindow, fb_old, 2);
            add_egg_move(fb_old.Data.GetInt("movesegg"));
        }
        // A box can list several coll keys; each one scores and counts toward targets separately.
        for (int i = 0; i < colls.Length; i++)
        {
            if (!rec_normal_coll.ContainsKey(colls[i]))
            {
                rec_normal_coll.Add(colls[i], 1);
            }
            else
            {
                rec_normal_coll[colls[i]]++;
            }
            LegendDataGenerate _leng = DataGenerateManager<LegendDataGenerate>.GetData(colls[i]);
            ScoreAdd(_leng.m_score);
            if (try_add_dragon_power(_leng))
            {
                ShowText.PlayDragonPowerAnim(Game.GetInstence().showTextWindow, fb_old, 2);
            }
            int break_key = int.Parse(_leng.m_key);
            if (ALL_TARGET_COUNT > 0)
            {
                if (need_break_cubes.ContainsKey(break_key))
                {
                    int new_val = need_break_cubes[break_key] - 1;
                    // Stops at zero, so extra breaks of a finished target neither go negative nor
                    // lower ALL_TARGET_COUNT again.
                    if (new_val >= 0)
                    {
                        ShowText.ShowAchievedGoalsAnim(showTextWindow, fb_old, 2);
                        need_break_cubes[break_key] = new_val;
                        if (new_val == 0)
                        {
                            ALL_TARGET_COUNT -= 1;
                        }
                        GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_need_break_cubes);
                    }
                }
                // The stage is only flagged here; CompFinish ends it after the current move has
                // settled.
                if (ALL_TARGET_COUNT == 0)
                {
                    game_print("过关1!!!!!!");
                    stage_clear = true;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds all four grids at the current mapw×maph from BoxManager's view objects. A filled
    /// cell shares the view box's Data row. An empty cell gets the 30007 row with is_null set, so
    /// Data is not null on any cell built here. Front records are made only where a front box
    /// exists. The backup grid is allocated empty, and SaveBackupBoxData fills it later.
    /// </summary>
    private void copy_all_box()
    {
        all_box_data = new BoxData[mapw, maph];
        all_box_data_backup = new BoxData[mapw, maph];
        all_back_data = new bool[mapw, maph];
        all_front_data = new BoxData[mapw, maph];
        for (int i = 0; i < mapw; i++)
        {
            for (int j = 0; j < maph; j++)
            {
                if (BoxManager.GetInstance().all_back_box[i, j] == null)
                {
                    all_back_data[i, j] = false;
                }
                else
                {
                    all_back_data[i, j] = true;
                }
                BoxData bd = new BoxData();
                if (BoxManager.GetInstance().all_box[i, j] != null)
                {
                    bd.X = BoxManager.GetInstance().all_box[i, j].x;
                    bd.Y = BoxManager.GetInstance().all_box[i, j].y;
                    bd.Data = BoxManager.GetInstance().all_box[i, j].Data;
                    bd.is_null = false;
                    bd.evilmoves = 0;
                    if (bd.Data.GetInt("evilmoves") > 0)
                    {
                        bd.evilmoves = bd.Data.GetInt("evilmoves");
                    }
                }
                else
                {
                    bd.X = i;
                    bd.Y = j;
                    bd.SetData(30007);
                    bd.is_null = true;
                    bd.evilmoves = 0;
                }
                // Sends each cell's countdown to the view, including 0 for cells without one.
                ChangeEggNum(bd.X, bd.Y, bd.evilmoves);
                all_box_data[i, j] = bd;
                if (BoxManager.GetInstance().all_front_box[i, j] != null)
                {
                    BoxData s_fb = new BoxData();
                    s_fb.X = BoxManager.GetInstance().all_front_box[i, j].x;
                    s_fb.Y = BoxManager.GetInstance().all_front_box[i, j].y;
                    s_fb.Data = BoxManager.GetInstance().all_front_box[i, j].Data;
                    s_fb.is_null = false;
                    s_fb.is_socore = true;
                    all_front_data[i, j] = s_fb;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds all connected groups and returns true only when the board has no playable move. Any
    /// type-1 group of two or more, or any type-2 or magic box, makes it false. It also refills
    /// IceList with the type-99 boxes and tells the view each type-1 group's size. Example: two
    /// adjacent type-1 boxes sharing eliminateTeam form a group of 2, so the result is false. Must
    /// run after every board change, because Click reads the groups it builds.
    /// </summary>
    private bool PreCompBox()
    {
        IceList.Clear();
        save_index = 0;
        all_link_group.Clear();
        ResetBoxLink();
        bool ok = true;
        for (int i = 0; i < mapw; i++)
        {
            for (int j = 0; j < maph; j++)
            {
                if (!all_box_data[i, j].is_null)
                {
                    if (all_box_data[i, j].Data.GetInt("type") == 99)
                    {
                        IceList.Add(all_box_data[i, j]);
                    }
                }
                // Every visited box gets an id, including single ones, so members of an earlier
                // group fail the link_index == -1 test and are not grouped twice.
                if (!all_box_data[i, j].is_null && all_box_data[i, j].link_index == -1)
                {
                    List<BoxData> CombinBox = Combin(all_box_data[i, j]);
                    if (all_box_data[i, j].Data.GetInt("type") == 1)
                    {
                        if (CombinBox.Count > 1)
                        {
                            ok = false;
                        }
                        BoxManager.GetInstance().Change(CombinBox.Count, CombinBox);
                    }
                    else if (all_box_data[i, j].Data.GetInt("type") == 2)
                    {
                        ok = false;
                    }
                    else if (all_box_data[i, j].Data.GetInt("type") == (int)BoxState.MAGIC)
                    {
                        ok = false;
                    }
                    int index = SetLinkPointGroup(CombinBox);
                    for (int c = 0; c < CombinBox.Count; c++)
                    {
                        all_box_data[CombinBox[c].X, CombinBox[c].Y].link_index = index;
                    }
                }
            }
        }
        return ok;
    }

    /// <summary>
    /// Output of ReSetAllBox: one record per shuffled box, with its source in X/Y and its
    /// destination in target_x/target_y, ready for ResetMove.
    /// </summary>
    List<BoxData> reset_box = new List<BoxData>();
    /// <summary>
    /// Pool of source positions and IDs; ReSetAllBox removes one entry per draw, so each source is
    /// used once.
    /// </summary>
    List<BoxData> reset_box_comp = new List<BoxData>();

    /// <summary>
    /// Whether the current action spends a move. Click sets it and CompFinish reads it.
    /// </summary>
    bool dec_limit_cout;
    /// <summary>
    /// Type-99 boxes removed during this action. IceSpread spreads ice only when it is 0.
    /// </summary>
    int this_time_break_ice;
    List<BoxData> IceList = new List<BoxData>();
    /// <summary>
    /// Replacement for a box that has changetoid, built by SetREMData or SetREMDataND. ContinueComp
    /// writes it back into the grid after items 302 and 303.
    /// </summary>
    BoxData rem_box = new BoxData();
    /// <summary>
    /// Which item or skill path is running; ContinueComp restores rem_box only for values 2 and 3.
    /// </summary>
    int rem_box_type = -1;
    /// <summary>
    /// Score gained during the current action, shown and reset by show_score.
    /// </summary>
    int this_time_score;

    /// <summary>
    /// Shuffles the IDs of all type-1 boxes without replacement, so the set of IDs on the board is
    /// kept. Each destination takes a random remaining source from reset_box_comp, and the grid
    /// cell at the destination gets that source's ID. Example: A at (0,0) and B at (1,0); if (0,0)
    /// draws index 1, it becomes B's ID with X/Y = (1,0), and (1,0) then takes A.
    /// </summary>
    private void ReSetAllBox()
    {
        reset_box.Clear();
        reset_box_comp.Clear();
        for (int x = 0; x < mapw; x++)
        {
            for (int y = 0; y < maph; y++)
            {
                if (!all_box_data[x, y].is_null && all_box_data[x, y].Data.GetInt("type") == 1)
                {
                    BoxData fb = new BoxData();
                    fb.X = all_box_data[x, y].X;
                    fb.Y = all_box_data[x, y].Y;
                    fb.SetData(all_box_data[x, y].Data.GetInt("ID"));
                    reset_box.Add(fb);
                    BoxData fb2 = new BoxData();
                    fb2.X = all_box_data[x, y].X;
                    fb2.Y = all_box_data[x, y].Y;
                    fb2.SetData(all_box_data[x, y].Data.GetInt("ID"));
                    reset_box_comp.Add(fb2);
                }
            }
        }
        int count = reset_box.Count;
        for (int i = 0; i < count; i++)
        {
            int index = RandomService.GetRand(0, reset_box_comp.Count);
            reset_box[i].Data = reset_box_comp[index].Data;
            reset_box[i].target_x = reset_box[i].X;
            reset_box[i].target_y = reset_box[i].Y;
            reset_box[i].X = reset_box_comp[index].X;
            reset_box[i].Y = reset_box_comp[index].Y;
            all_box_data[reset_box[i].target_x, reset_box[i].target_y].SetData(reset_box[i].Data.GetInt("ID"));
            reset_box_comp.RemoveAt(index);
        }
    }

    /// <summary>
    /// Copies position, target, is_null and the Data reference of every cell into the backup,
    /// creating backup records on first use. SetData replaces Data instead of editing it, so later
    /// changes to the live grid leave the backup's rows alone.
    /// </summary>
    private void SaveBackupBoxData()
    {
        for (int x = 0; x < mapw; x++)
        {
            for (int y = 0; y < maph; y++)
            {
                if (all_box_data_backup[x, y] == null)
                {
                    all_box_data_backup[x, y] = new BoxData();
                }
                all_box_data_backup[x, y].X = all_box_data[x, y].X;
                all_box_data_backup[x, y].Y = all_box_data[x, y].Y;
                all_box_data_backup[x, y].target_x = all_box_data[x, y].target_x;
                all_box_data_backup[x, y].target_y = all_box_data[x, y].target_y;
                all_box_data_backup[x, y].is_null = all_box_data[x, y].is_null;
                all_box_data_backup[x, y].Data = all_box_data[x, y].Data;

            }
        }
    }

    /// <summary>
    /// Restores field values into the existing grid objects rather than replacing them, so
    /// references to those objects held in lists stay tied to the board.
    /// </summary>
    private void LoadBackupBoxData()
    {
        for (int x = 0; x < mapw; x++)
        {
            for (int y = 0; y < maph; y++)
            {
                all_box_data[x, y].X = all_box_data_backup[x, y].X;
                all_box_data[x, y].Y = all_box_data_backup[x, y].Y;
                all_box_data[x, y].target_x = all_box_data_backup[x, y].target_x;
                all_box_data[x, y].target_y = all_box_data_backup[x, y].target_y;
                all_box_data[x, y].is_null = all_box_data_backup[x, y].is_null;
                all_box_data[x, y].Data = all_box_data_backup[x, y].Data;
            }
        }
    }

    /// <summary>
    /// Empty cells keep whatever link_index they had; PreCompBox skips them anyway.
    /// </summary>
    private void ResetBoxLink()
    {
        for (int x = 0; x < mapw; x++)
        {
            for (int y = 0; y < maph; y++)
            {
                if (!all_box_data[x, y].is_null)
                {
                    all_box_data[x, y].link_index = -1;
                }
            }
        }
    }

    /// <summary>
    /// 添加连接组
    /// </summary>
    private int SetLinkPointGroup(List<BoxData> boxs)
    {
        // Increments before storing, so within one PreCompBox pass the ids run 1, 2, 3…
        save_index = save_index + 1;
        all_link_group[save_index] = boxs;
        return save_index;
    }

    /// <summary>
    /// 获取连接组
    /// </summary>
    private List<BoxData> GetLinkPointGroup(BoxData box)
    {
        // An unknown id yields an empty list. For a type-1 box, Click then takes the single-box
        // branch and only shakes it.
        if (all_link_group.ContainsKey(box.link_index))
        {
            return all_link_group[box.link_index];
        }
        else
        {
            game_print("连接组没找到！！！");
        }
        return new List<BoxData>();
    }

    /// <summary>
    /// 点击事件
    /// </summary>
    public void BoxClick(InputUIOnClickEvent e)
    {
        if (BoxManager.GetInstance().isScrolling)
        {
            AlterManager.GetInstence().Alter("正在滚动...");
        }
        else
        {
            string[] vs = e.m_pram.Split('|');
            int x = int.Parse(vs[0]);
            int y = int.Parse(vs[1]);
            game_print("BoxClick " + x + " " + y);
            BoxData fb = all_box_data[x, y];
            game_print("b" + fb.X + " " + fb.Y);
            if (fb == null) return;
            if (fb.is_null) return;
            Click(fb);
        }
    }

    /// <summary>
    /// All orthogonal neighbours of the given boxes that hold a box, with duplicates removed.
    /// Members of the input list can appear in the result when they sit next to each other.
    /// </summary>
    private List<BoxData> GetCloseBox(List<BoxData> boxs)
    {
        List<BoxData> res = new List<BoxData>();
        for (int x = 0; x < boxs.Count; x++)
        {
            if (boxs[x].X - 1 >= 0 && !all_box_data[boxs[x].X - 1, boxs[x].Y].is_null)
            {
                BoxData fb = all_box_data[boxs[x].X - 1, boxs[x].Y];
                if (!res.Contains(fb))
                {
                    res.Add(fb);
                }
            }

            if (boxs[x].X + 1 < mapw && !all_box_data[boxs[x].X + 1, boxs[x].Y].is_null)
            {
                BoxData fb = all_box_data[boxs[x].X + 1, boxs[x].Y];
                if (!res.Contains(fb))
                {
                    res.Add(fb);
                }
            }
            if (boxs[x].Y - 1 >= 0 && !all_box_data[boxs[x].X, boxs[x].Y - 1].is_null)
            {
                BoxData fb = all_box_data[boxs[x].X, boxs[x].Y - 1];
                if (!res.Contains(fb))
                {
                    res.Add(fb);
                }
            }
            if (boxs[x].Y + 1 < maph && !all_box_data[boxs[x].X, boxs[x].Y + 1].is_null)
            {
                BoxData fb = all_box_data[boxs[x].X, boxs[x].Y + 1];
                if (!res.Contains(fb))
                {
                    res.Add(fb);
                }
            }
        }
        return res;
    }

    /// <summary>
    /// Neighbours broken by an adjacent clear: their "eliminateWay" contains "2", or contains the
    /// clicked box's eliminateTeam plus 10 as text. Example: eliminateTeam 3 matches "13".
    /// </summary>
    private List<BoxData> CloseBreak(List<BoxData> boxs, BoxData fb)
    {
        List<BoxData> res = new List<BoxData>();
        List<BoxData> tem = GetCloseBox(boxs);
        string eliminate_key = (fb.Data.GetInt("eliminateTeam") + 10).ToString();
        for (int x = 0; x < tem.Count; x++)
        {
            string[] eliminate_ways = tem[x].Data.GetStringArray("eliminateWay");
            if (eliminate_ways.Contains("2") || eliminate_ways.Contains(eliminate_key))
            {
                res.Add(tem[x]);
            }
        }
        return res;
    }

    /// <summary>
    /// Appends the second list into the first and returns the first, so the caller's first list is
    /// changed in place.
    /// </summary>
    private List<BoxData> vic_boxs(List<BoxData> delfront1, List<BoxData> delfront2)
    {
        for (int i = 0; i < delfront2.Count; i++)
        {
            delfront1.Add(delfront2[i]);
        }
        return delfront1;
    }

    /// <summary>
    /// Clears a group and leaves a special box on the tapped cell. Logical removal runs first; rows
    /// with changetoid are redrawn at once. Then the front layer over the group and the breakable
    /// neighbours are handled. MergeBox writes the special ID into the tapped cell. When the merge
    /// animation ends, the callback removes the visuals, creates the special box, runs the fall,
    /// and continues with ContinueComp.
    /// </summary>
    private void Merge_link_box(BoxData fb, List<BoxData> boxs)
    {
        check_boxdata();
        List<BoxData>[] results = DelBoxDataNotShow(boxs);

        List<BoxData> score_rem = results[0];
        boxs = results[1];
        if (score_rem.Count > 0)
        {
            BoxManager.GetInstance().RemoveBox(score_rem, Box.Layer.active);
            BoxManager.GetInstance().CreateBoxOnClickPoint(score_rem);
        }

        // Runs after the group was marked empty; it still works because removal keeps each cell's
        // Data, which this check reads.
        List<BoxData> delfront = DelBoxDataCHECK_FRONT(boxs);
        List<BoxData> vec_boxs = CloseBreak(boxs, fb);
        List<BoxData>[] results2 = DelBoxDataNotShow(vec_boxs);
        show_score();
        List<BoxData> score_rem2 = results2[0];
        vec_boxs = results2[1];
        if (score_rem2.Count > 0)
        {
            BoxManager.GetInstance().RemoveBox(score_rem2, Box.Layer.active);
            BoxManager.GetInstance().CreateBoxOnClickPoint(score_rem2);
        }

        // Called after the deletions, so the tapped cell, just emptied, is filled again with
        // is_null false and acts as a solid box in FallDownBox. The count covers only boxes
        // removed outright; boxes that turned into their changetoid are left out.
        BoxData bomb = MergeBox(boxs.Count, fb);
        game_print("MERGE!!! =====");
        game_print("delfront1  ============ " + delfront.Count);
        for (int i = 0; i < boxs.Count; i++)
        {
            game_print("boxs m!!! ===== " + boxs[i].X + " " + boxs[i].Y);
        }
        PlayAudio.PlayFX("SE_022");
        BoxManager.GetInstance().Merge(boxs, fb,
            () =>
            {
                if (delfront.Count > 0)
                {
                    BoxManager.GetInstance().RemoveBoxNoFX(delfront, Box.Layer.front, 0);
                }
                BoxManager.GetInstance().RemoveBox(vec_boxs, Box.Layer.active);
                BoxManager.GetInstance().RemoveBoxNoFX(boxs, Box.Layer.active, 0);
                BoxManager.GetInstance().CreateBoxOnClickPoint(bomb);
                game_print(all_box_data);
                game_print("开始落下3__");
                FallDownBox();
                game_print(all_box_data);
                game_print("落下计算完成3__");
                game_print("<color=red>====comp_boxs====" + comp_boxs.Count + "=====</color>");
                game_print("<color=red>===create_boxs=====" + create_boxs.Count + "=====</color>");
                if (comp_boxs.Count > 0)
                {
                    BoxManager.GetInstance().CreateBox(create_boxs, false);
                    BoxManager.GetInstance().Move(comp_boxs, ContinueComp);
                }
                else
                {
                    ContinueComp();
                }
            });
    }

    /// <summary>
    /// If the cell's row has changetoid, rem_box is built with that ID for ContinueComp to restore
    /// later. Otherwise the box and any front object over it are removed at once, with score and
    /// targets, and rem_box stays null.
    /// </summary>
    private void SetREMData(BoxData fb)
    {
        rem_box = null;
        if (all_box_data[fb.X, fb.Y].Data.GetInt("changetoid") != 0)
        {
            rem_box = new BoxData();
            rem_box.X = fb.X;
            rem_box.Y = fb.Y;
            rem_box.is_null = false;
            rem_box.SetData(all_box_data[fb.X, fb.Y].Data.GetInt("changetoid"));
        }
        else
        {
            List<BoxData> score_rem = new List<BoxData>();
            score_rem.Add(fb);
            DelBoxData(score_rem);
            List<BoxData> delfront = DelBoxDataCHECK_FRONT(score_rem);
            DelBoxData(delfront);
            BoxManager.GetInstance().RemoveBox(score_rem, Box.Layer.active);
            BoxManager.GetInstance().RemoveBox(delfront, Box.Layer.front);
        }
    }

    /// <summary>
    /// Only the changetoid half of SetREMData: it prepares rem_box and removes nothing.
    /// </summary>
    private void SetREMDataND(BoxData fb)
    {
        rem_box = null;
        if (all_box_data[fb.X, fb.Y].Data.GetInt("changetoid") != 0)
        {
            rem_box = new BoxData();
            rem_box.X = fb.X;
            rem_box.Y = fb.Y;
            rem_box.is_null = false;
            rem_box.SetData(all_box_data[fb.X, fb.Y].Data.GetInt("changetoid"));
        }
    }

    /// <summary>
    /// 炸弹
    /// </summary>
    public void ItemFunc1(BoxData fb)
    {
        BoxData fb_old = new BoxData();
        fb_old.X = fb.X;
        fb_old.Y = fb.Y;
        fb_old.SetData(fb.Data.GetInt("ID"));
        rem_box_type = 1;
        List<BoxData> score_rem = new List<BoxData>();
        score_rem.Add(fb);
        fb.SetData(50000);
        BoxManager.GetInstance().DropStar(score_rem, fb,
            () =>
            {
                all_box_data[fb_old.X, fb_old.Y] = fb_old;
                List<BoxData> boxs = new List<BoxData>();
                boxs.Add(fb_old);
                Normal_comp(fb_old, boxs);
            }, 0);
        UseItem_DecItem();

    }

    /// <summary>
    /// 炸弹
    /// </summary>
    public void ItemFunc2(BoxData fb)
    {
        rem_box_type = 2;
        SetREMData(fb);
        if (rem_box != null) Game_TARGET_BREAK(all_box_data[fb.X, fb.Y]);
        UseItem_DecItem();
        fb.SetData(20000);
        BombComp(fb);
    }

    /// <summary>
    /// 炸弹
    /// </summary>
    public void ItemFunc3(BoxData fb)
    {
        rem_box_type = 3;
        SetREMData(fb);
        if (rem_box != null) Game_TARGET_BREAK(all_box_data[fb.X, fb.Y]);
        UseItem_DecItem();
        fb.SetData(20001);
        BombComp(fb);
    }

    /// <summary>
    /// 炸弹
    /// </summary>
    public void ItemFunc4(BoxData fb)
    {
        rem_box_type = 4;
        if (fb.Data.GetInt("type") == 1)
        {
            if (fb.Data.GetInt("secondarytype") == 0)
            {
                if (fb.Data.GetInt("timeegg") == 0)
                {
                    if (fb.Data.GetInt("movesegg") == 0)
                    {
                        if (fb.Data.GetInt("moneyegg") == 0)
                        {
                            if (fb.Data.GetInt("dragonsoul") == 0)
                            {
                                List<BoxData> fes = new List<BoxData>();
                                Game_TARGET_BREAK(all_box_data[fb.X, fb.Y]);
                                int CIRCLE = fb.Data.GetInt("ID") + 10100;
                                fb.SetData(CIRCLE);
                                fes.Add(fb);
                                UseItem_DecItem();
                                BoxManager.GetInstance().RemoveBox(fes, Box.Layer.active);
                                BoxManager.GetInstance().CreateBoxOnClickPoint(fes);
                                PreCompBox();
                                set_can_click(true);
                            }
                            else
                            {
                                rem_box = null;
                                set_can_click(true);
                            }
                        }
                        else
                        {
                            rem_box = null;
                            set_can_click(true);
                        }
                    }
                    else
                    {
                        rem_box = null;
                        set_can_click(true);
                    }
                }
                else
                {
                    rem_box = null;
                    set_can_click(true);
                }
            }
            else
            {
                rem_box = null;
                set_can_click(true);
            }
        }
        else
        {
            rem_box = null;
            set_can_click(true);
        }
    }

    /// <summary>
    /// Same gate as ItemFunc4 without the secondarytype check. It replaces the ID with the color
    /// chosen in the ChangeEggColor dialog; no targets are counted and no move-ending steps run.
    /// </summary>
    public void ItemFunc5(BoxData fb, int color)
    {
        rem_box_type = 5;
        if (fb.Data.GetInt("type") == 1)
        {
            if (fb.Data.GetInt("timeegg") == 0)
            {
                if (fb.Data.GetInt("movesegg") == 0)
                {
                    if (fb.Data.GetInt("moneyegg") == 0)
                    {
                        if (fb.Data.GetInt("dragonsoul") == 0)
                        {
                            List<BoxData> fes = new List<BoxData>();
                            fb.SetData(color);
                            fes.Add(fb);
                            UseItem_DecItem();
                            BoxManager.GetInstance().RemoveBox(fes, Box.Layer.active);
                            BoxManager.GetInstance().CreateBoxOnClickPoint(fes);
                            PreCompBox();
                            set_can_click(true);
                        }
                        else
                        {
                            rem_box = null;
                            set_can_click(true);
                        }
                    }
                    else
                    {
                        rem_box = null;
                        set_can_click(true);
                    }
                }
                else
                {
                    rem_box = null;
                    set_can_click(true);
                }
            }
            else
            {
                rem_box = null;
                set_can_click(true);
            }
        }
        else
        {
            rem_box = null;
            set_can_click(true);
        }
    }
    /// <summary>
    /// 鸡腿
    /// </summary>
    public void ItemFunc6(BoxData fb)
    {
        List<BoxData> tem_select_boxs = new List<BoxData>();
        tem_select_boxs = GetRangeEgg(fb, 10);
        List<BoxData> select_boxs = ReSelectBox(tem_select_boxs);
        BoxData fb33 = new BoxData();
        fb33.X = fb.X;
        fb33.Y = fb.Y;
        fb33.SetData(50005);

        fb33.X = 4;
        fb33.Y = 5;

        BoxManager.GetInstance().Boom(new List<BoxData>(), fb33, null);
        BoxManager.GetInstance().ResetMove(select_boxs, () =>
        {
            try_reset_box();
            set_can_click(true);
        });

        UseItem_DecItem();
    }

    /// <summary>
    /// Every call also sets a 0.2 s debounce; locking additionally arms the 3 s auto-unlock
    /// deadline.
    /// </summary>
    void set_can_click(bool res)
    {
        can_click = res;
        can_click_time = Time.realtimeSinceStartup + 0.2f;
        if (!res)
        {
            SetAutoUnlock();
        }
    }

    /// <summary>
    /// True only when input is unlocked and 0.2 s have passed since the last set_can_click.
    /// Example: an unlock at t = 10.0 rejects a tap at 10.1 and accepts one at 10.25.
    /// </summary>
    bool check_can_click()
    {
        if (can_click)
        {
            if (Time.realtimeSinceStartup > can_click_time)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// 使用道具
    /// </summary>
    private void UseItem(BoxData fb)
    {
        if (fb.Data.GetInt("type") == 88 || fb.Data.GetInt("ID") == 39997 || fb.Data.GetInt("ID") == 39998)
        {
            set_can_click(true);
        }
        else
        {
            if (PlayerModel.GetInstence().GetItem(GameStatus.use_item) > 0)
            {
                switch (GameStatus.use_item)
                {
                    case 301:
                        ItemFunc1(fb);
                        break;
                    case 302:
                        ItemFunc2(fb);
                        break;
                    case 303:
                        ItemFunc3(fb);
                        break;
                    case 304:
                        ItemFunc4(fb);
                        break;
                    case 305:
                        AlterManager.GetInstence().ChangeEggColor(fb,
                            (int id) =>
                            {
                                ItemFunc5(fb, id);
                            },
                            () =>
                            {
                                set_can_click(true);
                                GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_use_item);
                            }
                        );
                        break;
                    case 306:
                        ItemFunc6(fb);
                        break;
                }
            }
            else
            {
                set_can_click(true);
            }
        }
    }

    /// <summary>
    /// Plays the item's sound and spends one item, only while stock remains.
    /// </summary>
    private void UseItem_DecItem()
    {
        if (PlayerModel.GetInstence().GetItem(GameStatus.use_item) > 0)
        {
            PlayAudio.PlayFX(DataGenerateManager<itemGenerate>.GetData(GameStatus.use_item.ToString()).m_sound);
            PlayerModel.GetInstence().SetItem(GameStatus.use_item, -1);
            GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_use_item);
        }
    }

    /// <summary>
    /// Stops boxes broken by a dragon skill from feeding dragon power (see try_add_dragon_power).
    /// </summary>
    bool this_click_is_dragon = false;
    bool all_fall;


    /// <summary>
    /// Cell where the score popup of the current action is shown.
    /// </summary>
    BoxData this_time_fb = new BoxData();
    /// <summary>
    /// Re-arms the once-per-turn countdown of every box that still has evilmoves.
    /// </summary>
    private void reset_can_evil()

    {
        for (int x = 0; x < mapw; x++)
        {
            for (int y = 0; y < maph; y++)
            {
                if (!all_box_data[x, y].is_null && all_box_data[x, y].evilmoves > 0)
                {
                    all_box_data[x, y].can_evilmoves = true;
                }
            }
        }
    }

    /// <summary>
    /// Entry point for a tap on a filled cell. It rejects taps during the debounce or while locked,
    /// resets bomb flags, then routes in order: armed item, armed dragon skill, then the tapped
    /// box's type. Type 1 with more than 4 linked boxes merges; 2–4 clear normally outside super
    /// mode and merge in super mode; a single box only shakes. Example: a non-super group of 5
    /// merges into GetBombTypeID(5, fb).
    /// </summary>
    private void Click(BoxData fb)
    {
        game_print(all_box_data);
        // Runs before the debounce check, so even a rejected tap re-arms the countdowns.
        reset_can_evil();

        this_click_is_dragon = false;
        if (!check_can_click())
        {
            return;
        }
        SetAutoUnlock();
        SetAllComp();
        if (GameStatus.use_item != -1)
        {
            all_fall = false;

            dec_limit_cout = true;
            use_item = GameStatus.use_item;
            set_can_click(false);
            this_time_fb.X = fb.X;
            this_time_fb.Y = fb.Y;
            UseItem(fb);
        }
        else if (is_dragon_skill)
        {
            this_click_is_dragon = true;
            all_fall = false;

            dec_limit_cout = true;
            is_dragon_skill = false;
            DragonSkill(fb);
        }
        else
        {
            use_item = -1;
            this_time_fb.X = fb.X;
            this_time_fb.Y = fb.Y;
            this_time_score = 0;
            set_can_click(false);
            all_fall = false;
            dec_limit_cout = false;
            this_time_break_ice = 0;

            // Only actions that change the board set dec_limit_cout; a single-box shake spends no
            // move.
            if (fb.Data.GetInt("type") == 1)
            {
                List<BoxData> CombinBox = GetLinkPointGroup(fb);
                if (CombinBox.Count > 4)
                {
                    rec_normal_step += 1;
                    Merge_link_box(fb, CombinBox);
                    dec_limit_cout = true;
                }
                else if (CombinBox.Count > 1)
                {
                    if (!is_super_mode)
                    {
                        rec_normal_step += 1;
                        Normal_comp(fb, CombinBox);
                        dec_limit_cout = true;
                    }
                    else
                    {
                        Merge_link_box(fb, CombinBox);
                        dec_limit_cout = true;
                    }
                }
                else
                {
                    shake_one(fb);
                }
            }
            else if (fb.Data.GetInt("type") == 2)
            {
                
                // A bomb linked to other bombs or magic boxes of the same eliminateTeam fires as a
                // combo instead of alone.
                List<BoxData> bombbox = GetLinkPointGroup(fb);
                if (bombbox.Count == 1)
                {
                    BombComp(fb);
                }
                else
                {
                    MoreBombComp(fb);
                }

                dec_limit_cout = true;
            }
            else if (fb.Data.GetInt("type") == (int)BoxState.MAGIC)
            {
                List<BoxData> bombbox = GetLinkPointGroup(fb);
                if (bombbox.Count == 1)
                {
                    MagicBoxComp(fb);
                }
                else
                {
                    MoreBombComp(fb);
                }

                dec_limit_cout = true;
            }
            else
            {
                shake_one(fb);
            }
        }
    }

    /// <summary>
    /// Rebuilds groups, unlocks input and plays the shake; no turn-end steps run.
    /// </summary>
    private void shake_one(BoxData fb)
    {
        PreCompBox();
        set_can_click(true);
        BoxManager.GetInstance().Swing(fb);
    }

    /// <summary>
    /// Combines linked bombs and magic boxes into one effect at the tapped cell. Every member's
    /// target is set to the tapped cell for the merge animation. EraseBoxData stops the other
    /// members from firing individually. After the animation they are removed with score, and the
    /// tapped cell becomes the combo. GetMoreBombCompType decides which combo.
    /// </summary>
    private void MoreBombComp(BoxData fb)
    {

        List<BoxData> link_boxs = GetLinkPointGroup(fb);
        for (int i = 0; i < link_boxs.Count; i++)
        {
            link_boxs[i].target_x = fb.X;
            link_boxs[i].target_y = fb.Y;
        }
        string combotype = GetMoreBombCompType(link_boxs);

        List<BoxData> boxs = new List<BoxData>();
        game_print("combotype " + combotype);
        //以下添加炸弹逻辑
        if (combotype == "super_bomb")
        {
            EraseBoxData(link_boxs, fb);
            PlayAudio.PlayFX("SE_022");
            BoxManager.GetInstance().Merge(link_boxs, fb,
                () =>
                {
                    BoxManager.GetInstance().RemoveBoxNoFX(link_boxs, Box.Layer.active, 0);
                    DelBoxData(BoxDataDec(link_boxs, fb));
                    fb.SetData(20004);
                    fb.can_bomb = true;
                    fb.is_comp = false;
                    BoxData fb2 = new BoxData();
                    // Takes one member other than the tapped box from the first two entries;
                    // BombComp(fb, fb2) marks it done before the chain starts.
                    for (int x = 0; x < 2; x++)
                    {
                        if (link_boxs[x].X != fb.X || link_boxs[x].Y != fb.Y)
                        {
                            link_boxs[x].is_comp = true;
                            fb2 = link_boxs[x];
                        }
                    }
                    BombComp(fb, fb2);
                });
        }
        else if (combotype == "super_bombX3")
        {
            EraseBoxData(link_boxs, fb);
            BoxManager.GetInstance().Merge(link_boxs, fb,
                () =>
                {
                    BoxManager.GetInstance().RemoveBoxNoFX(link_boxs, Box.Layer.active, 0);
                    DelBoxData(BoxDataDec(link_boxs, fb));
                    fb.SetData(20005);
                    fb.can_bomb = true;
                    fb.is_comp = false;
                    BombComp(fb);
                });
        }
        else if (combotype == "super_tnt")
        {
            EraseBoxData(link_boxs, fb);
            game_print("开始merge....");
            BoxManager.GetInstance().Merge(link_boxs, fb,
                () =>
                {
                    game_print("结束merge.... 回调");
                    DelBoxData(BoxDataDec(link_boxs, fb));
                    BoxManager.GetInstance().RemoveBoxNoFX(link_boxs, Box.Layer.active, 0);
                    fb.SetData(20003);
                    fb.can_bomb = true;
                    fb.is_comp = false;
                    BombComp(fb);
                });
        }
        else if (combotype == "all_clear")
        {
            EraseBoxData(link_boxs, fb);
            fb.SetData(20010);
            BoxManager.GetInstance().TowOrMoreMagicBox(link_boxs, fb,
                () =>
                {
                    DelBoxData(BoxDataDec(link_boxs, fb));
                    BoxManager.GetInstance().RemoveBoxNoFX(link_boxs, Box.Layer.active, 0);
                    BombComp(fb);
                });
        }
        else if (combotype == "magic_change_tnt")
        {
            EraseBoxData(link_boxs, fb);
            BoxManager.GetInstance().Merge(link_boxs, fb,
                () =>
                {
                    BoxManager.GetInstance().RemoveBoxNoFX(link_boxs, Box.Layer.active, 0);
                    DelBoxData(BoxDataDec(link_boxs, fb));
                    // MagicCube selects every box whose eliminateTeam equals the magic box's
                    // bombAndMagicBox minus 200. Example: 203 selects eliminateTeam 3.
                    boxs = MagicCube(magic_box_func - 200);
                    MagicBoxChange(fb, boxs, 20002,
                        () =>
                        {
                            List<BoxData> boxs2 = new List<BoxData>();
                            // The combo members join the clear list so that MagicNormal_comp
                            // removes them together with the converted boxes.
                            boxs2 = BoxAddCombo(link_boxs, boxs2);
                            // Flags the converted boxes; the auto-magic loop started by
                            // MagicNormal_comp then detonates every type-2 box, one per animation.
                            CPS_Magic_Box_Auto_Info(boxs);
                            all_fall = true;
                            MagicNormal_comp(fb, boxs2);
                        });
                });
        }
        else if (combotype == "magic_change_bomb")
        {
            EraseBoxData(link_boxs, fb);
            BoxManager.GetInstance().Merge(link_boxs, fb,
                () =>
                {
                    BoxManager.GetInstance().RemoveBoxNoFX(link_boxs, Box.Layer.active, 0);
                    DelBoxData(BoxDataDec(link_boxs, fb));
                    boxs = MagicCube(magic_box_func - 200);
                    for (int x = 0; x < boxs.Count; x++)
                    {
                        List<BoxData> _b = new List<BoxData>();
                        _b.Add(boxs[x]);
                        // Each selected box is converted on its own with an independent draw from
                        // 20000..20002.
                        MagicBoxChange(fb, _b, RandomService.GetRand(20000, 20002), null);
                    }
                    List<BoxData> boxs2 = new List<BoxData>();
                    boxs2 = BoxAddCombo(link_boxs, boxs2);
                    CPS_Magic_Box_Auto_Info(boxs);
                    all_fall = true;
                    MagicNormal_comp(fb, boxs2);
                });
        }
    }

    /// <summary>
    /// Clears can_bomb in the grid for every member except the tapped cell, so cps_Boom_comp skips
    /// the swallowed bombs.
    /// </summary>
    private void EraseBoxData(List<BoxData> boxs, BoxData fb)
    {
        for (int i = 0; i < boxs.Count; i++)
        {
            if (boxs[i].X != fb.X || boxs[i].Y != fb.Y)
            {
                all_box_data[boxs[i].X, boxs[i].Y].can_bomb = false;
            }
        }
    }

    /// <summary>
    /// Fresh records for every member except fb. DelBoxData only uses their X and Y to find the
    /// grid cells, so working on copies does not matter.
    /// </summary>
    private List<BoxData> BoxDataDec(List<BoxData> boxs, BoxData fb)
    {
        List<BoxData> tem = new List<BoxData>();
        for (int x = 0; x < boxs.Count; x++)
        {
            if (boxs[x].X != fb.X || boxs[x].Y != fb.Y)
            {
                BoxData _tem = new BoxData();
                _tem.X = boxs[x].X;
                _tem.Y = boxs[x].Y;
                _tem.SetData(boxs[x].Data.GetInt("ID"));
                tem.Add(_tem);
            }
        }
        return tem;
    }

    /// <summary>
    /// Flags each listed cell's grid object for the auto-bomb pass.
    /// </summary>
    public void CPS_Magic_Box_Auto_Info(List<BoxData> boxs)
    {
        for (int x = 0; x < boxs.Count; x++)
        {
            game_print("ContinueCompMagic 3");
            all_box_data[boxs[x].X, boxs[x].Y].auto_bomb = true;
        }
    }

    /// <summary>
    /// While true, ContinueComp goes back to ContinueCompMagic instead of running the fall, so
    /// every type-2 box on the board fires before the board settles.
    /// </summary>
    bool bomb_is_auto_magic = false;
    /// <summary>
    /// Set by GetMoreBombCompType from the last magic box counted; the magic combos subtract 200
    /// from it to choose their color.
    /// </summary>
    int magic_box_func;
    /// <summary>
    /// Bomb queue of the current chain. It grows as bombs hit other bombs and is done when every
    /// entry's cell has is_comp.
    /// </summary>
    List<BoxData> All_comp_bomb = new List<BoxData>();
    Dictionary<int, bool> XisBomb = new Dictionary<int, bool>();
    Dictionary<int, bool> YisBomb = new Dictionary<int, bool>();

    /// <summary>
    /// Re-arms every type-2 box (is_comp false, can_bomb true) at the start of each tap.
    /// </summary>
    private void SetAllComp()
    {
        for (int x = 0; x < mapw; x++)
        {
            for (int y = 0; y < maph; y++)
            {
                if (!all_box_data[x, y].is_null)
                {
                    if (all_box_data[x, y].Data.GetInt("type") == 2)
                    {
                        all_box_data[x, y].is_comp = false;
                        all_box_data[x, y].can_bomb = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scans columns left to right, each from the top row down, and returns the first non-empty
    /// type-2 box with its auto_bomb cleared. Any type-2 box qualifies, flagged or not. With none
    /// left it returns a record whose link_index is -999.
    /// </summary>
    public BoxData GET_CPS_Magic_Box_Auto_Info()
    {
        BoxData xres = new BoxData();
        for (int x = 0; x < mapw; x++)
        {
            for (int y = maph - 1; y >= 0; y--)
            {
                if (all_box_data[x, y] != null && !all_box_data[x, y].is_null)
                {
                    if (all_box_data[x, y].Data.GetInt("type") == 2)
                    {
                        all_box_data[x, y].auto_bomb = false;
                        return all_box_data[x, y];
                    }
                }
            }
        }
        xres.link_index = -999;
        return xres;
    }

    public void do_ContinueCompMagic()
    {
        ContinueCompMagic();
    }

    /// <summary>
    /// One step of the auto-magic loop. Each call detonates one type-2 box, whose Boom callback
    /// calls back here. When no type-2 box is left, the flag is cleared and ContinueComp runs the
    /// normal fall.
    /// </summary>
    public void ContinueCompMagic()
    {
        game_print("ContinueCompMagic 0  " + Time.realtimeSinceStartup);

        if (!bomb_is_auto_magic)
        {
            bomb_is_auto_magic = true;
        }
        BoxData xres = GET_CPS_Magic_Box_Auto_Info();
        if (xres.link_index == -999)
        {
            game_print("ContinueCompMagic 1");
            bomb_is_auto_magic = false;
            ContinueComp();
        }
        else
        {
            game_print("ContinueCompMagic 2");
            magicBombComp(xres);
        }
    }

    /// <summary>
    /// Detonates one bomb for the auto-magic loop. Type-2 boxes in range are only queued and stay
    /// on the board, so later scans fire them one by one. Everything else in range, plus the bomb,
    /// is removed with score, and the front layer over removed cells is broken. The bomb is removed
    /// here, so the next scan does not return it again.
    /// </summary>
    private void magicBombComp(BoxData fb)
    {
        if (fb.X == 6 && fb.Y == 0)
        {
            game_print("<color=yellow>magicBombComp  60 </color>");

        }

        List<BoxData> tem = BombBurst(fb, fb.Data.GetInt("bombAndMagicBox"));
        List<BoxData> score_rem = new List<BoxData>();
        for (int i = 0; i < tem.Count; i++)
        {
            if (tem[i].Data.GetInt("type") == 2)
            {
                if (!all_box_data[tem[i].X, tem[i].Y].is_comp)
                {
                    All_comp_bomb.Add(tem[i]);
                }
            }
            else
            {
                score_rem.Add(tem[i]);
            }
        }
        if (!score_rem.Contains(fb))
        {
            score_rem.Add(fb);
        }
        List<BoxData>[] results = DelBoxData(score_rem);
        List<BoxData> score = results[0];
        tem = results[1];
        if (score.Count > 0)
        {
            BoxManager.GetInstance().RemoveBox(score, Box.Layer.active);
            BoxManager.GetInstance().CreateBoxOnClickPoint(score);
        }
        List<BoxData> delfront = DelBoxDataCHECK_FRONT(tem);
        if (delfront.Count > 0)
        {
            BoxManager.GetInstance().RemoveBox(delfront, Box.Layer.front);
        }
        SetAutoUnlock();
        game_print("等一个回调  == " + Time.realtimeSinceStartup);
        this_time_fb.X = fb.X;
        this_time_fb.Y = fb.Y;


        BoxManager.GetInstance().Boom(chose_not_null(tem), fb, ContinueCompMagic);
    }

    /// <summary>
    /// Clears the given boxes at once without waiting for an animation, then starts the auto-magic
    /// loop.
    /// </summary>
    private void MagicNormal_comp(BoxData fb, List<BoxData> boxs)
    {
        List<BoxData>[] results2 = DelBoxData(boxs);
        List<BoxData> score_rem = results2[0];
        boxs = results2[1];
        if (score_rem.Count > 0)
        {
            BoxManager.GetInstance().RemoveBox(score_rem, Box.Layer.active);
            BoxManager.GetInstance().CreateBoxOnClickPoint(score_rem);
        }
        List<BoxData> delfront = DelBoxDataCHECK_FRONT(boxs);
        if (delfront.Count > 0)
        {
            BoxManager.GetInstance().RemoveBox(delfront, Box.Layer.front);
        }
        BoxManager.GetInstance().RemoveBox(boxs, Box.Layer.active);
        do_ContinueCompMagic();
    }

    /// <summary>
    /// Writes change_id into the grid cell and into the passed record; for grid objects these are
    /// the same object. Cells come back as filled.
    /// </summary>
    private List<BoxData> ChangeBoxData(List<BoxData> boxs, int change_id)
    {
        for (int i = 0; i < boxs.Count; i++)
        {
            all_box_data[boxs[i].X, boxs[i].Y].is_null = false;
            all_box_data[boxs[i].X, boxs[i].Y].SetData(change_id);
            boxs[i].SetData(change_id);
        }
        return boxs;
    }

    /// <summary>
    /// DelBoxDataNotShow runs first so the original boxes count toward score and targets;
    /// ChangeBoxData then brings them back with the new ID.
    /// </summary>
    private void MagicBoxChange(BoxData fb, List<BoxData> boxs, int change_id, BoxManager.AcFun fun)
    {
        DelBoxDataNotShow(boxs);
        boxs = ChangeBoxData(boxs, change_id);

        BoxManager.GetInstance().MagicBox(boxs, fun, fb);
    }

    /// <summary>
    /// Adds each linked box not already present and returns the changed second list.
    /// </summary>
    private List<BoxData> BoxAddCombo(List<BoxData> link_boxs, List<BoxData> boxs)
    {
        for (int x = 0; x < link_boxs.Count; x++)
        {
            if (!boxs.Contains(link_boxs[x]))
            {
                boxs.Add(link_boxs[x]);
            }
        }
        return boxs;
    }

    /// <summary>
    /// Counts magic boxes, bombs with bombAndMagicBox 103, and other bombs, then picks the first
    /// matching rule in priority order. Examples: two magic → all_clear; magic plus a 103 →
    /// magic_change_tnt; two 103 → super_tnt; a 103 plus a 101 → super_bombX3; two of 101/102 →
    /// super_bomb.
    /// </summary>
    private string GetMoreBombCompType(List<BoxData> boxs)
    {
        int magiccount = 0;
        int supertntcount = 0;
        int supercount = 0;
        for (int i = 0; i < boxs.Count; i++)
        {
            if (boxs[i].Data.GetInt("type") == (int)BoxState.MAGIC)
            {
                magiccount += 1;
                magic_box_func = boxs[i].Data.GetInt("bombAndMagicBox");
            }
            else if (boxs[i].Data.GetInt("bombAndMagicBox") == 103)
            {
                supertntcount += 1;
            }
            else
            {
                supercount += 1;
            }
        }
        if (magiccount > 1)
        {
            return "all_clear";//精灵球全消
        }
        else if (magiccount > 0 && supertntcount > 0)
        {
            return "magic_change_tnt";//精灵球转TNT
        }
        else if (magiccount > 0 && supercount > 0)
        {
            return "magic_change_bomb";//精灵球转炸弹
        }
        else if (supertntcount > 1)
        {
            return "super_tnt";//超级TNT
        }
        else if (supertntcount > 0)
        {
            return "super_bombX3";//超级炸弹x3
        }
        return "super_bomb";//超级炸弹
    }

    /// <summary>
    /// A single magic box clears every box of eliminateTeam bombAndMagicBox − 200, plus itself.
    /// </summary>
    private void MagicBoxComp(BoxData fb)
    {
        List<BoxData> boxs = MagicCube(fb.Data.GetInt("bombAndMagicBox") - 200);
        boxs.Add(fb);
        Magic_Normal_comp(fb, boxs);

    }
    /// <summary>
    /// Removes the boxes logically first, redrawing changetoid rows, then plays DropStar. After a
    /// 0.4 s delay the callback breaks the front layer, removes the visuals and breaks neighbours
    /// via CloseBreak. It then runs the fall and continues with ContinueComp.
    /// </summary>
    private void Magic_Normal_comp(BoxData fb, List<BoxData> boxs)
    {
        game_print("111111 Magic_Normal_comp_ count " + boxs.Count);

        List<BoxData>[] results = DelBoxDataNotShow(boxs);
        List<BoxData> score_rem = results[0];
        List<BoxData> boxs2 = results[1];

        game_print("22222 Magic_Normal_comp_ count " + boxs2.Count);

        if (score_rem.Count > 0)
        {
            BoxManager.GetInstance().RemoveBox(score_rem, Box.Layer.active);
            BoxManager.GetInstance().CreateBoxOnClickPoint(score_rem);
        }
        BoxManager.GetInstance().DropStar(boxs2, fb, () =>
        {
            // Reads each removed cell's type from the Data that removal left in place.
            List<BoxData> delfront = DelBoxDataCHECK_FRONT(boxs2);
            BoxManager.GetInstance().RemoveBox(boxs2, Box.Layer.active);
            List<BoxData> vec_boxs = CloseBreak(boxs2, fb);
            List<BoxData>[] results2 = DelBoxDataNotShow(vec_boxs);
            show_score();
            List<BoxData> score_rem2 = results2[0];
            vec_boxs = results2[1];
            if (score_rem2.Count > 0)
            {
                BoxManager.GetInstance().RemoveBox(score_rem2, Box.Layer.active);
                BoxManager.GetInstance().CreateBoxOnClickPoint(score_rem2);
            }
            BoxManager.GetInstance().RemoveBox(vec_boxs, Box.Layer.active);
            if (delfront.Count > 0)
            {
                BoxManager.GetInstance().RemoveBox(delfront, Box.Layer.front);
            }
            game_print(all_box_data);
            game_print("开始落下2__");
            FallDownBox();
            game_print(all_box_data);
            game_print("落下计算完成2__");
            if (comp_boxs.Count > 0)
            {
                BoxManager.GetInstance().CreateBox(create_boxs, false);
                BoxManager.GetInstance().Move(comp_boxs, ContinueComp);
            }
            else
            {
                ContinueComp();
            }
        }, 0.4f);
    }

    /// <summary>
    /// Starts a bomb chain from fb. It clears is_comp on every cell, makes fb the only queued bomb
    /// and runs the first step.
    /// </summary>
    private void BombComp(BoxData fb)
    {
        All_comp_bomb.Clear();
        for (int x = 0; x < mapw; x++)
        {
            XisBomb[x] = false;
            for (int y = 0; y < maph; y++)
            {
                YisBomb[x] = false;
                all_box_data[x, y].is_comp = false;
            }
        }
        All_comp_bomb.Add(fb);
        check_cps_Boom_comp();
    }

    /// <summary>
    /// Same as BombComp(fb), but fb2's cell is marked detonated first so the chain does not fire
    /// it.
    /// </summary>
    private void BombComp(BoxData fb, BoxData fb2)
    {
        All_comp_bomb.Clear();
        for (int x = 0; x < mapw; x++)
        {
            XisBomb[x] = false;
            for (int y = 0; y < maph; y++)
            {
                YisBomb[x] = false;
                all_box_data[x, y].is_comp = false;
            }
        }
        all_box_data[fb2.X, fb2.Y].is_comp = true;

        All_comp_bomb.Add(fb);
        check_cps_Boom_comp();
    }

    BoxData TheAutoBomb;
    bool bomb_magic_logic;

    /// <summary>
    /// Fires the first cell still flagged auto_bomb as a chain of its own, after clearing its flag.
    /// </summary>
    private void BombComp_dis()
    {
        if (CheckAutoBomb())
        {
            game_print("BombComp_dis----");
            all_box_data[TheAutoBomb.X, TheAutoBomb.Y].auto_bomb = false;
            do_BombComp_dis(TheAutoBomb);
        }
        else
        {
            game_print(all_box_data);
            game_print("一切的结束（炸弹）");
        }
    }

    /// <summary>
    /// Scans column by column from (0,0) and stores the first flagged cell in TheAutoBomb.
    /// </summary>
    private bool CheckAutoBomb()
    {
        for (int x = 0; x < mapw; x++)
        {
            for (int y = 0; y < maph; y++)
            {
                if (all_box_data[x, y].auto_bomb)
                {
                    TheAutoBomb = all_box_data[x, y];
                    return true;
                }
            }
        }
        return false;
    }

    private void do_BombComp_dis(BoxData fb)
    {
        All_comp_bomb.Clear();
        for (int x = 0; x < mapw; x++)
        {
            XisBomb[x] = false;
            for (int y = 0; y < maph; y++)
            {
                YisBomb[x] = false;
                all_box_data[x, y].is_comp = false;
            }
        }
        All_comp_bomb.Add(fb);
        check_cps_Boom_comp();
    }

    /// <summary>
    /// True when every queued bomb's cell is marked detonated, and also when the queue is empty.
    /// </summary>
    private bool All_comp_bomb_clear()
    {
        for (int i = 0; i < All_comp_bomb.Count; i++)
        {
            if (!all_box_data[All_comp_bomb[i].X, All_comp_bomb[i].Y].is_comp)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Animation callback of cps_Boom_comp_dis: either the next step or the finish.
    /// </summary>
    private void check_cps_Boom_comp_dis()
    {
        if (!All_comp_bomb_clear())
        {
            cps_Boom_comp_dis();
        }
        else
        {
            cps_Boom_finish_show();
        }
    }

    /// <summary>
    /// Animation callback of cps_Boom_comp. Each Boom ends back here, so the chain runs one bomb
    /// per animation until the queue is done. The auto-unlock deadline is pushed back each time.
    /// </summary>
    private void check_cps_Boom_comp()
    {
        SetAutoUnlock();
        if (!All_comp_bomb_clear())
        {
            cps_Boom_comp();
        }
        else
        {
            cps_Boom_finish_show();
        }
    }

    /// <summary>
    /// Simpler step without the can_bomb or magic handling. Type-2 boxes in range are queued and
    /// everything else is removed with score.
    /// </summary>
    private void cps_Boom_comp_dis()
    {
        for (int i = 0; i < All_comp_bomb.Count; i++)
        {
            if (!all_box_data[All_comp_bomb[i].X, All_comp_bomb[i].Y].is_comp)
            {
                all_box_data[All_comp_bomb[i].X, All_comp_bomb[i].Y].is_comp = true;
                BoxData fb = All_comp_bomb[i];
                List<BoxData> tem = BombBurst(fb, fb.Data.GetInt("bombAndMagicBox"));
                if (show_check(fb))
                {
                    List<BoxData> score_rem = new List<BoxData>();
                    for (int xc = 0; xc < tem.Count; xc++)
                    {
                        if (tem[xc].Data.GetInt("type") == 2)
                        {
                            if (!all_box_data[tem[xc].X, tem[xc].Y].is_comp)
                            {
                                All_comp_bomb.Add(tem[xc]);
                            }
                        }
                        else
                        {
                            score_rem.Add(tem[xc]);
                        }
                    }
                    if (!score_rem.Contains(fb))
                    {
                        score_rem.Add(fb);
                    }
                    List<BoxData>[] results = DelBoxData(score_rem);
                    List<BoxData> score = results[0];
                    tem = results[1];
                    if (score.Count > 0)
                    {
                        BoxManager.GetInstance().RemoveBox(score, Box.Layer.active);
                        BoxManager.GetInstance().CreateBoxOnClickPoint(score);
                    }
                    List<BoxData> delfront = DelBoxDataCHECK_FRONT(tem);
                    if (delfront.Count > 0)
                    {
                        BoxManager.GetInstance().RemoveBox(delfront, Box.Layer.front);
                    }
                    game_print("call Boom222  --------------- " + fb.Data.GetInt("ID"));
                    BoxManager.GetInstance().Boom(chose_not_null(tem), fb, check_cps_Boom_comp_dis);
                    break;
                }
                if (All_comp_bomb_clear())
                {
                    cps_Boom_finish_show();
                }
            }
        }
    }

    /// <summary>
    /// One chain step. The first queued bomb that may fire is marked, its area is computed, and its
    /// hits are sorted. Armed, unfired bombs join the queue. Disarmed bombs and ordinary boxes are
    /// removed with the bomb itself. Magic boxes start their own color clear. The break limits each
    /// step to one bomb, and the Boom callback continues the chain.
    /// </summary>
    private void cps_Boom_comp()
    {
        bomb_magic_logic = false;
        if (All_comp_bomb.Count == 0)
        {
            cps_Boom_finish_show();
        }
        else
        {
            for (int m = 0; m < All_comp_bomb.Count; m++)
            {
                // With && binding before ||, a 20010 bomb fires whenever its cell is filled,
                // whatever its can_bomb or is_comp. Removing it empties the cell, so it does not
                // fire again.
                if (all_box_data[All_comp_bomb[m].X, All_comp_bomb[m].Y].can_bomb && !all_box_data[All_comp_bomb[m].X, All_comp_bomb[m].Y].is_comp || All_comp_bomb[m].Data.GetInt("ID").ToString() == "20010" && !all_box_data[All_comp_bomb[m].X, All_comp_bomb[m].Y].is_null)
                {
                    all_box_data[All_comp_bomb[m].X, All_comp_bomb[m].Y].is_comp = true;
                    BoxData fb = All_comp_bomb[m];
                    List<BoxData> tem = BombBurst(fb, fb.Data.GetInt("bombAndMagicBox"));
                    if (show_check(fb))
                    {
                        List<BoxData> score_rem = new List<BoxData>();
                        for (int xc = 0; xc < tem.Count; xc++)
                        {
                            if (tem[xc].Data.GetInt("type") == 2)
                            {
                                if (all_box_data[tem[xc].X, tem[xc].Y].can_bomb)
                                {
                                    if (!all_box_data[tem[xc].X, tem[xc].Y].is_comp)
                                    {
                                        All_comp_bomb.Add(tem[xc]);
                                    }
                                }
                                else
                                {
                                    score_rem.Add(tem[xc]);
                                }
                            }
                            else if (tem[xc].Data.GetInt("type") == (int)BoxState.MAGIC)
                            {
                                // Works on a copy, so the grid object of the magic box is not
                                // changed by SetData.
                                BoxData _fb = new BoxData();
                                _fb.X = tem[xc].X;
                                _fb.Y = tem[xc].Y;
                                _fb.SetData(tem[xc].Data.GetInt("ID"));
                                List<BoxData> boxs = MagicCube(_fb.Data.GetInt("bombAndMagicBox") - 200);
                                boxs.Add(_fb);
                                List<BoxData>[] results_magic = DelBoxDataNotShow(boxs);
                                List<BoxData> boxs2_magic = results_magic[1];
                                game_print("<color=yellow>DropStar 11111</color> " + Time.realtimeSinceStartup);
                                // Counts magic clears still animating; cps_Boom_finish_show waits
                                // until this returns to 0.
                                magic_count += 1;
                                BoxManager.GetInstance().DropStar(boxs2_magic, _fb, () =>
                                {
                                    game_print("<color=yellow>DropStar 22222</color> " + Time.realtimeSinceStartup);
                                    List<BoxData> delfront2 = DelBoxDataCHECK_FRONT(boxs2_magic);
                                    BoxManager.GetInstance().RemoveBox(boxs2_magic, Box.Layer.active);
                                    List<BoxData> vec_boxs = CloseBreak(boxs2_magic, _fb);
                                    List<BoxData>[] results2 = DelBoxDataNotShow(vec_boxs);
                                    show_score();
                                    List<BoxData> score_rem2 = results2[0];
                                    vec_boxs = results2[1];
                                    if (score_rem2.Count > 0)
                                    {
                                        BoxManager.GetInstance().RemoveBox(score_rem2, Box.Layer.active);
                                        BoxManager.GetInstance().CreateBoxOnClickPoint(score_rem2);
                                    }
                                    BoxManager.GetInstance().RemoveBox(vec_boxs, Box.Layer.active);
                                    if (delfront2.Count > 0)
                                    {
                                        BoxManager.GetInstance().RemoveBox(delfront2, Box.Layer.front);
                                    }
                                    magic_count -= 1;
                                }, 0.4f);
                            }
                            else
                            {
                                score_rem.Add(tem[xc]);
                            }
                        }
                        if (!score_rem.Contains(fb))
                        {
                            score_rem.Add(fb);
                        }
                        List<BoxData>[] results = DelBoxData(score_rem);
                        List<BoxData> score = results[0];
                        tem = results[1];
                        if (score.Count > 0)
                        {
                            BoxManager.GetInstance().RemoveBox(score, Box.Layer.active);
                            BoxManager.GetInstance().CreateBoxOnClickPoint(score);
                        }
                        List<BoxData> delfront = DelBoxDataCHECK_FRONT(tem);
                        if (delfront.Count > 0)
                        {
                            BoxManager.GetInstance().RemoveBox(delfront, Box.Layer.front);
                        }
                        BoxManager.GetInstance().Boom(tem, fb, check_cps_Boom_comp);
                        break;
                    }
                    game_print("cps_Boom_comp22 -- " + All_comp_bomb_clear().ToString());
                    if (All_comp_bomb_clear())
                    {
                        cps_Boom_finish_show();
                    }
                }
                else
                {
                    game_print("cps_Boom_comp33-- " + All_comp_bomb[m].X + " " + All_comp_bomb[m].Y + " " + all_box_data[All_comp_bomb[m].X, All_comp_bomb[m].Y].can_bomb + " " + all_box_data[All_comp_bomb[m].X, All_comp_bomb[m].Y].is_comp);
                }

            }
        }
    }

    /// <summary>
    /// Returns the same list unchanged.
    /// </summary>
    private List<BoxData> chose_not_null(List<BoxData> boxs)
    {
        return boxs;
    }

    /// <summary>
    /// Returns true for every box, so the branches guarded by it in the chain steps always run.
    /// </summary>
    private bool show_check(BoxData fb)
    {
        return true;
    }

    /// <summary>
    /// Waits, checking every 0.5 s, until no magic clear is animating, then hands over to
    /// ContinueComp.
    /// </summary>
    private void cps_Boom_finish_show()
    {
        if (magic_count == 0)
        {
            ContinueComp();
        }
        else
        {
            Timer.DelayCallBack(0.5f, (l_objs) =>
            {
                cps_Boom_finish_show();
            });
        }
    }

    /// <summary>
    /// Standard clear of a group. Logical removal runs first, with changetoid rows redrawn. Then
    /// come the front layer over the group, neighbours from CloseBreak, and removal of the visuals.
    /// Finally it runs the fall, creates and moves the new boxes, and continues with ContinueComp,
    /// directly when nothing falls.
    /// </summary>
    private void Normal_comp(BoxData fb, List<BoxData> boxs)
    {
        check_boxdata();
        List<BoxData>[] results = DelBoxDataNotShow(boxs);
        List<BoxData> score_rem = results[0];
        boxs = results[1];
        if (score_rem.Count > 0)
        {
            BoxManager.GetInstance().RemoveBox(score_rem, Box.Layer.active, fb);
            BoxManager.GetInstance().CreateBoxOnClickPoint(score_rem);
        }
        List<BoxData> delfront = DelBoxDataCHECK_FRONT(boxs);
        List<BoxData> vec_boxs = CloseBreak(boxs, fb);
        List<BoxData>[] results2 = DelBoxDataNotShow(vec_boxs);
        show_score();
        List<BoxData> score_rem2 = results2[0];
        vec_boxs = results2[1];
        if (score_rem2.Count > 0)
        {
            // The view gets fresh records carrying the same positions and IDs, not the grid
            // objects that were passed to RemoveBox.
            List<BoxData> fors_adds = new List<BoxData>();
            for (int xc = 0; xc < score_rem2.Count; xc++)
            {
                BoxData fb1 = new BoxData();
                fb1.X = score_rem2[xc].X;
                fb1.Y = score_rem2[xc].Y;
                fb1.SetData(score_rem2[xc].Data.GetInt("ID"));
                fors_adds.Add(fb1);
            }
            BoxManager.GetInstance().RemoveBox(score_rem2, Box.Layer.active, fb);
            BoxManager.GetInstance().CreateBoxOnClickPoint(fors_adds);
        }
        BoxManager.GetInstance().RemoveBox(vec_boxs, Box.Layer.active, fb);
        if (delfront.Count > 0)
        {
            BoxManager.GetInstance().RemoveBox(delfront, Box.Layer.front, fb);
        }
        BoxManager.GetInstance().RemoveBox(boxs, Box.Layer.active);
        FallDownBox();
        if (comp_boxs.Count > 0)
        {
            BoxManager.GetInstance().CreateBox(create_boxs, false);
            BoxManager.GetInstance().Move(comp_boxs, ContinueComp);
        }
        else
        {
            ContinueComp();
        }
    }

    /// <summary>
    /// Same steps as Normal_comp without the grid check. FirstLineAutoDEL uses it for boxes that
    /// reached the bottom row.
    /// </summary>
    private void FirstADDNormal_comp(BoxData fb, List<BoxData> boxs)
    {
        List<BoxData>[] results = DelBoxDataNotShow(boxs);
        List<BoxData> score_rem = results[0];
        boxs = results[1];
        if (score_rem.Count > 0)
        {
            BoxManager.GetInstance().RemoveBox(score_rem, Box.Layer.active);
            BoxManager.GetInstance().CreateBoxOnClickPoint(score_rem);
        }
        List<BoxData> delfront = DelBoxDataCHECK_FRONT(boxs);
        List<BoxData> vec_boxs = CloseBreak(boxs, fb);
        List<BoxData>[] results2 = DelBoxDataNotShow(vec_boxs);
        show_score();
        List<BoxData> score_rem2 = results2[0];
        vec_boxs = results2[1];
        if (score_rem2.Count > 0)
        {
            BoxManager.GetInstance().RemoveBox(score_rem2, Box.Layer.active); BoxManager.GetInstance().CreateBoxOnClickPoint(score_rem2);
        }
        BoxManager.GetInstance().RemoveBox(vec_boxs, Box.Layer.active);
        if (delfront.Count > 0)
        {
            BoxManager.GetInstance().RemoveBox(delfront, Box.Layer.front);
        }
        BoxManager.GetInstance().RemoveBox(boxs, Box.Layer.active);
        game_print(all_box_data);
        game_print("开始落下2__");
        FallDownBox();
        game_print(all_box_data);
        game_print("落下计算完成2__");
        if (comp_boxs.Count > 0)
        {
            BoxManager.GetInstance().CreateBox(create_boxs, false);
            BoxManager.GetInstance().Move(comp_boxs, ContinueComp);
        }
        else
        {
            ContinueComp();
        }
    }

    /// <summary>
    /// Every filled cell whose eliminateTeam equals fb_func, in column-major order.
    /// </summary>
    private List<BoxData> MagicCube(int fb_func)
    {
        List<BoxData> tem = new List<BoxData>();
        for (int i = 0; i < mapw; i++)
        {
            for (int j = 0; j < maph; j++)
            {
                if (!all_box_data[i, j].is_null && all_box_data[i, j].Data.GetInt("eliminateTeam") == fb_func)
                {
                    tem.Add(all_box_data[i, j]);
                }
            }
        }
        return tem;
    }

    /// <summary>
    /// Cells in the bomb's range whose "eliminateWay" contains "1", with duplicates removed; the
    /// row-plus-column ranges list the centre cell twice.
    /// </summary>
    private List<BoxData> BombBurst(BoxData fb, int bomb_func)
    {
        List<BoxData> BoomBox = GetBombRange(fb, bomb_func);
        List<BoxData> result = new List<BoxData>();
        for (int i = 0; i < BoomBox.Count; i++)
        {
            if (all_box_data[BoomBox[i].X, BoomBox[i].Y].Data.GetStringArray("eliminateWay").Contains("1"))
            {
                if (!result.Contains(all_box_data[BoomBox[i].X, BoomBox[i].Y]))
                {
                    result.Add(all_box_data[BoomBox[i].X, BoomBox[i].Y]);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Unknown bombAndMagicBox values give an empty range, so such a bomb removes only itself.
    /// Example: super_bombX3 at (4,4) on a 9×9 board covers rows 3–5 and columns 3–5 in full, and
    /// the overlap cells appear twice.
    /// </summary>
    private List<BoxData> GetBombRange(BoxData fb, int bomb_func)
    {
        List<BoxData> tem = new List<BoxData>();
        if (bomb_func == 101)
        {
            for (int x = 0; x < mapw; x++)
            {
                if (!all_box_data[x, fb.Y].is_null)
                {
                    tem.Add(all_box_data[x, fb.Y]);
                }
            }
        }
        else if (bomb_func == 102)
        {
            for (int y = 0; y < maph; y++)
            {
                if (!all_box_data[fb.X, y].is_null)
                {
                    tem.Add(all_box_data[fb.X, y]);
                }
            }
        }
        else if (bomb_func == 103)
        {
            for (int x = fb.X - 1; x < fb.X + 2; x++)
            {
                if (x >= 0 && x < mapw)
                {
                    for (int y = fb.Y - 1; y < fb.Y + 2; y++)
                    {
                        if (y >= 0 && y < maph)
                        {
                            if (!all_box_data[x, y].is_null)
                            {
                                tem.Add(all_box_data[x, y]);
                            }
                        }
                    }
                }
            }
        }
        else if (bomb_func == super_tnt)
        {
            for (int x = fb.X - 2; x < fb.X + 3; x++)
            {
                if (x >= 0 && x < mapw)
                {
                    for (int y = fb.Y - 2; y < fb.Y + 3; y++)
                    {
                        if (y >= 0 && y < maph)
                        {
                            if (all_back_data[x, y])
                            {
                                if (!all_box_data[x, y].is_null)
                                {
                                    tem.Add(all_box_data[x, y]);
                                }
                            }
                        }
                    }
                }
            }
        }

        else if (bomb_func == super_bomb)
        {
            for (int x = 0; x < mapw; x++)
            {
                if (!all_box_data[x, fb.Y].is_null)
                {
                    tem.Add(all_box_data[x, fb.Y]);
                }
            }
            for (int y = 0; y < maph; y++)
            {
                if (!all_box_data[fb.X, y].is_null)
                {
                    tem.Add(all_box_data[fb.X, y]);
                }
            }
        }
        else if (bomb_func == super_bombX3)
        {
            for (int x = 0; x < mapw; x++)
            {
                if (!all_box_data[x, fb.Y].is_null)
                {
                    tem.Add(all_box_data[x, fb.Y]);
                }
                if (fb.Y - 1 >= 0)
                {
                    if (!all_box_data[x, fb.Y - 1].is_null)
                    {
                        tem.Add(all_box_data[x, fb.Y - 1]);
                    }
                }
                if (fb.Y + 1 < maph)
                {
                    if (!all_box_data[x, fb.Y + 1].is_null)
                    {
                        tem.Add(all_box_data[x, fb.Y + 1]);
                    }
                }
            }
            for (int y = 0; y < maph; y++)
            {
                if (!all_box_data[fb.X, y].is_null)
                {
                    tem.Add(all_box_data[fb.X, y]);
                }
                if (fb.X - 1 >= 0)
                {
                    if (!all_box_data[fb.X - 1, y].is_null)
                    {
                        tem.Add(all_box_data[fb.X - 1, y]);
                    }
                }
                if (fb.X + 1 < mapw)
                {
                    if (!all_box_data[fb.X + 1, y].is_null)
                    {
                        tem.Add(all_box_data[fb.X + 1, y]);
                    }
                }
            }
        }

        else if (bomb_func == all_clear)
        {
            for (int x = 0; x < mapw; x++)
            {
                for (int y = 0; y < maph; y++)
                {
                    if (!all_box_data[x, y].is_null)
                    {
                        tem.Add(all_box_data[x, y]);
                    }
                }
            }
        }
        return tem;
    }

    /// <summary>
    /// Writes the special box chosen by GetBombTypeID into the tapped cell.
    /// </summary>
    private BoxData MergeBox(int Count, BoxData fb)
    {
        return SetCube(GetBombTypeID(Count, fb), fb);
    }

    /// <summary>
    /// Fills the grid cell at fb's position, clearing is_null and pointing its target at itself,
    /// and returns that grid object.
    /// </summary>
    private BoxData SetCube(int newid, BoxData fb)
    {
        all_box_data[fb.X, fb.Y].is_null = false;
        all_box_data[fb.X, fb.Y].SetData(newid);
        all_box_data[fb.X, fb.Y].target_x = fb.X;
        all_box_data[fb.X, fb.Y].target_y = fb.Y;
        return all_box_data[fb.X, fb.Y];
    }

    /// <summary>
    /// Clears type-88 boxes that sit on the lowest cell of their column through
    /// FirstADDNormal_comp. That path ends in ContinueComp → Compcomp2 and comes back here, so it
    /// repeats until none remain before IceSpread runs. The last box found is passed as the source
    /// for CloseBreak.
    /// </summary>
    private void FirstLineAutoDEL()
    {
        List<BoxData> tem = new List<BoxData>();
        BoxData fb = new BoxData();
        for (int i = 0; i < mapw; i++)
        {
            int j = all_first_line[i];
            if (all_back_data[i, j])
            {
                if (!all_box_data[i, j].is_null)
                {
                    if (all_box_data[i, j].Data.GetInt("type") == 88)
                    {
                        fb = all_box_data[i, j];
                        tem.Add(all_box_data[i, j]);
                    }
                }
            }
        }
        if (tem.Count > 0)
        {
            FirstADDNormal_comp(fb, tem);
        }
        else
        {
            IceSpread();
        }
    }

    /// <summary>
    /// Picks a candy count from the first threshold above the draw, or 1 when none is above.
    /// Example: thresholds 1000, 3000, 5000…; a draw of 2000 gives 4.
    /// </summary>
    private int GetRandCandyNum()
    {
        int rand = RandomService.GetRand(0, 10000);
        int now_result = 1;
        if (rand < rate_candy3)
        {
            now_result = 3;
        }
        else if (rand < rate_candy4)
        {
            now_result = 4;
        }
        else if (rand < rate_candy5)
        {
            now_result = 5;
        }
        else if (rand < rate_candy6)
        {
            now_result = 6;
        }
        else if (rand < rate_candy7)
        {
            now_result = 7;
        }
        else if (rand < rate_candy8)
        {
            now_result = 8;
        }
        return now_result;
    }

    /// <summary>
    /// Turn-end effects, run once per settled action. Ice spreads to the first neighbour with
    /// infect "1" when ice exists and none was broken. Candy appears for every removed relic 30070.
    /// Countdown boxes lose one; each that hits 0 vanishes and brings 2 new ones on cells with
    /// infect "2". Every path ends in CompFinish. Example: two countdowns reaching 0 request 4 new
    /// boxes.
    /// </summary>
    public void IceSpread()
    {
        //IceCake
        if (IceList.Count > 0 && this_time_break_ice == 0)
        {

            List<BoxData> close_box = GetCloseBox(IceList);
            for (int i = 0; i < close_box.Count; i++)
            {
                if (close_box[i].Data.GetStringArray("infect").Contains("1"))
                {
                    // Only one cell is infected per turn, because of the break below.
                    all_box_data[close_box[i].X, close_box[i].Y].SetData(LevelInfo.c_ice);
                    BoxManager.GetInstance().RemoveBox(close_box[i], Box.Layer.active);
                    BoxManager.GetInstance().CreateBoxOnClickPoint(all_box_data[close_box[i].X, close_box[i].Y]);
                    break;
                }
            }
        }
        if (last_delete_candy.Count > 0)
        {
            List<BoxData> Candy = new List<BoxData>();

            // One draw is multiplied by the number of relics removed. Example: a draw of 3 with 2
            // relics requests 6 cells; with 6 or fewer eligible cells, every eligible cell is
            // used.
            Candy = GetRandCandy(GetRandCandyNum() * last_delete_candy.Count);

            Debug.Log("Candy count " + Candy.Count);
            for (int i = 0; i < Candy.Count; i++)
            {
                if (!all_box_data[Candy[i].X, Candy[i].Y].is_null)
                {
                    // New objects replace the grid entries, so records held elsewhere for these
                    // cells no longer refer to the board.
                    all_box_data[Candy[i].X, Candy[i].Y] = new BoxData();
                    all_box_data[Candy[i].X, Candy[i].Y].is_socore = true;
                    all_box_data[Candy[i].X, Candy[i].Y].X = Candy[i].X;
                    all_box_data[Candy[i].X, Candy[i].Y].Y = Candy[i].Y;
                    all_box_data[Candy[i].X, Candy[i].Y].SetData(30070);
                    all_box_data[Candy[i].X, Candy[i].Y].evilmoves = 0;
                    all_box_data[Candy[i].X, Candy[i].Y].is_null = false;
                }
            }
            BoxManager.GetInstance().CreatPoPo(last_delete_candy[0], Candy, Box.Layer.front,
              () =>
              {
                  BoxManager.GetInstance().RemoveBox(Candy, Box.Layer.active);
                  return;
              }, null);
            last_delete_candy.Clear();
        }

        //evilmoves
        int countevil = 0;
        BoxData fb_old = new BoxData();
        for (int i = 0; i < mapw; i++)
        {
            for (int j = 0; j < maph; j++)
            {
                if (!all_box_data[i, j].is_null)
                {
                    if (all_box_data[i, j].evilmoves > 0)
                    {
                        if (all_box_data[i, j].can_evilmoves)
                        {
                            all_box_data[i, j].can_evilmoves = false;
                            all_box_data[i, j].evilmoves = all_box_data[i, j].evilmoves - 1;
                            ChangeEggNum(all_box_data[i, j].X, all_box_data[i, j].Y, all_box_data[i, j].evilmoves);
                            if (all_box_data[i, j].evilmoves == 0)
                            {
                                all_box_data[i, j].is_null = true;
                                List<BoxData> _boxs = new List<BoxData>();
                                BoxData _box = new BoxData();
                                _box.X = all_box_data[i, j].X;
                                _box.Y = all_box_data[i, j].Y;
                                fb_old.X = _box.X;
                                fb_old.Y = _box.Y;
                                fb_old.SetData(all_box_data[i, j].Data.GetInt("ID"));
                                _box.SetData(all_box_data[i, j].Data.GetInt("ID"));
                                _boxs.Add(_box);
                                BoxManager.GetInstance().RemoveBox(_boxs, Box.Layer.active);
                                // Each vanished countdown box brings two new ones.
                                countevil += 2;
                            }
                        }
                    }
                }
            }
        }
        if (countevil > 0)
        {
            SetAutoUnlock();
            set_can_click(false);
            List<BoxData> Evil = GetRandEvil(countevil);
            Debug.Log("Evil count " + Evil.Count);
            for (int i = 0; i < Evil.Count; i++)
            {
                if (!all_box_data[Evil[i].X, Evil[i].Y].is_null)
                {
                    all_box_data[Evil[i].X, Evil[i].Y] = new BoxData();
                    all_box_data[Evil[i].X, Evil[i].Y].is_socore = true;
                    all_box_data[Evil[i].X, Evil[i].Y].X = Evil[i].X;
                    all_box_data[Evil[i].X, Evil[i].Y].Y = Evil[i].Y;
                    all_box_data[Evil[i].X, Evil[i].Y].SetData(30060);

                    all_box_data[Evil[i].X, Evil[i].Y].evilmoves = all_box_data[Evil[i].X, Evil[i].Y].Data.GetInt("evilmoves");
                    // Starts unarmed, so a later IceSpread in the same action does not count it
                    // down; reset_can_evil arms it at the next tap.
                    all_box_data[Evil[i].X, Evil[i].Y].can_evilmoves = false;
                    Evil[i].evilmoves = all_box_data[Evil[i].X, Evil[i].Y].Data.GetInt("evilmoves");
                    Evil[i].SetData(30060);
                    all_box_data[Evil[i].X, Evil[i].Y].is_null = false;

                }
            }
            List<BoxData> new_Evil = new List<BoxData>();
            for (int i = 0; i < Evil.Count; i++)
            {
                BoxData evil_fb = new BoxData();
                evil_fb.X = Evil[i].X;
                evil_fb.Y = Evil[i].Y;
                evil_fb.SetData(30060);
                evil_fb.evilmoves = Evil[i].evilmoves;
                new_Evil.Add(evil_fb);
            }
            // The first callback removes the old visuals, runs the fall and creates the refill.
            // The second moves boxes, pushes the countdowns to the view, and finishes the turn.
            BoxManager.GetInstance().CreatPoPo(fb_old, new_Evil, Box.Layer.front, () =>
              {
                  BoxManager.GetInstance().RemoveBox(Evil, Box.Layer.active);
                  FallDownBox();
                  if (comp_boxs.Count > 0)
                  {
                      BoxManager.GetInstance().CreateBox(create_boxs, false);
                  }
              }, () =>
              {
                  if (comp_boxs.Count > 0)
                  {
                      Debug.Log("start ChangeEggNum ");
                      for (int i = 0; i < Evil.Count; i++)
                      {
                          ChangeEggNum(Evil[i].X, Evil[i].Y, Evil[i].evilmoves);
                      }
                      BoxManager.GetInstance().Move(comp_boxs,
                          () =>
                          {
                              PreCompBox();
                              try_reset_box();
                              CompFinish();
                          }
                      );
                  }
                  else
                  {
                      CompFinish();
                      for (int i = 0; i < Evil.Count; i++)
                      {
                          ChangeEggNum(Evil[i].X, Evil[i].Y, Evil[i].evilmoves);
                      }
                  }
              }
            );
        }
        else
        {
            CompFinish();
        }


    }

    /// <summary>
    /// Logs only positive values; the view is updated for every value, including 0.
    /// </summary>
    private void ChangeEggNum(int x, int y, int move)
    {
        if (move > 0)
        {
            Debug.Log("ChangeEggNum " + x + " " + y + " " + move);
        }
        BoxManager.GetInstance().ChangeEggNum(x, y, move);
    }

    /// <summary>
    /// Common resume point after any removal animation. During the auto-magic loop it goes straight
    /// back to that loop. Otherwise, after items 302/303, it restores the changetoid replacement.
    /// Then it runs the fall and moves new boxes, and Compcomp2 continues the turn.
    /// </summary>
    public void ContinueComp()
    {
        check_boxdata();
        if (bomb_is_auto_magic)
        {
            do_ContinueCompMagic();
        }
        else
        {
            if (use_item != -1)
            {
                List<BoxData> temREM = new List<BoxData>();
                if (rem_box_type == 2 || rem_box_type == 3)
                {
                    if (rem_box != null)
                    {
                        game_print("<color=red>rem_box_type </color> " + rem_box_type);
                        all_box_data[rem_box.X, rem_box.Y].is_null = false;
                        all_box_data[rem_box.X, rem_box.Y].Data = rem_box.Data;
                        temREM.Add(rem_box);
                        BoxManager.GetInstance().CreateBoxOnClickPoint(temREM);
                    }
                }
            }
            FallDownBox();
            check_boxdata();
            if (comp_boxs.Count > 0)
            {
                BoxManager.GetInstance().CreateBox(create_boxs, false);
                BoxManager.GetInstance().Move(comp_boxs, Compcomp2);
            }
            else
            {
                Compcomp2();
                check_boxdata();
            }
        }
        SetAutoUnlock();
    }

    /// <summary>
    /// Does nothing when a move exists. Otherwise it saves the board and tries up to 10 shuffles,
    /// each starting from the saved state. The first shuffle that yields a move is animated with
    /// ResetMove. If all ten fail, send_stage_comp ends the stage.
    /// </summary>
    private void try_reset_box()
    {
        bool gogo_send = true;
        bool no_move = PreCompBox();
        if (!no_move)
        {
            gogo_send = false;
        }
        else
        {
            SaveBackupBoxData();
            for (int i = 0; i < 10; i++)
            {
                LoadBackupBoxData();
                ReSetAllBox();
                if (!PreCompBox())
                {
                    gogo_send = false;
                    for (int j = 0; j < reset_box.Count; j++)
                    {
                        game_print("reset_box  " + reset_box[j].X + " " + reset_box[j].Y + " vv " + reset_box[j].target_x + " " + reset_box[j].target_y);

                    }
                    BoxManager.GetInstance().ResetMove(reset_box, null);
                    break;
                }

            }
        }

        if (gogo_send)
        {
            game_print("重置结束 ---");
            send_stage_comp();
        }
    }

    /// <summary>
    /// Turn-end step after the fall: make sure a move exists, then handle bottom-row boxes.
    /// </summary>
    public void Compcomp2()
    {
        try_reset_box();
        FirstLineAutoDEL();
    }

    /// <summary>
    /// Last step of an action. It re-rolls changing eggs and rebuilds groups. A cleared stage ends
    /// once: in time mode the remaining seconds become bonus moves and the countdown stops, then
    /// end_show starts. Otherwise a counted move is spent and input unlocked.
    /// </summary>
    public void CompFinish()
    {
        RandomEggChange();
        PreCompBox();
        if (stage_clear && !is_clear)
        {
            game_print("====过关2! !!===");

            is_clear = true;
            if (Players_max_type == LIMIT.MOVE)
            {
            }
            else
            {
                Players_max_click = Players_max_time;
                delete_timer();
            }
            end_show();
        }
        else
        {
            if (dec_limit_cout)
            {
                Game_LIMIT_CHECK();
            }
            set_can_click(true);
        }
    }

    /// <summary>
    /// Shows the action's score at this_time_fb and resets it, only when something was scored.
    /// </summary>
    private void show_score()
    {
        if (this_time_score > 0)
        {
            ShowText.ShowNum(this_time_score, this_time_fb);
            ShowText.ClearContinuousNum();
            this_time_score = 0;
        }
    }

    private void set_send_stage_clear(bool res)
    {
        is_send_stage_clear = res;
    }

    /// <summary>
    /// Ends the stage as a win only outside super mode, with stage_clear set and no end sent yet.
    /// </summary>
    private void send_stage_end()
    {
        game_print("<color=red>send_stage_end ===</color> " + is_super_mode.ToString() + " " + stage_clear.ToString());
        if (!is_super_mode && stage_clear && !is_send_stage_clear)
        {
            set_send_stage_clear(true);
            game_print("<color=blue>send_stage_end go !===</color>");
            delete_timer();
            Timer.DestroyTimer("auto_unlock_check");
            set_can_click(false);
            game_win();
            GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_gameend);
            GuideSyetem.Instance.Start(true);
        }
    }

    /// <summary>
    /// Reached through the bonus phase (start_fall) it takes the win path; otherwise the lose path.
    /// </summary>
    private void send_stage_comp()
    {
        game_print("<color=green>send_stage_end ===</color>");
        set_can_click(false);
        if (start_fall)
        {
            send_stage_end();
        }
        else
        {
            send_stage_end_lose();
        }
    }

    /// <summary>
    /// Outside super mode and only once, it stops both timers, locks input, records endless
    /// progress and signals the game end.
    /// </summary>
    private void send_stage_end_lose()
    {
        game_print("<color=green>send_stage_end_lose ===</color> " + is_send_stage_clear.ToString());
        if (!is_super_mode && !is_send_stage_clear)
        {
            Timer.DestroyTimer("auto_unlock_check");
            game_print("<color=green>send_stage_end_lose2 ===</color>");
            set_send_stage_clear(true);
            delete_timer();
            set_can_click(false);
            game_print("<color=green>send_stage_end_lose3 ===</color>");
            AchievementModel.SetAchievementVal(4, "rec_endless_max_stage", rec_endless_max_stage);
            GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_gameend);
        }
    }

    /// <summary>
    /// Grants BoxManager's gains only when win_give_item_check holds, each multiplied by per (1).
    /// It then reports step and collection achievements and stores the clear and the star count.
    /// </summary>
    private void game_win()
    {
        game_print("<color=blue>game_win save 1111==================</color> ");
        int per = 1;
        if (win_give_item_check())
        {
            Dictionary<int, int> gain = BoxManager.GetInstance().GetGain();
            Debug.Log("game_win per " + per);
            foreach (KeyValuePair<int, int> item in gain)
            {
                Debug.Log("item per " + item.Key + " " + item.Value);
                PlayerModel.GetInstence().SetItem(item.Key, item.Value * per);
            }
        }
        AchievementModel.SetAchievementVal(3, "rec_normal_step", rec_normal_step);
        List<string> coll_keys = new List<string>(rec_normal_coll.Keys);
        for (int i = 0; i < coll_keys.Count; i++)
        {
            AchievementModel.SetAchievementVal(7, "rec_normal_coll_" + coll_keys[i], rec_normal_coll[coll_keys[i]]);
        }
        PlayerModel.GetInstence().SendDataEvent("StageWin", now_lv);
        PlayerModel.GetInstence().SetClearStage(now_lv);
        PlayerModel.GetInstence().SetStageStar(now_lv, now_star);
    }

    /// <summary>
    /// True when the level had no stars stored at the first call of this game; the answer is cached
    /// in this_time_give_item.
    /// </summary>
    public bool win_give_item_check()
    {
        if (!this_time_give_item_check)
        {
            this_time_give_item_check = true;
            if (PlayerModel.GetInstence().GetStart(now_lv) == 0)
            {
                this_time_give_item = true;
            }
            else
            {
                this_time_give_item = false;
            }
        }
        return this_time_give_item;
    }

    List<BoxData> end_show_rem_list = new List<BoxData>();

    /// <summary>
    /// Bonus phase after a win. Each remaining move (or move plus second in time mode) turns one
    /// random type-1 box into a bomb. That is 20002 when end_show_type is 0, otherwise a random
    /// 20000..20002. One box is done per DropStart animation, whose callback calls this again. When
    /// moves or candidates run out, the counters go to 0 and the auto-magic loop fires every type-2
    /// box.
    /// </summary>
    public void EndShowChange()
    {
        if (start_fall)
        {
            set_can_click(false);
            if (end_show_rem_list.Count > 0)
            {
                if (Players_max_click > 0)
                {
                    Players_max_click = Players_max_click - 1;
                    if (Players_max_type == LIMIT.MOVE)
                    {
                        GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_step);
                    }
                    else
                    {
                        Players_max_time = Players_max_time - 1;
                        GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_level_time_change);
                    }
                    // Removed from the list after use, so no box is converted twice.
                    int random_index = RandomService.GetRand(0, end_show_rem_list.Count);
                    BoxData fb = new BoxData();
                    fb.X = end_show_rem_list[random_index].X;
                    fb.Y = end_show_rem_list[random_index].Y;
                    if (end_show_type == 0)
                    {
                        fb.SetData(20002);
                    }
                    else
                    {
                        fb.SetData(RandomService.GetRand(20000, 20002));
                    }
                    fb.target_x = fb.X;
                    fb.target_y = fb.Y;
                    all_box_data[fb.X, fb.Y].Data = fb.Data;
                    end_show_rem_list.RemoveAt(random_index);
                    game_print("EndShowChange ---");
                    BoxManager.GetInstance().DropStart(fb, EndShowChange);
                }
                else
                {
                    Players_max_click = 0;
                    Players_max_time = 0;
                    if (Players_max_type == LIMIT.MOVE)
                    {
                        GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_step);
                    }
                    else
                    {
                        GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_level_time_change);
                    }
                    start_fall = true;
                    do_ContinueCompMagic();
                }
            }
            else
            {
                Players_max_click = 0;
                Players_max_time = 0;
                if (Players_max_type == LIMIT.MOVE)
                {
                    GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_step);
                }
                else
                {
                    GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_level_time_change);
                }
                start_fall = true;
                do_ContinueCompMagic();
            }
        }
    }

    private void EndShowBomb()
    {
    }

    /// <summary>
    /// Written by FallDownBox: comp_boxs holds every move, falls and new boxes alike; create_boxs
    /// holds only the new boxes, which must exist in the view before Move runs.
    /// </summary>
    List<BoxData> comp_boxs = new List<BoxData>();
    List<BoxData> create_boxs = new List<BoxData>();
    /// <summary>
    /// Highest row of the current column filled so far. get_y_pos starts its search from it and
    /// advances it.
    /// </summary>
    int box_max_y = 0;
    /// <summary>
    /// Computes falls and refills per column from y = 0 upward, with y = 0 as the bottom. roll
    /// counts gaps; once a gap is open, each falling box drops onto the lowest empty cell above the
    /// last settled one. Boxes without canFall act as floors and reset the gap. Then roll new boxes
    /// start above the board at rows maph, maph+1… and fill the remaining empty cells. Example:
    /// cells A over a gap at y1 and y0, B at y3 over a gap at y2: A moves to 0, B to 1, two new
    /// boxes go to 2 and 3.
    /// </summary>
    private void FallDownBox()
    {
        comp_boxs.Clear();
        create_boxs.Clear();
        for (int x = 0; x < mapw; x++)
        {
            int roll = 0;
            int none_start = -1;
            bool none_top = true;
            bool link_none = false;
            box_max_y = 0;
            for (int y = 0; y < maph; y++)
            {
                if (!all_back_data[x, y])
                {
                    if (none_top)
                    {
                        none_start = y;
                    }
                }
                else
                {
                    if (!all_box_data[x, y].is_null && all_box_data[x, y].Data.GetBool("canFall"))
                    {
                        if (link_none)
                        {
                            BoxData fb = new BoxData();
                            fb.target_x = all_box_data[x, y].X;
                            none_start = get_y_pos_simple(fb.target_x, none_start);
                            fb.target_y = none_start + 1;
                            fb.X = all_box_data[x, y].X;
                            fb.Y = all_box_data[x, y].Y;
                            comp_boxs.Add(fb);
                            // A falling box copies its Data and countdown into the destination's
                            // existing object and empties its source cell.
                            all_box_data[fb.target_x, fb.target_y].Data = all_box_data[x, y].Data;
                            all_box_data[fb.target_x, fb.target_y].evilmoves = all_box_data[x, y].evilmoves;
                            box_max_y = fb.target_y;
                            all_box_data[x, y].is_null = true;
                            all_box_data[fb.target_x, fb.target_y].is_null = false;
                            all_box_data[fb.target_x, fb.target_y].X = fb.target_x;
                            all_box_data[fb.target_x, fb.target_y].Y = fb.target_y;
                            none_start = none_start + 1;
                        }
                        else
                        {
                            //向下到底
                            box_max_y = y;
                            none_start = y;
                        }
                    }
                    else if (all_box_data[x, y].is_null)
                    {
                        none_top = false;
                        roll = roll + 1;
                        link_none = true;
                    }
                    else if (!all_box_data[x, y].is_null && !all_box_data[x, y].Data.GetBool("canFall"))
                    {
                        //向下到底
                        box_max_y = y;
                        roll = 0;
                        link_none = false;
                        none_start = y;
                    }
                }
            }
            if (roll > 0)
            {
                int new_roll = 1;
                for (int zi = roll; zi > 0; zi--)
                {
                    BoxData fb = new BoxData();
                    fb.X = x;
                    // New boxes start one row above another above the board so the view can slide
                    // them in; the grid object gets the destination row.
                    fb.Y = maph - 1 + new_roll;
                    new_roll += 1;
                    fb.target_x = x;
                    fb.target_y = get_y_pos(x);
                    fb.SetData(GetRandBoxID());
                    fb.evilmoves = 0;
                    if (fb.Data.GetInt("evilmoves") > 0)
                    {
                        fb.evilmoves = fb.Data.GetInt("evilmoves");
                    }
                    // Refill cells get new objects, unlike falling boxes, which reuse the
                    // destination object.
                    all_box_data[fb.target_x, fb.target_y] = new BoxData();
                    all_box_data[fb.target_x, fb.target_y].X = fb.X;
                    all_box_data[fb.target_x, fb.target_y].Y = fb.target_y;
                    all_box_data[fb.target_x, fb.target_y].Data = fb.Data;
                    all_box_data[fb.target_x, fb.target_y].is_null = false;
                    all_box_data[fb.target_x, fb.target_y].is_socore = true;
                    all_box_data[fb.target_x, fb.target_y].can_bomb = true;
                    all_box_data[fb.target_x, fb.target_y].evilmoves = fb.evilmoves;
                    ChangeEggNum(fb.X, fb.Y, fb.evilmoves);
                    create_boxs.Add(fb);
                    comp_boxs.Add(fb);
                }
            }
        }
    }

    /// <summary>
    /// Searches upward from ypos + 1 for the first existing empty cell and returns the row below
    /// it; the caller adds 1. When none is found it returns 0, so the caller targets row 1.
    /// </summary>
    private int get_y_pos_simple(int xpos, int ypos)
    {
        for (int y = ypos + 1; y < maph; y++)
        {
            if (all_back_data[xpos, y])
            {
                if (all_box_data[xpos, y].is_null)
                {
                    return y - 1;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the first existing empty cell from box_max_y upward and moves box_max_y past it. It
    /// logs and returns 0 when the column is full.
    /// </summary>
    private int get_y_pos(int x_pos)
    {
        for (int y = box_max_y; y < maph; y++)
        {
            if (all_back_data[x_pos, y])
            {
                if (all_box_data[x_pos, y].is_null)
                {
                    box_max_y += 1;
                    return y;
                }
            }
        }
        Debug.Log("error_pos...........");
        return 0;
    }

    /// <summary>
    /// Logical removal with a score popup; empty cells are skipped. Rows without changetoid are
    /// emptied, scored and counted. Relic 30004 spawns three front objects at random free cells,
    /// and relic 30070 is remembered for IceSpread's candy. Rows with changetoid are scored and
    /// turned into that ID in place. It returns [changed in place, removed].
    /// </summary>
    private List<BoxData>[] DelBoxData(List<BoxData> boxs)
    {
        List<BoxData> score_rem = new List<BoxData>();
        List<BoxData> score_rem2 = new List<BoxData>();
        List<BoxData> no_score_rmn = new List<BoxData>();
        for (int i = 0; i < boxs.Count; i++)
        {
            // Skipping empty cells keeps a box that is hit twice in one chain from scoring twice.
            if (!all_box_data[boxs[i].X, boxs[i].Y].is_null)
            {
                if (all_box_data[boxs[i].X, boxs[i].Y].Data.GetInt("changetoid") == 0)
                {
                    if (all_box_data[boxs[i].X, boxs[i].Y].Data.GetInt("type") == 99)
                    {
                        this_time_break_ice += 1;
                    }
                    all_box_data[boxs[i].X, boxs[i].Y].is_null = true;
                    score_rem2.Add(all_box_data[boxs[i].X, boxs[i].Y]);
                    Game_TARGET_BREAK(all_box_data[boxs[i].X, boxs[i].Y]);
                    all_box_data[boxs[i].X, boxs[i].Y].is_socore = false;
                    if (all_box_data[boxs[i].X, boxs[i].Y].Data.GetInt("relic") == 30004)
                    {

                        List<BoxData> ret_boxs = GetRandpopo(3);
                        Debug.Log("popo count " + ret_boxs.Count);
                        for (int f = 0; f < ret_boxs.Count; f++)
                        {
                            if (all_front_data[ret_boxs[f].X, ret_boxs[f].Y] == null)
                            {
                                all_front_data[ret_boxs[f].X, ret_boxs[f].Y] = new BoxData();
                                all_front_data[ret_boxs[f].X, ret_boxs[f].Y].is_socore = true;
                                all_front_data[ret_boxs[f].X, ret_boxs[f].Y].X = ret_boxs[f].X;
                                all_front_data[ret_boxs[f].X, ret_boxs[f].Y].Y = ret_boxs[f].Y;
                                all_front_data[ret_boxs[f].X, ret_boxs[f].Y].SetData(30004);
                                all_front_data[ret_boxs[f].X, ret_boxs[f].Y].is_null = false;
                            }
                            else
                            {
                                all_front_data[ret_boxs[f].X, ret_boxs[f].Y].is_socore = true;
                                all_front_data[ret_boxs[f].X, ret_boxs[f].Y].SetData(30004);
                                all_front_data[ret_boxs[f].X, ret_boxs[f].Y].is_null = false;
                            }
                        }
                        BoxManager.GetInstance().CreatPoPo(all_box_data[boxs[i].X, boxs[i].Y], ret_boxs, Box.Layer.front, null, null);
                    }
                    if (all_box_data[boxs[i].X, boxs[i].Y].Data.GetInt("relic") == 30070)
                    {
                        Debug.Log("relic. 30070..........");
                        last_delete_candy.Add(all_box_data[boxs[i].X, boxs[i].Y]);
                    }
                }
                else
                {
                    Game_TARGET_BREAK(all_box_data[boxs[i].X, boxs[i].Y]);
                    all_box_data[boxs[i].X, boxs[i].Y].SetData(all_box_data[boxs[i].X, boxs[i].Y].Data.GetInt("changetoid"));
                    score_rem.Add(all_box_data[boxs[i].X, boxs[i].Y]);
                }
            }
        }
        List<BoxData>[] return_objs = new List<BoxData>[2];
        return_objs[0] = score_rem;
        return_objs[1] = score_rem2;
        show_score();
        return return_objs;
    }

    /// <summary>
    /// Same removal as DelBoxData with three differences: it does not show the score, it processes
    /// cells that are already empty, and it does not remember relic 30070 boxes.
    /// </summary>
    private List<BoxData>[] DelBoxDataNotShow(List<BoxData> boxs)
    {
        List<BoxData> score_rem = new List<BoxData>();
        List<BoxData> score_rem2 = new List<BoxData>();
        List<BoxData> no_score_rmn = new List<BoxData>();
        for (int i = 0; i < boxs.Count; i++)
        {
            if (all_box_data[boxs[i].X, boxs[i].Y].Data.GetInt("changetoid") == 0)
            {
                if (all_box_data[boxs[i].X, boxs[i].Y].Data.GetInt("type") == 99)
                {
                    this_time_break_ice += 1;
                }
                all_box_data[boxs[i].X, boxs[i].Y].is_null = true;
                score_rem2.Add(all_box_data[boxs[i].X, boxs[i].Y]);
                Game_TARGET_BREAK(all_box_data[boxs[i].X, boxs[i].Y]);
                all_box_data[boxs[i].X, boxs[i].Y].is_socore = false;
                if (all_box_data[boxs[i].X, boxs[i].Y].Data.GetInt("relic") == 30004)
                {
                    List<BoxData> ret_boxs = GetRandpopo(3);
                    Debug.Log("popo count " + ret_boxs.Count);
                    for (int f = 0; f < ret_boxs.Count; f++)
                    {
                        if (all_front_data[ret_boxs[f].X, ret_boxs[f].Y] == null)
                        {
                            all_front_data[ret_boxs[f].X, ret_boxs[f].Y] = new BoxData();
                            all_front_data[ret_boxs[f].X, ret_boxs[f].Y].is_socore = true;
                            all_front_data[ret_boxs[f].X, ret_boxs[f].Y].X = ret_boxs[f].X;
                            all_front_data[ret_boxs[f].X, ret_boxs[f].Y].Y = ret_boxs[f].Y;
                            all_front_data[ret_boxs[f].X, ret_boxs[f].Y].SetData(30004);
                            all_front_data[ret_boxs[f].X, ret_boxs[f].Y].is_null = false;
                        }
                        else
                        {
                            all_front_data[ret_boxs[f].X, ret_boxs[f].Y].is_socore = true;
                            all_front_data[ret_boxs[f].X, ret_boxs[f].Y].SetData(30004);
                            all_front_data[ret_boxs[f].X, ret_boxs[f].Y].is_null = false;
                        }
                    }
                    BoxManager.GetInstance().CreatPoPo(all_box_data[boxs[i].X, boxs[i].Y], ret_boxs, Box.Layer.front, null, null);
                }
            }
            else
            {
                Game_TARGET_BREAK(all_box_data[boxs[i].X, boxs[i].Y]);
                all_box_data[boxs[i].X, boxs[i].Y].SetData(all_box_data[boxs[i].X, boxs[i].Y].Data.GetInt("changetoid"));
                score_rem.Add(all_box_data[boxs[i].X, boxs[i].Y]);
            }
        }
        List<BoxData>[] return_objs = new List<BoxData>[2];
        return_objs[0] = score_rem;
        return_objs[1] = score_rem2;
        return return_objs;
    }

    /// <summary>
    /// Breaks front objects whose "eliminateWay" contains "3", only over type-1 active boxes. The
    /// type is read from the active Data, which removal leaves in place, so this works after the
    /// active box was emptied. It returns the broken front records for the view.
    /// </summary>
    private List<BoxData> DelBoxDataCHECK_FRONT(List<BoxData> boxs)
    {
        List<BoxData> score_rem2 = new List<BoxData>();
        for (int i = 0; i < boxs.Count; i++)
        {
            if (all_front_data[boxs[i].X, boxs[i].Y] != null)
            {
                if (!all_front_data[boxs[i].X, boxs[i].Y].is_null)
                {
                    if (all_box_data[boxs[i].X, boxs[i].Y].Data.GetInt("type") == 1)
                    {
                        if (all_front_data[boxs[i].X, boxs[i].Y].Data.GetStringArray("eliminateWay").Contains("3"))
                        {
                            Game_TARGET_BREAK(all_front_data[boxs[i].X, boxs[i].Y]);
                            score_rem2.Add(all_front_data[boxs[i].X, boxs[i].Y]);
                            all_front_data[boxs[i].X, boxs[i].Y].is_null = true;

                        }
                    }
                }
            }
        }
        return score_rem2;
    }

    /// <summary>
    /// Connected group of b, found by FindConnectColor.
    /// </summary>
    private List<BoxData> Combin(BoxData b)
    {
        return FindConnectColor(b);
    }

    private List<BoxData> FindConnectColor(BoxData box)
    {
        List<BoxData> tem = new List<BoxData>();
        FindConnectColor(tem, box);
        return tem;
    }

    /// <summary>
    /// Depth-first flood over the four neighbours, joining filled cells with the same eliminateTeam
    /// regardless of type or all_back_data. Recursion goes as deep as the group is large, and each
    /// Contains check scans the whole list.
    /// </summary>
    private List<BoxData> FindConnectColor(List<BoxData> list, BoxData box)
    {
        list.Add(box);
        if (box.X > 0)
        {
            BoxData temp = Game.GetInstence().all_box_data[box.X - 1, box.Y];
            if (!temp.is_null && temp.Data.GetInt("eliminateTeam") == box.Data.GetInt("eliminateTeam") && !list.Contains(temp))
            {
                FindConnectColor(list, temp);
            }
        }
        if (box.X < this.mapw - 1)
        {
            BoxData temp = Game.GetInstence().all_box_data[box.X + 1, box.Y];
            if (!temp.is_null && temp.Data.GetInt("eliminateTeam") == box.Data.GetInt("eliminateTeam") && !list.Contains(temp))
            {
                FindConnectColor(list, temp);
            }
        }
        if (box.Y > 0)
        {
            BoxData temp = Game.GetInstence().all_box_data[box.X, box.Y - 1];
            if (!temp.is_null && temp.Data.GetInt("eliminateTeam") == box.Data.GetInt("eliminateTeam") && !list.Contains(temp))
            {
                FindConnectColor(list, temp);
            }
        }
        if (box.Y < this.maph - 1)
        {
            BoxData temp = Game.GetInstence().all_box_data[box.X, box.Y + 1];
            if (!temp.is_null && temp.Data.GetInt("eliminateTeam") == box.Data.GetInt("eliminateTeam") && !list.Contains(temp))
            {
                FindConnectColor(list, temp);
            }
        }
        return list;
    }

    /// <summary>
    /// Level ID StartGameEndless starts from; IncLvinfo replaces it.
    /// </summary>
    private int endless_lv = 5001;
    int INC_mapw;
    int INC_maph;
    /// <summary>
    /// Builds the next endless map from now_LevelInfo (set by Game_TARGET_INIT) into the INC_
    /// grids, and also changes mapw/maph and m_limit. Map rows are read in reverse (maph − x − 1),
    /// so the array's first row becomes the board's top row. Here x walks rows and y walks columns,
    /// and Inc_CreateBox is called as (id, column, row). IDs missing from the legend table get null
    /// Box entries and no INC_ data.
    /// </summary>
    public void IncLvinfo(int lv)
    {
        endless_lv = lv;
        now_lv = endless_lv;
        INC_mapw = now_LevelInfo.m_colums;
        INC_maph = now_LevelInfo.m_rows;
        INC_all_box_data = new BoxData[INC_mapw, INC_maph];
        INC_all_back_data = new bool[INC_mapw, INC_maph];
        INC_all_front_data = new BoxData[INC_mapw, INC_maph];
        m_limit = now_LevelInfo.m_limit;
        mapw = now_LevelInfo.m_colums;
        maph = now_LevelInfo.m_rows;
        Inc_map = now_LevelInfo.MapInfoArray();
        BASE_Inc_all_box = new Box[mapw, maph * 2];
        BASE_Inc_all_back_box = new Box[mapw, maph];
        BASE_Inc_all_front_box = new Box[mapw, maph];
        for (int x = 0; x < maph; x++)
        {
            for (int y = 0; y < mapw; y++)
            {
                int id = Inc_map[maph - x - 1, y];
                if (PlayerModel.GetInstence().GetLegenData().GetLineFromKey(id.ToString()) == null)
                {
                    BASE_Inc_all_box[y, x] = null;
                    BASE_Inc_all_back_box[y, x] = null;
                    BASE_Inc_all_front_box[y, x] = null;
                    continue;
                }
                Inc_CreateBox(id, y, x);
            }
        }
    }

    /// <summary>
    /// Default 9×10 map; IncLvinfo replaces it with the level's MapInfoArray.
    /// </summary>
    public int[,] Inc_map = new int[,] {
        {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003 },
            {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003 },
            {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003 },
            {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003 },
            {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003 },
            {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003 },
            {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003 },
            {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003 },
            {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003 }
    };

    LevelInfo now_LevelInfo;
    Box[,] BASE_Inc_all_box = new Box[0, 0];
    Box[,] BASE_Inc_all_back_box = new Box[0, 0];
    Box[,] BASE_Inc_all_front_box = new Box[0, 0];
    /// <summary>
    /// Fills one staging cell from the row's layer columns, each judged by its first element being
    /// non-zero. A BoxType.Null row gives empty 30005 records in both data grids and no back cell.
    /// Otherwise the cell exists; "covers" gives an active box, with c_normal replaced by a
    /// GlobalRand draw, and "upground" gives a front box with the same ID. It returns null in every
    /// path.
    /// </summary>
    private BoxData Inc_CreateBox(int id, int x, int y)
    {
        BoxData fb = null;
        SingleData s = PlayerModel.GetInstence().GetLegenData().GetLineFromKey(id.ToString());
        int[] back = s.GetIntArray("background");
        int[] active = s.GetIntArray("covers");
        int[] foreground = s.GetIntArray("upground");
        bool is_null = s.GetInt("type") == (int)BoxType.Null;

        bool hasback = back[0] == 0 ? false : true;
        bool haveactive = active[0] == 0 ? false : true;
        bool hasfront = foreground[0] == 0 ? false : true;
        string txt_back = string.Empty;
        string txt_box = string.Empty;
        if (is_null)
        {
            BASE_Inc_all_box[x, y] = null;
            BASE_Inc_all_back_box[x, y] = null;
            BASE_Inc_all_front_box[x, y] = null;
            BoxData fbd = new BoxData();
            fbd.SetData(30005);
            fbd.X = x;
            fbd.Y = y;
            fbd.is_null = true;
            INC_all_box_data[x, y] = fbd;
            BoxData fbd2 = new BoxData();
            fbd2.SetData(30005);
            fbd2.X = x;
            fbd2.Y = y;
            fbd2.is_null = true;
            INC_all_front_data[x, y] = fbd2;
            INC_all_back_data[x, y] = false;
            return fb;
        }
        if (!is_null)
        {
            INC_all_back_data[x, y] = true;
        }
        if (haveactive)
        {
            BoxData fbd = new BoxData();
            int s__id = id;
            if (id == LevelInfo.c_normal)
            {
                s__id = GlobalRand();
            }
            fbd.SetData(s__id);
            fbd.X = x;
            fbd.Y = y;
            fbd.is_null = false;
            INC_all_box_data[x, y] = fbd;
        }
        else
        {
            BoxData fbd = new BoxData();
            fbd.X = x;
            fbd.Y = y;
            fbd.is_null = true;
            INC_all_box_data[x, y] = fbd;
        }
        if (hasfront)
        {
            BoxData fbd = new BoxData();
            fbd.SetData(id);
            fbd.X = x;
            fbd.Y = y;
            fbd.is_null = false;
            INC_all_front_data[x, y] = fbd;
        }
        else
        {
            BoxData fbd = new BoxData();
            fbd.SetData(30005);
            fbd.X = x;
            fbd.Y = y;
            fbd.is_null = true;
            INC_all_front_data[x, y] = fbd;
        }
        return fb;
    }

    /// <summary>
    /// Builds a bare Box at (x, y) with default state and no listeners.
    /// </summary>
    private Box INC_DO_CreateBox(string prname, string layname, int x, int y, float offsety = 0f)
    {
        Box fb = new Box();
        fb.R2Def();
        fb.RemoveAllListener();
        fb.x = x;
        fb.y = y;
        return fb;
    }

    /// <summary>
    /// Logs every cell whose stored X/Y differs from its index; it changes nothing.
    /// </summary>
    private void check_boxdata()
    {
        for (int x = 0; x < mapw; x++)
        {
            for (int y = 0; y < maph; y++)
            {
                if (all_box_data[x, y].X != x || all_box_data[x, y].Y != y)
                {
                    Debug.LogError("all_box_data error " + x + " " + y + " " + all_box_data[x, y].X + " " + all_box_data[x, y].Y);

                }
            }
        }
    }

    /// <summary>
    /// Builds placeholder grids marking existing cells (30007) and missing ones (30005) for the
    /// current and the staged map, logs them, and starts the view scroll.
    /// </summary>
    private void CodeComp_ScrollBox()
    {
        BoxData[,] gener_all_box_data = new BoxData[mapw, maph];
        BoxData[,] load_all_box_data = new BoxData[INC_mapw, INC_maph];
        for (int x = 0; x < mapw; x++)
        {
            for (int y = 0; y < maph; y++)
            {
                BoxData bd = new BoxData();
                bd.X = x; bd.Y = y;
                if (!all_back_data[x, y])
                {
                    bd.SetData(30005);
                    bd.is_null = true;
                }
                else
                {
                    bd.SetData(30007);
                    bd.is_null = false;
                }
                gener_all_box_data[x, y] = bd;
            }
        }
        for (int x = 0; x < INC_mapw; x++)
        {
            for (int y = 0; y < INC_maph; y++)
            {
                BoxData bd = new BoxData();
                bd.X = x; bd.Y = y;
                if (!INC_all_back_data[x, y])
                {
                    bd.SetData(30005);
                    bd.is_null = true;
                }
                else
                {
                    bd.SetData(30007);
                    bd.is_null = false;
                }
                load_all_box_data[x, y] = bd;
            }
        }

        Debug.Log(INC_all_box_data);
        Debug.Log(load_all_box_data);
        Debug.Log(INC_all_front_data);
        Debug.Log(string.Format("==ScrollBox 2   =>{0}", now_lv));
        BoxManager.GetInstance().ScrollBox();
        Debug.Log("scro........calll");
    }

    /// <summary>
    /// The last endless level is c_minEndlessLevelID + GetAllEndlessMapNum; reaching it signals the
    /// game end. Example: minimum 5001 and 10 maps end at 5011. Otherwise it advances now_lv,
    /// records stages passed (5004 − 5001 = 3), starts the scroll, locks input and stops the
    /// auto-unlock timer.
    /// </summary>
    private void NextEndlessStage()
    {
        Debug.Log(string.Format("==NextEndlessStage=>{0}", now_lv));
        if (now_lv == LevelInfo.GetAllEndlessMapNum() + LevelInfo.c_minEndlessLevelID)
        {
            set_can_click(false);
            Timer.DestroyTimer("auto_unlock_check");
            GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_gameend);
            return;
        }
        now_lv += 1;
        rec_endless_max_stage = now_lv - LevelInfo.c_minEndlessLevelID;
        Debug.Log(string.Format("==ScrollBox=>{0}", now_lv));
        BoxManager.GetInstance().ScrollBox();
        set_can_click(false);
        Timer.DestroyTimer("auto_unlock_check");
    }

    /// <summary>
    /// Moves existing content toward higher y by move_count rows, then copies the staged grid into
    /// rows 0..INC_maph−1. Only flags and IDs are copied; each object keeps its own X/Y. The row
    /// loop starts at 8 and copies mapw − move_count rows, which fits a 9-row board. Example:
    /// move_count 3 copies rows 5..0 into 8..3.
    /// </summary>
    private void Endless_INFOMOVE(int move_count)
    {
        int w_comp_move_index = mapw - move_count;
        for (int y = 8; y >= 0; y--)
        {
            if (w_comp_move_index > 0)
            {
                w_comp_move_index--;
                for (int x = 0; x < mapw; x++)
                {
                    all_box_data[x, y].is_null = all_box_data[x, y - move_count].is_null;
                    all_box_data[x, y].is_comp = all_box_data[x, y - move_count].is_comp;
                    all_box_data[x, y].is_socore = all_box_data[x, y - move_count].is_socore;
                    all_box_data[x, y].link_index = all_box_data[x, y - move_count].link_index;
                    all_box_data[x, y].auto_bomb = all_box_data[x, y - move_count].auto_bomb;
                    all_box_data[x, y].can_bomb = all_box_data[x, y - move_count].can_bomb;
                    all_box_data[x, y].SetData(all_box_data[x, y - move_count].Data.GetInt("ID"));
                    all_back_data[x, y] = all_back_data[x, y - move_count];
                    if (all_front_data[x, y - move_count] != null)
                    {
                        all_front_data[x, y] = new BoxData();
                        all_front_data[x, y].X = x;
                        all_front_data[x, y].Y = y;
                        all_front_data[x, y].is_null = all_front_data[x, y - move_count].is_null;
                        all_front_data[x, y].is_comp = all_front_data[x, y - move_count].is_comp;
                        all_front_data[x, y].is_socore = all_front_data[x, y - move_count].is_socore;
                        all_front_data[x, y].link_index = all_front_data[x, y - move_count].link_index;
                        all_front_data[x, y].auto_bomb = all_front_data[x, y - move_count].auto_bomb;
                        all_front_data[x, y].can_bomb = all_front_data[x, y - move_count].can_bomb;
                        all_front_data[x, y].SetData(all_front_data[x, y - move_count].Data.GetInt("ID"));
                    }
                }
            }
            else
            {
                break;
            }
        }
        for (int x = 0; x < INC_mapw; x++)
        {
            for (int y = 0; y < INC_maph; y++)
            {

                all_box_data[x, y].is_null = INC_all_box_data[x, y].is_null;
                all_box_data[x, y].is_comp = INC_all_box_data[x, y].is_comp;
                all_box_data[x, y].is_socore = INC_all_box_data[x, y].is_socore;
                all_box_data[x, y].link_index = INC_all_box_data[x, y].link_index;
                all_box_data[x, y].auto_bomb = INC_all_box_data[x, y].auto_bomb;
                all_box_data[x, y].can_bomb = INC_all_box_data[x, y].can_bomb;
                all_box_data[x, y].SetData(INC_all_box_data[x, y].Data.GetInt("ID"));
                all_back_data[x, y] = INC_all_back_data[x, y];
                if (all_front_data[x, y] == null)
                {
                    all_front_data[x, y] = new BoxData();
                    all_front_data[x, y].X = x;
                    all_front_data[x, y].Y = y;
                    all_front_data[x, y].is_null = true;
                }
                all_front_data[x, y].is_null = INC_all_front_data[x, y].is_null;
                all_front_data[x, y].is_comp = INC_all_front_data[x, y].is_comp;
                all_front_data[x, y].is_socore = INC_all_front_data[x, y].is_socore;
                all_front_data[x, y].link_index = INC_all_front_data[x, y].link_index;
                all_front_data[x, y].auto_bomb = INC_all_front_data[x, y].auto_bomb;
                all_front_data[x, y].can_bomb = INC_all_front_data[x, y].can_bomb;
                all_front_data[x, y].SetData(INC_all_front_data[x, y].Data.GetInt("ID"));
            }
        }
        Debug.Log(INC_all_box_data);
        Debug.Log(INC_all_front_data);
    }

    /// <summary>
    /// Chosen at the start of the bonus phase: 0 makes every bonus bomb 20002, 1 draws from
    /// 20000..20002.
    /// </summary>
    int end_show_type = 0;
    /// <summary>
    /// Endless levels go straight to the next stage. Normal levels stop play, collect every type-1
    /// box (re-syncing its X/Y), enter the bonus phase and start EndShowChange after 1.5 s.
    /// </summary>
    private void end_show()
    {
        if (BoxManager.GetInstance().lvinfo.IsEndlessLevel())
        {
            NextEndlessStage();
        }
        else
        {
            GameStatus.isGameing = false;
            set_can_click(false);
            end_show_rem_list.Clear();
            end_show_type = RandomService.GetRand(0, 2);
            start_fall = true;
            for (int x = 0; x < mapw; x++)
            {
                for (int y = 0; y < maph; y++)
                {
                    if (!all_box_data[x, y].is_null)
                    {
                        if (all_box_data[x, y].Data.GetInt("type") == 1)
                        {

                            all_box_data[x, y].X = x;
                            all_box_data[x, y].Y = y;
                            end_show_rem_list.Add(all_box_data[x, y]);
                        }
                    }
                }
            }
            PlayAudio.PlayFX("BonusTime");
            Timer.DelayCallBack(1.5f, (l_objs) =>
            {
                EndShowChange();
            });
        }
    }


    /// <summary>
    /// Relic 30070 boxes removed since the last IceSpread, which uses and then clears the list.
    /// </summary>
    private List<BoxData> last_delete_candy = new List<BoxData>();

    #region 副本用龙
    public int dragon_power;

    /// <summary>
    /// Power thresholds for skill levels 1–3 from "SetData". ChoseDragonSkill checks them from
    /// level 3 down, and add_dragon_power also uses them as caps.
    /// </summary>
    public Dictionary<int, int> MAX_POWER = new Dictionary<int, int>();

    public void init_dragon()
    {
        DataTable maxp = DataManager.GetData("SetData");
        SingleData s1 = maxp.GetLineFromKey("maxPower1");
        SingleData s2 = maxp.GetLineFromKey("maxPower2");
        SingleData s3 = maxp.GetLineFromKey("maxPower3");
        MAX_POWER = new Dictionary<int, int>();
        MAX_POWER.Add(1, s1.GetInt("val"));
        MAX_POWER.Add(2, s2.GetInt("val"));
        MAX_POWER.Add(3, s3.GetInt("val"));
    }

    public void init_dragon_power()
    {
        set_dragon_power(0);
    }
    private void set_dragon_power(int power)
    {
        dragon_power = power;
    }

    /// <summary>
    /// Fraction of a fixed 40 points, regardless of MAX_POWER. Example: 20 → 0.5.
    /// </summary>
    public float get_dragon_power_per()
    {
        return dragon_power / 40f;
    }

    /// <summary>
    /// Type-1 legend entries add 1 power unless the break came from a dragon skill. It still
    /// returns true in that case, so the power animation plays.
    /// </summary>
    private bool try_add_dragon_power(LegendDataGenerate fb_data)
    {
        if (fb_data.m_type == 1)
        {
            if (!this_click_is_dragon)
            {
                add_dragon_power(1);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The result is capped at MAX_POWER for the active dragon's level, and nothing changes at
    /// level 0. Example: power 24, cap 25, +3 → 25. The power event is dispatched only when
    /// spending.
    /// </summary>
    private void add_dragon_power(int power)
    {
        int h_power = dragon_power + power;
        int dlv = PlayerModel.GetInstence().GetDragonLV(PlayerModel.hero.active_dragon);
        if (dlv != 0)
        {
            if (h_power > MAX_POWER[dlv])
            {
                h_power = MAX_POWER[dlv];
            }
            dragon_power = h_power;
            if (power < 0)
            {
                GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_DragonPower);
            }
        }
    }

    /// <summary>
    /// A test level set on the hero overrides everything. Otherwise it returns the highest level
    /// whose threshold is reached. Example: thresholds 10/20/30 and power 25 → 2; below 10 → 0.
    /// </summary>
    private int ChoseDragonSkill()
    {
        if (PlayerModel.hero.test_dragon_lv != 0)
        {
            return PlayerModel.hero.test_dragon_lv;
        }
        if (dragon_power >= MAX_POWER[3])
        {
            return 3;
        }
        if (dragon_power >= MAX_POWER[2])
        {
            return 2;
        }
        if (dragon_power >= MAX_POWER[1])
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Cells the current skill may target, judged with now_chose_skill from the last DragonSkill
    /// call.
    /// </summary>
    public List<BoxData> GetSkillHighLight()
    {
        List<BoxData> tem = new List<BoxData>();
        for (int x = 0; x < mapw; x++)
        {
            for (int y = 0; y < maph; y++)
            {
                if (all_back_data[x, y] && !all_box_data[x, y].is_null && DragonSkillClickCheck(all_box_data[x, y], now_chose_skill))
                {
                    tem.Add(all_box_data[x, y]);
                }
            }
        }
        return tem;
    }

    /// <summary>
    /// Target rule per active dragon ID. Some dragons accept any cell; others accept only listed
    /// IDs, countdown boxes, their own ID, or type-1 boxes without a time egg. For dragon 10002,
    /// level 1 also rejects boxes that already have ID 10002.
    /// </summary>
    private bool DragonSkillClickCheck(BoxData fb, int chose_skill)
    {
        if (PlayerModel.hero.active_dragon == 10000)
        {
            if (Color_10000.Contains(fb.Data.GetInt("ID")))
            {
                return true;
            }
            return false;
        }
        if (PlayerModel.hero.active_dragon == 10001)
        {
            return true;
        }
        if (PlayerModel.hero.active_dragon == 10002)
        {
            if (fb.Data.GetInt("type") == 1 && fb.Data.GetInt("timeegg") == 0)
            {
                if (chose_skill == 1)
                {
                    if (fb.Data.GetInt("ID") == 10002)
                    {
                        return false;
                    }
                    return true;
                }
                return true;
            }
            return false;
        }
        if (PlayerModel.hero.active_dragon == 10003)
        {
            if (fb.Data.GetInt("ID") == 10003)
            {
                return true;
            }
            return false;
        }
        if (PlayerModel.hero.active_dragon == 10004)
        {
            return true;
        }
        if (PlayerModel.hero.active_dragon == 10005)
        {
            if (fb.Data.GetInt("evilmoves") > 0)
            {
                return true;
            }
            return false;
        }
        if (PlayerModel.hero.active_dragon == 10006)
        {
            if (Color_10006.Contains(fb.Data.GetInt("ID")))
            {
                return true;
            }
            return false;
        }
        return false;
    }
    /// <summary>
    /// IDs dragon 10000 may target; Color_10006 plays the same role for dragon 10006.
    /// </summary>
    List<int> Color_10000 = new List<int>()
    {
        30001,
        40017,
        30028,
        30029,
        30030
    };
    List<int> Color_10006 = new List<int>()
    {
        30013,
        40016,
        30020,
        30021,
        30022,
        30023,
        30024,
        30025,
        30026,
        30027,
        40018,
        40019,
        40020,
        40021,
        40022,
        40023,
        40024,
        40025,
        40026
    };

    int now_chose_skill = 0;

    /// <summary>
    /// Rejects with a failure event when no dragon is active, the power is too low, or the target
    /// is invalid. Otherwise it runs the skill and then spends the threshold of the chosen level.
    /// Example: power 25 with thresholds 10/20/30 runs level 2 and leaves 5.
    /// </summary>
    public void DragonSkill(BoxData fb)
    {
        if (PlayerModel.hero.active_dragon == 0)
        {
            game_print("没出战的龙");
            GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_DragonSkillFaild);
            return;
        }
        int chose_skill = ChoseDragonSkill();
        now_chose_skill = chose_skill;
        if (chose_skill == 0)
        {
            game_print("能量不够");
            GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_DragonSkillFaild);
            return;
        }
        if (!DragonSkillClickCheck(fb, chose_skill))
        {
            game_print("没有正确点击目标 " + fb.Data.GetInt("ID"));
            GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_DragonSkillFaild);
            return;
        }
        do_DragonSkill(fb, chose_skill);
        add_dragon_power(-MAX_POWER[chose_skill]);
        GlobalEvent.DispatchEvent(GameStatus.GameEvents.event_4_DragonSkillComplate);
    }

    /// <summary>
    /// Logs the skill use, locks input, starts the dragon's animation and dispatches by dragon ID.
    /// </summary>
    private void do_DragonSkill(BoxData fb, int chose_skill)
    {
        PlayerModel.GetInstence().SendDataEvent("UseDragonSKill_" + PlayerModel.hero.active_dragon.ToString(), now_lv);
        set_can_click(false);
        game_print("do_DragonSkill" + fb.X + " " + fb.Y);

        BoxManager.GetInstance().WitchDragonDoSkill(PlayerModel.hero.active_dragon);
        switch (PlayerModel.hero.active_dragon)
        {
            case 10000:
                DragonSkill_10000(fb, chose_skill);
                break;
            case 10001:
                DragonSkill_10001(fb, chose_skill);
                break;
            case 10002:
                DragonSkill_10002(fb, chose_skill);
                break;
            case 10003:
                DragonSkill_10003(fb, chose_skill);
                break;
            case 10004:
                DragonSkill_10004(fb, chose_skill);
                break;
            case 10005:
                DragonSkill_10005(fb, chose_skill);
                break;
            case 10006:
                DragonSkill_10006(fb, chose_skill);
                break;
        }
    }

    /// <summary>
    /// Level 1 clears the tapped box like ItemFunc1. Levels 2 and 3 show effect 50000, restore the
    /// original ID to count targets and changetoid, then turn the cell into bomb 20002 or 20003 and
    /// start the chain.
    /// </summary>
    private void DragonSkill_10000(BoxData fb, int chose_skill)
    {
        if (chose_skill == 1)
        {
            BoxData fb_old = new BoxData();
            fb_old.X = fb.X;
            fb_old.Y = fb.Y;
            fb_old.SetData(fb.Data.GetInt("ID"));
            rem_box_type = 1;
            List<BoxData> score_rem = new List<BoxData>();
            score_rem.Add(fb);
            fb.SetData(50000);
            BoxManager.GetInstance().DropStar(score_rem, fb,
                () =>
                {
                    all_box_data[fb_old.X, fb_old.Y] = fb_old;
                    List<BoxData> boxs = new List<BoxData>();
                    boxs.Add(fb_old);
                    Normal_comp(fb_old, boxs);
                }, 0);
        }
        else if (chose_skill == 2)
        {
            BoxData fb_old = new BoxData();
            fb_old.X = fb.X;
            fb_old.Y = fb.Y;
            fb_old.SetData(fb.Data.GetInt("ID"));
            rem_box_type = 1;
            List<BoxData> score_rem = new List<BoxData>();
            score_rem.Add(fb);
            fb.SetData(50000);
            BoxManager.GetInstance().DropStar(score_rem, fb,
                () =>
                {
                    rem_box_type = 2;
                    fb.SetData(fb_old.Data.GetInt("ID"));
                    SetREMDataND(fb);
                    Game_TARGET_BREAK(all_box_data[fb.X, fb.Y]);
                    fb.SetData(20002);
                    BombComp(fb);
                }, 0);
        }
        else if (chose_skill == 3)
        {
            BoxData fb_old = new BoxData();
            fb_old.X = fb.X;
            fb_old.Y = fb.Y;
            fb_old.SetData(fb.Data.GetInt("ID"));
            rem_box_type = 1;
            List<BoxData> score_rem = new List<BoxData>();
            score_rem.Add(fb);
            fb.SetData(50000);
            BoxManager.GetInstance().DropStar(score_rem, fb,
                () =>
                {
                    rem_box_type = 2;
                    fb.SetData(fb_old.Data.GetInt("ID"));
                    SetREMDataND(fb);
                    Game_TARGET_BREAK(all_box_data[fb.X, fb.Y]);
                    fb.SetData(20003);
                    BombComp(fb);
                }, 0);
        }
    }

    /// <summary>
    /// The tapped cell is ignored. Levels 1 and 2 clear 5 or 8 random type-1 boxes as one group,
    /// with effect 50001 shown on the first. Level 3 makes five independent random picks, so the
    /// same box can come up twice. Each pick is flagged for auto-bomb and turned into 20002, then
    /// the auto-magic loop fires them.
    /// </summary>
    private void DragonSkill_10001(BoxData fb, int chose_skill)
    {
        if (chose_skill == 1)
        {
            rem_box_type = 1;
            List<BoxData> ret_boxs = GetRandEGGS(5);
            ret_boxs[0].SetData(50001);
            BoxManager.GetInstance().DropStar(ret_boxs, ret_boxs[0],
                () =>
                {
                    Normal_comp(ret_boxs[0], ret_boxs);
                }, 0);
        }
        else if (chose_skill == 2)
        {
            rem_box_type = 1;
            List<BoxData> ret_boxs = GetRandEGGS(8);
            ret_boxs[0].SetData(50001);
            BoxManager.GetInstance().DropStar(ret_boxs, ret_boxs[0],
                () =>
                {
                    Normal_comp(ret_boxs[0], ret_boxs);
                }, 0);
        }
        else if (chose_skill == 3)
        {
            List<BoxData> ret_boxs = new List<BoxData>();
            for (int i = 0; i < 5; i++)
            {
                fb = GetRandEGG();
                rem_box_type = 2;
                SetREMDataND(fb);
                ret_boxs.Add(fb);
                Game_TARGET_BREAK(all_box_data[fb.X, fb.Y]);
                fb.SetData(50001);
                all_box_data[fb.X, fb.Y].auto_bomb = true;
            }
            BoxManager.GetInstance().DropStar(ret_boxs, ret_boxs[0],
                () =>
                {
                    for (int i = 0; i < ret_boxs.Count; i++)
                    {
                        ret_boxs[i].SetData(20002);
                    }
                    do_ContinueCompMagic();
                }, 0);
        }
    }

    /// <summary>
    /// Turns the selected type-1 boxes into 10002: at level 1 the tapped box, at level 2 also its
    /// four neighbours, at level 3 the 3×3 square. Boxes that already have that ID are left out.
    /// Effect 50004 plays first; then the view is rebuilt, a move is ensured and input unlocked.
    /// </summary>
    private void DragonSkill_10002(BoxData fb, int chose_skill)
    {
        List<BoxData> tem_select_boxs = GetBlueEGGRange(fb, chose_skill);
        List<BoxData> ret_boxs = new List<BoxData>();
        for (int i = 0; i < tem_select_boxs.Count; i++)
        {
            tem_select_boxs[i].SetData(50004);
            ret_boxs.Add(tem_select_boxs[i]);
        }
        BoxData _temfb = new BoxData();
        _temfb.X = fb.X;
        _temfb.Y = fb.Y;
        _temfb.SetData(50004);
        BoxManager.GetInstance().DropStar(tem_select_boxs, _temfb,
            () =>
            {
                BoxManager.GetInstance().RemoveBox(ret_boxs, Box.Layer.active);
                for (int i = 0; i < ret_boxs.Count; i++)
                {
                    ret_boxs[i].SetData(10002);
                }
                BoxManager.GetInstance().CreateBoxOnClickPoint(ret_boxs);
                try_reset_box();
                set_can_click(true);
            }, 0);
    }

    /// <summary>
    /// Shuffles the type-1 boxes within 1, 2 or 10 cells of the tap, with an effect per level; the
    /// level-3 effect plays at the fixed cell (4,5).
    /// </summary>
    private void DragonSkill_10003(BoxData fb, int chose_skill)
    {
        List<BoxData> tem_select_boxs = new List<BoxData>();
        if (chose_skill == 1)
        {
            tem_select_boxs = GetRangeEgg(fb, 1);
        }
        else if (chose_skill == 2)
        {
            tem_select_boxs = GetRangeEgg(fb, 2);
        }
        else if (chose_skill == 3)
        {
            tem_select_boxs = GetRangeEgg(fb, 10);
        }
        List<BoxData> select_boxs = ReSelectBox(tem_select_boxs);
        BoxData fb33 = new BoxData();
        fb33.X = fb.X;
        fb33.Y = fb.Y;
        if (chose_skill == 1)
        {
            fb33.SetData(50002);
            BoxManager.GetInstance().Boom(new List<BoxData>(), fb33, null);
        }
        else if (chose_skill == 2)
        {
            fb33.SetData(50003);
            BoxManager.GetInstance().Boom(new List<BoxData>(), fb33, null);
        }
        else if (chose_skill == 3)
        {
            fb33.SetData(50005);
            fb33.X = 4;
            fb33.Y = 5;
            BoxManager.GetInstance().Boom(new List<BoxData>(), fb33, null);
        }
        BoxManager.GetInstance().ResetMove(select_boxs, () =>
        {
            try_reset_box();
            set_can_click(true);
        });
    }

    /// <summary>
    /// Grants 2 moves or seconds per skill level, depending on the limit type. It shows that many
    /// 50015 effect records from (0,0) and unlocks input without running the turn-end steps.
    /// </summary>
    private void DragonSkill_10004(BoxData fb, int chose_skill)
    {
        List<BoxData> ret_boxs = new List<BoxData>();
        for (int i = 0; i < chose_skill * 2; i++)
        {
            BoxData fb33 = new BoxData();
            fb33.X = 0;
            fb33.Y = 0;
            fb33.SetData(50015);
            ret_boxs.Add(fb33);
        }
        BoxData fb34 = new BoxData();
        fb34.X = fb.X;
        fb34.Y = fb.Y;
        fb34.SetData(50015);
        BoxManager.GetInstance().DropStar(ret_boxs, fb34,
            () =>
            {
                if (Players_max_type == LIMIT.MOVE)
                {
                    add_egg_move(chose_skill * 2);
                }
                else
                {
                    add_egg_time(chose_skill * 2);
                }
                set_can_click(true);
            }, 0);
    }

    /// <summary>
    /// Level 1 removes the tapped box with targets counted, refills, and finishes the turn once the
    /// new boxes have moved. Levels 2 and 3 turn the cell into bomb 20002 or 20005 and start the
    /// chain.
    /// </summary>
    private void DragonSkill_10005(BoxData fb, int chose_skill)
    {
        if (chose_skill == 1)
        {
            BoxData fb_old = new BoxData();
            fb_old.X = fb.X;
            fb_old.Y = fb.Y;
            fb_old.SetData(fb.Data.GetInt("ID"));
            rem_box_type = 1;
            List<BoxData> score_rem = new List<BoxData>();
            score_rem.Add(fb);
            fb.SetData(50000);
            BoxManager.GetInstance().DropStar(score_rem, fb,
                () =>
                {
                    all_box_data[fb_old.X, fb_old.Y] = fb_old;
                    List<BoxData> boxs = new List<BoxData>();
                    boxs.Add(fb_old);
                    Game_TARGET_BREAK(all_box_data[fb.X, fb.Y]);
                    all_box_data[fb.X, fb.Y].is_null = true;

                    List<BoxData> boxs2 = new List<BoxData>();
                    BoxData _fb = new BoxData();
                    _fb.X = fb.X;
                    _fb.Y = fb.Y;
                    _fb.SetData(fb.Data.GetInt("ID"));
                    boxs2.Add(_fb);
                    BoxManager.GetInstance().RemoveBox(boxs2, Box.Layer.active);
                    FallDownBox();
                    if (comp_boxs.Count > 0)
                    {
                        BoxManager.GetInstance().CreateBox(create_boxs, false);
                    }
                    if (comp_boxs.Count > 0)
                    {
                        BoxManager.GetInstance().Move(comp_boxs, () =>
                        {
                            PreCompBox();
                            CompFinish();
                        });
                    }
                }, 0);
        }
        else if (chose_skill == 2)
        {
            BoxData fb_old = new BoxData();
            fb_old.X = fb.X;
            fb_old.Y = fb.Y;
            fb_old.SetData(fb.Data.GetInt("ID"));
            rem_box_type = 1;
            List<BoxData> score_rem = new List<BoxData>();
            score_rem.Add(fb);
            fb.SetData(50000);
            BoxManager.GetInstance().DropStar(score_rem, fb,
                () =>
                {
                    rem_box_type = 2;
                    fb.SetData(fb_old.Data.GetInt("ID"));
                    SetREMDataND(fb);
                    Game_TARGET_BREAK(all_box_data[fb.X, fb.Y]);
                    fb.SetData(20002);
                    BombComp(fb);
                }, 0);
        }
        else if (chose_skill == 3)
        {
            BoxData fb_old = new BoxData();
            fb_old.X = fb.X;
            fb_old.Y = fb.Y;
            fb_old.SetData(fb.Data.GetInt("ID"));
            rem_box_type = 1;
            List<BoxData> score_rem = new List<BoxData>();
            score_rem.Add(fb);
            fb.SetData(50000);
            BoxManager.GetInstance().DropStar(score_rem, fb,
                () =>
                {
                    rem_box_type = 2;
                    fb.SetData(fb_old.Data.GetInt("ID"));
                    SetREMDataND(fb);
                    Game_TARGET_BREAK(all_box_data[fb.X, fb.Y]);
                    fb.SetData(20005);
                    BombComp(fb);
                }, 0);
        }
    }

    /// <summary>
    /// Same pattern as DragonSkill_10000, with effects 50006/50007 and bombs 20002/20003.
    /// </summary>
    private void DragonSkill_10006(BoxData fb, int chose_skill)
    {
        if (chose_skill == 1)
        {
            BoxData fb_old = new BoxData();
            fb_old.X = fb.X;
            fb_old.Y = fb.Y;
            fb_old.SetData(fb.Data.GetInt("ID"));
            rem_box_type = 1;
            List<BoxData> score_rem = new List<BoxData>();
            score_rem.Add(fb);
            fb.SetData(50006);
            BoxManager.GetInstance().DropStar(score_rem, fb,
                () =>
                {
                    all_box_data[fb_old.X, fb_old.Y] = fb_old;
                    List<BoxData> boxs = new List<BoxData>();
                    boxs.Add(fb_old);
                    Normal_comp(fb_old, boxs);
                }, 0);
        }
        else if (chose_skill == 2)
        {
            BoxData fb_old = new BoxData();
            fb_old.X = fb.X;
            fb_old.Y = fb.Y;
            fb_old.SetData(fb.Data.GetInt("ID"));
            rem_box_type = 1;
            List<BoxData> score_rem = new List<BoxData>();
            score_rem.Add(fb);
            fb.SetData(50007);
            BoxManager.GetInstance().DropStar(score_rem, fb,
                () =>
                {
                    rem_box_type = 2;
                    fb.SetData(fb_old.Data.GetInt("ID"));
                    SetREMDataND(fb);
                    Game_TARGET_BREAK(all_box_data[fb.X, fb.Y]);
                    fb.SetData(20002);
                    BombComp(fb);
                }, 0);
        }
        else if (chose_skill == 3)
        {
            BoxData fb_old = new BoxData();
            fb_old.X = fb.X;
            fb_old.Y = fb.Y;
            fb_old.SetData(fb.Data.GetInt("ID"));
            rem_box_type = 1;
            List<BoxData> score_rem = new List<BoxData>();
            score_rem.Add(fb);
            fb.SetData(50007);
            BoxManager.GetInstance().DropStar(score_rem, fb,
                () =>
                {
                    rem_box_type = 2;
                    fb.SetData(fb_old.Data.GetInt("ID"));
                    SetREMDataND(fb);
                    Game_TARGET_BREAK(all_box_data[fb.X, fb.Y]);
                    fb.SetData(20003);
                    BombComp(fb);
                }, 0);
        }
    }

    /// <summary>
    /// Scratch list shared by all random pickers. Each picker clears it first, and several return
    /// it directly when candidates are scarce, so such a result is overwritten by the next picker
    /// call.
    /// </summary>
    List<BoxData> GetRandEGG_list = new List<BoxData>();

    /// <summary>
    /// Uniform pick among type-1 boxes; the board must hold at least one. Candidates get their X/Y
    /// re-synced to their index.
    /// </summary>
    private BoxData GetRandEGG()
    {
        GetRandEGG_list.Clear();
        for (int x = 0; x < mapw; x++)
        {
            for (int y = 0; y < maph; y++)
            {
                if (!all_box_data[x, y].is_null)
                {
                    if (all_box_data[x, y].Data.GetInt("type") == 1)
                    {
                        all_box_data[x, y].X = x;
                        all_box_data[x, y].Y = y;
                        GetRandEGG_list.Add(all_box_data[x, y]);
                    }
                }
            }
        }
        return GetRandEGG_list[RandomService.GetRand(0, GetRandEGG_list.Count)];
    }

    /// <summary>
    /// With more candidates than count, it draws until count distinct boxes are found. Otherwise it
    /// returns every candidate as the shared scratch list. Example: 3 eggs and count 5 → all 3.
    /// </summary>
    private List<BoxData> GetRandEGGS(int count)
    {
        GetRandEGG_list.Clear();
        for (int x = 0; x < mapw; x++)
        {
            for (int y = 0; y < maph; y++)
            {
                if (!all_box_data[x, y].is_null)
                {
                    if (all_box_data[x, y].Data.GetInt("type") == 1)
                    {
                        all_box_data[x, y].X = x;
                        all_box_data[x, y].Y = y;
                        GetRandEGG_list.Add(all_box_data[x, y]);
                    }
                }
            }
        }
        List<BoxData> ret_boxs = new List<BoxData>();
        if (GetRandEGG_list.Count > count)
        {
            while (ret_boxs.Count < count)
            {
                BoxData fb = GetRandEGG_list[RandomService.GetRand(0, GetRandEGG_list.Count)];
                if (!ret_boxs.Contains(fb))
                {
                    ret_boxs.Add(fb);
                }
            }
        }
        else
        {
            return GetRandEGG_list;
        }
        return ret_boxs;
    }
    List<string> popo_list = new List<string>();
    /// <summary>
    /// Free cells for front objects: filled active cells with no live front object. With enough
    /// candidates it returns new 30004 records at distinct "x_y" positions. Otherwise it returns
    /// the grid objects themselves; DelBoxData only reads their X/Y to place front objects, but
    /// also passes them to CreatPoPo.
    /// </summary>
    private List<BoxData> GetRandpopo(int count)
    {
        popo_list.Clear();
        GetRandEGG_list.Clear();
        for (int x = 0; x < mapw; x++)
        {
            for (int y = 0; y < maph; y++)
            {
                if (!all_box_data[x, y].is_null)
                {
                    if (all_front_data[x, y] == null || all_front_data[x, y].is_null)
                    {
                        all_box_data[x, y].X = x;
                        all_box_data[x, y].Y = y;
                        GetRandEGG_list.Add(all_box_data[x, y]);
                    }
                }
            }
        }
        List<BoxData> ret_boxs = new List<BoxData>();
        if (GetRandEGG_list.Count > count)
        {
            while (ret_boxs.Count < count)
            {
                BoxData fb = GetRandEGG_list[RandomService.GetRand(0, GetRandEGG_list.Count)];
                string id = fb.X.ToString() + "_" + fb.Y.ToString();
                if (!popo_list.Contains(id))
                {
                    BoxData fb_old = new BoxData();
                    fb_old.X = fb.X;
                    fb_old.Y = fb.Y;
                    fb_old.SetData(30004);
                    if (fb_old.X == 0 && fb_old.Y == 5)
                    {
                        Debug.Log("ret_boxs.Contains 5050505");
                    }
                    popo_list.Add(id);
                    ret_boxs.Add(fb_old);
                }
            }
        }
        else
        {
            return GetRandEGG_list;
        }
        return ret_boxs;
    }
    List<string> evil_list = new List<string>();
    /// <summary>
    /// Same sampling as GetRandpopo over cells whose "infect" contains "2"; the records it builds
    /// carry ID 30060.
    /// </summary>
    private List<BoxData> GetRandEvil(int count)
    {
        evil_list.Clear();
        GetRandEGG_list.Clear();
        for (int x = 0; x < mapw; x++)
        {
            for (int y = 0; y < maph; y++)
            {
                if (!all_box_data[x, y].is_null)
                {
                    if (all_box_data[x, y].Data.GetStringArray("infect").Contains("2"))
                    {
                        all_box_data[x, y].X = x;
                        all_box_data[x, y].Y = y;
                        GetRandEGG_list.Add(all_box_data[x, y]);
                    }
                }
            }
        }
        List<BoxData> ret_boxs = new List<BoxData>();
        if (GetRandEGG_list.Count > count)
        {
            while (ret_boxs.Count < count)
            {
                BoxData fb = GetRandEGG_list[RandomService.GetRand(0, GetRandEGG_list.Count)];
                string id = fb.X.ToString() + "_" + fb.Y.ToString();
                if (!evil_list.Contains(id))
                {
                    BoxData fb_old = new BoxData();
                    fb_old.X = fb.X;
                    fb_old.Y = fb.Y;
                    fb_old.SetData(30060);
                    if (fb_old.X == 0 && fb_old.Y == 5)
                    {
                        Debug.Log("ret_boxs.Contains 5050505");
                    }
                    evil_list.Add(id);
                    ret_boxs.Add(fb_old);
                }
            }
        }
        else
        {
            return GetRandEGG_list;
        }
        return ret_boxs;
    }

    List<string> Candy_list = new List<string>();
    /// <summary>
    /// Same sampling over cells whose "infect" contains "3"; the records it builds carry ID 30070.
    /// </summary>
    private List<BoxData> GetRandCandy(int count)
    {
        Candy_list.Clear();
        GetRandEGG_list.Clear();
        for (int x = 0; x < mapw; x++)
        {
            for (int y = 0; y < maph; y++)
            {
                if (!all_box_data[x, y].is_null)
                {
                    if (all_box_data[x, y].Data.GetStringArray("infect").Contains("3"))
                    {
                        all_box_data[x, y].X = x;
                        all_box_data[x, y].Y = y;
                        GetRandEGG_list.Add(all_box_data[x, y]);
                    }
                }
            }
        }
        List<BoxData> ret_boxs = new List<BoxData>();
        if (GetRandEGG_list.Count > count)
        {
            while (ret_boxs.Count < count)
            {
                BoxData fb = GetRandEGG_list[RandomService.GetRand(0, GetRandEGG_list.Count)];
                string id = fb.X.ToString() + "_" + fb.Y.ToString();
                if (!Candy_list.Contains(id))
                {
                    BoxData fb_old = new BoxData();
                    fb_old.X = fb.X;
                    fb_old.Y = fb.Y;
                    fb_old.SetData(30070);
                    if (fb_old.X == 0 && fb_old.Y == 5)
                    {
                        Debug.Log("ret_boxs.Contains 5050505");
                    }
                    Candy_list.Add(id);
                    ret_boxs.Add(fb_old);
                }
            }
        }
        else
        {
            return GetRandEGG_list;
        }
        return ret_boxs;
    }

    /// <summary>
    /// Target list for dragon 10002 by level, with boxes already having ID 10002 removed. The
    /// tapped box is included at levels 1 and 2 without a type check.
    /// </summary>
    private List<BoxData> GetBlueEGGRange(BoxData fb, int chose_skill)
    {
        List<BoxData> tem = new List<BoxData>();

        if (chose_skill == 1)
        {
            tem.Add(fb);
        }
        else if (chose_skill == 2)
        {
            tem.Add(fb);
            if (fb.Y + 1 < maph)
            {
                if (all_back_data[fb.X, fb.Y + 1])
                {
                    if (!all_box_data[fb.X, fb.Y + 1].is_null)
                    {
                        if (all_box_data[fb.X, fb.Y + 1].Data.GetInt("type") == 1)
                        {
                            tem.Add(all_box_data[fb.X, fb.Y + 1]);
                        }
                    }
                }
            }
            if (fb.Y - 1 >= 0)
            {
                if (all_back_data[fb.X, fb.Y - 1])
                {
                    if (!all_box_data[fb.X, fb.Y - 1].is_null)
                    {
                        if (all_box_data[fb.X, fb.Y - 1].Data.GetInt("type") == 1)
                        {
                            tem.Add(all_box_data[fb.X, fb.Y - 1]);
                        }

                    }
                }
            }
            if (fb.X - 1 >= 0)
            {
                if (all_back_data[fb.X - 1, fb.Y])
                {
                    if (!all_box_data[fb.X - 1, fb.Y].is_null)
                    {
                        if (all_box_data[fb.X - 1, fb.Y].Data.GetInt("type") == 1)
                        {
                            tem.Add(all_box_data[fb.X - 1, fb.Y]);
                        }
                    }
                }
            }
            if (fb.X + 1 < mapw)
            {
                if (all_back_data[fb.X + 1, fb.Y])
                {
                    if (!all_box_data[fb.X + 1, fb.Y].is_null)
                    {
                        if (all_box_data[fb.X + 1, fb.Y].Data.GetInt("type") == 1)
                        {
                            tem.Add(all_box_data[fb.X + 1, fb.Y]);
                        }
                    }
                }
            }
        }
        else if (chose_skill == 3)
        {
            tem = GetRangeEgg(fb, 1);
        }
        List<BoxData> ret_tem = new List<BoxData>();

        for (int i = 0; i < tem.Count; i++)
        {
            if (tem[i].Data.GetInt("ID") != 10002)
            {
                ret_tem.Add(tem[i]);
            }
        }
        return ret_tem;
    }

    /// <summary>
    /// Type-1 boxes on existing cells in the square of half-width perm around fb, clipped to the
    /// board. Example: perm 1 at corner (0,0) checks at most 4 cells.
    /// </summary>
    private List<BoxData> GetRangeEgg(BoxData fb, int perm)
    {
        List<BoxData> tem = new List<BoxData>();
        for (int x = fb.X - perm; x < fb.X + perm + 1; x++)
        {
            if (x >= 0 && x < mapw)
            {
                for (int y = fb.Y - perm; y < fb.Y + perm + 1; y++)
                {
                    if (y >= 0 && y < maph)
                    {
                        if (all_back_data[x, y])
                        {
                            if (!all_box_data[x, y].is_null)
                            {
                                if (all_box_data[x, y].Data.GetInt("type") == 1)
                                {
                                    tem.Add(all_box_data[x, y]);
                                }

                            }
                        }
                    }
                }
            }
        }
        return tem;
    }

    /// <summary>
    /// Shuffles IDs among the given boxes without replacement, like ReSetAllBox. It writes the new
    /// IDs into the grid and returns move records with the source in X/Y and the destination in
    /// target_x/target_y.
    /// </summary>
    private List<BoxData> ReSelectBox(List<BoxData> tem_select_boxs)
    {
        List<BoxData> tem = new List<BoxData>();
        List<BoxData> origi_boxs = new List<BoxData>();
        for (int i = 0; i < tem_select_boxs.Count; i++)
        {
            BoxData fb = new BoxData();
            fb.X = tem_select_boxs[i].X;
            fb.Y = tem_select_boxs[i].Y;
            fb.SetData(tem_select_boxs[i].Data.GetInt("ID"));
            tem.Add(fb);

            BoxData fb2 = new BoxData();
            fb2.X = tem_select_boxs[i].X;
            fb2.Y = tem_select_boxs[i].Y;
            fb2.SetData(tem_select_boxs[i].Data.GetInt("ID"));
            origi_boxs.Add(fb2);
        }
        int count = origi_boxs.Count;
        for (int i = 0; i < count; i++)
        {
            int index = RandomService.GetRand(0, tem.Count);
            origi_boxs[i].Data = tem[index].Data;
            origi_boxs[i].target_x = origi_boxs[i].X;
            origi_boxs[i].target_y = origi_boxs[i].Y;
            origi_boxs[i].X = tem[index].X;
            origi_boxs[i].Y = tem[index].Y;
            all_box_data[origi_boxs[i].target_x, origi_boxs[i].target_y].SetData(origi_boxs[i].Data.GetInt("ID"));
            tem.RemoveAt(index);
        }
        return origi_boxs;
    }
    #endregion

    /// <summary>
    /// Writes to the Unity log only when game_debug is true.
    /// </summary>
    private void game_print(object message)
    {
        if (game_debug)
        {
            Debug.Log(message);
        }
    }

    /// <summary>
    /// Each type-1 box with secondarytype 1 gets NormalRand() + 10, retried up to 1000 times until
    /// it differs from the current ID. If every try matches, as with a one-color palette, it keeps
    /// the same ID. Changed boxes are redrawn without effects.
    /// </summary>
    private void RandomEggChange()
    {
        List<BoxData> change_boxs = new List<BoxData>();
        int new_id = 0;
        int try_count = 1000;
        for (int x = 0; x < mapw; x++)
        {
            for (int y = 0; y < maph; y++)
            {
                if (!all_box_data[x, y].is_null && all_box_data[x, y].Data.GetInt("type") == 1 && all_box_data[x, y].Data.GetInt("secondarytype") == 1)
                {
                    BoxData fb = new BoxData();
                    try_count = 1000;
                    fb.X = all_box_data[x, y].X;
                    fb.Y = all_box_data[x, y].Y;
                    while (try_count > 0)
                    {
                        try_count--;
                        new_id = NormalRand() + 10;
                        if (all_box_data[x, y].Data.GetInt("ID") != new_id)
                        {
                            break;
                        }
                    }
                    all_box_data[x, y].SetData(new_id);
                    fb.SetData(new_id);
                    change_boxs.Add(fb);
                }
            }
        }
        if (change_boxs.Count > 0)
        {
            BoxManager.GetInstance().RemoveBoxNoFX(change_boxs, Box.Layer.active, 0);
            BoxManager.GetInstance().CreateBoxOnClickPoint(change_boxs);
        }
    }

    /// <summary>
    /// Copies position, is_null and ID only; link, bomb flags and countdown start at their
    /// defaults.
    /// </summary>
    public BoxData clone_boxdata(BoxData ob)
    {
        BoxData fb = new BoxData();
        fb.X = ob.X;
        fb.Y = ob.Y;
        fb.is_null = ob.is_null;
        fb.SetData(ob.Data.GetInt("ID"));
        return fb;
    }
}
