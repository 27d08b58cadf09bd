using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Forwards pointer down, drag, drag end and pointer up on its GameObject to delegate fields, each
/// called with that GameObject; positions are screen positions. An unset field ignores its event.
/// </summary>
public class GUI_EventTriggrListener : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler, IPointerUpHandler
{
    public delegate void PointDelegate(GameObject go, Vector2 pos);
    public delegate void DragDelegate(GameObject go, Vector2 delta, Vector2 screenPos);
    public delegate void GoDelegate(GameObject go);

    public PointDelegate OnPointDownDelegate;
    public DragDelegate OnDragDelegate;
    public GoDelegate OnDragEndDelegate;
    public GoDelegate OnPointUpDelegate;

    /// <summary>
    /// Each GameObject has one listener, added on first use, so later calls set fields on the
    /// same component.
    /// </summary>
    public static GUI_EventTriggrListener GetEventTriggerListener(GameObject go)
    {
        GUI_EventTriggrListener listener = go.GetComponent<GUI_EventTriggrListener>();
        if (listener == null)
        {
            listener = go.AddComponent<GUI_EventTriggrListener>();
        }
        return listener;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnPointDownDelegate != null)
        {
            OnPointDownDelegate(gameObject, eventData.position);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (OnDragDelegate != null)
        {
            OnDragDelegate(gameObject, eventData.delta, eventData.position);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (OnDragEndDelegate != null)
        {
            OnDragEndDelegate(gameObject);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (OnPointUpDelegate != null)
        {
            OnPointUpDelegate(gameObject);
        }
    }
}
