/*
 * Scales every trail effect in FXs uniformly. A scale of 0 means the dragon's own localScale.x is
 * used, so with localScale.x 2 each effect gets Vector3.one * 2.
 */
using System.Collections.Generic;
using UnityEngine;

public class DragonFollowFX : MonoBehaviour {
    public List<Transform> FXs = new List<Transform>();

    /// <summary>
    /// 设置拖尾光效的缩放比
    /// </summary>
    /// <param name="scale">Scale.</param>
    public void SetFXScale(float scale = 0)
    {
        float f_scale = this.transform.localScale.x;
        if (scale != 0)
        {
            f_scale = scale;
        }
        for (int i = 0; i < FXs.Count; i++)
        {
            FXs[i].localScale = Vector3.one * f_scale;
        }
        Debug.Log(this.GetInstanceID() + "-=====SetFXScale======" + f_scale);
    }
}
