/// <summary> 游戏限制：限时 / 限步 (CLICK 即限步) </summary>
public enum LIMIT
{
    TIME,
    MOVE,
    CLICK = MOVE
}

/// <summary> 通关目标：消除颜色 / 摧毁 / 收集 </summary>
public enum TARGET
{
    COLOR,
    BREAK,
    GATHER
}

/// <summary> 方块大类 (ID / 10000) </summary>
public enum LegendType
{
    Base,
    Expert,
    Obstacle,
    Mixture
}

/// <summary> LegendData 的 type：0 为空格 </summary>
public enum BoxType
{
    Null = 0
}

/// <summary> 广告奖励 </summary>
public enum ADAwardType
{
    ADDDiamond,
    ADContinueClick5
}
