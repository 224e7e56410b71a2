// Replacement for the app framework's UIManager: builds windows from their views (several of a type may be
// open at once, closed ones are kept for reuse), opens, shows, finds and closes them with their hooks and
// enter/exit animations.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILayerManager
{
    public Transform m_NormalLayerParent;
}

public static class UIManager
{
    static UILayerManager s_layers;
    static readonly Dictionary<Type, List<UIWindowBase>> s_windows = new Dictionary<Type, List<UIWindowBase>>();
    static readonly List<UIWindowBase> s_open = new List<UIWindowBase>();
    static int s_count;

    static UIManager()
    {
        Engine.Resetting += () => { s_layers = null; s_windows.Clear(); s_open.Clear(); };
    }

    // The root "UIRoot" with the layer "Normal" under which the windows hang.
    public static UILayerManager s_UILayerManager
    {
        get
        {
            if (s_layers == null)
            {
                GameObject root = new GameObject("UIRoot", typeof(RectTransform));
                GameObject normal = new GameObject("Normal", typeof(RectTransform));
                normal.transform.SetParent(root.transform, false);
                s_layers = new UILayerManager { m_NormalLayerParent = normal.transform };
            }
            return s_layers;
        }
    }

    // A new window of type T built from its view (OnInit once), kept for OpenUIWindow while it is not open.
    public static T CreateUIWindow<T>() where T : UIWindowBase
    {
        string name = typeof(T).Name;
        GameObject go = ViewLoader.Build(name, s_UILayerManager.m_NormalLayerParent);
        T w = go.GetComponent<T>();
        if (w == null) throw new Exception("view '" + name + "' does not list " + name + " on its root \".\"");
        List<UIWindowBase> list;
        if (!s_windows.TryGetValue(typeof(T), out list)) s_windows[typeof(T)] = list = new List<UIWindowBase>();
        list.Add(w);
        w.Init(++s_count);
        w.OnInit();
        return w;
    }

    // A kept window of type T that is not open (else a new one): OnOpen, then EnterAnim; when it ends: OnShow, OnRefresh.
    public static T OpenUIWindow<T>() where T : UIWindowBase
    {
        List<UIWindowBase> list;
        T w = s_windows.TryGetValue(typeof(T), out list) ? (T)list.Find(k => !s_open.Contains(k)) : null;
        if (w == null) w = CreateUIWindow<T>();
        s_open.Add(w);
        w.gameObject.SetActive(true);
        w.transform.SetAsLastSibling();
        w.OnOpen();
        w.StartCoroutine(w.EnterAnim(Entered, null));
        return w;
    }

    static void Entered(UIWindowBase ui, UICallBack callBack, params object[] objs)
    {
        ui.OnShow();
        ui.OnRefresh();
        if (callBack != null) callBack(ui, objs);
    }

    public static T GetUI<T>() where T : UIWindowBase
    {
        foreach (UIWindowBase w in s_open) if (w is T) return (T)w;
        return null;
    }

    public static void ShowUI(UIWindowBase ui) { ui.Show(); }

    public static List<UIWindowBase> GetOpenWindows() { return new List<UIWindowBase>(s_open); }

    public static void CloseUIWindow<T>() where T : UIWindowBase
    {
        T w = GetUI<T>();
        if (w != null) CloseUIWindow(w);
    }

    // OnClose, then ExitAnim (isPlayAnim: the callers pass true); when it ends the window hides (unless opened
    // again) and callBack runs.
    public static void CloseUIWindow(UIWindowBase ui, bool isPlayAnim = true, UICallBack callBack = null, params object[] objs)
    {
        if (!s_open.Remove(ui)) return;
        ui.OnClose();
        ui.StartCoroutine(ui.ExitAnim(Exited, callBack, objs));
    }

    static void Exited(UIWindowBase ui, UICallBack callBack, params object[] objs)
    {
        if (!s_open.Contains(ui)) ui.gameObject.SetActive(false);
        if (callBack != null) callBack(ui, objs);
    }
}
