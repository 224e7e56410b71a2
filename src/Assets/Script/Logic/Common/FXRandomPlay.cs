using UnityEngine;

public class FXRandomPlay : MonoBehaviour {
    public float n_lifeTime;  //特效播放时长
    public float n_minTime;  //最小休息时长
    public float n_maxTime;  //最大休息时长

    public GameObject go_FX;  //隐藏并显示的go_节点


    private float timer;  //计时器

    // Use this for initialization
    void Start () {
        ReHomeTimer();
	}

    /// <summary>
    /// 设置下一次的计时器
    /// </summary>
    void ReHomeTimer()
    {
        // Random.Range with floats includes both ends; e.g. lifetime 2 and rest 1–3 gives a 3–5 s
        // cycle.
        timer = this.n_lifeTime + Random.Range(n_minTime, n_maxTime);  //计时器 = 特效播放的时间 + 随机的休息时间
    }
	
	// Update is called once per frame
	void Update () {
        if (timer > 0)
        {
            timer -= Time.deltaTime;  //计时器开始计时
        }
        else
        {
            go_FX.SetActive(false);
            // Turning it off and on in the same frame re-runs its enable logic, restarting the
            // effect from the beginning.
            go_FX.SetActive(true);  //隐藏后再显示
            ReHomeTimer();  //设置下一次的计时器
        }
    }
}
