/*
 * Shows an item reward that arrives in two steps. SetContent stores the id, count and delay, sets
 * up the icon, and prepares a gift dragon if the item's type is 2. SetShowContent then reveals the
 * dragon and schedules an automatic close. OnShow blocks taps for 1.5 s, fades the layer in and
 * plays a sound. Every close path goes through Btn_close, which _lock and _isclose gate, so the
 * window closes once even when several timers fire.
 */
using UnityEngine;

public class PopGoodsWindow : UIWindowBase
{
    public PopGoodsWindow()
    {
    }

    public override void OnClose()
    {
        base.RemoveAllListener();
        if (this.ad != null)
        {
            AnimSystem.StopAnim(this.ad, false);
        }
        this.ad = null;
        this._lock = false;
        // Setting _isclose here makes any still-pending timer skip Btn_close once the window has
        // closed.
        this._isclose = true;
    }

    public override void OnShow()
    {
        // Taps are ignored for the first 1.5 s, so the reward cannot be dismissed by accident as
        // it appears.
        this._lock = true;
        this._isclose = false;
        Timer.DelayCallBack(1.5f, delegate (object[] a)
        {
            this._lock = false;
        }, new object[0]);
        AnimSystem.UguiAlpha(base.GetGameObject("ani_lay"), 0f, 1f, 0.3f, 0f, InterpType.Default, true, false, RepeatType.Once, -1, null, null);
        base.GetGameObject("ani_lay").transform.localPosition = Vector3.zero;
        PlayAudio.PlayFX("getDiamond", 0f, 1f);
    }

    public override void OnOpen()
    {
        base.AddOnClickListener("btn_img_bg", new InputEventHandle<InputUIOnClickEvent>(this.Btn_close), null);
    }

    /// <summary>
    /// Returns while locked. Timers clear _lock before calling this method, so automatic closing
    /// still works inside the 1.5 s window.
    /// </summary>
    private void Btn_close(InputUIOnClickEvent e)
    {
        if (this._lock)
        {
            return;
        }
        if (!this._isclose)
        {
            this._isclose = true;
            if (this.isdragon)
            {
                DragonManager.ClearGiftDragon();
            }
            UIManager.CloseUIWindow(this, true, null, new object[0]);
        }
    }

    /// <summary>
    /// Relies on SetContent having run first, since this method reads _go and _time. When both
    /// methods schedule timers, whichever fires second finds _isclose set and does nothing.
    /// </summary>
    internal void SetShowContent()
    {
        if (this.isdragon)
        {
            // The dragon was created inactive in SetContent; it appears here and rises 0.2 units
            // into place.
            this._go.SetActive(true);
            Vector3 position = this._go.transform.position;
            AnimSystem.Move(this._go, this._go.transform.position - Vector3.up * 0.2f, position, 0f, 0.6f, true, InterpType.Default, false, RepeatType.Once, -1, null, null, null);
        }
        Timer.DelayCallBack(this._time, delegate (object[] a)
        {
            this._lock = false;
            if (!this._isclose)
            {
                this.Btn_close(null);
            }
        }, new object[0]);
    }

    internal void SetContent(string id, int num, int time)
    {
        this._id = id;
        this._num = num;
        this._time = time;
        base.SetText("txt_num", num.ToString());
        SingleData lineFromKey = PlayerModel.GetInstence().GetItemData().GetLineFromKey(id);
        // Type 2 marks a dragon. For a dragon, the number, icon and background are hidden so that
        // only the 3D model shows.
        this.isdragon = (lineFromKey.GetInt("type") == 2);
        base.SetActive("txt_num", !this.isdragon);
        base.SetActive("img_icon", !this.isdragon);
        base.SetActive("img_item_bg", !this.isdragon);
        if (this.isdragon)
        {
            this._go = DragonManager.CreatGiftDragon(PlayerModel.GetInstence().GetDragonData().GetLineFromKey(lineFromKey.GetString("func")).GetString("mold"));
            this._go.SetActive(false);
            DragonManager.PlayGiftDragonAnim();
        }
        UGUITool.set_icon(base.GetImage("img_icon"), lineFromKey.GetString("icon"), false);
        // A time of 0 or less schedules nothing here and only unlocks taps, so the window stays
        // until it is tapped or SetShowContent's timer closes it.
        if (time > 0)
        {
            Timer.DelayCallBack(time, delegate (object[] o)
            {
                this._lock = false;
                if (!this._isclose)
                {
                    this.Btn_close(null);
                }
            }, new object[0]);
        }
        else
        {
            this._lock = false;
        }
    }

    private AnimData ad;

    private bool _isclose;

    private bool _lock;

    private GameObject _go;

    private int _num;

    private int _time;

    private string _id = "0";

    private bool isdragon;
}
