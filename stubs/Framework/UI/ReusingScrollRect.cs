// Replacement for the app framework's ReusingScrollRect: a scroll list that builds one item view per data
// entry under its content, stacked upwards from the content's origin by the item root's size.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReusingScrollRect : ScrollRect
{
    public Vector2 m_itemSize;
    string m_itemName;
    readonly List<ReusingScrollItemBase> m_items = new List<ReusingScrollItemBase>();

    // key: the owner's UIEventKey (not needed here); itemName: the item view, whose root holds a
    // ReusingScrollItemBase and has a size.
    public void Init(string key, string itemName) { m_itemName = itemName; }

    public void SetData(List<Dictionary<string, object>> data)
    {
        Dispose();
        for (int i = 0; i < data.Count; i++)
        {
            GameObject go = GameObjectManager.CreateGameObjectByPool(m_itemName, content.gameObject);
            ReusingScrollItemBase item = go.GetComponent<ReusingScrollItemBase>();
            m_itemSize = ((RectTransform)go.transform).sizeDelta;
            go.transform.localPosition = new Vector3(0, i * m_itemSize.y, 0);
            item.Init(i);
            item.SetContent(i, data[i]);
            m_items.Add(item);
        }
    }

    // Scrolls: the content's position.
    public void SetPos(Vector3 pos) { content.anchoredPosition3D = pos; }

    public void Dispose()
    {
        foreach (ReusingScrollItemBase item in m_items) GameObjectManager.DestroyGameObjectByPool(item.gameObject);
        m_items.Clear();
    }
}

public abstract class ReusingScrollItemBase : UIBase
{
    public abstract void SetContent(int index, Dictionary<string, object> data);
}
