// Replacement for the app framework's click input: the listener that AddOnClickListener puts on an object,
// and the click event handed to the window's handler.
using UnityEngine;
using UnityEngine.EventSystems;

public delegate void InputEventHandle<T>(T e);

public class InputUIOnClickEvent
{
    public string m_pram;
}

public class UIClickListener : MonoBehaviour, IPointerClickHandler
{
    public string m_pram;
    public InputEventHandle<InputUIOnClickEvent> m_handler;

    public void OnPointerClick(PointerEventData eventData)
    {
        m_handler(new InputUIOnClickEvent { m_pram = m_pram });
    }
}
