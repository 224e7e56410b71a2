/// <summary>
/// One endless-mode drop entry: time key, item ID, count cap and weight.
/// </summary>
public class DropInfo
{
    public int time;
    public int ID;
    public int maxNum;
    public int weight;
    public bool is_maxNum = false;
}
