/*
 * Holds a level's goal: a TARGET kind that defaults to COLOR, a score, a star count, six int lists
 * that start empty, and a list of MapIcon ID and count pairs for extra drops.
 */
using System.Collections.Generic;

/// <summary> 关卡目标 </summary>
public class GameTarget
{
    public TARGET m_targetType = TARGET.COLOR;
    public int m_score;
    public int m_starNum;
    public List<int> m_gatherType = new List<int>();
    public List<int> m_gatherNum = new List<int>();
    public List<int> m_eliminateTeam = new List<int>();
    public List<int> m_eliminateNum = new List<int>();
    public List<int> m_breakType = new List<int>();
    public List<int> m_breakNum = new List<int>();
    /// <summary> 掉落补充 </summary>
    public List<MapIcon> m_supplementDrop = new List<MapIcon>();
}

/// <summary> 图标ID和数量 </summary>
public class MapIcon
{
    public int ID;
    public int Num;
}
