/*
 * Keeps a list of toggles and makes them act as one radio-style selection. Adding a toggle binds
 * it and routes its clicks to OnValueChanged. That handler either reports a click on a grayed
 * toggle through onInteractableClicked or calls Select. Select tells every toggle the chosen
 * index, updates CurIndex and raises onValueChanged. Per-index setters forward to the toggles and
 * stop at the first one whose index matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RaldaDor;
using P.Tools;

public class PToggleGroup
{
    /// <summary>
    /// When true, selecting the already current index raises onValueChanged again.
    /// </summary>
    private bool mRepeat = false;
    private List<MCToggle> mToggleList = new List<MCToggle>();
    public System.Action<int> onValueChanged;
    public System.Action<int> onInteractableClicked;

    /// <summary>
    /// -1 means nothing is selected; Reset returns to it.
    /// </summary>
    private int mCurIndex = -1;

    public int ToggleCount
    {
        get { return this.mToggleList.Count; }
    }

    public int CurIndex
    {
        get { return this.mCurIndex; }
    }

    public PToggleGroup(bool isRepeat = false)
    {
        this.mRepeat = isRepeat;
        this.mToggleList = new List<MCToggle>();
    }

    public void AddToggle(GameObject go, int index = -1)
    {
        // Negative indexes are replaced by the list count, so adding to a group of two toggles
        // gives index 2.
        if (index < 0)
        {
            index = this.mToggleList.Count;
        }

        MCToggle toggle = new MCToggle(go, index);
        this.AddToggle(toggle);
    }

    public void AddToggle(MCToggle toggle)
    {
        toggle.BindGroup(this);
        // Replaces any click handler the toggle already had.
        toggle.onClick = this.OnValueChanged;
        this.mToggleList.Add(toggle);
    }

    public void Select(int index, bool bCallBack = true)
    {
        for (int i = 0; i < this.mToggleList.Count; i++)
        {
            if (this.mToggleList[i].Select(index))
            {
                // With duplicate indices, the first match updates mCurIndex, and later matches
                // raise the callback again only in repeat mode.
                if (index != this.mCurIndex || this.mRepeat)
                {
                    this.mCurIndex = index;
                    // Passing bCallBack false still updates CurIndex and the visuals, just without
                    // the event.
                    if (this.onValueChanged != null & bCallBack)
                    {
                        this.onValueChanged(this.mCurIndex);
                    }
                }
            }
        }
    }

    public void SetLabel(int index, string labelStr)
    {
        for (int i = 0; i < this.mToggleList.Count; i++)
        {
            if (this.mToggleList[i].SetLabel(index, labelStr))
            {
                break;
            }
        }
    }

    public string GetLabel(int index)
    {
        string labelContent = string.Empty;
        for (int i = 0; i < this.mToggleList.Count; i++)
        {
            if (this.mToggleList[i].GetLabel(index, ref labelContent))
            {
                break;
            }
        }
        return labelContent;
    }

    public void SetToggleVisible(int index, bool isShow)
    {
        for (int i = 0; i < this.mToggleList.Count; i++)
        {
            if (this.mToggleList[i].SetVisible(index, isShow))
            {
                break;
            }
        }
    }

    public void SetToggleGray(int index, bool isGray, bool canClick)
    {
        for (int i = 0; i < this.mToggleList.Count; i++)
        {
            if (this.mToggleList[i].SetGray(index, isGray, canClick))
            {
                break;
            }
        }
    }

    private void OnValueChanged(int index, bool interactable)
    {
        if (!interactable)
        {
            if (this.onInteractableClicked != null)
            {
                this.onInteractableClicked(index);
            }

            return;
        }

        this.Select(index);
    }

    public void Reset()
    {
        this.mCurIndex = -1;
        for (int i = 0; i < this.mToggleList.Count; i++)
        {
            this.mToggleList[i].Select(this.mCurIndex);
        }
    }
}
