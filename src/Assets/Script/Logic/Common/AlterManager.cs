/*
 * Single shared entry point for opening the game's pop-up windows through UIManager. Each method
 * opens or reuses one window type and passes its arguments to that window's SetContent. Alter
 * forwards its arguments unchanged, including the button labels and the cost and gift options.
 * ChangeEggColor and OpenPakageGift reuse a window that is already open, and ChangeEggColor also
 * shows it again. PopGoods keeps the last goods window in a field, and its steps must run in
 * order: open, fill content, show, then SetShowContent.
 */
using UnityEngine;

public class AlterManager  {
    private PopGoodsWindow popGoods;
    private PopGoodsNobgWindow pop;

    private static readonly AlterManager _inst = new AlterManager();
    #region 单例
    public static AlterManager GetInstence()
    {
        return _inst;
    }
    #endregion
    public delegate void AMfun();
    public delegate void AMfun_1(int id);
    public void Alter(string content, string title = null, int time = 0,AMfun ok = null, AMfun cancel = null, AMfun_1 apay = null,int costid = 0, int cost = 0,int costid_0 = 0,int costid_1 = 0, bool isGift = false, string ok_txt = "确定", string cancel_txt = "取消")  //弹框方法
    {
        AlterWindow alter = UIManager.OpenUIWindow<AlterWindow>();
        alter.SetContent(content, title, time, ok, cancel,apay,costid,cost,costid_0,costid_1, isGift, ok_txt, cancel_txt);
    }

    public void ChangeEggColor(Game.BoxData box, AMfun_1 ok = null, AMfun close = null) {
        // An existing instance is shown again and refilled rather than opened a second time.
        ChooseChangeToWindow window = UIManager.GetUI<ChooseChangeToWindow>();
        if (window != null) {
            window.Show();
        }
        else {
            window = UIManager.OpenUIWindow<ChooseChangeToWindow>();
        }
        window.SetContent(box, ok, close);
    }
    /// <summary>
	/// 获得物品
	/// </summary>
    public void PopGoods(string id, int num, int time = 0)
    {
        popGoods = UIManager.OpenUIWindow<PopGoodsWindow>();
        popGoods.SetContent(id, num, time);
        UIManager.ShowUI(popGoods);
        popGoods.SetShowContent();
    }
    /// <summary>
	/// pop无黑色底板
	/// </summary>
    public void PopGoodsNobg(string id, int num = 0, int time = 0)
    {
        PopGoodsNobgWindow goods = UIManager.OpenUIWindow<PopGoodsNobgWindow>();
        goods.SetContent(id, num, time);
    }
    /// <summary>
	/// 打开限时礼包
	/// </summary>
    public void OpenPakageGift(int shopid)
    {
        // Unlike ChangeEggColor, an existing window here is only refilled and Show is not called
        // on it.
        LimitedTimeWindow window = UIManager.GetUI<LimitedTimeWindow>();
        if (window == null)
        {
            window = UIManager.OpenUIWindow<LimitedTimeWindow>();
        }
        window.SetContent(shopid);
    }
}
