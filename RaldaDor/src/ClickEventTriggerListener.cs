/*
 * Turns pointer events on a UI object into optional Action callbacks and plays a click sound
 * through AudioManager. Get reuses an existing listener or adds one, and overwrites its sound name
 * on every call; a null or empty name makes clicks silent.
 */
using System;
using RaldaDor;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickEventTriggerListener : PMonoBehaviour,
        IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    private string mSoundName;

    static public ClickEventTriggerListener Get(GameObject go, string soundName = "btnclick")
    {
        ClickEventTriggerListener listener = go.GetComponent<ClickEventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<ClickEventTriggerListener>();
        }
        listener.mSoundName = soundName;

        return listener;
    }

    static public ClickEventTriggerListener Get(Transform transform, string soundName = "btnclick")
    {
        return Get(transform.gameObject, soundName);
    }

    public Action onClick;
    public Action onDoubleClick;
    public Action onDown;
    public Action onEnter;
    public Action onExit;
    public Action onUp;

    public bool IsPressd { get; private set; }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click that ends a drag fires nothing, not even the sound.
        if (eventData.dragging) return;

        if (!string.IsNullOrEmpty(mSoundName))
        {
            SingletonMono<AudioManager>.Instance.PlayAudio(mSoundName, AudioManager.SoundType.Normal);
        }

        // The sound plays on every click. A clickCount of 2 fires only onDoubleClick, so the
        // second click of a pair never fires onClick, while a third counted click fires onClick
        // again.
        if (eventData.clickCount == 2)
        {
            if (null != onDoubleClick) onDoubleClick();
        }
        else
        {
            if (onClick != null) onClick();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Set before onDown runs, so the callback already sees the pressed state.
        IsPressd = true;

        if (null != onDown) onDown();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (null != onEnter) onEnter();
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        if (null != onExit) onExit();
    }


    public void OnPointerUp(PointerEventData eventData)
    {
        IsPressd = false;

        if (null != onUp) onUp();
    }
}
