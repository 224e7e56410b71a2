// 表格数据类：DataGenerateManager<T> 按列名填写 m_<列名>，m_key 为行的主键

/// <summary> 表 item </summary>
public class itemGenerate
{
    public int m_type;
    public int m_func;
    public int m_func_info;
    public string m_sound;
}

/// <summary> 表 dragon </summary>
public class dragonGenerate
{
    public int m_lvup1;
    public int m_lvup2;
    public string m_head;
    public string m_mold;
    public string m_dec;
    public string m_skill1;
    public string m_skill2;
    public string m_skill3;
}

/// <summary> 表 LegendData </summary>
public class LegendDataGenerate
{
    public string m_key;
    public int m_type;
    public string m_icon;
    public int m_score;
}

/// <summary> 表 reward (万圣节关卡礼物) </summary>
public class rewardGenerate
{
    public int m_item1;
    public int m_num1;
    public int m_item2;
    public int m_num2;
}

/// <summary> 表 SetData </summary>
public class SetDataGenerate
{
    public int m_val;
    public bool m_valBool;
}

/// <summary> 表 ADData </summary>
public class ADDataGenerate
{
    public int m_SetBtn;
}
