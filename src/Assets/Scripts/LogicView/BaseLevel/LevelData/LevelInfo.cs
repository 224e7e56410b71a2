/*
 * Parses a level's text asset of key:value lines into a LevelInfo, and converts the underscore-
 * and pipe-separated fields inside it to and from lists, grids and drop tables.
 * GetLevelDataFromTxt reads every line into fields and pairs the split ID and count lines after
 * the loop. It then groups endless drops by time and, outside play mode, realigns colour targets.
 * Grid strings are kept raw and only expanded to int arrays on request through the MapInfoArray
 * wrappers, which can pad to 9x9 or 11x11. Static counters read the AllMapInfo asset for the
 * number of normal, endless and hallowmas maps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelInfo
{
    #region Txt_Key

    /// <summary>
    /// Level ID bands used by IsEndlessLevel and IsHallowmasLevel. Both comparisons are strict, so
    /// 5001..6999 count as endless, and 5000 and 7000 themselves belong to neither band.
    /// </summary>
    public const int c_minEndlessLevelID = 5000;
    public const int c_minHallowmasLevelID = 7000;
    /// <summary> 关卡ID </summary>
    public const string c_levelID = "levelID";
    /// <summary> 地图行数 </summary>
    public const string c_rows = "rows";
    /// <summary> 地图列数 </summary>
    public const string c_colums = "colums";
    /// <summary> 游戏限制 </summary>
    public const string c_limit = "limit";
    /// <summary> 限制条件 </summary>
    public const string c_limitValue = "limitValue";
    /// <summary> 需要消除的方块种类 </summary>
    public const string c_colorLimitNum = "colorLimitNum";
    /// <summary> 方块种类列表 </summary>
    public const string c_colorLimitList = "colorLimitList";
    /// <summary> 达成的星级条件 </summary>
    public const string c_star = "star";
    /// <summary> 分数星级 </summary>
    public const string c_score = "score";
    /// <summary> 通过指定数量的星 </summary>
    public const string c_starNum = "starNum";
    /// <summary> 通关赠送道具类型 </summary>
    public const string c_giftID = "giftID";
    /// <summary> 通关赠送的道具数量 </summary>
    public const string c_giftNum = "giftNum";
    /// <summary> 主要通关条件 </summary>
    public const string c_target = "target";
    /// <summary> 传送类型 </summary>
    public const string c_gatherType = "gatherType";
    /// <summary> 传送数量 </summary>
    public const string c_gatherNum = "gatherNum";
    /// <summary> 掉落补充 </summary>
    public const string c_supplementDropID = "supplementDropID";
    /// <summary> 掉落补充 </summary>
    public const string c_supplementDropNum = "supplementDropNum";
    /// <summary> 消除队列 </summary>
    public const string c_eliminateTeam = "eliminateTeam";
    /// <summary> 消除数量 </summary>
    public const string c_eliminateNum = "eliminateNum";
    /// <summary> 摧毁类型 </summary>
    public const string c_breakType = "breakType";
    /// <summary> 摧毁数量 </summary>
    public const string c_breakNum = "breakNum";
    /// <summary> 地图排列 </summary>
    public const string c_mapInfo = "mapInfo";
    /// <summary> 冰块排列 </summary>
    public const string c_mapBgInfo = "mapBgInfo";
    /// <summary> 无尽掉落数据 </summary>
    public const string c_endlessDropInfo = "endlessDropInfo";
    /// <summary> 无尽更新时间 </summary>
    public const string c_endlessDropTime = "endlessDropTime";

    #endregion

    #region const
    /// <summary>
    /// The AllMapInfo asset holds lines such as allNormalMapInfo:&lt;count&gt;, which the three
    /// GetAll...MapNum methods read.
    /// </summary>
    public const string c_allMapInfoPath = "AllMapInfo";
    public const string c_allNormalMapInfo = "allNormalMapInfo";
    public const string c_allEndlessMapInfo = "allEndlessMapInfo";
    public const string c_allHallowmasMapInfo = "allHallowmasMapInfo";

    /// <summary>
    /// Default grid size for StringToArrayMax; cells outside the level's rows and colums are filled
    /// with c_normal.
    /// </summary>
    public const int c_maxRowsColums = 11;
    /// <summary>
    /// Text assets are split only on CRLF, so files must use \r\n line ends; with bare \n line ends
    /// the whole file is one line and its keys are not read apart.
    /// </summary>
    public static readonly string[] c_lineBreakN = new[] { "\r\n" };
    public static readonly string c_verticalLine = "|";
    public const int c_ice = 30000;
    public const int c_normal = 30003;
    public const int c_terrain = 30002;

    /// <summary>
    /// -1 means the count has not been read, and the getters then parse it from the AllMapInfo
    /// asset.
    /// </summary>
    private static int allNormalMapNum = -1;
    private static int allEndlessMapNum = -1;
    private static int allHallowmasNum = -1;
    #endregion

    /// <summary> 关卡ID </summary>
    public int m_levelID = 1;
    /// <summary> 行数 </summary>
    public int m_rows = 1;
    /// <summary> 列数 </summary>
    public int m_colums = 1;

    /// <summary> 游戏结束条件 </summary>
    public LIMIT m_limit = LIMIT.TIME;
    /// <summary> 游戏结束限制条件 </summary>
    public int m_limitValue = 1;

    /// <summary> 需求消除的方块种类数量 </summary>
    public int m_colorLimitNum = 1;
    /// <summary> 存在的消除方块种类列表 </summary>
    public List<int> m_dropLimitList = new List<int>();//方块种类限制的列表，根据这个列表生成颜色
    /// <summary> 不限制种类时基础的掉落,也就是0~7,大于7就不是基础 </summary>
    public List<int> m_colorLimitBaseList = new List<int>();//通关条件的方块颜色。


    /// <summary> 关卡评价条件 </summary>
    public int[] m_starsThreshold = new int[3];

    /// <summary> 目标列表 </summary>
    public GameTarget m_gameTarget = new GameTarget();

    /// <summary> 通关赠送道具 </summary>
    public List<MapIcon> m_giftNum;

    /// <summary> 地图数据 </summary>
    public string m_mapInfo = string.Empty;
    /// <summary> 冰块数据 </summary>
    public string m_mapBgInfo = string.Empty;

    /// <summary>
    /// Sorted ascending by GetLevelDataFromTxt; duplicate times are kept.
    /// </summary>
    public List<int> m_endlessDropTime = new List<int>();
    /// <summary>
    /// Drop entries in file order; m_endlessDrop is rebuilt from this list after parsing.
    /// </summary>
    public List<DropInfo> m_dropInfo = new List<DropInfo>();
    /// <summary>
    /// The same entries keyed by time, so one lookup returns every entry that shares that time, in
    /// file order.
    /// </summary>
    public Dictionary<int, List<DropInfo>> m_endlessDrop = new Dictionary<int, List<DropInfo>>();

    /// <summary> 通过关卡ID取得LevelInfo </summary>
    public static LevelInfo GetLevelDataFromID(int levelID)
    {
        // Returns null when no TextAsset loads for the ID, because GetLevelDataFromTxt returns
        // null for a null asset.
        return GetLevelDataFromTxt(GetLevelText(levelID));
    }

    public static int GetAllNormalMapNum()
    {
        // While the field is -1, the method returns the number after ':' on the line keyed
        // allNormalMapInfo; if no line has that key, it returns -1.
        if (allNormalMapNum == -1)
        {
            TextAsset levelTxt = ResourceManager.Load<TextAsset>(c_allMapInfoPath);
            string txt = levelTxt.text;
            string[] lines = txt.Split(c_lineBreakN, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                string[] lineInfo = line.Split(':');
                if (lineInfo[0] == c_allNormalMapInfo)
                {
                    return int.Parse(lineInfo[1]);
                }
            }
        }
        else
        {
            allNormalMapNum = 0;
        }
        return allNormalMapNum;
    }

    public static int GetAllEndlessMapNum()
    {
        // Same lookup as GetAllNormalMapNum, for the allEndlessMapInfo key.
        if (allEndlessMapNum == -1)
        {
            TextAsset levelTxt = ResourceManager.Load<TextAsset>(c_allMapInfoPath);
            string txt = levelTxt.text;
            string[] lines = txt.Split(c_lineBreakN, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                string[] lineInfo = line.Split(':');
                if (lineInfo[0] == c_allEndlessMapInfo)
                {
                    return int.Parse(lineInfo[1]);
                }
            }
        }
        else
        {
            allEndlessMapNum = 0;
        }
        return allEndlessMapNum;
    }

    public static int GetAllHallowmasMapNum()
    {
        // Same lookup as GetAllNormalMapNum, for the allHallowmasMapInfo key.
        if (allHallowmasNum == -1)
        {
            TextAsset levelTxt = ResourceManager.Load<TextAsset>(c_allMapInfoPath);
            string txt = levelTxt.text;
            string[] lines = txt.Split(c_lineBreakN, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                string[] lineInfo = line.Split(':');
                if (lineInfo[0] == c_allHallowmasMapInfo)
                {
                    return int.Parse(lineInfo[1]);
                }
            }
        }
        else
        {
            allHallowmasNum = 0;
        }
        return allHallowmasNum;
    }

    /// <summary> 转换mapInfo为数组  </summary>
    public static int[,] StringToArray(string mapInfoStr, int rows, int colums)
    {
        // Cells are row-major: map[x, y] comes from entry x * colums + y, so with colums = 3 cell
        // [1, 0] is entry 3. The string needs at least rows * colums integer entries, or indexing
        // or int.Parse throws; extra entries are ignored.
        int[,] map = new int[rows, colums];
        string[] infoList = mapInfoStr.Split('|');
        for (int x = 0; x < rows; x++)
        {
            for (int y = 0; y < colums; y++)
            {
                map[x, y] = int.Parse(infoList[x * colums + y]);
            }
        }
        return map;
    }

    /// <summary> 转换mapInfo为数组  </summary>
    public static int[,] StringToArray9(string mapInfoStr, int rows, int colums)
    {
        // Always returns 9x9. Cells inside rows x colums read entry x * colums + y using the
        // level's own width, and all other cells get c_normal. With rows = 7 and colums = 8, cell
        // [2, 5] reads entry 21, while [2, 8] and every cell in rows 7 and 8 are padding. A level
        // larger than 9 in either direction is cropped.
        int[,] map = new int[9, 9];
        string[] infoList = mapInfoStr.Split('|');
        for (int x = 0; x < 9; x++)
        {
            if (x < rows)
            {
                for (int y = 0; y < 9; y++)
                {
                    if (y < colums)
                    {
                        map[x, y] = int.Parse(infoList[x * colums + y]);
                    }
                    else
                    {
                        map[x, y] = c_normal;
                    }
                }
            }
            else
            {
                for (int y = 0; y < 9; y++)
                {
                    map[x, y] = c_normal;
                }
            }
        }
        return map;
    }

    /// <summary> 转换mapInfo为数组  </summary>
    public static int[,] StringToArrayMax(string mapInfoStr, int rows, int colums)
    {
        // Pads to c_maxRowsColums in both directions, giving 11x11.
        return StringToArrayMax(mapInfoStr, rows, colums, c_maxRowsColums, c_maxRowsColums);
    }

    /// <summary> 转换mapInfo为数组  </summary>
    public static int[,] StringToArrayMax(string mapInfoStr, int rows, int colums, int maxRows, int maxColums)
    {
        // Same padding scheme as StringToArray9 with caller-chosen bounds; a maximum smaller than
        // the level crops it.
        int[,] map = new int[maxRows, maxColums];
        string[] infoList = mapInfoStr.Split('|');
        for (int x = 0; x < maxRows; x++)
        {
            if (x < rows)
            {
                for (int y = 0; y < maxColums; y++)
                {
                    if (y < colums)
                    {
                        map[x, y] = int.Parse(infoList[x * colums + y]);
                    }
                    else
                    {
                        map[x, y] = c_normal;
                    }
                }
            }
            else
            {
                for (int y = 0; y < maxColums; y++)
                {
                    map[x, y] = c_normal;
                }
            }
        }
        return map;
    }

    public static LevelInfo GetLevelDataFromTxt(TextAsset textAsset)
    {
        LevelInfo _levelInfo = new LevelInfo();
        // A missing asset yields null rather than a default LevelInfo, so callers must check for
        // it.
        if (textAsset == null)
        {
            return null;
        }

        string txt = textAsset.text;
        string[] lines = txt.Split(c_lineBreakN, StringSplitOptions.RemoveEmptyEntries);

        string supplementDropID = string.Empty;
        string supplementDropNum = string.Empty;
        string iconID = string.Empty;
        string iconNum = string.Empty;

        foreach (string line in lines)
        {
            // Only the text before the first ':' and the text between the first and second ':' are
            // used. A recognised key on a line without ':' throws IndexOutOfRangeException.
            // Unrecognised keys are skipped, and a repeated key overwrites the earlier value.
            string[] lineInfo = line.Split(':');
            switch (lineInfo[0])
            {
                #region 数据格式

                case c_levelID:
                    _levelInfo.m_levelID = int.Parse(lineInfo[1]);
                    break;
                case c_rows:
                    _levelInfo.m_rows = int.Parse(lineInfo[1]);
                    break;
                case c_colums:
                    _levelInfo.m_colums = int.Parse(lineInfo[1]);
                    break;
                case c_limit:
                    _levelInfo.m_limit = (LIMIT)Enum.Parse(typeof(LIMIT), lineInfo[1]);
                    break;
                case c_limitValue:
                    _levelInfo.m_limitValue = int.Parse(lineInfo[1]);
                    break;
                case c_colorLimitList:
                    // The base subset is computed right away from the new list, so it always
                    // matches the last colorLimitList line.
                    _levelInfo.m_dropLimitList.Clear();
                    _levelInfo.m_dropLimitList = StringToIntList(lineInfo[1]);
                    _levelInfo.m_colorLimitBaseList = GetBaseDrop(_levelInfo.m_dropLimitList);
                    break;
                case c_colorLimitNum:
                    _levelInfo.m_colorLimitNum = int.Parse(lineInfo[1]);
                    break;
                case "star1":
                    // star1..star3 fill thresholds 0..2; a missing line leaves that threshold at
                    // 0.
                    _levelInfo.m_starsThreshold[0] = int.Parse(lineInfo[1]);
                    break;
                case "star2":
                    _levelInfo.m_starsThreshold[1] = int.Parse(lineInfo[1]);
                    break;
                case "star3":
                    _levelInfo.m_starsThreshold[2] = int.Parse(lineInfo[1]);
                    break;
                case c_giftID:
                    // Gift and supplement-drop IDs and counts come on separate lines in any order,
                    // so they are held as raw strings and paired after the loop.
                    iconID = lineInfo[1];
                    break;
                case c_giftNum:
                    iconNum = lineInfo[1];
                    break;

                case c_target:
                    _levelInfo.m_gameTarget.m_targetType = (TARGET)Enum.Parse(typeof(TARGET), lineInfo[1]);
                    break;
                case c_score:
                    _levelInfo.m_gameTarget.m_score = int.Parse(lineInfo[1]);
                    break;
                case c_starNum:
                    _levelInfo.m_gameTarget.m_starNum = int.Parse(lineInfo[1]);
                    break;
                case c_gatherType:
                    _levelInfo.m_gameTarget.m_gatherType = StringToIntList(lineInfo[1]);
                    break;
                case c_gatherNum:
                    // Count lists keep duplicates, so "5_5" stays [5, 5] and lines up with two
                    // target types, whereas the type lists drop repeats.
                    _levelInfo.m_gameTarget.m_gatherNum = StringToIntList(lineInfo[1], true);
                    break;
                case c_eliminateTeam:
                    _levelInfo.m_gameTarget.m_eliminateTeam = StringToIntList(lineInfo[1]);
                    break;
                case c_eliminateNum:
                    _levelInfo.m_gameTarget.m_eliminateNum = StringToIntList(lineInfo[1], true);
                    break;
                case c_breakType:
                    _levelInfo.m_gameTarget.m_breakType = StringToIntList(lineInfo[1]);
                    break;
                case c_breakNum:
                    _levelInfo.m_gameTarget.m_breakNum = StringToIntList(lineInfo[1], true);
                    break;
                case c_supplementDropID:
                    supplementDropID = lineInfo[1];
                    break;
                case c_supplementDropNum:
                    supplementDropNum = lineInfo[1];
                    break;
                case c_mapInfo:
                    _levelInfo.m_mapInfo = lineInfo[1];
                    break;
                case c_mapBgInfo:
                    _levelInfo.m_mapBgInfo = lineInfo[1];
                    break;
                case c_endlessDropInfo:
                    _levelInfo.m_dropInfo = StringToEndlessDropInfo(lineInfo[1]);
                    break;
                case c_endlessDropTime:
                    _levelInfo.m_endlessDropTime = StringToIntList(lineInfo[1], true);
                    // Sorting lets callers walk drop times in ascending order whatever order the
                    // file lists them in.
                    _levelInfo.m_endlessDropTime.Sort();
                    break;

                #endregion
            }
        }

        // A key absent from the file leaves an empty string, which splits into one empty entry and
        // gives an empty list.
        _levelInfo.m_gameTarget.m_supplementDrop = StringToMapIconNumList(supplementDropID, supplementDropNum);
        _levelInfo.m_giftNum = StringToMapIconNumList(iconID, iconNum);

        _levelInfo.m_endlessDrop = EndlessDropInfoListToDictionary(_levelInfo.m_dropInfo);

        // Runs only outside play mode. For colour targets it rewrites m_eliminateNum so that index
        // i holds the count for ID 10000 + i, inserting 0 for IDs not in m_eliminateTeam. Counts
        // are copied from a snapshot taken first, because the inserts shift the live list.
        if (!Application.isPlaying)
        {
            if (_levelInfo.m_gameTarget.m_targetType == TARGET.COLOR)
            {
                List<int> list = new List<int>(_levelInfo.m_gameTarget.m_eliminateNum.ToArray());
                // Worked example: team [10002], counts [5]. At i = 0 a 0 is inserted, giving [0,
                // 5]; at i = 1 another, giving [0, 0, 5]. At i = 2 the ID matches j = 0 and
                // list[0] = 5 is written. At i = 3 the count is 3, so nothing more changes, and
                // the result is [0, 0, 5].
                for (int i = 0; i < 7; i++)
                {
                    if (i < _levelInfo.m_gameTarget.m_eliminateNum.Count)
                    {
                        bool repeat = false;
                        for (int j = 0; j < _levelInfo.m_gameTarget.m_eliminateTeam.Count; j++)
                        {
                            if (_levelInfo.m_gameTarget.m_eliminateTeam[j] == (10000 + i))
                            {
                                _levelInfo.m_gameTarget.m_eliminateNum[i] = list[j];
                                repeat = true;
                            }
                        }
                        if (!repeat)
                        {
                            _levelInfo.m_gameTarget.m_eliminateNum.Insert(i, 0);
                        }
                    }
                }
            }
        }

        return _levelInfo;
    }

    public static TextAsset GetLevelText(int levelID)
    {
        // Loads at runtime by the bare level ID through ResourceManager; the as cast gives null
        // for an asset that is not a TextAsset.
        return ResourceManager.Load(levelID.ToString()) as TextAsset;
    }

    public static TextAsset GetLevelText_Editor(int levelID)
    {
        // The editor path loads from Resources under Data/LevelData/<levelID>.
        return Resources.Load("Data/LevelData/" + levelID) as TextAsset;
    }

    /// <summary>
    /// Joins with '_' in the format StringToIntList reads back: [3, 7, 9] gives "3_7_9" and an
    /// empty list gives "". Items before the last are skipped when their text is empty; the last
    /// item is always appended.
    /// </summary>
    public static string ListToString<T>(List<T> list_items)
    {
        string items = string.Empty;
        string item;
        for (int i = 0; i < list_items.Count - 1; i++)
        {
            item = list_items[i].ToString();
            if (!string.IsNullOrEmpty(item))
            {
                items = items + item + '_';
            }
        }
        if (list_items.Count > 0)
        {
            items += list_items[list_items.Count - 1].ToString();
        }
        return items;
    }

    /// <summary>
    /// Writes the IDs in the same order MapIconNumListToString writes the counts, so
    /// StringToMapIconNumList can pair them by position.
    /// </summary>
    public static string MapIconIDListToString(List<MapIcon> list_mapIcon)
    {
        string items = string.Empty;
        string item;
        for (int i = 0; i < list_mapIcon.Count - 1; i++)
        {
            MapIcon mapIcon = list_mapIcon[i];
            item = mapIcon.ID.ToString();
            if (!string.IsNullOrEmpty(item))
            {
                items = items + item + '_';
            }
        }
        if (list_mapIcon.Count > 0)
        {
            var mapIcon = list_mapIcon[list_mapIcon.Count - 1];
            items += mapIcon.ID.ToString();
        }
        return items;
    }

    public static string MapIconNumListToString(List<MapIcon> list_mapIcon)
    {
        string items = string.Empty;
        string item;
        for (int i = 0; i < list_mapIcon.Count - 1; i++)
        {
            MapIcon mapIcon = list_mapIcon[i];
            item = mapIcon.Num.ToString();
            if (!string.IsNullOrEmpty(item))
            {
                items = items + item + '_';
            }
        }
        if (list_mapIcon.Count > 0)
        {
            var mapIcon = list_mapIcon[list_mapIcon.Count - 1];
            items += mapIcon.Num.ToString();
        }
        return items;
    }

    /// <summary>
    /// Pairs the i-th ID with the i-th count, so "5_6" and "2_1" give (5, 2) and (6, 1). Empty IDs
    /// are skipped but keep their position. Num needs an entry for every non-empty ID position, or
    /// indexing throws.
    /// </summary>
    public static List<MapIcon> StringToMapIconNumList(string ID, string Num)
    {
        string[] itemsID = ID.Split('_');
        string[] itemsNum = Num.Split('_');
        List<MapIcon> list_mapIcon = new List<MapIcon>();
        for (int i = 0; i < itemsID.Length; i++)
        {
            if (!string.IsNullOrEmpty(itemsID[i]))
            {
                MapIcon ma = new MapIcon();
                ma.ID = int.Parse(itemsID[i]);
                ma.Num = int.Parse(itemsNum[i]);
                list_mapIcon.Add(ma);
            }
        }
        return list_mapIcon;
    }

    public static List<string> StringToStringList(string s_items)
    {
        // Drops empty entries and later duplicates, keeping first-seen order, so "a__b_a" gives
        // [a, b].
        string[] items = s_items.Split('_');
        List<string> list_items = new List<string>();
        for (int i = 0; i < items.Length; i++)
        {
            if (!string.IsNullOrEmpty(items[i]) && !list_items.Contains(items[i]))
            {
                list_items.Add(items[i]);
            }
        }

        return list_items;
    }

    public static List<int> StringToIntList(string s_items, bool canRepetition = false)
    {
        string[] items = s_items.Split('_');
        List<int> list_items = new List<int>();
        for (int i = 0; i < items.Length; i++)
        {
            if (!string.IsNullOrEmpty(items[i]))
            {
                // Unless canRepetition is set, a value already in the list is skipped: "3_3_5"
                // gives [3, 5], or [3, 3, 5] with canRepetition.
                if (!list_items.Contains(int.Parse(items[i])) || canRepetition)
                {
                    list_items.Add(int.Parse(items[i]));
                }
            }
        }
        return list_items;
    }

    public static List<int> GetBaseDrop(List<int> list)
    {
        List<int> list_drop = new List<int>();
        foreach (int item in list)
        {
            // Base means the ID divided by 10000 is 1, which covers IDs 10000..19999.
            if (GetLegendType(item) == LegendType.Base)
            {
                list_drop.Add(item);
            }
        }
        return list_drop;
    }

    #region 说明

    /*无尽关卡生成 
    时间|ID|出现次数|权重_时间|ID|出现次数|权重 
    为什么要用1w呢,文字表示用3k差不多了.为了关卡规整,1w肯定够用.
    */

    #endregion

    /// <summary> 字符串转掉落信息 </summary>
    private static List<DropInfo> StringToEndlessDropInfo(string info)
    {
        // Entries are separated by '_' and fields by '|', in the order time, ID, maxNum, weight,
        // so "30|1|5|20_60|2|3|10" gives two entries. An entry with fewer than four fields is
        // skipped, fields after the fourth are ignored, and non-integer fields throw.
        List<DropInfo> dropInfos = new List<DropInfo>();
        string[] dropInfo = info.Split('_');
        for (int i = 0; i < dropInfo.Length; i++)
        {
            string[] Info = dropInfo[i].Split('|');
            int length = Info.Length;
            if (length > 3)
            {
                DropInfo d = new DropInfo();
                for (int j = 0; j < length; j++)
                {
                    d.time = int.Parse(Info[0]);
                    d.ID = int.Parse(Info[1]);
                    d.maxNum = int.Parse(Info[2]);
                    d.weight = int.Parse(Info[3]);
                }
                dropInfos.Add(d);
            }
        }
        return dropInfos;
    }

    public static string EndlessDropInfoToString(List<DropInfo> dropList)
    {
        // Inverse of StringToEndlessDropInfo: '_' goes before every entry but the first, and '|'
        // goes between the four fields.
        string endlessDropInfo = string.Empty;
        for (int i = 0, length = dropList.Count; i < length; i++)
        {
            if (i != 0)
            {
                endlessDropInfo += '_';
            }
            string dropInfo = string.Empty;
            dropInfo += dropList[i].time;
            dropInfo += c_verticalLine;
            dropInfo += dropList[i].ID;
            dropInfo += c_verticalLine;
            dropInfo += dropList[i].maxNum;
            dropInfo += c_verticalLine;
            dropInfo += dropList[i].weight;
            endlessDropInfo += dropInfo;
        }
        return endlessDropInfo;
    }

    /// <summary> 为了方便把list放到时间的位置(key),不用对时间进行遍历 </summary>
    public static Dictionary<int, List<DropInfo>> EndlessDropInfoListToDictionary(List<DropInfo> info)
    {
        Dictionary<int, List<DropInfo>> endlessDrop = new Dictionary<int, List<DropInfo>>();
        // A null list gives an empty dictionary instead of null.
        if (info == null)
        {
            return endlessDrop;
        }
        for (int i = 0; i < info.Count; i++)
        {
            // The first entry at a given time creates its bucket and later ones append, so each
            // bucket keeps input order.
            if (!endlessDrop.ContainsKey(info[i].time))
            {
                List<DropInfo> dropList = new List<DropInfo>();
                endlessDrop.Add(info[i].time, dropList);
            }
            endlessDrop[info[i].time].Add(info[i]);
        }

        return endlessDrop;
    }

    public static LegendType GetLegendType(string iconID)
    {
        // Integer division picks the band by the ten-thousands digit: 10003 is Base, 20001 is
        // Expert and 30003 is Obstacle. Anything else, including 0..9999 and 40000 and above, is
        // Mixture. int.Parse throws on non-numeric text.
        switch (int.Parse(iconID) / 10000)
        {
            case 1:
                return LegendType.Base;
            case 2:
                return LegendType.Expert;
            case 3:
                return LegendType.Obstacle;
            default:
                return LegendType.Mixture;
        }
    }

    private static LegendType GetLegendType(int iconID)
    {
        // Same bands as the string overload; GetBaseDrop uses this one.
        switch (iconID / 10000)
        {
            case 1:
                return LegendType.Base;
            case 2:
                return LegendType.Expert;
            case 3:
                return LegendType.Obstacle;
            default:
                return LegendType.Mixture;
        }
    }

    public int[,] MapInfoArray9x9()
    {
        // The instance wrappers expand the stored m_mapInfo with this level's rows and colums on
        // every call; the result is not cached.
        return LevelInfo.StringToArray9(m_mapInfo, m_rows, m_colums);
    }

    public int[,] MapInfoArray()
    {
        return LevelInfo.StringToArray(m_mapInfo, m_rows, m_colums);
    }

    public int[,] MapInfoArrayMax()
    {
        return LevelInfo.StringToArrayMax(m_mapInfo, m_rows, m_colums);
    }

    public int[,] MapInfoArrayMax(int maxRows, int maxColums)
    {
        return LevelInfo.StringToArrayMax(m_mapInfo, m_rows, m_colums, maxRows, maxColums);
    }

    public bool IsEndlessLevel()
    {
        return m_levelID > c_minEndlessLevelID && m_levelID < c_minHallowmasLevelID;
    }

    public bool IsHallowmasLevel()
    {
        return m_levelID > c_minHallowmasLevelID;
    }

    /// <summary>
    /// The background string is indexed with the same rows and colums, so it needs at least rows *
    /// colums entries, just like m_mapInfo.
    /// </summary>
    public int[,] MapBgInfoArray()
    {
        return LevelInfo.StringToArray(m_mapBgInfo, m_rows, m_colums);
    }
}
