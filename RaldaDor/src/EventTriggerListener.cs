/*
 * Forwards pointer, selection and drag events from Unity's EventTrigger to public delegate fields,
 * passing this component's GameObject to each. None of the overrides call the base method, so
 * entries in EventTrigger's own trigger list do not fire for these events. Both Get overloads
 * return the existing listener or add one. Callers therefore share one instance per object, and
 * assigning a field replaces whatever another caller set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : EventTrigger
{
    static public EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventTriggerListener>();
        }
        return listener;
    }

    static public EventTriggerListener Get(Transform transform)
    {
        EventTriggerListener listener = transform.GetComponent<EventTriggerListener>();
        if (null == listener)
        {
            listener = transform.gameObject.AddComponent<EventTriggerListener>();
        }

        return listener;
    }

    public Action<GameObject> onClick;
    public Action<GameObject> onDown;
    public Action<GameObject> onEnter;
    public Action<GameObject> onExit;
    public Action<GameObject> onUp;
    public Action<GameObject> onSelect;
    public Action<GameObject> onUpdateSelect;

    public Action<GameObject, PointerEventData> onBeginDrag;
    public Action<GameObject, PointerEventData> onDrag;
    public Action<GameObject, PointerEventData> onEndDrag;
    public Action<GameObject, PointerEventData> onDrop;

    /// <summary>
    /// True only between OnBeginDrag and OnEndDrag on this object; it gates onDrag and onEndDrag so
    /// they fire only for drags that began here.
    /// </summary>
    private bool mIsBeginDrag = false;

    /// <summary>
    /// Left mouse click on the object.
    /// </summary>

    public override void OnPointerClick(PointerEventData eventData)
    {
        // A release that ends a drag is not treated as a click.
        if (eventData.dragging) return;

        if (onClick != null) onClick(gameObject);
    }


    public override void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null) onDown(gameObject);
    }


    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (onEnter != null) onEnter(gameObject);
    }


    public override void OnPointerExit(PointerEventData eventData)
    {
        if (onExit != null) onExit(gameObject);
    }


    /// <summary>
    /// Release the mouse button on the object that was originally pressed.
    /// </summary>

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null) onUp(gameObject);
    }


    /// <summary>
    /// Selection event. Called when the object gets selected (like a button gets a highlight) by a valid means - such as controller, keyboard or similar.
    /// </summary>

    public override void OnSelect(BaseEventData eventData)
    {
        if (onSelect != null) onSelect(gameObject);
    }


    /// <summary>
    /// Continual (in-between-frame) selection event while this object is selected.
    /// </summary>

    public override void OnUpdateSelected(BaseEventData eventData)
    {
        if (onUpdateSelect != null) onUpdateSelect(gameObject);
    }


    public override void OnBeginDrag(PointerEventData eventData)
    {
        mIsBeginDrag = true;

        if (onBeginDrag != null) onBeginDrag(gameObject, eventData);
    }


    public override void OnDrag(PointerEventData eventData)
    {
        if (mIsBeginDrag)
        {
            if (onDrag != null) onDrag(gameObject, eventData);
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (mIsBeginDrag)
        {
            if (onEndDrag != null) onEndDrag(gameObject, eventData);
        }

        // Cleared whether or not a drag was in progress, so the next drag needs a fresh
        // OnBeginDrag.
        mIsBeginDrag = false;
    }

    public override void OnDrop(PointerEventData eventData)
    {
        // Not gated by the drag flag, because the drop event arrives on the object under the
        // pointer, which is usually not the one being dragged.
        if (onDrop != null) onDrop(gameObject, eventData);
    }


}
