/*
 * Shows, configures and closes the single LoadingWindow through UIManager, and forwards resource
 * unloading to MemoryManager, through one eagerly created shared instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoadManager
{
    private static readonly LoadManager _inst = new LoadManager();

    public static LoadManager GetInstance()
    {
        return _inst;
    }
    public void ShowLoading(List<string> res=null  ,Resfun rescallback = null , float time =0,float progress = -1, string dec ="Loading",bool isclose=true)
    {
        //加载中界面初始化
        LoadingWindow LoadingW = UIManager.GetUI<LoadingWindow>();

        // An existing window is shown again rather than reopened, so repeated calls configure the
        // same window.
        if (LoadingW != null)
        {
            UIManager.ShowUI(LoadingW);
        }

        else if (LoadingW == null)
        {
            LoadingW = UIManager.OpenUIWindow<LoadingWindow>();
        }

        if (LoadingW != null)
        {
            // progress defaults to -1 and dec to "Loading"; every argument goes unchanged to
            // SetResLoad.
            LoadingW.SetResLoad(res,rescallback,time,progress,dec,isclose);
        }
    }

    //关闭加载loading
    public void CloseLoadingWindow()
    {

        LoadingWindow LoadingW = UIManager.GetUI<LoadingWindow>();
        if (LoadingW != null)
        {
            UIManager.CloseUIWindow<LoadingWindow>();
        }
    }
    public delegate void Resfun();
    public void UnLoadRes(List<string> res)
    {
        MemoryManager.UnLoadRes(res);
    }
}
