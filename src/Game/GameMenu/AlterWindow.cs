/// <summary>
/// 弹框（AlterManager.Alter）
/// </summary>
public class AlterWindow : UIWindowBase
{
    private AlterManager.AMfun _ok;
    private AlterManager.AMfun _cancel;
    private AlterManager.AMfun_1 _apay;
    /// <summary>
    /// Counts SetContent calls. Each auto-close timer captures the value that was current when it
    /// was set.
    /// </summary>
    private int _serial;

    public override void OnOpen()
    {
        AddOnClickListener("btn_ok", Btn_ok);
        AddOnClickListener("btn_cancel", Btn_cancel);
    }

    public override void OnClose()
    {
        RemoveAllListener();
    }

    /// <param name="time">大于0时 time 秒后自动关闭</param>
    /// <param name="apay">购买选项：商店 costid_0 / costid_1</param>
    public void SetContent(string content, string title, int time, AlterManager.AMfun ok, AlterManager.AMfun cancel, AlterManager.AMfun_1 apay, int costid, int cost, int costid_0, int costid_1, bool isGift, string ok_txt, string cancel_txt)
    {
        _ok = ok;
        _cancel = cancel;
        _apay = apay;
        // A null title hides the title text.
        SetActive("txt_title", title != null);
        SetText("txt_title", title);
        SetText("txt_content", content);
        SetText("txt_ok", ok_txt);
        SetText("txt_cancel", cancel_txt);
        // The cancel button shows for a cancel action or a pay action. With neither, only OK
        // remains.
        SetActive("btn_cancel", cancel != null || apay != null);
        SetActive("lay_pay", apay != null);
        if (apay != null)
        {
            SetPay(0, costid_0);
            SetPay(1, costid_1);
        }
        // If SetContent runs again before a timer fires, the serial no longer matches and that
        // older timer leaves the window open. For example, a 3-second alert (serial 1) replaced
        // after 1 s by another (serial 2): the first timer sees 1 ≠ 2 and does nothing.
        int serial = ++_serial;
        if (time > 0)
        {
            Timer.DelayCallBack(time, (o) =>
            {
                if (serial == _serial)
                {
                    UIManager.CloseUIWindow(this);
                }
            });
        }
    }

    /// <summary>
    /// 购买选项：商店的物品、数量和价格
    /// </summary>
    private void SetPay(int index, int shopid)
    {
        SingleData s = PlayerModel.GetInstence().GetShopData().GetLineFromKey(shopid.ToString());
        UGUITool.set_icon(GetImage("img_buy_" + index), s.GetString("icon"));
        SetText("txt_buy_" + index, s.GetString("item_name"));
        SetText("txt_buycost_" + index, s.GetString("cost"));
        // The buy buttons pass the shop id as text, and Btn_buy parses it back. OnClose's
        // RemoveAllListener drops these listeners.
        AddOnClickListener("btn_buy_" + index, Btn_buy, shopid.ToString());
    }

    private void Btn_ok(InputUIOnClickEvent e)
    {
        // The window closes before the stored action runs.
        UIManager.CloseUIWindow(this);
        if (_ok != null)
        {
            _ok();
        }
    }

    private void Btn_cancel(InputUIOnClickEvent e)
    {
        UIManager.CloseUIWindow(this);
        if (_cancel != null)
        {
            _cancel();
        }
    }

    private void Btn_buy(InputUIOnClickEvent e)
    {
        UIManager.CloseUIWindow(this);
        _apay(int.Parse(e.m_pram));
    }
}
