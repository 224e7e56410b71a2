/*
 * Plays a timed health notice: on open the background is snapped opaque and the text root
 * transparent, then the text fades in over 2 seconds. About 4 seconds after the fade-in starts,
 * the text fades out over 1.5 seconds, followed by the background over 1.5 seconds. The enter and
 * exit animations only hand off to the base window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 健康游戏公告窗口
/// </summary>
public class HealthyGameWindow : UIWindowBase {

    public const int c_healthyGameTime = 5;

    /// <summary>
    /// 文本框父物体
    /// </summary>
    private GameObject go_root;

    /// <summary>
    /// 初始化状态
    /// </summary>
    public override void OnOpen () {
        InitStatus();
    }

    public override void OnRefresh () {

    }

    /// <summary>
    /// 初始化状态
    /// </summary>
    private void InitStatus() {
        AnimSystem.UguiAlpha(GetGameObject("BG"),0, 1, 0.01f, 0, InterpType.Default, true, false, RepeatType.Once, -1, null);
        go_root = GetGameObject("root");
        // ShowText is the completion callback of this near-instant fade, so the fade-in starts
        // only after the root is fully transparent.
        AnimSystem.UguiAlpha(go_root,1, 0, 0.01f, 0, InterpType.Default, true, false, RepeatType.Once, -1, ShowText);
    }

    /// <summary>
    /// 显文本
    /// </summary>
    /// <param name="arg"></param>
    private void ShowText(params object[] arg) {
        AnimSystem.UguiAlpha(go_root, 0, 1, 2.0f, 0, InterpType.Default, true, false, RepeatType.Once, -1, null);
        // The 4-second delay counts from the start of the 2-second fade-in, so the text stays
        // fully visible for about 2 seconds.
        Timer.DelayCallBack(4f, HideText);
    }

    /// <summary>
    /// 隐藏文本
    /// </summary>
    /// <param name="arg"></param>
    private void HideText(params object[] arg) {
        // The background fade is chained in the text fade's callback, so it starts only after the
        // text has gone.
        AnimSystem.UguiAlpha(go_root, 1, 0, 1.5f, 0, InterpType.Default, true, false, RepeatType.Once, -1, (o) => {
            AnimSystem.UguiAlpha(GetGameObject("BG"),1, 0, 1.5f, 0, InterpType.Default, true, false, RepeatType.Once, -1, null);
        });
    }
    /// <summary>
    /// 窗口打开
    /// </summary>
    /// <param name="l_animComplete"></param>
    /// <param name="l_callBack"></param>
    /// <param name="objs"></param>
    /// <returns></returns>
    public override IEnumerator EnterAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, params object[] objs) {
        // No animation of its own: the base enter runs at once, and this coroutine ends after one
        // frame.
        StartCoroutine(base.EnterAnim(l_animComplete, l_callBack, objs));
        yield return new WaitForEndOfFrame();
    }
    /// <summary>
    /// 窗口关闭
    /// </summary>
    /// <param name="l_animComplete"></param>
    /// <param name="l_callBack"></param>
    /// <param name="objs"></param>
    /// <returns></returns>
    public override IEnumerator ExitAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, params object[] objs) {
        StartCoroutine(base.ExitAnim(l_animComplete, l_callBack, objs));
        yield return new WaitForEndOfFrame();
    }
}
