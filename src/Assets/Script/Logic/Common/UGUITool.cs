/*
 * Loads a texture by name through ResourceManager, wraps it in a new centre-pivoted Sprite on each
 * call, and assigns it to a UI Image or a SpriteRenderer.
 */
using UnityEngine;
using UnityEngine.UI;

public class UGUITool
{
    /// <summary>
    /// 设置Image图片，isNativeSize 时按图片原尺寸
    /// </summary>
    public static void set_icon(Image img, string name, bool isNativeSize = false)
    {
        Sprite sp = GetSprite(name);
        img.sprite = sp;
        if (isNativeSize && sp.texture != null)
        {
            img.GetComponent<RectTransform>().sizeDelta = new Vector2(sp.texture.width, sp.texture.height);
        }
    }

    /// <summary>
    /// 设置SpriteRenderer图片
    /// </summary>
    public static void set_SpriteRender(GameObject go, string name)
    {
        go.GetComponent<SpriteRenderer>().sprite = GetSprite(name);
    }

    // 按名字取图，没有的图是空白图
    private static Sprite GetSprite(string name)
    {
        Texture2D tex = ResourceManager.Load(name) as Texture2D;
        // When the load gives no Texture2D, tex is null and an empty Rect is passed instead of
        // reading the texture's size.
        Sprite sp = Sprite.Create(tex, tex == null ? new Rect() : new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
        sp.name = name;
        return sp;
    }
}
