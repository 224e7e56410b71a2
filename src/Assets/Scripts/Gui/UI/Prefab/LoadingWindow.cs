/*
 * Loading screen whose progress comes either from MemoryManager.LoadRes or from a fixed value
 * passed to SetResLoad. Progressing updates the slider and percent text. Once a state reports
 * done, it closes the window through LoadManager when asked and runs the stored callback, either
 * at once or after the configured delay. Enter and exit fade the window's colour before handing
 * over to the base animations.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class LoadingWindow : UIWindowBase
{


    private Slider progress;
    private float time;
    private LoadManager.Resfun _rescallback;

    private string _dec = "Loading";
    private bool _isclose = true;
    public override void OnInit()
    {
        base.OnInit();
        // The pop element stays hidden until 0.5 s after the enter fade completes.
        SetActive("pop", false);
    }
    public override IEnumerator EnterAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, params object[] objs)
    {
        SetActive("Effect_light", true);
        // Fades from transparent to white in 0.1 s. The base enter animation starts in a new
        // coroutine from the completion callback, while this coroutine only waits one frame.
        AnimSystem.UguiColor(gameObject, new Color(0, 0, 0, 0), new Color(1, 1, 1, 1), 0.1f, 0, InterpType.Default, true, false, RepeatType.Once, -1, (obj) =>
        {
            Timer.DelayCallBack(0.5f, (o) => { SetActive("pop", true); });
            StartCoroutine(base.EnterAnim(l_animComplete, l_callBack, objs));
        });

        yield return new WaitForEndOfFrame();
    }

    public override IEnumerator ExitAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, params object[] objs)
    {
        SetActive("Effect_light", false);
        SetActive("pop", false);
        // Fades out over 0.5 s before the base exit animation runs.
        AnimSystem.UguiColor(gameObject, new Color(1, 1, 1, 1), new Color(0, 0, 0, 0), 0.5f, 0, InterpType.Default, true, false, RepeatType.Once, -1, (obj) =>
        {
            StartCoroutine(base.ExitAnim(l_animComplete, l_callBack, objs));

        });
        yield return new WaitForEndOfFrame();
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    public override void OnOpen()
    {
        time = 0f;
        progress = GetSlider("progressbar");
    }

    private void Progressing(LoadState loadState)
    {
        float p = loadState.progress;
        if (loadState.isDone)
        {
            // A delay of 0 closes and calls back within this call; otherwise both wait time
            // seconds on a Timer. Callback exceptions are logged rather than propagated.
            if (time == 0)
            {
                if (_isclose)
                {
                    LoadManager.GetInstance().CloseLoadingWindow();
                }
                try
                {
                    if (_rescallback != null)
                    {
                        _rescallback();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }

            }
            else
            {
                Timer.DelayCallBack(time, (a) => {
                    if (_isclose)
                    {
                        LoadManager.GetInstance().CloseLoadingWindow();
                    }
                    try
                    {
                        if (_rescallback != null)
                        {
                            _rescallback();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.ToString());
                    }
                });
            }

        }
        if (progress != null)
        {
            progress.value = p;
        }
        // The "p0" format shows a fraction as a whole percentage, so 0.456 displays as about 46%.
        SetText("txt_loading", p.ToString("p0"));
        SetText("txt_version", "版本号:" + SystemInfoTool.GetSysInfo("version"));
    }

    internal void SetResLoad(List<string> res, LoadManager.Resfun rescallback, float delaytime, float progress, string dec = "Loading", bool isclose = true)
    {
        _rescallback = rescallback;
        time = delaytime;

        _dec = dec;
        _isclose = isclose;
        // This is the float parameter, not the slider field. A value of -1 with a resource list
        // means real loading. Any other value is shown as is, and 1 or more also schedules a done
        // state 2.5 s later.
        if (progress == -1 && res != null)
        {
            MemoryManager.LoadRes(res, Progressing);
        }
        else
        {

            LoadState loadState = new LoadState();
            loadState.progress = progress;
            if (progress >= 1)
            {
                Timer.DelayCallBack(2.5f, (o) =>
                {
                    loadState.isDone = true;
                    Progressing(loadState);
                });
            }
            Progressing(loadState);
        }
    }
	
}
