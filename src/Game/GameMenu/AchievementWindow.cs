/*
 * Lists achievements. OnInit creates one item per row of the achievement table, in TableIDs order,
 * and binds each get button to that row's id. OnOpen and each claim redraw every item from
 * AchievementModel: name, progress, reward icon and count, and whether the claim button or the got
 * mark shows. Items are matched to rows by index, so the rows must keep the count and order they
 * had at OnInit.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 成就界面：每个成就一个条目（AchievementItem），达成后可领取一次奖励
/// </summary>
public class AchievementWindow : UIWindowBase
{
    private List<UIBase> items = new List<UIBase>();

    public override void OnInit()
    {
        foreach (string id in AchievementModel.GetData().TableIDs)
        {
            UIBase item = CreateItem("AchievementItem", "lay_items");
            item.AddOnClickListener("btn_get", Btn_get, id);
            items.Add(item);
        }
    }

    public override void OnOpen()
    {
        AddOnClickListener("btn_close", Btn_close);
        UpdateItems();
    }

    private void UpdateItems()
    {
        DataTable t = AchievementModel.GetData();
        for (int i = 0; i < t.TableIDs.Count; i++)
        {
            string id = t.TableIDs[i];
            SingleData s = t.GetLineFromKey(id);
            SingleData reward = PlayerModel.GetInstence().GetItemData().GetLineFromKey(s.GetString("item_id"));
            int target = s.GetInt("target");
            items[i].SetText("txt_name", s.GetString("name"));
            // Progress is capped at the target, so 15 against a target of 10 shows 10/10.
            items[i].SetText("txt_val", Mathf.Min(AchievementModel.GetAchievementVal(id), target) + "/" + target);
            UGUITool.set_icon(items[i].GetImage("img_icon"), reward.GetString("icon"));
            items[i].SetText("txt_num", "x" + s.GetInt("item_num"));
            items[i].SetActive("btn_get", AchievementModel.CanGet(id));
            items[i].SetActive("txt_got", AchievementModel.IsGot(id));
        }
    }

    private void Btn_get(InputUIOnClickEvent e)
    {
        AchievementModel.GetReward(e.m_pram);
        UpdateItems();
    }

    private void Btn_close(InputUIOnClickEvent e)
    {
        UIManager.CloseUIWindow(this);
    }
}
