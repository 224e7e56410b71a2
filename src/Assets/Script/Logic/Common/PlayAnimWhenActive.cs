/*
 * Each time the object is enabled, every child Animator restarts its current layer-0 clip from the
 * beginning. The Animators are gathered once and cached.
 */
using UnityEngine;
/// <summary>
/// 碎蛋特效
/// </summary>
public class PlayAnimWhenActive : MonoBehaviour {

    private Animator[] anims;  //获取所有的Animator

	void OnEnable()
    {
        if(this.anims==null)
        {
            this.anims = GetComponentsInChildren<Animator>();  //获取id下面所有子物体的Animator
        }
        for (int i = 0; i < this.anims.Length; i++)
        {
            AnimatorClipInfo[] clips = this.anims[i].GetCurrentAnimatorClipInfo(0);
            if (clips.Length > 0) this.anims[i].Play(clips[0].clip.name, 0, 0);
        }
    }
}
