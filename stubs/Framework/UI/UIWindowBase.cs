// Replacement for the app framework's UIWindowBase: the hooks UIManager calls as a window opens and closes.
using System.Collections;

public delegate void UICallBack(UIWindowBase ui, params object[] objs);
public delegate void UIAnimCallBack(UIWindowBase ui, UICallBack callBack, params object[] objs);

public class UIWindowBase : UIBase
{
    public virtual void OnInit() { }
    public virtual void OnOpen() { }
    public virtual void OnShow() { }
    public virtual void OnRefresh() { }
    public virtual void OnClose() { }

    // Overrides play their animation, then run the base, which reports the end to UIManager.
    public virtual IEnumerator EnterAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, params object[] objs)
    {
        l_animComplete(this, l_callBack, objs);
        yield break;
    }

    public virtual IEnumerator ExitAnim(UIAnimCallBack l_animComplete, UICallBack l_callBack, params object[] objs)
    {
        l_animComplete(this, l_callBack, objs);
        yield break;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        OnShow();
    }
}
