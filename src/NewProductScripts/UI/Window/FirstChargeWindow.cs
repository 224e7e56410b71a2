/*
 * Shows the two first-charge packages, normal and luxury, whose enum values also serve as shop
 * table keys 6 and 7. On open, each package's gain_items are laid out as icon-and-count items next
 * to its price. Each buy button carries its key as the click parameter, so Btn_cny can look up the
 * shop row, send a "ClickBuyDiamond" data event and pass the purchase to MainMenuStatus.Buy.
 * Closing clears the isopenfirstcharge flag, removes listeners and created items, and opens the
 * sign window.
 */
using System.Collections;
using UnityEngine;

public class FirstChargeWindow : UIWindowBase
{
    private enum BuyLv
    { 
        normal = 6,
        luxury = 7,
    }

    public override void OnClose()
    {
        PlayerModel.GetInstence().isopenfirstcharge = false;
        RemoveAllListener();
        CleanItem();
        UIManager.GetUI<LevelWindow>().OpenSignWindow();
    }

    public override void OnOpen()
    {
        PlayerModel.GetInstence().isopenfirstcharge = true;
        AddOnClickListener("btn_close", Btn_Close);
        // The parameter string, "6" or "7", is what Btn_cny reads back as e.m_pram.
        AddOnClickListener("btn_normal", Btn_Normal, ((int)BuyLv.normal).ToString());
        AddOnClickListener("btn_luxury", Btn_Luxury, ((int)BuyLv.luxury).ToString());
        ShowNormalItems();
        ShowLuxuryItems();
		// Root starts 1060 units up so EnterAnim can slide it down; ExitAnim slides it back to the
		// same height.
		GetGameObject ("root").GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (0, 1060, 0);
    }

    private void ShowLuxuryItems()
    {
        var shopData = PlayerModel.GetInstence().GetShopData();
        var itemData = PlayerModel.GetInstence().GetItemData();
        var luxuryData = shopData.GetLineFromKey(((int)BuyLv.luxury).ToString());
        // Each entry has the form "itemID:count". An entry such as "20:3" looks up item row "20"
        // and shows "3". Empty entries are skipped.
        var gainItems = luxuryData.GetStringArray("gain_items");
        for (int i = 0, imax = gainItems.Length; i < imax; ++i)
        {
            var item = gainItems[i];
            if (string.IsNullOrEmpty(item))
                continue;

            var itemArr = item.Split(':');
            var itemDataParam = itemData.GetLineFromKey(itemArr[0]);
            var funcNum = itemDataParam.GetInt("func");
            // Items whose func is from 10000 to 10006 inclusive are left out of the display.
            var isFunNumIn = (funcNum >= 10000) && (funcNum <= 10006);
            if (isFunNumIn)
                continue;

            var publicItem = CreateItem("public_item", "lay_luxury_items");
            UGUITool.set_icon(publicItem.GetImage("img_shop_icon"), itemDataParam.GetString("icon"),false);
            publicItem.SetText("txt_shop_num", itemArr[1]);
        }
        SetText("txt_luxury", "$" + luxuryData.GetString("cost"));
    }

    private void ShowNormalItems()
    {
        var shopData = PlayerModel.GetInstence().GetShopData();
        var itemData = PlayerModel.GetInstence().GetItemData();
        var normalData = shopData.GetLineFromKey(((int)BuyLv.normal).ToString());
        // Same layout as ShowLuxuryItems, for shop row 6 into lay_normal_items.
        var gainItems = normalData.GetStringArray("gain_items");
        for (int i = 0, imax = gainItems.Length; i < imax; ++i)
        {
            var item = gainItems[i];
            if (string.IsNullOrEmpty(item))
                continue;

            var itemArr = item.Split(':');
            var itemDataParam = itemData.GetLineFromKey(itemArr[0]);
            var funcNum = itemDataParam.GetInt("func");
            var isFunNumIn = (funcNum >= 10000) && (funcNum <= 10006);
            if (isFunNumIn)
                continue;


            var publicItem = CreateItem("public_item", "lay_normal_items");
			UGUITool.set_icon(publicItem.GetImage("img_shop_icon"), itemDataParam.GetString("icon"), false);
            publicItem.SetText("txt_shop_num", itemArr[1]);
        }
        SetText("txt_normal", "$" + normalData.GetString("cost"));
    }

    private void Btn_cny(InputUIOnClickEvent e)
    {
        Debug.Log(string.Format("====First Charge Buy Cny:{0}====", e.m_pram));
        var cnyData = PlayerModel.GetInstence().GetShopData().GetLineFromKey(e.m_pram);
        // The data event carries the shop row's "num" value and is sent before the purchase
        // prompt.
        PlayerModel.GetInstence().SendDataEvent("ClickBuyDiamond", cnyData.GetString("num"));
        ApplicationStatusManager.GetStatus<MainMenuStatus>().Buy(e, "您确定支付吗?", "已有道具");
    }
    private void Btn_Luxury(InputUIOnClickEvent e)
    {
        Btn_cny(e);
    }
    private void Btn_Normal(InputUIOnClickEvent e)
    {
        Btn_cny(e);
    }
    private void Btn_Close(InputUIOnClickEvent inputEvent)
    {
        ApplicationStatusManager.GetStatus<MainMenuStatus>().CloseFirstChargeWindow();
    }

   	public override IEnumerator EnterAnim (UIAnimCallBack l_animComplete, UICallBack l_callBack, object[] objs)
	{
		// The base EnterAnim starts when the 0.5 s slide ends; meanwhile the background fades in
		// over 0.2 s.
		AnimSystem.UguiMove (GetGameObject ("root"), null, new Vector3 (0, 0, 0), 0.5f, 0, InterpType.OutExpo, false, RepeatType.Once, -1, obj=>{
			StartCoroutine(base.EnterAnim (l_animComplete, l_callBack, objs));
		});
		AnimSystem.UguiAlpha (GetGameObject ("BG"), 0, 1, 0.2f);
        yield return new WaitForEndOfFrame();
    }
	public override IEnumerator ExitAnim (UIAnimCallBack l_animComplete, UICallBack l_callBack, object[] objs)
	{
		// The exit slides up in 0.4 s with InBack easing and only then runs the base exit.
		AnimSystem.UguiMove (GetGameObject ("root"), null,  new Vector3 (0, 1060, 0), 0.4f, 0, InterpType.InBack, false, RepeatType.Once, -1, o=>{
			StartCoroutine(base.ExitAnim (l_animComplete, l_callBack, objs));
		});
		AnimSystem.UguiAlpha (GetGameObject ("BG"), null	, 0, 0.2f);
        yield return new WaitForEndOfFrame();
    }
}
