/// <summary>
/// 商店：分页显示商店表（列 tab）的商品
/// </summary>
public class ShoppingWindow : UIWindowBase
{
    public enum Shopping
    {
        props,  //道具
        langua, //南瓜
    }

    //打开的分页
    public static Shopping btn_idx = Shopping.props;
    //打开时定位的商品 -1为不定位
    public static int set_shop_id = -1;

    public override void OnOpen()
    {
        PlayerModel.GetInstence().isopenshop = true;
        AddOnClickListener("btn_close", Btn_close);
        AddOnClickListener("btn_props", Btn_tab, ((int)Shopping.props).ToString());
        AddOnClickListener("btn_langua", Btn_tab, ((int)Shopping.langua).ToString());
        AddOnClickListener("btn_pingjia", Btn_pingjia);
        ShowTab();
    }

    public override void OnClose()
    {
        PlayerModel.GetInstence().isopenshop = false;
        RemoveAllListener();
        CleanItem();
        btn_idx = Shopping.props;
        set_shop_id = -1;
    }

    private void ShowTab()
    {
        // Items from the previous tab are removed before rebuilding, so switching tabs does not
        // stack lists.
        CleanItem();
        SetActive("img_props_on", btn_idx == Shopping.props);
        SetActive("img_langua_on", btn_idx == Shopping.langua);
        // The rating button shows only on the props tab, and only until SetPingjia has been
        // called.
        SetActive("btn_pingjia", btn_idx == Shopping.props && !PlayerModel.GetInstence().GetPingjia());

        DataTable t = PlayerModel.GetInstence().GetShopData();
        foreach (string id in t.TableIDs)
        {
            SingleData s = t.GetLineFromKey(id);
            // A row is kept only when its tab column equals the enum name, "props" or "langua".
            if (s.GetString("tab") != btn_idx.ToString())
            {
                continue;
            }
            // A pay value of 0 marks a cash item: its cost gets a "$" prefix and the diamond icon
            // hides. Any other pay value is paid with that item, shown as diamonds.
            bool cash = s.GetInt("pay") == 0;
            UIBase item = CreateItem("shop_item", "lay_items");
            UGUITool.set_icon(item.GetImage("img_icon"), s.GetString("icon"));
            item.SetText("txt_name", s.GetString("item_name"));
            item.SetText("txt_num", "x" + s.GetString("num"));
            item.SetText("txt_cost", (cash ? "$" : "") + s.GetString("cost"));
            item.SetActive("img_diamond", !cash);
            item.SetActive("img_select", s.GetInt("id") == set_shop_id);
            item.AddOnClickListener("btn_buy", Btn_buy, id);
        }
    }

    private void Btn_tab(InputUIOnClickEvent e)
    {
        // The parameter is the enum's number as text, as set in OnOpen.
        btn_idx = (Shopping)int.Parse(e.m_pram);
        ShowTab();
    }

    /// <summary>
    /// 购买：现金商品走支付，其余用 pay 道具（钻石）购买
    /// </summary>
    private void Btn_buy(InputUIOnClickEvent e)
    {
        SingleData s = PlayerModel.GetInstence().GetShopData().GetLineFromKey(e.m_pram);
        // Cash items go through MainMenuStatus.Buy, which checks GetPkgCanBuy and asks for
        // confirmation.
        if (s.GetInt("pay") == 0)
        {
            ApplicationStatusManager.GetStatus<MainMenuStatus>().Buy(e, "您确定支付吗?", "已有道具");
            return;
        }
        // Other items are bought through BuyItem. Success pops the row's item and num, and failure
        // shows the low-balance alert.
        PlayerModel.GetInstence().BuyItem(e.m_pram, (string id) =>
        {
            AlterManager.GetInstence().PopGoods(s.GetString("item"), s.GetInt("num"), 2);
        }, (string error) =>
        {
            AlterManager.GetInstence().Alter("余额不足!");
        });
    }

    /// <summary>
    /// 评价游戏（只一次）
    /// </summary>
    private void Btn_pingjia(InputUIOnClickEvent e)
    {
        PlayerModel.GetInstence().SetPingjia();
        SetActive("btn_pingjia", false);
    }

    private void Btn_close(InputUIOnClickEvent e)
    {
        UIManager.CloseUIWindow(this);
    }
}
