/*
 * Drives a toggle built from a GameObject whose children "Down" and "UnDown" show the selected and
 * unselected states, with optional "Label", "Down/Value" and "UnDown/Value" texts. Each toggle
 * carries an index. The label, visibility and gray setters act only when the index passed matches
 * it, and they report whether they did, so a group can loop over its toggles until one accepts.
 * Clicks go through OnClickSelf, which reports the index and interactable flag through onClick.
 * With no bound group, the toggle flips Down and UnDown itself; otherwise the group decides the
 * selection.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using RaldaDor;
using P.Tools;

public class MCToggle
{
    /// <summary>
    /// Cleared by SetGray when grayed; OnClickSelf still reports clicks but skips any state change
    /// while it is false.
    /// </summary>
    private bool mInteractable = true;

    private GameObject mGameObject;
    public GameObject gameObject
    {
        get { return this.mGameObject; }
    }

    private Transform mTransform;
    public Transform tranform
    {
        get { return this.mTransform; }
    }

    public string LabelContent
    {
        get { return this.mLabelContent; }
    }

    private Image mSelfImg;
    private int mIndex;
    private GameObject mDownObj;
    private GameObject mUnDownObj;
    private Text mLabel;
    private Text mUnDownLabel;
    private Text mDownLabel;
    private string mLabelContent = string.Empty;
    private PToggleGroup mGroup;
    /// <summary>
    /// Receives (index, interactable) on every click, including clicks on non-interactable toggles;
    /// PToggleGroup.AddToggle overwrites it with the group's handler.
    /// </summary>
    public System.Action<int, bool> onClick;

    public MCToggle(GameObject go, int index = -1)
    {
        this.mGameObject = go;
        this.mTransform = this.mGameObject.transform;

        this.mSelfImg = go.GetComponent<Image>();
        this.mIndex = index;

        // Each child lookup is optional; a missing child leaves its field null, and the
        // null-checked methods below skip it.
        Transform child = this.mTransform.Find("Down");
        this.mDownObj = child == null ? null : child.gameObject;

        child = this.mTransform.Find("UnDown");
        this.mUnDownObj = child == null ? null : child.gameObject;

        child = this.mTransform.Find("Label");
        this.mLabel = child == null ? null : child.GetComponent<Text>();

        child = this.mTransform.Find("UnDown/Value");
        this.mUnDownLabel = child == null ? null : child.GetComponent<Text>();

        child = this.mTransform.Find("Down/Value");
        this.mDownLabel = child == null ? null : child.GetComponent<Text>();

        // Starting with Down hidden makes IsOn false until Select or a click shows it.
        if (this.mDownObj != null && this.mDownObj.activeSelf)
        {
            this.mDownObj.SetActive(false);
        }

        // Registers under the "btnclick" key on the GameObject's listener, so pointer clicks land
        // in OnClickSelf.
        ClickEventTriggerListener.Get(this.mGameObject, "btnclick").onClick = OnClickSelf;
    }

    public void BindGroup(PToggleGroup group)
    {
        this.mGroup = group;
    }

    public bool IsOn()
    {
        return this.mDownObj != null && this.mDownObj.activeSelf;
    }

    public bool SetLabel(int index, string labelStr)
    {
        if (index != this.mIndex)
        {
            return false;
        }

        if (mDownLabel != null)
        {
            mDownLabel.text = labelStr;
        }

        if (mUnDownLabel != null)
        {
            mUnDownLabel.text = labelStr;
        }

        if (mLabel != null)
        {
            mLabel.text = labelStr;
        }

        return true;
    }

    public bool GetLabel(int index, ref string labelContent)
    {
        if (index != this.mIndex)
        {
            return false;
        }

        // Preference order is the cached content, then Label, Down/Value, UnDown/Value; if none
        // exists the ref argument keeps its value, yet true is still returned.
        if (!string.IsNullOrEmpty(this.mLabelContent))
        {
            labelContent = mLabelContent;
        }
        else if (mLabel != null)
        {
            labelContent = mLabel.text;
        }
        else if (mDownLabel != null)
        {
            labelContent = mDownLabel.text;
        }
        else if (mUnDownLabel != null)
        {
            labelContent = mUnDownLabel.text;
        }

        return true;
    }

    public bool SetVisible(int index, bool isShow)
    {
        if (index != this.mIndex)
        {
            return false;
        }

        if (mGameObject.activeSelf != isShow)
        {
            mGameObject.SetActive(isShow);
        }

        return true;

    }

    public bool SetGray(int index, bool isGray, bool canClick)
    {
        if (index != this.mIndex)
        {
            return false;
        }

        // A grayed toggle stops acting on clicks, while canClick separately decides whether the
        // image catches raycasts at all.
        this.mInteractable = !isGray;

        GameUtils.SetImageGray(this.mUnDownObj, isGray, canClick);

        // The unselected text is rebuilt from the selected label's plain text, wrapped in a gray
        // rich-text color tag when grayed, so repeated calls don't nest tags.
        string labelStr = isGray ? "<color=#808080FF>" + this.mDownLabel.text + "</color>" : this.mDownLabel.text;
        this.mUnDownLabel.text = labelStr;
        
        this.mSelfImg.raycastTarget = canClick;

        Outline outline = this.mUnDownLabel.transform.GetComponent<Outline>();

        // The outline is shown only when not gray; the check skips a redundant enabled write.
        if( outline != null && outline.enabled == isGray)
        {
            outline.enabled = !isGray;
        }

        return true;
    }

    public bool Select(int targetIndex)
    {
        // Every toggle compares itself to the target, so calling this on all of them shows Down
        // only on matching indices; passing -1 clears every toggle whose index isn't -1.
        bool isSelect = (targetIndex == this.mIndex);

        if (this.mDownObj != null && this.mDownObj.activeSelf != isSelect)
        {
            this.mDownObj.SetActive(isSelect);
        }

        if (this.mUnDownObj != null && this.mUnDownObj.activeSelf == isSelect)
        {
            this.mUnDownObj.SetActive(!isSelect);
        }

        return isSelect;
    }

    /// <summary>
    /// Simulates a click, including the onClick report and, when ungrouped, the state flip.
    /// </summary>
    public void Invoke()
    {
        OnClickSelf();
    }

    private void OnClickSelf()
    {
        if (this.onClick != null)
        {
            // Reported before the interactable check so listeners also learn of clicks on grayed
            // toggles.
            this.onClick(this.mIndex, this.mInteractable);
        }

        if (!this.mInteractable)
        {
            return;
        }

        // Grouped toggles skip the self flip; the group's Select sets Down and UnDown for all
        // members.
        if (this.mGroup == null && this.mDownObj != null && this.mUnDownObj != null)
        {
            if (this.mDownObj.activeSelf)
            {
                this.mDownObj.SetActive(false);
                this.mUnDownObj.SetActive(true);
            }
            else
            {
                this.mDownObj.SetActive(true);
                this.mUnDownObj.SetActive(false);
            }
        }
    }
}
