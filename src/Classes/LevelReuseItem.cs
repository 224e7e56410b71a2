/*
 * Fills one page of the normal-level scroll map with eight level buttons. It shows each played
 * level's stars and marks the next level to play with a pooled effect. Clicking an unlocked level
 * records it in MainMenuStatus and GameStatus and opens LevelInformationWindow, which then shows
 * GameStatus.curr_lv because view_curr_lv is set to -1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 关卡界面-子窗口
/// </summary>
public class LevelReuseItem : ReusingScrollItemBase {
    /// <summary>
    /// Anchored positions of the eight buttons, keyed by slot and rebuilt on every SetContent.
    /// </summary>
    public Dictionary<int, UnityEngine.Vector3> all_item_pos;
    /// <summary>
    /// Number of levels per scroll item, used for numbering and for detecting the last page.
    /// </summary>
    int page = 8;
    int slv = 0;
    GameObject openeff;

    private Dictionary<int, UIBase> all_lvs_items;
    public override void SetContent(int index, Dictionary<string, object> data) {
        // The marker effect goes back to the pool before rebuilding so a reused scroll item does
        // not keep the previous page's marker.
        if (openeff != null) {
            GameObjectManager.DestroyGameObjectByPool(openeff);
        }
        openeff = null;
        CleanItem(false);
        all_lvs_items = new Dictionary<int, UIBase>();
        all_item_pos = new Dictionary<int, UnityEngine.Vector3>();
        int all_stage = LevelInfo.GetAllNormalMapNum();
        //开始状态, 具体关卡数量
        string item = "Level_Item_1";
        if (index == 0) {
            item = "Level_Item_0";
        }
        // The last page index is all_stage / page. For example, 50 stages give 50/8 = 6, so page
        // 6, holding levels 49–56, uses Level_Item_2.
        if (index > 0 && index == all_stage / page) {
            item = "Level_Item_2";
        }
        UIBase lv_item = CreateItem(item, "Level_Item");
        lv_item.RemoveAllListener();
        lv_item.SetPosition(item);
        for (int i = 0; i < page; i++) {
            string btn = string.Format("Level_Item_btn_{0}", i);
            // For example, page 2, slot 3 gives 2×8+3+1 = 20.
            int lv_index = index * page + i + 1;

            all_item_pos.Add(i, lv_item.GetRectTransform(btn).anchoredPosition);
            // Every level on the page maps to the same item object.
            all_lvs_items.Add(lv_index, lv_item);
            lv_item.AddOnClickListener(btn, new InputEventHandle<InputUIOnClickEvent>(Btn_lv), lv_index.ToString());
            lv_item.SetActive("img_egg_0_" + i, false);
            lv_item.SetActive("img_egg_3_" + i, true);
            lv_item.SetActive("start_0_0_" + i, false);
            lv_item.SetActive("start_0_1_" + i, false);
            lv_item.SetActive("start_0_2_" + i, false);
            lv_item.SetActive("start_0_3_" + i, false);
            lv_item.SetActive("start_0_4_" + i, false);
            lv_item.SetActive("start_on_0_0_" + i, false);
            lv_item.SetActive("start_on_0_1_" + i, false);
            lv_item.SetActive("start_on_0_2_" + i, false);
            lv_item.SetActive("start_on_0_3_" + i, false);
            lv_item.SetActive("start_on_0_4_" + i, false);
            
            // Levels past the last one keep the reset state: only the egg_3 image, no number.
            if (lv_index > all_stage) {
                continue;
            }
            lv_item.SetText("txt_num_0_1_" + i, lv_index.ToString());

            //根据存档判断显示几颗星
            int stars = PlayerModel.GetInstence().GetStart(lv_index);
            bool curr = stars > 0;
            if (curr) {
                lv_item.SetActive("img_egg_3_" + i, false);
                lv_item.SetActive("img_egg_0_" + i, curr);
                // Here curr is always true, so any played level shows three star frames, and the
                // fourth and fifth frames appear only with 4 or 5 stars. For example, 2 stars show
                // three frames with the first two lit.
                lv_item.SetActive("start_0_0_" + i, stars > 0 || curr);
                lv_item.SetActive("start_0_1_" + i, stars > 1 || curr);
                lv_item.SetActive("start_0_2_" + i, stars > 2 || curr);
                lv_item.SetActive("start_0_3_" + i, stars > 3);
                lv_item.SetActive("start_0_4_" + i, stars > 4);
                lv_item.SetActive("start_on_0_0_" + i, stars > 0);
                lv_item.SetActive("start_on_0_1_" + i, stars > 1);
                lv_item.SetActive("start_on_0_2_" + i, stars > 2);
                lv_item.SetActive("start_on_0_3_" + i, stars > 3);
                lv_item.SetActive("start_on_0_4_" + i, stars > 4);
            }
            int close = PlayerModel.GetInstence().GetClearStage();
            int open = close + 1;
            // The next playable level is cleared + 1, capped at the last level. For example, 12
            // cleared marks level 13 with the effect.
            open = open > all_stage ? all_stage : open;
            if (open == lv_index) {
                openeff = GameObjectManager.CreateGameObjectByPool("Effect_xuanzeguanka", lv_item.GetGameObject(btn));
                openeff.transform.localScale = UnityEngine.Vector3.one;
                openeff.GetComponent<RectTransform>().localPosition = UnityEngine.Vector3.zero;
                openeff.GetComponent<RectTransform>().anchoredPosition = UnityEngine.Vector2.zero;

                lv_item.SetActive("img_egg_3_" + i, false);
                lv_item.SetActive("start_0_0_" + i, true);
                lv_item.SetActive("start_0_1_" + i, true);
                lv_item.SetActive("start_0_2_" + i, true);
                lv_item.SetActive("img_egg_0_" + i, false);
            }
        }
    }
    private void Btn_lv(InputUIOnClickEvent e) {
        int lv = int.Parse(e.m_pram);
        // A repeat click is ignored until LevelInformationWindow.OnClose resets select_level.
        if (lv == MainMenuStatus.select_level) {
            return;
        }
        // The selection is recorded before the lock check, so a locked level also becomes
        // select_level.
        MainMenuStatus.select_level = lv;
        int current = PlayerModel.GetInstence().GetClearStage();
        int all_level = LevelInfo.GetAllNormalMapNum();
        int open = current + 1;
        if (open >= all_level) {
            open = all_level;
        }
        // Levels above the next playable one are locked and the click does nothing more.
        if (lv > open) {
            return;
        }
        LevelWindow.lastSelectLevel = lv;
        GameStatus.curr_lv = lv;

        // Setting -1 makes LevelInformationWindow fall back to curr_lv.
        GameStatus.view_curr_lv = -1;
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenLevelInformationWindow();
    }
}
