/// <summary>
/// 每日签到：28天一轮，每天领一次表 sign 里当天的奖励
/// </summary>
public class SignInWindow : UIWindowBase
{
    public override void OnOpen()
    {
        AddOnClickListener("btn_close", Btn_close);
        AddOnClickListener("btn_signin", Btn_sign);
        UpdateSign();
    }

    //显示今天的奖励（已签到则为今天签的那天）
    private void UpdateSign()
    {
        bool canSign = PlayerModel.GetInstence().GetCanSign();
        // The day shown is the next one to claim when signing is open, otherwise the one already
        // claimed. A count of 5 shows day 6 before signing and day 5 after. A count of 0 after
        // signing shows day 28.
        int day = PlayerModel.GetInstence().GetSignDay();
        if (canSign)
        {
            day++;
        }
        else if (day == 0)
        {
            day = 28;
        }
        SingleData s = DataManager.GetData("sign").GetLineFromKey(day.ToString());
        SingleData item = PlayerModel.GetInstence().GetItemData().GetLineFromKey(s.GetString("item_id"));
        SetText("txt_day", "第" + day + "天");
        UGUITool.set_icon(GetImage("img_icon"), item.GetString("icon"));
        SetText("txt_num", "x" + s.GetInt("item_num"));
        SetActive("btn_signin", canSign);
        SetActive("txt_signed", !canSign);
    }

    //签到：SetSign 发奖励并弹出物品
    private void Btn_sign(InputUIOnClickEvent e)
    {
        // The check is repeated here so a second tap after signing grants nothing.
        if (PlayerModel.GetInstence().GetCanSign())
        {
            PlayerModel.GetInstence().SetSign();
            UIManager.GetUI<LevelWindow>().UpdateSignNew();
            UpdateSign();
        }
    }

    private void Btn_close(InputUIOnClickEvent e)
    {
        UIManager.CloseUIWindow(this);
    }
}
