/*
 * Keeps the on-screen Box objects of a grid puzzle level in three parallel layer arrays (back,
 * active, front), indexed [column, row], with row 0 at the bottom. CreatMap loads a level through
 * LevelInfo and builds boxes from legend rows. After that, game logic passes Game.BoxData cells to
 * create, move, merge, show, explode or remove boxes. Pooled effect objects and
 * Timer.DelayCallBack chains drive the timing of each step. In endless mode the next level is read
 * into separate data arrays, and ScrollBox/ScrollNow feed it in one row at a time from below. Most
 * members read lvinfo, mapw, maph and the arrays, so CreatMap must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 盒子管理类，用与游戏中对cube的操作
/// </summary>
public class BoxManager
{
    /// <summary>
    /// 方块父节点
    /// </summary>
    public UIBase lay_square;
    /// <summary>
    /// 游戏目标配置
    /// </summary>
    public GameTarget gametarget;
    /// <summary>
    /// 地图宽度
    /// </summary>
    public int mapw;
    /// <summary>
    /// 地图高度
    /// </summary>
    public int maph;
    /// <summary>
    /// 当前关卡信息
    /// </summary>
    public LevelInfo lvinfo;
    /// <summary>
    /// Refilled from lvinfo.MapBgInfoArray() on each GetBoxStyle4Back call.
    /// </summary>
    private int[,] allstyle;
    /// <summary>
    /// Id set by WitchDragonDoSkill. DropStart(list) checks it against 10004 to choose the flight
    /// end point, then resets it to 0 after one batch.
    /// </summary>
    public int dragon;
    /// <summary>
    /// Grows by 0.05 on each single-box DropStart call and shortens that call's flight time.
    /// GameEnd resets it to 0.
    /// </summary>
    private float showtime;
    /// <summary>
    /// Created eagerly when the type loads; GetInstance returns this one object, so every caller
    /// shares the grid state below.
    /// </summary>
    private static readonly BoxManager _inst = new BoxManager();
    /// <summary>
    /// Placeholder grid indexed [row, column], where row 0 is the top as read. CreatMap replaces it
    /// with the level's map.
    /// </summary>
    public int[,] map = new int[,] {
                {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003},
                {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003},
                {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003},
                {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003},
                {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003},
                {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003},
                {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003},
                {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003},
                {30003,30003,30003,30003,30003,30003,30003,30003,30003,30003}};

    /// <summary>
    /// Active-layer boxes indexed [x, y]. All three arrays start empty, and any index into them
    /// throws until CreatMap gives them size [mapw, maph * 2].
    /// </summary>
    public Box[,] all_box = new Box[0, 0];
    /// <summary>
    /// Back-layer boxes, same indexing as all_box. Its cells supply the world positions used as
    /// effect origins throughout this class.
    /// </summary>
    public Box[,] all_back_box = new Box[0, 0];
    /// <summary>
    /// Front-layer boxes, same indexing as all_box. CheckRemoveBox reads this array to decide
    /// whether a front box may be created.
    /// </summary>
    public Box[,] all_front_box = new Box[0, 0];
    /// <summary>
    /// 游戏模式
    /// </summary>
    public LIMIT m_limit = LIMIT.TIME;

    /// <summary>
    /// 用于补全创建返回的函数，用于表示创建成功
    /// </summary>
    public delegate void AcFun();
    /// <summary>
    /// Lets Boom reuse one spawn-at-position routine for each configured effect variant.
    /// </summary>
    private delegate void SetBoomFx(string diefx, Vector3 pos);
    /// <summary>
    /// Completion callback type passed to ScrollMove.
    /// </summary>
    private delegate void acfun();
    /// <summary>
    /// 必要实例的判定方法
    /// </summary>
    /// <returns></returns>
    public static BoxManager GetInstance()
    {
        return _inst;
    }

    /// <summary>
    /// 获取cube的显示下边
    /// </summary>
    /// <param name="x">x坐标</param>
    /// <param name="y">y坐标</param>
    /// <returns>边缘表示字符</returns>
    public string GetBoxStyle4Back(int x, int y)
    {
        string style = string.Empty;

        // x and y do not affect the result. Only the level's endless flag decides the style.
        allstyle = lvinfo.MapBgInfoArray();
        try
        {
            // Non-endless levels get "kuangti_01". Endless levels, or an exception from
            // IsEndlessLevel, give an empty string.
            if (lvinfo.IsEndlessLevel() == false)
            {
                style = "kuangti_01";
            }
        }
        catch (Exception)
        {
            style = string.Empty;
        }

        return style;
    }
    /// <summary>
    /// 随机生成box的结构
    /// </summary>
    /// <returns>ID</returns>
    public int GetRandBoxID()
    {
        // Unity's int Random.Range excludes the upper bound, so each list entry is equally likely.
        // An empty list gives Range(0,0) = 0, and the indexing then throws.
        int rand = UnityEngine.Random.Range(0, lvinfo.m_colorLimitBaseList.Count);
        return lvinfo.m_colorLimitBaseList[rand];
    }
    /// <summary>
    /// 用与创建的box是否含有表情
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool GetFace(int id)
    {
        bool face = false;
        // Four disjoint id ranges count as having a face; GetFaceStr maps each of them back onto
        // the 10000-based range.
        if ((id >= 10000 && id <= 10008) || (id >= 10010 && id <= 10016) ||
            (id >= 40018 && id <= 40024) || (id >= 40034 && id <= 40040))
        {
            face = true;
        }
        return face;
    }

    /// <summary>
    /// 获取表情配置的传参
    /// </summary>
    /// <param name="id"></param>
    /// <param name="faceid"></param>
    /// <returns></returns>
    public string GetFaceStr(int id, int faceid = 0)
    {
        string name = string.Empty;
        if (id >= 10000 && id <= 10008)
        {
            name = id + "_" + faceid;
        }
        else if (id >= 10010 && id <= 10016)
        {
            // Shifts the 10010..10016 range down by 10. For example, id 10012 with faceid 3 gives
            // "10002_3".
            name = (id - 10) + "_" + faceid;
        }
        else if (id >= 40018 && id <= 40024)
        {
            // Subtracts 30018. For example, 40020 becomes 10002, so it shares the face name of
            // 10002 and 10012.
            name = (id - 30018) + "_" + faceid;
        }
        else if (id >= 40034 && id <= 40040)
        {
            // Subtracts 30034. For example, 40036 also becomes 10002, so all three shifted ranges
            // land in 10000..10006.
            name = (id - 30034) + "_" + faceid;
        }
        else if (id >= 10020 && id <= 10036)//九月十五号锁屏活动装饰单块
        {
            // Gives the same empty result as an id outside every range.
            name = string.Empty;
        }
        return name;
    }

    /// <summary>
    /// 屏幕的标准尺寸
    /// </summary>
    /// <returns>Vector2</returns>
    public static Vector2 GetScreenWH()
    {
        Vector2 temp = new Vector2();
        // f is the long side divided by the short side. For a 1080x1920 screen, f ≈ 1.778, x ≈
        // 1.778 * 1920 * 2 ≈ 6827 and y = 1.778 * 1080 * 2 = 3840.
        float f = (float)Mathf.Max(Screen.width, Screen.height) / (float)Mathf.Min(Screen.width, Screen.height);
        temp.x = f * Screen.height * 2;
        temp.y = f * Screen.width * 2;
        return temp;
    }
    /// <summary>
    /// 关卡掉落物品的集合
    /// </summary>
    /// <returns>Dictionary of 物品，数量</returns>
    public Dictionary<int, int> GetGain()
    {
        Dictionary<int, int> gainInfo = new Dictionary<int, int>();
        // Builds a new dictionary on each call, so callers may change the result without touching
        // lvinfo.m_giftNum.
        List<MapIcon> gain = lvinfo.m_giftNum;
        for (int i = 0; i < gain.Count; i++)
        {
            MapIcon itemicon = gain[i];
            int num = itemicon.Num;
            // VIP players get double each reward count. For example, a count of 3 becomes 6.
            if (PlayerModel.hero.is_vip)
            {
                num *= 2;
            }
            // Dictionary.Add throws if m_giftNum holds the same item ID twice.
            gainInfo.Add(itemicon.ID, num);
        }

        return gainInfo;
    }
    #region 创建游戏地图
    /// <summary>
    /// 地图创建方法
    /// </summary>
    /// <param name="_lay_square"></param>
    /// <param name="lv"></param>
    public void CreatMap(UIBase _lay_square, int lv = 1)
    {
        // Restarts the endless sequence counter, so a later ScrollBox loads level 5002 first.
        endless_lv = 5001;
        lvinfo = LevelInfo.GetLevelDataFromID(lv);
        m_limit = lvinfo.m_limit;
        gametarget = lvinfo.m_gameTarget;
        mapw = lvinfo.m_colums;
        maph = lvinfo.m_rows;
        // Map rows come back top-first. The loop below flips them so that grid row 0 is the
        // bottom.
        map = lvinfo.MapInfoArray();
        // 方块数组
        all_box = new Box[mapw, maph * 2];
        // Twice the row count leaves room for the entry row at index maph, which ScrollNow fills
        // during endless scrolling.
        all_back_box = new Box[mapw, maph * 2];
        all_front_box = new Box[mapw, maph * 2];
        lay_square = _lay_square;
        // Clears items left from the previous map before the new boxes are created under
        // lay_square.
        lay_square.CleanItem();
        for (int i = 0; i < maph; i++)
        {
            for (int j = 0; j < mapw; j++)
            {
                // With maph = 9, grid row y = 0 reads map row 8, and y = 8 reads map row 0.
                int index = map[maph - i - 1, j];
                SingleData map_data = PlayerModel.GetInstence().GetLegenData()
                    .GetLineFromKey(index.ToString());
                // Map ids missing from the legend table leave all three layers empty at that cell.
                if (map_data == null)
                {
                    all_box[j, i] = null;
                    all_back_box[j, i] = null;
                    all_front_box[j, i] = null;
                    continue;
                }
                // The caller has already checked that the legend row exists, so CreateBox(int,...)
                // can read it without a null check.
                CreateBox(index, j, i);
            }
        }
    }
    /// <summary>
    /// Builds the initial boxes for one map cell from its legend row. The return value is the last
    /// layer created: front if present, otherwise active, otherwise back.
    /// </summary>
    private Box CreateBox(int id, int x, int y)
    {
        Box box = null;
        SingleData map_data = PlayerModel.GetInstence().GetLegenData()
                    .GetLineFromKey(id.ToString());
        int[] back = map_data.GetIntArray("background");
        int[] active = map_data.GetIntArray("covers");
        int[] foreground = map_data.GetIntArray("upground");
        // Each layer flag depends only on the first element of its id array, so each array must be
        // non-empty.
        bool isnilbox = map_data.GetInt("type") == (int)BoxType.Null;
        
        bool hasback = false;
        bool haveactive = false;
        
        bool hasfront = false;
        if (!back[0].Equals(0))
        {
            hasback = true;
        }
        if (!active[0].Equals(0))
        {
            haveactive = true;
        }
        if (!foreground[0].Equals(0))
        {
            hasfront = true;
        }
        string prefab = string.Empty;
        string parentname = string.Empty;
        // A nil-type cell clears all three layers and returns null before any object is created.
        if (isnilbox)
        {
            all_box[x, y] = null;
            all_back_box[x, y] = null;
            all_front_box[x, y] = null;
            return box;
        }


        prefab = "back_box";
        parentname = "lay_back";

        // Every non-nil cell gets a back box, always built from legend row "30007" and not from
        // the cell's own data.
        box = CreateBox(prefab, parentname, x, y, 0, PlayerModel.GetInstence().GetLegenData()
                    .GetLineFromKey("30007"), Box.Layer.back);

        if (haveactive)
        {
            prefab = "box";
            parentname = "lay_box";
            box = CreateBox(prefab, parentname, x, y, 0, map_data, Box.Layer.active);
            // Sets the active box to face 1 right after creation.
            box.Change(1);
        }
        if (hasfront)
        {
            prefab = "front_box";
            parentname = "lay_front";
            box = CreateBox(prefab, parentname, x, y, 0, map_data, Box.Layer.front);
        }
        return box;
    }

    /// <summary>
    /// Decides whether a front box may be created at the cell. It does so when Game's front data
    /// has a live entry there, or when this view has no front box there yet.
    /// </summary>
    private bool CheckRemoveBox(Game.BoxData box)
    {
        bool remove = false;
        // The bounds test runs first, so cells on the entry row (Y = maph) skip the Game data
        // lookup.
        if ((box.Y < maph && box.X < mapw) && Game.GetInstence().all_front_data[box.X, box.Y] != null && !Game.GetInstence().all_front_data[box.X, box.Y].is_null)
        {
            remove = true;
        }

        // An empty front slot also allows creation. This covers cells where no front data is
        // tracked yet.
        if (all_front_box[box.X, box.Y] == null)
        {
            remove = true;
        }

        return remove;
    }
    /// <summary>
    /// box的创建
    /// </summary>
    /// <param name="dbox">方块数据</param>
    /// <param name="offsety">垂直偏移量</param>
    /// <param name="bl">层次</param>
    /// <returns>box</returns>
    private Box CreateBox(Game.BoxData dbox, float offsety = 0f, Box.Layer bl = Box.Layer.none)
    {

        // Creates the boxes one BoxData describes, limited to layer bl (Layer.none means all
        // layers), shifted up by offsety. Returns the last box created, or null.
        SingleData data = dbox.Data;
        Box box = null;

        // The show sound plays before the nil check, so a nil-type cell still plays it.
        string soundFx = data.GetString("showsoundFx");
        if (soundFx != null)
        {
            PlayAudio.PlayFX(soundFx, 0f);
        }

        int id = data.GetInt("ID");
        int[] back = data.GetIntArray("background");
        int[] active = data.GetIntArray("covers");
        int[] foreground = data.GetIntArray("upground");
        int x = dbox.X;
        int y = dbox.Y;

        // The layer flags are read the same way as in CreateBox(int,...); only a non-zero first id
        // counts.
        bool isnilbox = data.GetInt("type") == (int)BoxType.Null;
        bool hasback = false;
        bool haveactive = false;
        bool hasfront = false;
        if (!back[0].Equals(0))
        {
            hasback = true;
        }
        if (!active[0].Equals(0))
        {
            haveactive = true;
        }
        if (!foreground[0].Equals(0))
        {
            hasfront = true;
        }
        string prefab = string.Empty;
        string parentname = string.Empty;
        if (isnilbox)
        {
            all_box[x, y] = null;
            all_back_box[x, y] = null;
            all_front_box[x, y] = null;
            return box;
        }

        // Unlike the map builder, a back box is created here only when the data has a background
        // entry.
        if (hasback)
        {
            if(bl == Box.Layer.none || bl == Box.Layer.back)
            {
                prefab = "back_box";
                parentname = "lay_back";
                // The back box again uses legend row "30007", whatever the data says.
                box = CreateBox(prefab, parentname, x, y, offsety, PlayerModel.GetInstence().GetLegenData()
                    .GetLineFromKey("30007"), Box.Layer.back);
            }
            
        }
        if (haveactive)
        {
            if (bl == Box.Layer.none || bl == Box.Layer.active)
            {
                prefab = "box";
                parentname = "lay_box";
                box = CreateBox(prefab, parentname, x, y, offsety, data, Box.Layer.active);
                box.Change(1);
            }
        }
        if (hasfront)
        {
            if (bl == Box.Layer.none || bl == Box.Layer.front)
            {
                prefab = "front_box";
                parentname = "lay_front";
                // Front boxes are gated by CheckRemoveBox, so a front box already present is not
                // duplicated.
                if (CheckRemoveBox(dbox))
                {
                    box = CreateBox(prefab, parentname, x, y, offsety, data, Box.Layer.front);
                }
            }
        }

        // Copies the pending target cell onto the last box created, which later Merge and move
        // steps read.
        if (box != null)
        {
            box.target_x = dbox.target_x;
            box.target_y = dbox.target_y;
        }

        // Null when the cell is nil-type or no requested layer applied.
        return box;
    }

    /// <summary>
    /// Plays the source cell's effects, flies one effect to each target cell, then creates the
    /// target boxes in place. Targets need back boxes, because the flight reads each target's
    /// transform.
    /// </summary>
    public void CreatPoPo(Game.BoxData from, List<Game.BoxData> to, Box.Layer layer = Box.Layer.front, AcFun callback = null, AcFun creatcompcallback = null)
    {
        // Effects start at the source cell's back box. If that box is missing, they start at the
        // world origin.
        Box box = all_back_box[from.X, from.Y];
        Vector3 pos = box == null ? Vector3.zero : box.transform.position;
        bool isoneFx = from.Data.GetBool("isoneFx");
        string[] specialdieFx = from.Data.GetStringArray("specialdieFx");
        string dieFx = from.Data.GetString("dieFx");
        string flyFx = from.Data.GetString("flyFx");
        float flytime = from.Data.GetFloat("flyFxflytime");
        float flybezier = from.Data.GetFloat("flyBezier");
        string beforFx = from.Data.GetString("beforFx");
        string soundFX = from.Data.GetString("beforsoundFx");
        int num = to.Count;
        if (soundFX != null)
        {
            PlayAudio.PlayFX(soundFX, 0f);
        }
        // Each effect is skipped when its field in the source data is null. The before-effect sits
        // 0.03 units up so it draws above the die effect.
        if (beforFx != null)
        {
            GameObject startfx = GameObjectManager.CreateGameObjectByPool(beforFx, null);
            GameObjectManager.DestroyGameObjectByPool(startfx, 2f);
            startfx.transform.localScale = Vector3.one;
            startfx.transform.position = pos + Vector3.up * 0.03f;
        }


        if (dieFx != null)
        {
            GameObject diefx = GameObjectManager.CreateGameObjectByPool(dieFx, null);
            GameObjectManager.DestroyGameObjectByPool(diefx, 2f);
            diefx.transform.localScale = Vector3.one;
            diefx.transform.position = pos;
        }
        // One flight per target. Each flight object is released 0.1s after its Bezier travel time
        // ends.
        if (flyFx != null)
        {
            for (int i = 0; i < num; i++)
            {
                Box toobj = all_back_box[to[i].X, to[i].Y];
                GameObject flygo = GameObjectManager.CreateGameObjectByPool(flyFx, null);
                GameObjectManager.DestroyGameObjectByPool(flygo, flytime + 0.1f);
                flygo.transform.localScale = Vector3.one;
                flygo.transform.position = pos;
                AnimSystem.BezierMove(flygo.gameObject, flygo.transform.position, toobj.transform.position, flytime,
                    new float[] { flybezier, 0 }, 0, InterpType.Default, false, PathType.Bezier2, delegate (object[] args)
                    {
                        return;
                    }, null);
            }

        }
        // Runs 0.1s after the flight time. For example, with flytime 0.5, the callback and the
        // creation of the target boxes happen at 0.6s.
        Timer.DelayCallBack(flytime + 0.1f, delegate(object[] args)
        {
            if (callback != null)
            {
                callback();
            }
            this.CreateBox(to, true);
            return;
        });

        // Runs 0.1s after the creation step (0.7s in the same example). Callers can rely on the
        // boxes existing when it fires.
        Timer.DelayCallBack(flytime + 0.2f, delegate (object[] args)
        {
            if (creatcompcallback != null)
            {
                creatcompcallback();
            }
            return;
        });
    }
    /// <summary>
    /// 动态创建box
    /// </summary>
    /// <param name="prname"></param>
    /// <param name="layname"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="offsety"></param>
    /// <param name="data"></param>
    /// <param name="layer"></param>
    /// <returns></returns>
    private Box CreateBox(string prname, string layname, int x, int y, float offsety = 0f, SingleData data = null, Box.Layer layer = Box.Layer.none)
    {
        // The object from lay_square.CreateItem is reset below: animation stopped, defaults
        // restored, listeners removed. Nothing left on it carries over.
        Box box = (Box)lay_square.CreateItem(prname, layname);
        box.gameObject.SetActive(true);
        AnimSystem.StopAnim(box.gameObject);
        box.R2Def();
        box.RemoveAllListener();
        box.x = x;
        box.y = y;
        // Fixed sizes. Width and Height (120) also set the cell pitch passed to GetPosByXY.
        box.Width = 120;
        box.Height = 120;
        box.Eggwidth = 100;
        box.Eggheight = 100;
        box.Bgwidth = 100;
        box.Bgheight = 100;
        
        // With offsety > 0 the box starts above its cell. With 0 it starts exactly on it.
        Vector3 pos = GetPosByXY(x, y, box.Width, box.Height, offsety);
        box.SetPosition(prname, pos.x, pos.y, pos.z, true);//设置方块位置
        box.SetData(data, layer);
        // Registers the box in the array for its layer. Layer.none creates the object but leaves
        // every array unchanged.
        if (layer == Box.Layer.active)
        {
            all_box[x, y] = box;
        }
        if (layer == Box.Layer.front)
        {
            all_front_box[x, y] = box;
        }
        if (layer == Box.Layer.back)
        {
            all_back_box[x, y] = box;
        }
        // data must be non-null here, since its ID is read to build the BoxData passed to Show.
        Game.BoxData _g_box = new Game.BoxData();
        _g_box.X = x;
        _g_box.Y = y;
        _g_box.SetData(data.GetInt("ID"));
        // Show only reacts to the active and front layers, so a back box gets no Show call.
        Show(_g_box, layer);
        return box;
    }
    /// <summary>
    /// Maps a grid cell to a local position that centres the grid on the origin, raised by half the
    /// banner height.
    /// </summary>
    public Vector3 GetPosByXY(int x, int y, float w = 120, float h = 120, float offsety = 0)
    {
        Vector2 offset = new Vector2(0, 0);

        // With mapw = 10 and w = 120, column 0 lands at -540 and column 9 at 540.
        float _x = x * w - (mapw - 1) * w * 0.5f;
        // The right shift halves the integer banner height before it is added. For example, a
        // banner of 101 adds 50.
        float _y = y * h - (maph - 1) * h * 0.5f + offsety + (ADMain.C_bannerHeight >> 1);

        return new Vector3(_x, _y + offset.y, 0);
    }

    #endregion

    #region 创建单块matic和点击创建

    private Box CreateBox(Game.BoxData box, bool onclickpoint)
    {
        // 方块对象
        Box go = null;
        // 屏幕适配偏移
        float offsety = (float)Mathf.Max(Screen.width, Screen.height) / (float)Mathf.Min(Screen.width, Screen.height);
        // A click-point spawn appears on its cell. Otherwise the box starts offset upward by
        // aspect ratio × Screen.height. For example, 1080x1920 gives about 1.778 * 1920 ≈ 3413.
        if (onclickpoint)
        {
            offsety = 0;

        }
        // Layer.none creates every layer the data defines.
        go = CreateBox(box, offsety * Screen.height, Box.Layer.none);
        if (onclickpoint)
        {
            // Only click-point spawns show the showFx effect from the box data.
            CreateEff(box, "showFx");
        }
        // go is the last layer's box, and it gets the BoxData's evilmoves count.
        go.SetNum(box.evilmoves);
        return go;
    }

    /// <summary>
    /// 动态创建方块
    /// </summary>
    /// <param name="boxs">方块的坐标集合</param>
    /// <returns>已创建方块的集合</returns>
    public List<Box> CreateBox(List<Game.BoxData> boxs, bool onclickpoint = false)
    {
        List<Box> temp = new List<Box>();
        int num = boxs.Count;
        // Results keep the input order. Nil-type cells add a null entry.
        for (int i = 0; i < num; i++)
        {
            Game.BoxData virbox = boxs[i];
            Box box = CreateBox(virbox, onclickpoint);
            temp.Add(box);
        }
        return temp;
    }
    /// <summary>
    /// 点击单块创建
    /// </summary>
    /// <param name="box"></param>
    public Box CreateBoxOnClickPoint(Game.BoxData box)
    {
        // Creates the box on its own cell, with no drop offset, and shows showFx.
        return CreateBox(box, true);
    }
    /// <summary>
    /// 点击声场块的处理
    /// </summary>
    /// <param name="boxs"></param>
    public List<Box> CreateBoxOnClickPoint(List<Game.BoxData> boxs)
    {
        // Same as the single version, once per entry, in order.
        return CreateBox(boxs, true);
    }
    /// <summary>
    /// 广告块相关表现
    /// </summary>
    /// <param name="box"></param>
    public Box CreateBoxOnAD(Game.BoxData box)
    {

        Box cubebox = CreateBoxOnClickPoint(box);
        // The ad effect follows the new box's position at spawn time and is released after 2s.
        GameObject FX = GameObjectManager.CreateGameObjectByPool("Effect_levelAD", null);
        FX.transform.position = cubebox.transform.position;
        Timer.DelayCallBack(2f, delegate (object[] o) {
            GameObjectManager.DestroyGameObjectByPool(FX, true);
        });

        return cubebox;

    }
    #endregion

    #region 创建交换

    /// <summary>
    /// 方块的交换表现
    /// </summary>
    /// <param name="boxs">所有要交换的方块</param>
    /// <param name="fun">交换完成的回调</param>
    public void Move(List<Game.BoxData> boxs, AcFun fun = null)
    {
        // Forwards to ResetMove unchanged.
        ResetMove(boxs, fun);
    }

    /// <summary>
    /// 坐标系变换复原
    /// </summary>
    /// <param name="boxs">需要移动的方块组</param>
    /// <param name="fun">移动完成回调</param>
    public void ResetMove(List<Game.BoxData> boxs, AcFun fun = null)
    {
        // Moves active boxes to their target cells and fires fun once the longest move should be
        // done.
        List<Box> temps = new List<Box>();
        for (int i = 0; i < boxs.Count; i++)
        {
            // A target_x of -1 marks an entry that stays in place.
            if (boxs[i].target_x == -1)
            {
                continue;
            }
            
            // Each entry needs an active box at its source cell; Move has no null check.
            Box b1 = all_box[boxs[i].X, boxs[i].Y];
            b1.move_from_x = b1.x;
            b1.move_from_y = b1.y;
            b1.move_to_x = boxs[i].target_x;
            b1.move_to_y = boxs[i].target_y;
            b1.x = boxs[i].target_x;
            b1.y = boxs[i].target_y;
            temps.Add(b1);
        }
        // Starts at 1, so the callback delay and MoveTime never see a distance below 1.
        int downY = 1;
        for (int i = 0; i < temps.Count; i++)
        {
            // All boxes are collected before any is written back. A box moving into a cell another
            // mover is leaving cannot then be overwritten before it is read.
            all_box[temps[i].x, temps[i].y] = temps[i];
            // Keeps the largest value returned by Move() across the movers.
            int distance = temps[i].Move();
            if(downY < distance)
            {
                downY = distance;
            }
        }
        // Stored for ScrollBox, which waits this long before scrolling starts.
        maxMoveTime = MoveTime(downY);

        if (fun != null)
        {
            // For example, downY = 3 gives 0.5 + 0.36 = 0.86s.
            Timer.DelayCallBack(0.5f + 0.12f * downY, delegate (object[] arg)
            {
                fun();
                return;
            });
        }
    }

    /// <summary>
    /// 获取最大的移动时间
    /// </summary>
    /// <returns></returns>
    public float MoveTime(int downY)
    {
        // Uses the singleton's row count, which is this instance's maph.
        int mapY = GetInstance().maph;
        float time = 0.5f * mapY;
        // Clamps 0.5 × rows to [0.3, 0.8]. Any map with 2 or more rows gets 0.8, so the base after
        // +0.1 is 0.9.
        time = time <= 0.3f ? 0.3f : time;
        time = time >= 0.8f ? 0.8f : time;
        time += 0.1f;
        // Long moves grow with distance. With maph = 9 and downY = 12: 0.9 + 0.72 - 0.3 = 1.32,
        // and ×1.01 gives 1.3332.
        if (downY >= mapY)
        {
            time += downY * 0.06f - 0.3f;
        }
        else
        {
            time += 0.2f;
        }
        // Shorter moves add a flat 0.2. With maph = 9 and downY = 3: 1.1 × 1.01 = 1.111.
        time *= 1.01f;
        return time;
    }
    #endregion

    #region 创建显示一般效果

    /// <summary>
    /// 更改cube脸
    /// </summary>
    /// <param name="faceid">脸的id</param>
    /// <param name="box">box数据</param>
    public void Change(int faceid, Game.BoxData box)
    {
        // Cells with no active box are ignored.
        if (all_box[box.X, box.Y] == null)
        {
            return;
        }
        all_box[box.X, box.Y].Change(faceid);
    }

    /// <summary>
    /// 更改表情
    /// </summary>
    /// <param name="faceid">脸的id</param>
    /// <param name="boxs">box数据集</param>
    public void Change(int faceid, List<Game.BoxData> boxs)
    {
        // Applies the same face to each cell; empty cells are skipped by the single version.
        for (int i = 0, max = boxs.Count; i < max; i++)
        {
            this.Change(faceid, boxs[i]);
        }
    }
    #endregion

    #region 创建消除方法
    /// <summary>
    /// 创建单块的消除方法
    /// </summary>
    /// <param name="box">box位置数据</param>
    /// <param name="layer">消除层次</param>
    public void RemoveBox(Game.BoxData box, Box.Layer layer = Box.Layer.active, Game.BoxData fb = null)
    {
        // Die(fb) runs before DestroyItem, so the death animation starts while the slot still
        // points at the box.
        if (layer == Box.Layer.active && all_box[box.X, box.Y] != null)
        {
            all_box[box.X, box.Y].Die(fb);
            lay_square.DestroyItem(all_box[box.X, box.Y]);
            all_box[box.X, box.Y] = null;
        }

        // Only the active and front layers are handled. Layer.back does nothing here.
        if (layer == Box.Layer.front && all_front_box[box.X, box.Y] != null)
        {
            all_front_box[box.X, box.Y].Die(fb);
            lay_square.DestroyItem(all_front_box[box.X, box.Y]);
            all_front_box[box.X, box.Y] = null;
        }
    }

    /// <summary>
    /// 方块消除方法
    /// </summary>
    /// <param name="boxs">需要消除的方块的集合，box的数据就是相应的xy坐标</param>
    /// <param name="layer">消除层次</param>
    public void RemoveBox(List<Game.BoxData> boxs, Box.Layer layer = Box.Layer.active, Game.BoxData fb = null)
    {
        for (int i = 0, max = boxs.Count; i < max; i++)
        {
            RemoveBox(boxs[i], layer, fb);
        }
    }
    public void RemoveBoxNoFX(Game.BoxData box, Box.Layer layer = Box.Layer.active)
    {
        // Unlike RemoveBox, this skips Die. It stops animations and destroys the box at once, and
        // it covers the back layer too.
        if (layer == Box.Layer.back)
        {
            if (all_back_box[box.X, box.Y] != null)
            {
                AnimSystem.StopAnim(all_back_box[box.X, box.Y].transform.gameObject);
                lay_square.DestroyItem(all_back_box[box.X, box.Y]);
                all_back_box[box.X, box.Y] = null;
            }
        }

        if (layer == Box.Layer.active)
        {
            if (all_box[box.X, box.Y] != null)
            {
                AnimSystem.StopAnim(all_box[box.X, box.Y].transform.gameObject);
                lay_square.DestroyItem(all_box[box.X, box.Y]);
                all_box[box.X, box.Y] = null;
            }
        }

        if (layer == Box.Layer.front)
        {
            if (all_front_box[box.X, box.Y] != null)
            {
                AnimSystem.StopAnim(all_front_box[box.X, box.Y].transform.gameObject);
                lay_square.DestroyItem(all_front_box[box.X, box.Y]);
                all_front_box[box.X, box.Y] = null;
            }
        }
    }
    /// <summary>
    /// Clears the slot at the box's own recorded x, y, not at a caller-given cell.
    /// </summary>
    public void RemoveBoxNoFX(Box box, Box.Layer layer = Box.Layer.active)
    {
        if (layer == Box.Layer.back)
        {
            if (box != null)
            {
                // The slot is cleared before the object is destroyed.
                all_back_box[box.x, box.y] = null;
                AnimSystem.StopAnim(box.transform.gameObject);
                lay_square.DestroyItem(box);

            }
        }

        if (layer == Box.Layer.active)
        {
            if (box != null)
            {
                all_box[box.x, box.y] = null;
                AnimSystem.StopAnim(box.transform.gameObject);
                lay_square.DestroyItem(box);
            }
        }

        if (layer == Box.Layer.front)
        {
            if (box != null)
            {
                all_front_box[box.x, box.y] = null;
                AnimSystem.StopAnim(box.transform.gameObject);
                lay_square.DestroyItem(box);
            }
        }
    }
    public void RemoveBoxNoFX(List<Game.BoxData> boxs, Box.Layer layer = Box.Layer.active, float time = 0)
    {
        // Removes each listed cell on the same layer.
        for (int i = 0, max = boxs.Count; i < max; i++)
        {
            RemoveBoxNoFX(boxs[i], layer);
        }
    }
    /// <summary>
    /// 方块动画
    /// </summary>
    /// <param name="box">目标方块</param>
    public void Swing(Game.BoxData box)
    {
        int count = 0;
        Box[,] b = all_front_box;

        int row = b.GetLength(0);
        int column = b.GetLength(1);
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < column; j++)
            {
                Box box1 = b[i, j];
                if (box1 == null)
                {
                    continue;
                }
                count++;
            }
        }
        if (all_box[box.X, box.Y] == null)
        {
            return;
        }
        // Only the active-layer box at the cell swings. An empty cell is ignored.
        all_box[box.X, box.Y].Swing();
    }
    /// <summary>
    /// 方块动画
    /// </summary>
    /// <param name="boxs">目标方块组</param>
    public void Swing(List<Game.BoxData> boxs)
    {
        for (int i = 0; i < boxs.Count; i++)
        {
            Swing(boxs[i]);
        }
    }

    #endregion

    #region 创建特殊块的交换

    /// <summary>
    /// Sends each listed active box toward tgbox's target cell, then plays a sound that depends on
    /// the group. boxs must be non-empty, since boxs[0] is read.
    /// </summary>
    public void Merge(List<Game.BoxData> boxs, Game.BoxData tgbox, AcFun fun = null)
    {
        int num = boxs.Count;
        for (int i = 0; i < num; i++)
        {
            Game.BoxData b = boxs[i];

            // Missing boxes are skipped, but they still count toward num and the sound choice.
            Box box = all_box[b.X, b.Y];
            if (box == null)
            {
                continue;
            }
            // The target comes from tgbox.target_x/target_y, not from tgbox's own X, Y.
            box.target_x = tgbox.target_x;
            box.target_y = tgbox.target_y;
            box.Merge();
        }
        // The callback fires 0.15s later, while the sound below plays at once.
        if (fun != null)
        {
            Timer.DelayCallBack(0.15f, delegate (object[] arg)
            {
                fun();
                return;
            });
        }
        // Groups whose first box is not MAGIC type always get "excellent". The counts below only
        // apply to MAGIC groups.
        if (boxs[0].Data.GetInt("type") != (int)Game.BoxState.MAGIC)
        {
            PlayAudio.PlayFX("excellent", 0);
        }
        else if (num == 5)//瞬殺//真.瞬殺
        {
            // Exactly 5 MAGIC boxes.
            PlayAudio.PlayFX("soul", 0);
        }
        else if (num>5 &&num<9)//GREAT
        {
            // 6 to 8 MAGIC boxes.
            PlayAudio.PlayFX("great", 0);
        }
        else if(num>=9)//BIG_RUSH
        {
             // 9 or more MAGIC boxes.
             PlayAudio.PlayFX("amazing", 0);
        }
        else
        {
             // Fewer than 5 MAGIC boxes.
             PlayAudio.PlayFX("SE_022", 0);
        }
    }
    #endregion

    #region 创建显示能量球

    /// <summary>
    /// 批量显示能量球
    /// </summary>
    /// <param name="boxs">显示方块</param>
    /// <param name="layer">显示采纳层级</param>
    /// <param name="colorbox">颜色方块</param>
    public void Show(List<Game.BoxData> boxs, Box.Layer layer, Game.BoxData colorbox = null)
    {
        // Each entry is shown on the given layer.
        for (int i = 0; i < boxs.Count; i++)
        {
            Show(boxs[i], layer);
        }
    }

    /// <summary>
    /// 单个能量球的显示方法
    /// </summary>
    /// <param name="box">单个能量球的数据</param>
    /// <param name="layer">显示层级</param>
    public void Show(Game.BoxData box, Box.Layer layer)
    {
        // Only the active and front layers react, and only when a box exists at the cell.
        if (all_box[box.X, box.Y] != null && layer == Box.Layer.active)
        {
            //所有的显示说明都放在了show上
            all_box[box.X, box.Y].Show(box);
        }
        else if (all_front_box[box.X, box.Y] != null && layer == Box.Layer.front)
        {
            all_front_box[box.X, box.Y].Show(box);
        }
    }
    #endregion

    #region 创建所有特殊方块效果

    /// <summary>
    /// 特效块爆炸
    /// </summary>
    /// <param name="boxs">收到消除的方块组</param>
    /// <param name="startbox">起始方块，用与产生飞行，单点的效果</param>
    /// <param name="fun">爆炸后不创建特效方块的回调</param>
    public void Boom(List<Game.BoxData> boxs, Game.BoxData startbox, AcFun fun = null)
    {
        // isoneFx chooses between one group of positioned effects with direct removal here, and
        // per-box Boom calls further down.
        bool isoneFx = startbox.Data.GetBool("isoneFx");
        string[] specialdieFx = startbox.Data.GetStringArray("specialdieFx");
        string beforFx = startbox.Data.GetString("beforFx");
        int num = 0;
        Box groud_box = all_back_box[startbox.X, startbox.Y];
        // For ID 50005 the effects are placed relative to the origin, not the start cell.
        if (startbox.Data.GetInt("ID") == 50005)
        {
            groud_box = null;
        }
        Vector3 pos = groud_box == null ? Vector3.zero : groud_box.transform.position;
        // The positioned group runs only when variants exist, the first is non-null and isoneFx is
        // set.
        if (specialdieFx.Length > 0 && specialdieFx[0] != null && isoneFx)//如果有多版效果并且是单一效果
        {
            if (beforFx != null)
            {
                GameObject startfx = GameObjectManager.CreateGameObjectByPool(beforFx, null);
                startfx.transform.localScale = Vector3.one;
                startfx.transform.position = pos; GameObjectManager.DestroyGameObjectByPool(startfx, 2f);
            }

            // 效果的数量
            num = specialdieFx.Length;
            // Each variant effect is scaled to one, placed and released after 2s.
            SetBoomFx setBoomFx = delegate (string difx, Vector3 pos2)
            {
                GameObject fxgo = null;
                fxgo = GameObjectManager.CreateGameObjectByPool(difx, null);
                fxgo.transform.localScale = Vector3.one;
                fxgo.transform.position = pos2;
                GameObjectManager.DestroyGameObjectByPool(fxgo, 2f);
            };

            for (int j = 0; j < num; j++)
            {

                Vector3 tempV = Vector3.zero;
                // A single variant spawns once, 0.04 units up, whatever the cell's position.
                if (num == 1)
                {
                    tempV = Vector3.up * 0.04f;
                    setBoomFx(specialdieFx[j], pos + tempV);
                    break;
                }
                // Even variant indexes are spread vertically. 0, 2 and 4 sit below, at and above
                // the start.
                if (j % 2 == 0)
                {
                    if (num > 2)
                    {
                        // With more than 2 variants: j = 0 gives -0.1, j = 2 gives 0.04, j = 4
                        // gives 0.18 on the up axis.
                        tempV = Vector3.up * j * 0.07f - Vector3.up * 0.1f;
                    }
                    else
                    {
                        tempV = Vector3.up * 0.07f;
                    }

                    // Variant 0 needs a row below the start, and variant 4 a row above within
                    // maph. Variant 2 always spawns for a non-negative Y.
                    if (startbox.Y - 1 >= 0 && j == 0)
                    {
                        setBoomFx(specialdieFx[j], pos + tempV);
                    }
                    if (startbox.Y >= 0 && j == 2)
                    {
                        setBoomFx(specialdieFx[j], pos + tempV);
                    }
                    if (startbox.Y + 1 < maph && j == 4)
                    {
                        setBoomFx(specialdieFx[j], pos + tempV);
                    }
                }
                // Odd variant indexes are spread horizontally. 1, 3 and 5 sit left, near and right
                // of the start.
                if (j % 2 != 0)
                {
                    if (num > 2)
                    {
                        // With more than 2 variants: j = 1 gives -0.15, j = 3 gives -0.01, j = 5
                        // gives 0.13 on the right axis.
                        tempV = Vector3.right * j * 0.07f - Vector3.right * 0.22f;
                    }
                    else
                    {
                        tempV = Vector3.zero;
                    }

                    // Variant 1 needs a column to the left, and variant 5 a column to the right
                    // within mapw. Indexes above 5 spawn nothing.
                    if (startbox.X - 1 >= 0 && j == 1)
                    {
                        setBoomFx(specialdieFx[j], pos + tempV);
                    }
                    if (startbox.X >= 0 && j == 3)
                    {
                        setBoomFx(specialdieFx[j], pos + tempV);
                    }
                    if (startbox.X + 1 < mapw && j == 5)
                    {
                        setBoomFx(specialdieFx[j], pos + tempV);
                    }
                }
            }

            // In this branch the hit boxes are removed at once through Die on the active layer.
            RemoveBox(boxs);
        }

        num = boxs.Count;

        // Without isoneFx, each hit box runs its own Boom with the start box, and nothing is
        // removed here.
        if (!isoneFx)
        {
            for (int i = 0; i < num; i++)
            {
                Game.BoxData b = boxs[i];
                Box box = all_box[b.X, b.Y];
                if (box == null)
                {
                    continue;
                }
                box.Boom(startbox);
            }
        }




        if (fun != null)
        {
            // The callback fires 0.15s later, whichever branch ran.
            Timer.DelayCallBack(0.15f, delegate (object[] arg)
            {
                fun();
                return;
            });
        }
    }

    /// <summary>
    /// 魔法盒子爆炸
    /// </summary>
    /// <param name="boxs">爆炸的方块组，boxdata用于获取坐标</param>
    /// <param name="callback">创建完成回调</param>
    /// <param name="colorbox">创建的方块的颜色数据类型在boxdata中</param>
    /// <param name="layer">消除层次</param>
    public void MagicBox(List<Game.BoxData> boxs, AcFun callback, Game.BoxData colorbox = null, Box.Layer layer = Box.Layer.active)
    {
        // Replaces the listed cells in place. Old boxes go without effects, and new ones appear on
        // their cells with showFx.
        RemoveBoxNoFX(boxs, layer);
        CreateBox(boxs, true);
        if (callback != null)
        {
            callback.Invoke();
        }
    }

    /// <summary>
    /// 设置当前释放技能的龙
    /// </summary>
    /// <param name="id">龙的id</param>
    public void WitchDragonDoSkill(int id = 0)
    {
        // Read by the next DropStart(list) call, which then resets it to 0.
        dragon = id;
    }
    #endregion

    #region 创建加步数效果
    /// <summary>
    /// 星星掉落效果
    /// </summary>
    /// <param name="boxs"></param>
    /// <param name="fb"></param>
    /// <param name="callback"></param>
    /// <param name="time"></param>
    public void DropStar(List<Game.BoxData> boxs, Game.BoxData fb, AcFun callback, float time = 0)
    {
        // Effects start at fb's back box, or at the origin if there is none.
        Box virbox = all_back_box[fb.X, fb.Y];
        Vector3 pos = virbox == null ? Vector3.zero : virbox.transform.position;

        bool skillone = false;
        // Item 301 in use shortens the wait before the flights to a flat 0.1s.
        skillone = GameStatus.use_item == 301 ? true : false;
        string soundname = fb.Data.GetString("beforsoundFx");
        string start = fb.Data.GetString("beforFx");
        if (soundname != null)
        {
            PlayAudio.PlayFX(soundname);
        }
        if (start != null)
        {
            GameObject startfx = GameObjectManager.CreateGameObjectByPool(start, null);
            // The before-effect lives 0.08s per target plus 1.5s, so it outlasts the staggered
            // wait below.
            GameObjectManager.DestroyGameObjectByPool(startfx, boxs.Count * 0.08f + 1.5f);
            startfx.transform.localScale = Vector3.one;
            startfx.transform.position = pos + Vector3.up * 0.03f;

        }
        
        // For example, 10 targets wait 0.8s, or 0.1s with item 301.
        float wait_time = skillone ? 0.1f : boxs.Count * 0.08f;
        // Source IDs of 50000 or more also wait DragonManager.m_skillFXDelay.
        if(fb.Data.GetInt("ID") >= 50000)
        {
            wait_time += DragonManager.m_skillFXDelay;
        }
        // DropStart does the flights, then the die effect and the callback.
        Timer.DelayCallBack(wait_time, delegate (object[] args)
        {
            DropStart(boxs, fb, callback, time);
            return;
        });
    }


    public void DropStart(List<Game.BoxData> boxs, Game.BoxData fb, AcFun callback, float time = 0)
    {
        // The passed time is replaced by 0.8. It serves as the flight time when flyFxflytime is 0,
        // and as extra delay in one case below.
        time = 0.8f;
        int num = boxs.Count;
        float t = 0f;
        float end_t = 0f;
        string flyFx = fb.Data.GetString("flyFx");
        float st = fb.Data.GetFloat("flyFxflytime");
        float bz = fb.Data.GetFloat("flyBezier");
        Vector3 tv = Vector3.zero;
        Vector3 tgpos = Vector3.zero;
        // Source IDs of 50000 or more start the dragon effect and fly from the skill button.
        // Others fly from the step counter label.
        if(fb.Data.GetInt("ID") >= 50000)
        {
            DragonManager.PlayDragonFX();
             // GetUIpos returns a fixed non-zero default for unregistered names. tgpos is zero
             // only if the name was registered as zero.
             tgpos = GetUIpos("btn_useSkill");
        }
        else
        {
            tgpos = GetUIpos("txt_step_num");
            tv = Vector3.zero;
        }
        
        // Each flight ends at the target's back box, or at the origin if there is none.
        for (int i = 0; i < num; i++)
        {
            tv = Vector3.zero;
            // With dragon 10004, every flight ends at the step counter instead.
            if (dragon == 10004)
            {
                tv =  GetUIpos("txt_step_num");
            }
            else
            {
                Game.BoxData virbox = boxs[i];
                Box box = all_back_box[virbox.X, virbox.Y];
                if (box == null)
                {
                    tv = Vector3.zero;
                }
                else
                {
                    tv = box.transform.position;
                }

            }

            // All flights use the same duration and start with no delay (t = 0), so end_t is
            // simply dt. It stays 0 when the list is empty.
            float dt = st == 0 ? time : st;//飞行的时间
            end_t = Mathf.Max(dt, end_t);//总的创建的时间等于总的飞行时间啊
            if (flyFx != null)
            {
                GameObject flygo = GameObjectManager.CreateGameObjectByPool(flyFx, null);
                flygo.transform.localScale = Vector3.one;
                GameObjectManager.DestroyGameObjectByPool(flygo, dt + 0.1f);

                // Flights go from the UI anchor to the cell along a Bezier with control weight bz.
                // Each plays "SE_027" when it finishes.
                AnimSystem.BezierMove(flygo.gameObject, tgpos, tv, dt,
                   new float[] { bz, 0 }, t, InterpType.Default, false, PathType.Bezier2, delegate (object[] args)
                   {
                       PlayAudio.PlayFX("SE_027", 0f);
                       return;
                   }, null);
            }
        }
        // The dragon id lasts for one batch only.
        dragon = 0;
        float delay_creat = 0f;
        // With a non-zero anchor, the die effect and callback fire as the flights land. Otherwise
        // they wait another 0.8s.
        if(tgpos != Vector3.zero)
        {
            delay_creat = end_t;
        }
        else
        {
            delay_creat = end_t + time;
            
        }
        Timer.DelayCallBack(delay_creat, delegate (object[] args)
        {
            CreateEff(fb, "dieFx");
            if (callback != null)
            {
                callback();
            }
            return;
        });
    }
    /// <summary>
    /// 单个导出星星
    /// </summary>
    /// <param name="box"></param>
    /// <param name="callback"></param>
    public void DropStart(Game.BoxData box, AcFun callback)
    {

        // Plays one of three "SE_Star" variants on each call.
        PlayAudio.PlayFXRandom("SE_Star", 3, 0f);
        // Marks the game as no longer in play before the star flies.
        GameStatus.isGameing = false;
        Box virbox = all_back_box[box.X, box.Y];
        Vector3 _tatgetpos = virbox == null ? Vector3.zero : virbox.transform.position;

        GameObject box_fx = GameObjectManager.CreateGameObjectByPool("Effect_jiesuanbushu", null);
        box_fx.transform.localScale = Vector3.one;


        // Flight time is 0.3 minus the running total, floored at 0.23. Successive calls take 0.3,
        // 0.25, then 0.23 until GameEnd resets the total.
        float tt = 0.3f - showtime;
        if (tt <= 0.15f + 0.08f)
        {
            tt = 0.15f + 0.08f;
        }
        // Each call shortens the next call's flight.
        showtime += 0.05f;

        Vector3 tgpos = GetUIpos("txt_step_num");
        // The effect flies from the step counter label to the cell's back box, or the origin.
        AnimSystem.BezierMove(box_fx.gameObject, tgpos, _tatgetpos, tt,
       new float[] { 0.8f, 0 }, 0, InterpType.Default, false, PathType.Bezier2, null, null);

        GameObjectManager.DestroyGameObjectByPool(box_fx, tt + 0.1f);
        // Only with a callback does the cell's box get replaced. With null, just the effect plays.
        if (callback != null)
        {
            Timer.DelayCallBack(tt, delegate (object[] args)//动画结束创建新的box
            {
                // After the flight the active box is dropped without effects and recreated on its
                // cell, before callback runs.
                RemoveBoxNoFX(box);
                CreateBox(box, true);
                callback();
                return;
            });
        }
    }

    public void GameEnd()
    {
        // Resets the per-star timing so the next game starts again at 0.3s flights.
        showtime = 0;
    }
    #endregion
    #region 双个及以上魔方块的处理 
    /// <summary>
    /// 双个及以上魔法块的处理
    /// </summary>
    /// <param name="boxs">方块组</param>
    /// <param name="tgbox">目标方块</param>
    /// <param name="fun">回调方法</param>
    public void TowOrMoreMagicBox(List<Game.BoxData> boxs, Game.BoxData tgbox, AcFun fun = null)
    {
        // Merges the boxes first. The blast runs in Merge's 0.15s callback, and fun runs 1.5s
        // after that, about 1.65s after this call.
        Merge(boxs, tgbox, delegate ()
        {
            PlayAudio.PlayFX("SE_021", 0f);
            string diefx = "Effect_baozha9x10";
            GameObject fxgo = GameObjectManager.CreateGameObjectByPool(diefx, null);
            Box virbox = all_back_box[tgbox.X, tgbox.Y];
            Vector3 _tatgetpos = virbox == null ? Vector3.zero : virbox.transform.position;
            fxgo.transform.localScale = Vector3.one;
            fxgo.transform.position = _tatgetpos + Vector3.up * 0.03f;
            GameObjectManager.DestroyGameObjectByPool(fxgo, 2f);
            // fun may be null, in which case the chain ends after the blast effect.
            Timer.DelayCallBack(1.5f, delegate (object[] arg)
            {
                if (fun != null) fun();
                return;
            });
        });
    }
    #endregion

    #region 创建一个表现特效
    /// <summary>
    /// 创建一个表现
    /// </summary>
    /// <param name="fb">基础火箭</param>
    /// <param name="showfx">基础表现名</param>
    private void CreateEff(Game.BoxData fb, string showfx)
    {
        
        // showfx names a field in fb's data. A null value means no effect is configured, and
        // nothing happens.
        string fb_fx = fb.Data.GetString(showfx);
        if (fb_fx != null)
        {
            Box virbox = all_back_box[fb.X, fb.Y];

            Vector3 _tatgetpos = virbox == null ? Vector3.zero : virbox.transform.position;
            GameObject fxgo = GameObjectManager.CreateGameObjectByPool(fb_fx, null);
            // The effect sits 0.03 units above fb's back box (or the origin) and is released after
            // 1s.
            GameObjectManager.DestroyGameObjectByPool(fxgo, 1f);
            fxgo.transform.localScale = Vector3.one;
            fxgo.transform.position = _tatgetpos + Vector3.up * 0.03f;

        }
    }
    #endregion
    #region 创建获取目标点（棋子坐标）
    /// <summary>
    /// UI目标点的存储
    /// </summary>
    private Dictionary<int, Vector3> cubspos;
    /// <summary>
    /// 存储UI的坐标
    /// </summary>
    private Dictionary<string, Vector3> uipos;

    /// <summary>
    /// 设置每个Cube的目标坐标
    /// </summary>
    /// <param name="pos"></param>
    public void SetCubsPos(Dictionary<int, Vector3> pos)
    {
        cubspos = new Dictionary<int, Vector3>();

        // Stores the caller's dictionary itself, so later changes the caller makes to it show up
        // in GetCubsPos.
        cubspos = pos;

    }

    /// <summary>
    /// 搜索指定的目标坐标
    /// </summary>
    /// <param name="id"></param>
    public Vector3 GetCubsPos(int id)
    {
        Vector3 postar;
        // Endless levels send every id to the "img_tg_limited" UI anchor.
        if (lvinfo.IsEndlessLevel())
        {
            postar = GetUIpos("img_tg_limited");
        }
        else
        {
            // Before SetCubsPos has run, a fixed fallback position is returned.
            if (cubspos == null)
            {
                return new Vector3(-0.02266958f, 0.8510017f, 0.2045833f);
            }
            // An id missing from the dictionary leaves postar as Vector3.zero.
            cubspos.TryGetValue(id, out postar);

        }

        return postar;
    }

    /// <summary>
    /// 存储UI坐标
    /// </summary>
    /// <param name="ui">UI名称</param>
    /// <param name="pos">该UI的坐标</param>
    public void SetUIPos(string ui, Vector3 pos)
    {
        // Created on first use, so SetUIPos must run before GetUIpos reads the dictionary.
        if (uipos == null)
        {
            uipos = new Dictionary<string, Vector3>();
        }
        // Adds or overwrites, so the newest position for a name wins.
        if (!uipos.ContainsKey(ui))
        {
            uipos.Add(ui, pos);
        }
        else
        {
            uipos[ui] = pos;
        }


    }
    /// <summary>
    /// 寻找UI坐标
    /// </summary>
    /// <param name="ui">UI名称</param>
    public Vector3 GetUIpos(string ui = "-1")
    {
        // Fixed fallback returned for names not yet registered.
        Vector3 pos = new Vector3(-0.02266958f, 0.7818181f, 0.2045833f);
        // uipos must already exist, through an earlier SetUIPos call.
        if (uipos.ContainsKey(ui))
        {
            pos = uipos[ui];
        }
        return pos;
    }

    #endregion

    #region 新奇葩 技能释放
    /// <summary>
    /// 技能高亮
    /// </summary>
    public void DragonSkill()
    {
        // Lifts the three layers' boxes at each highlighted cell to raised draw orders.
        // DragonSkillUseEnd puts every cell back.
        List<Game.BoxData> skillhlight = Game.GetInstence().GetSkillHighLight();
        for (int i = 0, count = skillhlight.Count; i < count; i++)
        {
            Box _box = null;
            _box = all_back_box[skillhlight[i].X, skillhlight[i].Y];
            if (_box != null)
            {
                // Raised values 7, 9 and 16 are cast to Box.Layer for the back, active and front
                // boxes.
                _box.Order = (Box.Layer)7;
            }

            _box = all_box[skillhlight[i].X, skillhlight[i].Y];
            if (_box != null)
            {
                _box.Order = (Box.Layer)9;
            }

            _box = all_front_box[skillhlight[i].X, skillhlight[i].Y];
            if (_box != null)
            {
                _box.Order = (Box.Layer)16;
            }
        }
    }

    /// <summary>
    /// 技能释放结束。恢复层级状态
    /// </summary>
    public void DragonSkillUseEnd()
    {
        // Restores the normal layer value on every visible cell (rows 0..maph-1), not just the
        // highlighted ones.
        for (int j = 0; j < maph; j++)
        {
            for (int i = 0; i < mapw; i++)
            {
                Box _box = null;
                _box = all_back_box[i, j];
                if (_box != null)
                {
                    _box.Order = Box.Layer.back;
                }

                _box = all_box[i, j];
                if (_box != null)
                {
                    _box.Order = Box.Layer.active;
                }

                _box = all_front_box[i, j];
                if (_box != null)
                {
                    _box.Order = Box.Layer.front;
                }
            }
        }

    }
    #endregion

    #region 添加无尽模式的创建
    /// <summary>
    /// Next endless level's data per layer, [column, row] with row 0 at the bottom. GetLvInfo fills
    /// them and ScrollNow reads them.
    /// </summary>
    Game.BoxData[,] new_back_data;
    Game.BoxData[,] new_box_data;
    Game.BoxData[,] new_front_data;
    /// <summary>
    /// Size of the next level's grid, from its column and row counts.
    /// </summary>
    int new_w, new_h;
    /// <summary>
    /// Current endless level id. ScrollBox adds one before each load, and CreatMap resets it.
    /// </summary>
    int endless_lv = 5001;
    /// <summary>
    /// Seconds for one row of scroll animation, and the delay before the top row is removed.
    /// </summary>
    float scroll_time = 0.5f;

    /// <summary>
    /// True from ScrollBox until the last ScrollNow round calls StartGameEndless.
    /// </summary>
    public bool isScrolling;
    /// <summary>
    /// Set by each ResetMove from MoveTime, so scrolling waits for the last move to settle. Starts
    /// at 2s.
    /// </summary>
    private float maxMoveTime = 2f;
    /// <summary>
    /// 读表并生成无尽数据
    /// </summary>
    /// <param name="sd"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public void CreateDataBox(SingleData sd, int x, int y)
    {
        // Data-only twin of the view builders. It fills the new_* arrays with BoxData records.
        int[] back = sd.GetIntArray("background");
        int[] active = sd.GetIntArray("covers");
        int[] foreground = sd.GetIntArray("upground");
        bool isnilbox = sd.GetInt("type") == (int)BoxType.Null;

        bool hasback = false;
        bool haveactive = false;

        bool hasfront = false;
        // Layers count as present when the first element of their id array is non-zero.
        if (!back[0].Equals(0))
        {
            hasback = true;
        }
        if (!active[0].Equals(0))
        {
            haveactive = true;
        }
        if (!foreground[0].Equals(0))
        {
            hasfront = true;
        }
        string prefab = string.Empty;
        string parentname = string.Empty;
        // Nil-type cells leave all three data layers null.
        if (isnilbox)
        {
            new_back_data[x, y] = null;
            new_box_data[x, y] = null;
            new_front_data[x, y] = null;
            return;
        }
        // Each present layer gets its own BoxData record pointing at the same legend row.
        if (hasback)
        {
            Game.BoxData b = new Game.BoxData();
            b.X = x;
            b.Y = y;
            b.Data = sd;
            new_back_data[x, y] = b;
        }
        if (haveactive)
        {
            Game.BoxData b = new Game.BoxData();
            b.X = x;
            b.Y = y;
            b.Data = sd;
            new_box_data[x, y] = b;
        }
        if (hasfront)
        {
            Game.BoxData b = new Game.BoxData();
            b.X = x;
            b.Y = y;
            b.Data = sd;
            new_front_data[x, y] = b;
        }
    }

    /// <summary>
    /// 获取关卡数据
    /// </summary>
    /// <param name="lv"></param>
    public void GetLvInfo(int lv)
    {
        // lvinfo itself is replaced, so every later read of lvinfo sees the new endless level.
        endless_lv = lv;
        lvinfo = LevelInfo.GetLevelDataFromID(endless_lv);
        new_w = lvinfo.m_colums;
        new_h = lvinfo.m_rows;
        // Fresh arrays on each call, so data from the previous level does not carry over.
        new_back_data = new Game.BoxData[new_w, new_h];
        new_box_data = new Game.BoxData[new_w, new_h];
        new_front_data = new Game.BoxData[new_w, new_h];
        int[,] LvMap = lvinfo.MapInfoArray();
        for (int i = 0; i < new_h; i++)
        {
            for (int j = 0; j < new_w; j++)
            {
                // Same flip as CreatMap: the last map row becomes data row 0.
                int index = LvMap[new_h - i - 1, j];
                SingleData map_data = PlayerModel.GetInstence().GetLegenData()
                    .GetLineFromKey(index.ToString());
                if (map_data == null)
                {
                    new_back_data[j, i] = null;
                    new_box_data[j, i] = null;
                    new_front_data[j, i] = null;
                    continue;
                }
                CreateDataBox(map_data, j, i);
            }
        }
    }

    /// <summary>
    /// 取最下面一个装饰box
    /// </summary>
    /// <returns></returns>
    private Box GetBottomBox()
    {
        // Scans row 0 left to right for the first active box, whose Height sets the entry offset.
        // Null if row 0 has no active box.
        Box _bottom = null;
        for (int i = 0; i < mapw; i++)
        {
            _bottom = all_box[i, 0];
            if (_bottom != null)
            {
                break;
            }
        }
        return _bottom;
    }

    /// <summary>
    /// 动态创建footer box
    /// </summary>
    /// <param name="box">方块数据</param>
    /// <param name="x">x坐标</param>
    /// <param name="bl">层次</param>
    /// <param name="havebg">是否有背景</param>
    /// <returns></returns>
    private Box CreateScrollBox(Game.BoxData box, int x, Box.Layer bl, bool havebg = false)
    {
        // Builds a BoxData for the entry row (Y = maph) from the source data, or from a
        // placeholder id when the source is null.
        Game.BoxData g_box = null;
        if (box != null && bl == Box.Layer.back)
        {
            g_box = new Game.BoxData();
            g_box.X = x;
            g_box.Y = maph;
            g_box.Data = box.Data;
        }
        else if (box == null && bl == Box.Layer.back)
        {
            g_box = new Game.BoxData();
            g_box.X = x;
            g_box.Y = maph;
            // An empty back cell gets legend id 30007 when that column's active or front data
            // exists, and 30005 otherwise.
            if (havebg)
            {
                g_box.SetData(30007);
            }
            else
            {
                g_box.SetData(30005);
            }

        }
        if (box != null && bl == Box.Layer.active)
        {
            g_box = new Game.BoxData();
            g_box.X = x;
            g_box.Y = maph;
            g_box.Data = box.Data;
        }
        else if (box == null && bl == Box.Layer.active)
        {
            g_box = new Game.BoxData();
            g_box.X = x;
            g_box.Y = maph;
            // Empty active and front cells use legend id 30005.
            g_box.SetData(30005);
        }

        if (box != null && bl == Box.Layer.front)
        {
            g_box = new Game.BoxData();
            g_box.X = x;
            g_box.Y = maph;
            g_box.Data = box.Data;
        }
        else if (box == null && bl == Box.Layer.front)
        {
            g_box = new Game.BoxData();
            g_box.X = x;
            g_box.Y = maph;
            g_box.SetData(30005);
        }

        // With maph = 9 and Height 120, the offset is -1200. Row 9 then sits at 1080 - 480 - 1200
        // = -600, one cell below row 0 at -480.
        return CreateBox(g_box, -GetBottomBox().Height * (maph + 1), bl);
    }

    public void ScrollBox()
    {
        // Set before the next level loads, so others can tell a scroll is under way.
        isScrolling = true;
        // For example, after CreatMap reset the counter to 5001, the first ScrollBox loads 5002.
        endless_lv++;
        GetLvInfo(endless_lv);
        
        // Waits the last move's settle time before the first row enters.
        TimerEvent time0 = Timer.DelayCallBack(maxMoveTime,delegate(object[] args)
        {
            ScrollNow(new_back_data, new_box_data, new_front_data, new_w, new_h);
            return;
        });
        // The endless UI effect starts at once, not after the delay.
        UIManager.GetUI<GameUIWindow>().PlayEndLessFX();
    }

    /// <summary>
    /// 立即滚动到数据位置
    /// </summary>
    public void ScrollNow(Game.BoxData[,] _all_back_data, Game.BoxData[,] _all_box_data, Game.BoxData[,] _all_front_data, int w, int h, int count = 1)
    {

        // Takes source row h - count. With h = 9, round 1 reads data row 8 and round 9 reads row
        // 0. The new level enters from its top row down.
        for (int i = 0; i < mapw; i++)
        {
            bool haveBg = false;
            // A back placeholder drawn under existing active or front data uses id 30007 instead
            // of 30005.
            if (_all_box_data[i, h - count] != null || _all_front_data[i, h - count] != null)
            {
                haveBg = true;
            }

            // Columns run to mapw, so the new data must be at least mapw wide.
            CreateScrollBox(_all_back_data[i, h - count], i, Box.Layer.back, haveBg);

            CreateScrollBox(_all_box_data[i, h - count], i, Box.Layer.active);

            CreateScrollBox(_all_front_data[i, h - count], i, Box.Layer.front);
        }

        // Once the animation ends and the top row is removed, ResetScroll reindexes the arrays,
        // then the next round starts or play resumes.
        ScrollMove(delegate ()
        {
            ResetScroll();
            count++;
            // count goes up after each round. For h = 9, rounds run with count 1 through 9 and
            // stop when count reaches 10.
            if (h >= count)
            {
                ScrollNow(_all_back_data, _all_box_data, _all_front_data, w, h, count);
            }
            else
            {
                Debug.Log("=====Scroll OK>");
                isScrolling = false;
                Game.GetInstence().StartGameEndless();
            }
        });
    }

    /// <summary>
    /// 移动动画
    /// </summary>
    /// <param name="acf"></param>
    private void ScrollMove(acfun acf = null)
    {
        // Moves the top row up one cell. Its active and front boxes fade to zero alpha; back boxes
        // only move.
        for (int i = 0; i < mapw; i++)
        {
            Box tempback = all_back_box[i, maph - 1];
            Box tempbox = all_box[i, maph - 1];
            Box tempfront = all_front_box[i, maph - 1];
            if (tempback != null)
            {
                AnimSystem.Move(tempback.transform.gameObject, tempback.transform.localPosition, GetPosByXY(i, maph - 1, tempback.Width, tempback.Height, 0) + tempback.Height * Vector3.up, 0, scroll_time);
            }
            if (tempbox != null)
            {
                // Fades alpha from 1 to 0 over scroll_time.
                AnimSystem.AlphaTo(tempbox.transform.gameObject, 1, 0, scroll_time, 0, InterpType.Default, false, RepeatType.Once, -1);
                AnimSystem.Move(tempbox.transform.gameObject, tempbox.transform.localPosition, GetPosByXY(i, maph - 1, tempbox.Width, tempbox.Height, 0) + tempbox.Height * Vector3.up, 0, scroll_time);
            }
            if (tempfront != null)
            {
                AnimSystem.AlphaTo(tempfront.transform.gameObject, 1, 0, scroll_time, 0, InterpType.Default, false, RepeatType.Once, -1);
                AnimSystem.Move(tempfront.transform.gameObject, tempfront.transform.localPosition, GetPosByXY(i, maph - 1, tempfront.Width, tempfront.Height, 0) + tempfront.Height * Vector3.up, 0, scroll_time);
            }


        }
        // Shifts every row below the top up one cell and records y + 1 as the slot ResetScroll
        // will use.
        for (int i = 0; i < mapw; i++)
        {
            for (int j = 0; j < maph - 1; j++)
            {
                Box tempback = all_back_box[i, j];
                Box tempbox = all_box[i, j];
                Box tempfront = all_front_box[i, j];
                if (tempback != null)
                {
                    // scroll_to_y comes from the box's stored y, which should equal j for the slot
                    // it is in.
                    tempback.scroll_to_y = tempback.y + 1;
                    AnimSystem.Move(tempback.transform.gameObject, tempback.transform.localPosition, GetPosByXY(i, j, tempback.Width, tempback.Height, 0) + tempback.Height * Vector3.up, 0, scroll_time);
                }
                if (tempbox != null)
                {
                    tempbox.scroll_to_y = tempbox.y + 1;
                    AnimSystem.Move(tempbox.transform.gameObject, tempbox.transform.localPosition, GetPosByXY(i, j, tempbox.Width, tempbox.Height, 0) + tempbox.Height * Vector3.up, 0, scroll_time);
                }
                if (tempfront != null)
                {
                    tempfront.scroll_to_y = tempfront.y + 1;
                    AnimSystem.Move(tempfront.transform.gameObject, tempfront.transform.localPosition, GetPosByXY(i, j, tempfront.Width, tempfront.Height, 0) + tempfront.Height * Vector3.up, 0, scroll_time);
                }
            }
        }
        // Moves the entry row (index maph, below the grid) into row 0.
        for (int i = 0; i < mapw; i++)
        {
            Box tempback = all_back_box[i, maph];
            Box tempbox = all_box[i, maph];
            Box tempfront = all_front_box[i, maph];
            if (tempback != null)
            {
                // The entry row's boxes are assigned to row 0.
                tempback.scroll_to_y = 0;
                AnimSystem.Move(tempback.transform.gameObject, tempback.transform.localPosition, GetPosByXY(i, tempback.scroll_to_y, tempback.Width, tempback.Height, 0), 0, scroll_time);                
            }
            if (tempbox != null)
            {                
                tempbox.scroll_to_y = 0;
                AnimSystem.Move(tempbox.transform.gameObject, tempbox.transform.localPosition, GetPosByXY(i, tempbox.scroll_to_y, tempbox.Width, tempbox.Height, 0), 0, scroll_time);
                // Entry active and front boxes grow from zero scale to full over 0.5s.
                AnimSystem.Scale(tempbox.transform.gameObject, Vector3.zero, Vector3.one, 0.5f);
            }
            if (tempfront != null)
            {                
                tempfront.scroll_to_y = 0;
                AnimSystem.Move(tempfront.transform.gameObject, tempfront.transform.localPosition, GetPosByXY(i, tempfront.scroll_to_y, tempfront.Width, tempfront.Height, 0), 0, scroll_time);
                AnimSystem.Scale(tempfront.transform.gameObject, Vector3.zero, Vector3.one, 0.5f);
            }
        }

        //等移动结束后再销毁最上一行的box
        Debug.Log("====>scroll_time :" + scroll_time);
        // The top row is removed only after the animation time, so it finishes fading before it
        // goes.
        Timer.DelayCallBack(scroll_time, delegate(object[] args)
        {
            for (int i = 0; i < mapw; i++)
            {
                Box tempback = all_back_box[i, maph - 1];
                Box tempbox = all_box[i, maph - 1];
                Box tempfront = all_front_box[i, maph - 1];

                // Each call clears the slot at the box's own x, y (row maph - 1), then destroys
                // the box. Null boxes are skipped.
                RemoveBoxNoFX(tempback, Box.Layer.back);

                RemoveBoxNoFX(tempbox, Box.Layer.active);
                RemoveBoxNoFX(tempfront, Box.Layer.front);
            }
            if (acf != null)
            {
                acf();
            }
            return;
        });
    }

    /// <summary>
    /// 一轮滚动结束后初始化，重置box属性，重生命box的box指针
    /// </summary>
    private void ResetScroll()
    {
        // Collects rows 0..maph-2 and the entry row. The top row was removed beforehand.
        List<Box> temp1 = new List<Box>();
        List<Box> temp2 = new List<Box>();
        List<Box> temp3 = new List<Box>();
        for (int i = 0; i < mapw; i++)
        {
            for (int j = 0; j < maph - 1; j++)
            {
                temp1.Add(all_back_box[i, j]);
                temp2.Add(all_box[i, j]);
                temp3.Add(all_front_box[i, j]);
            }
        }
        for (int i = 0; i < mapw; i++)
        {
            temp1.Add(all_back_box[i, maph]);
            temp2.Add(all_box[i, maph]);
            temp3.Add(all_front_box[i, maph]);
        }

        // All slots up to the entry row are cleared first, so each box can be written to its new
        // row without overwriting another not yet moved.
        for (int i = 0; i < mapw; i++)
        {
            for (int j = 0; j <= maph; j++)
            {
                all_back_box[i, j] = null;
                all_box[i, j] = null;
                all_front_box[i, j] = null;
            }
        }
        // Each gathered box goes to (x, scroll_to_y). Row 3 goes to row 4, and the entry row goes
        // to row 0.
        int max = temp1.Count;
        for (int i = 0; i < max; i++)
        {
            if (temp1[i] == null)
            {
                continue;
            }
            // Updates y too, so later lookups by the box's own coordinates match its slot.
            temp1[i].y = temp1[i].scroll_to_y;
            all_back_box[temp1[i].x, temp1[i].scroll_to_y] = temp1[i];
        }
        max = temp2.Count;
        for (int i = 0; i < max; i++)
        {
            if (temp2[i] == null)
            {
                continue;
            }
            temp2[i].y = temp2[i].scroll_to_y;
            all_box[temp2[i].x, temp2[i].scroll_to_y] = temp2[i];
        }
        max = temp3.Count;
        for (int i = 0; i < max; i++)
        {
            if (temp3[i] == null)
            {
                continue;
            }
            temp3[i].y = temp3[i].scroll_to_y;
            all_front_box[temp3[i].x, temp3[i].scroll_to_y] = temp3[i];
        }
    }

    /// <summary>
    /// 更改气球上数字
    /// </summary>
    /// <param name="num"></param>
    public void ChangeEggNum(int x, int y,int num)
    {
        // Sets the number on the active box at the cell. An empty cell is ignored.
        Box _egg = all_box[x, y];

        if (_egg != null)
        {
            _egg.SetNum(num);
        }
    }
    #endregion 
}
