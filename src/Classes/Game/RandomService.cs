public class RandomService
{
    /// <summary> [min, max) 的随机整数 </summary>
    public static int GetRand(int min, int max)
    {
        return UnityEngine.Random.Range(min, max);
    }
}
