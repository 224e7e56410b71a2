/*
 * Popup for a single shop offer. SetContent fills the title, price and one reward icon per gained
 * item from the shop table, and remembers the shop id. Btn_buy passes that id to
 * MainMenuStatus.Buy and then closes the window. Icons are created under lay_icons and cleared on
 * every SetContent and on close.
 */
using UnityEngine;
using System;

public class LimitedTimeWindow : UIWindowBase
{
    /// <summary>
    /// Stays -1 until SetContent runs; Btn_buy does nothing while it is -1.
    /// </summary>
    int buyid = -1;

    public override void OnClose()
    {
        base.OnClose();
        RemoveAllListener();
        CleanItem();
    }

    public override void OnOpen()
    {
        AddOnClickListener("btn_close", Btn_close);
        AddOnClickListener("btn_buy", Btn_buy);
    }

    private void Btn_buy(InputUIOnClickEvent inputEvent)
    {

        if (buyid == -1)
        {
            return;
        }
        InputUIOnClickEvent oe = new InputUIOnClickEvent();
        oe.m_pram = buyid.ToString();
        ApplicationStatusManager.GetStatus<MainMenuStatus>().Buy(oe, "您确定支付吗?", "已有道具");
        ApplicationStatusManager.GetStatus<MainMenuStatus>().CloseLimitedTimeWindow();

    }

    private void Btn_close(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<MainMenuStatus>().CloseLimitedTimeWindow();
    }

    internal void SetContent(int shopid)
    {
        // Stored before the lookup, so an unknown shop id still leaves it set while nothing is
        // shown.
        buyid = shopid;

        CleanItem();

        Debug.Log("====shopid" + shopid);
        SingleData item_data = PlayerModel.GetInstence().GetShopData().GetLineFromKey(shopid.ToString());
        if (item_data == null)
        {
            return;
        }
        //一次性道具
        SetText("txt_buy_num", item_data.GetString("cost"));
        SetText("txt_title", item_data.GetString("item_name"));
        string itemid = item_data.GetString("item");
        string icon = item_data.GetString("icon");
        string[] gain_items = item_data.GetStringArray("gain_items");
        int gain_nums = gain_items.Length;

        // With no gain_items, the offer is a single icon built from the shop row's own num and
        // icon. A num of 99999 swaps the number text for spaces and shows img_limited_icon.
        if (gain_nums < 1)
        {
            UIBase item = CreateItem("item_gift", "lay_icons");
            int num = item_data.GetInt("num");
            item.SetText("txt_icon_num", "+ " + num.ToString());
            if (num == 99999)
            {
                item.SetText("txt_icon_num", "+             ");
            }
            item.SetActive("img_limited_icon", num == 99999);
            UGUITool.set_icon(item.GetImage("img_icon"), icon);
        }
        else
        {
            // Each non-empty gain_items entry is split at ':' into item id and count, kept at the
            // same index. Empty entries leave null slots that the second loop skips.
            string[] list_itemid = new string[gain_nums];
            string[] list_num = new string[gain_nums];
            for (int i = 0; i < gain_nums; ++i)
            {
                if (string.IsNullOrEmpty(gain_items[i]))
                {
                    continue;
                }

                string[] get = gain_items[i].Split(':');

                list_itemid[i] = get[0];
                list_num[i] = get[1];
            }

            for (int j = 0; j < gain_nums; ++j)
            {
                string _itemid = list_itemid[j];
                // Entries with id "112" get no icon. Icons come from the item table by id, so an
                // entry "5:3" shows item 5's icon with "+ 3".
                if (string.IsNullOrEmpty(_itemid) || _itemid == "112")
                {
                    continue;
                }
                string _icon = string.Empty;


                UIBase item = CreateItem("item_gift", "lay_icons");
                SingleData data = PlayerModel.GetInstence().GetItemData().GetLineFromKey(list_itemid[j]);
                _icon = data.GetString("icon");


                int num = int.Parse(list_num[j]);
                item.SetText("txt_icon_num", "+ " + list_num[j]);
                if (num == 99999)
                {
                    //特殊情况
                    item.SetText("txt_icon_num", "+             ");
                }
                item.SetActive("img_limited_icon", num == 99999);
                UGUITool.set_icon(item.GetImage("img_icon"), _icon);
            }
        }
    }
}
