/*
 * Pops up a reward, taken from the shop table or the item table, with a fade-in and a sound. When
 * the item's "func" falls in 10000–10006, it shows a 3D gift dragon instead of the background.
 * SetContent is called after opening, fills the count and icon, and starts a timer that closes the
 * window automatically. A tap, or that timer, runs Btn_close. Btn_close fades the layer out and
 * moves it up, then clears any dragon and closes the window. _isclose makes sure this closing
 * sequence runs only once.
 */
using UnityEngine;

public class PopGoodsNobgWindow : UIWindowBase
{
    public PopGoodsNobgWindow()
    {
    }

    public override void OnClose()
    {
        // The flags are reset and the auto-close timer is destroyed, so a pending timer cannot
        // call Btn_close after the window is gone.
        this._lock = false;
        this._isclose = false;
        Timer.DestroyTimer(this._timer);
    }

    public override void OnOpen()
    {
        base.AddOnClickListener("btn_img_bg", new InputEventHandle<InputUIOnClickEvent>(this.Btn_close), null);
        AnimSystem.UguiAlpha(base.GetGameObject("ani_lay"), 0f, 1f, 0.2f, 0f, InterpType.Default, true, false, RepeatType.Once, -1, null, null);
        // The layer is reset to zero because the close animation moves it 200 units up.
        base.GetGameObject("ani_lay").transform.localPosition = Vector3.zero;
        PlayAudio.PlayFX("getDiamond", 0f, 1f);
    }

    private void Btn_close(InputUIOnClickEvent e)
    {
        if (this._lock)
        {
            return;
        }
        // A second tap, or the timer firing during the closing animation, hits this flag and does
        // nothing.
        if (!this._isclose)
        {
            this._isclose = true;
            AnimSystem.StopAnim(base.gameObject, false);
            AnimSystem.UguiAlpha(base.GetGameObject("ani_lay"), 1f, 0f, 0.2f, 0f, InterpType.Default, true, false, RepeatType.Once, -1, null, null);
            AnimSystem.Move(base.GetGameObject("ani_lay"), Vector3.up, Vector3.up * 200f, 0f, 0.3f, true, InterpType.Default, false, RepeatType.Once, -1, null, delegate (object[] a)
            {
                if (this._isdragon)
                {
                    DragonManager.ClearGiftDragon();
                }
                UIManager.CloseUIWindow(this, true, null, new object[0]);
            }, null);
        }
    }

    /// <summary>
    /// A num of 0 means the row comes from the shop table and the count comes from its "num"
    /// column. Any other num reads the item table and displays num itself.
    /// </summary>
    internal void SetContent(string id, int num = 0, int time = 2)
    {
        DataTable dataTable = PlayerModel.GetInstence().GetShopData();
        if (num != 0)
        {
            dataTable = PlayerModel.GetInstence().GetItemData();
        }
        SingleData lineFromKey = dataTable.GetLineFromKey(id);
        if (num != 0)
        {
            int func = lineFromKey.GetInt("func");
            // The range check is inclusive: func 10000 or 10006 counts as a dragon, and 10007 does
            // not.
            this._isdragon = func >= 10000 && func <= 10006;
        }
        else
        {
            this._isdragon = false;
        }
        base.SetActive("img_item_bg", !this._isdragon);
        if (this._isdragon)
        {
            // The item's func value is the key into the dragon table, whose "mold" column picks
            // the model.
            GameObject dragon = DragonManager.CreatGiftDragon(PlayerModel.GetInstence().GetDragonData().GetLineFromKey(lineFromKey.GetString("func")).GetString("mold"));
            dragon.SetActive(false);
            DragonManager.PlayGiftDragonAnim();
            dragon.SetActive(true);
            Vector3 position = dragon.transform.position;
            // The dragon rises 0.2 units from below into its original position.
            AnimSystem.Move(dragon, dragon.transform.position - Vector3.up * 0.2f, position, 0f, 0.6f, true, InterpType.Default, false, RepeatType.Once, -1, null, null, null);
        }
        int tableNum = 0;
        if (num == 0)
        {
            tableNum = lineFromKey.GetInt("num");
            base.SetText("txt_num", lineFromKey.GetString("num"));
        }
        else
        {
            base.SetText("txt_num", num.ToString());
        }
        // Only one of the two sources is non-zero. For example, num 0 with a table num of 5 gives
        // 5, and num 3 gives 3.
        int shownNum = Mathf.Max(tableNum, num);
        if (shownNum == 99999)
        {
            base.SetText("txt_num", "+");
        }
        base.SetActive("img_limited_icon", shownNum == 99999);
        UGUITool.set_icon(base.GetImage("img_icon"), lineFromKey.GetString("icon"), false);
        // After time seconds (2 by default), the lock is cleared and the same close path as a tap
        // runs.
        this._timer = Timer.DelayCallBack(time, delegate (object[] a)
        {
            this._lock = false;
            this.Btn_close(null);
        }, new object[0]);
    }

    private bool _lock;

    private bool _isclose;

    private bool _isdragon;

    private TimerEvent _timer;
}
