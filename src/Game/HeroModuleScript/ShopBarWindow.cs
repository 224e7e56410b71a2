/// <summary>
/// Drives the top bar showing diamonds, dragon soul and power, plus the health-refill countdown. It
/// subscribes to property-change and health-timer events while open, and calls both handlers once
/// in OnOpen so the bar is filled at once. When power is 99999, the power number, add button and
/// timer are hidden and a limited badge appears. The add buttons preset ShoppingWindow's static tab
/// and shop id before opening the shop, and it also registers the dragon-soul icon's screen
/// position with BoxManager under "dragonspirit_pos".
/// </summary>
public class ShopBarWindow : UIWindowBase
{
    public ShopBarWindow()
    {
    }

    public override void OnClose()
    {
        base.OnClose();
        GlobalEvent.RemoveEvent(PlayerModel.PlayerModelEvents.hero_property_change, new EventHandle(this.Hero_Property_Change));
        GlobalEvent.RemoveEvent(PlayerModel.PlayerModelEvents.event_4_time_health, new EventHandle(this.Health_Time));
    }

    public override void OnOpen()
    {
        GlobalEvent.AddEvent(PlayerModel.PlayerModelEvents.hero_property_change, new EventHandle(this.Hero_Property_Change), false);
        GlobalEvent.AddEvent(PlayerModel.PlayerModelEvents.event_4_time_health, new EventHandle(this.Health_Time), false);
        base.AddOnClickListener("btn_diamond_add", new InputEventHandle<InputUIOnClickEvent>(this.Btn_diamond_add), null);
        base.AddOnClickListener("btn_dragonspirit_add", new InputEventHandle<InputUIOnClickEvent>(this.Btn_dragonspirit_add), null);
        base.AddOnClickListener("btn_power_add", new InputEventHandle<InputUIOnClickEvent>(this.Btn_power_add), null);
        // This must run before Health_Time, which checks the power field that this call sets.
        this.Hero_Property_Change(new object[0]);
        this.Health_Time(new object[0]);
        BoxManager.GetInstance().SetUIPos("dragonspirit_pos", base.GetPosition("img_dragonspirit_icon", false));
    }

    /// <summary>
    /// Returns early when power is 99999, because the timer is hidden then. A remaining time of -1
    /// shows the full text; any other value shows minutes and seconds, so 125 becomes "02 : 05".
    /// </summary>
    private void Health_Time(params object[] args)
    {
        if (this.power == 99999)
        {
            return;
        }
        int heal_rem_time = PlayerModel.hero.heal_rem_time;
        if (heal_rem_time == -1)
        {
            base.SetText("txt_time", "已满");
        }
        else
        {
            int minutes = heal_rem_time / 60;
            int seconds = heal_rem_time % 60;
            base.SetText("txt_time", string.Format("{0:00} : {1:00}", minutes, seconds));
        }
    }

    /// <summary>
    /// Reads diamonds, dragon soul and power from PlayerModel and refreshes their labels. It also
    /// caches power for Health_Time.
    /// </summary>
    private void Hero_Property_Change(params object[] args)
    {
        base.SetText("txt_diamond_num", PlayerModel.GetInstence().GetDiamond().ToString());
        base.SetText("txt_dragonspirit_num", PlayerModel.GetInstence().GetDragonSoul().ToString());
        this.power = PlayerModel.GetInstence().GetPower();
        base.SetActive("btn_power_add", this.power != 99999);
        base.SetActive("txt_time", this.power != 99999);

        base.SetActive("txt_power_num", this.power != 99999);

        base.SetActive("img_limited", this.power == 99999);

        base.SetText("txt_power_num", this.power.ToString());
    }

    private void Btn_power_add(InputUIOnClickEvent inputEvent)
    {
        // Opens the shop on the props tab with shop id 6 selected.
        ShoppingWindow.btn_idx = ShoppingWindow.Shopping.props;
        ShoppingWindow.set_shop_id = 6;
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenShopingWindow();
    }

    private void Btn_dragonspirit_add(InputUIOnClickEvent inputEvent)
    {
        // Sets only the tab, so any shop id left in ShoppingWindow's static field from before
        // carries over.
        ShoppingWindow.btn_idx = ShoppingWindow.Shopping.props;
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenShopingWindow();
    }

    private void Btn_diamond_add(InputUIOnClickEvent inputEvent)
    {
        // Changes no static selection, so the shop opens with whatever tab and id were set last.
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenShopingWindow();
    }

    /// <summary>
    /// Stays -1 until Hero_Property_Change first runs, so Health_Time does not mistake it for
    /// 99999.
    /// </summary>
    private int power = -1;
}
