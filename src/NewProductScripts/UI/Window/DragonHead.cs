/*
 * One head slot of the dragon window. It shows or hides the selection frame and the head image,
 * and keeps the dragon ID from the last non-null UpdateIcon, which GetHeadID returns.
 */
using UnityEngine;

using UnityEngine.UI;

public class DragonHead : UIBase
{
    private int dragonID;

    public void Select(bool select)
    {
        GetGameObject("img_select").SetActive(select);
    }

    public void UpdateIcon(string headName, int l_dragonID = 10000)
    {
        var headIcon = GetImage("img_head");

        var headObj = GetGameObject("img_head");

        if (headName == null)
        {
            headObj.SetActive(false);
        }
        else
        {
            headObj.SetActive(true);

            dragonID = l_dragonID;
			UGUITool.set_icon(headIcon, headName, false);
        }
    }

    public int GetHeadID()
    {
        return dragonID;
    }
}
