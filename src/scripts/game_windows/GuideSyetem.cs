/*
 * Shows the tutorial for the current level. The guide table is keyed by level number, and a
 * matching row opens GuideWindow with an optional highlight size and dragon. The guide record
 * stores which levels have shown a guide, and tapping the mask hides both extras and closes the
 * window.
 */
using UnityEngine;

/// <summary>
/// 新手引导：过关时按表 guide（主键为关卡号）显示这一关的引导（遮罩，special 为高亮图尺寸，dragon 显示龙），
/// 点击遮罩完成；记录 guide 保存已显示的引导
/// </summary>
public class GuideSyetem
{
    public static readonly GuideSyetem Instance = new GuideSyetem();

    private const string c_record = "guide";

    private GuideWindow m_window;

    /// <param name="isOnce">每个引导只显示一次</param>
    public void Start(bool isOnce)
    {
        string lv = Game.GetInstence().now_lv.ToString();
        SingleData s = DataManager.GetData("guide").GetLineFromKey(lv);
        if (s == null || (isOnce && RecordManager.GetBoolRecord(c_record, lv, false)))
        {
            return;
        }
        RecordManager.SaveRecord(c_record, lv, true);
        m_window = UIManager.OpenUIWindow<GuideWindow>();
        int[] size = s.GetIntArray("special");
        // special must hold exactly two ints, width and height. Any other length shows no
        // highlight.
        if (size.Length == 2)
        {
            m_window.ShowSpecialImage(new Vector2(size[0], size[1]));
        }
        if (s.GetBool("dragon"))
        {
            m_window.ShowDragon();
        }
        m_window.AddOnClickListener(m_window.m_mask.name, Btn_mask);
    }

    //点击遮罩：这一步完成
    private void Btn_mask(InputUIOnClickEvent e)
    {
        m_window.HideSpecialImage();
        m_window.HideDragon();
        UIManager.CloseUIWindow(m_window);
    }
}
