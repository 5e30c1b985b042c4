/*
 * Full-screen update screen with a progress bar and a two-button popup, used by startup to report
 * unzip and download progress and to ask for confirmation. ShowPopup and ShowProgress hide each
 * other, so only one of them is visible at a time. Show and Hide toggle the game object and keep
 * IsShow in step through OnShown and OnHiden. The Sure and Cancel callbacks are one-shot, since
 * each is cleared after it fires.
 */
using System;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using RaldaDor;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class UIUpdating : BaseUI
{
    private GameObject mPopup;
    private Text mPopupTitle;
    private Text mPopupContent;
    private Button mPopupCancel;
    private Button mPopupSure;
    public Action onCancelHandle;
    public Action onSureHandle;

    private Slider mProgress;
    private Text mProgressLabel;
    private ZipUtility.ShowProgress mZipHandler;

    public ZipUtility.ShowProgress ZipHandler
    {
        get { return mZipHandler; }
    }

    /// <summary>
    /// Finds the popup parts, button labels and slider by child name, so the prefab must contain
    /// them. It also wires both buttons, exposes ShowUnZipProgress as ZipHandler and stretches the
    /// screen over its parent.
    /// </summary>
    protected override void OnInit(params object[] parameters)
    {
        base.OnInit(parameters);

        mPopup = GetGameObjectByName("Popup");
        mPopupTitle = GetComponentByName<Text>("Title", mPopup.transform);
        mPopupContent = GetComponentByName<Text>("Content", mPopup.transform);
        mPopupCancel = GetComponentByName<Button>("Cancel", mPopup.transform);
        GetComponentByName<Text>("Text", mPopupCancel.transform).text = "取消";
        mPopupSure = GetComponentByName<Button>("Sure", mPopup.transform);
        GetComponentByName<Text>("Text", mPopupSure.transform).text = "确定";

        mProgress = GetComponentByName<Slider>("Progress");
        mProgressLabel = GetComponentByName<Text>("Desc", mProgress.transform);

        // 注册事件
        ClickEventTriggerListener.Get(mPopupCancel.gameObject, "btnclick").onClick = this.OnClickCancel;
        ClickEventTriggerListener.Get(mPopupSure.gameObject, "btnclick").onClick = this.OnClickSure;

        mZipHandler = ShowUnZipProgress;
        IsShow = false;
        CachedRect.anchorMin = Vector2.zero;
        CachedRect.anchorMax = Vector2.one;
        CachedRect.offsetMin = Vector2.zero;
        CachedRect.offsetMax = Vector2.zero;

        UpdateBg();
    }

    public override void Show(params object[] parameters)
    {
        // OnShown runs when the object was inactive or already flagged shown; an active object
        // flagged hidden just stays active without OnShown.
        bool bShown = !CachedGameObject.activeSelf || IsShow;

        if (!CachedGameObject.activeSelf)
        {
            CachedGameObject.SetActive(true);
        }

        if (bShown)
        {
            OnShown(parameters);
        }
    }

    protected override void OnShown(params object[] parameters)
    {
        IsShow = true;
    }

    public override void Hide(params object[] parameters)
    {
        // Mirrors Show: OnHiden runs when the object was active or already flagged hidden.
        bool bHiden = CachedGameObject.activeSelf || !IsShow;

        if (CachedGameObject.activeSelf)
        {
            CachedGameObject.SetActive(false);
        }

        if (bHiden)
        {
            OnHiden(parameters);
        }
    }

    protected override void OnHiden(params object[] parameters)
    {
        IsShow = false;
    }

    void OnDestroy()
    {
    }

    private void UpdateBg()
    {
        // Instantiates the LogoBG prefab under the BG child and stretches it to fill it; nothing
        // is added when the prefab is absent.
        var rootBgTrans = GetComponentByName<Transform>("BG");
        GameObject t = Resources.Load("LogoBG") as GameObject;
        if (t)
        {
            var bgT = GameObject.Instantiate(t);
            if (bgT)
            {
                var rtT = bgT.GetComponent<RectTransform>();
                rtT.SetParent(rootBgTrans);
                rtT.localScale = Vector3.one;
                rtT.anchoredPosition = Vector2.zero;
                rtT.anchoredPosition3D = Vector3.zero;
                rtT.anchorMax = Vector2.one;
                rtT.anchorMin = Vector2.zero;
                rtT.offsetMax = Vector2.zero;
                rtT.offsetMin = Vector2.zero;
            }
        }
    }

    public void ShowPopup(String title, String content)
    {
        if (!mPopup.activeSelf)
        {
            mPopup.SetActive(true);
        }
        if (mProgress.gameObject.activeSelf)
        {
            mProgress.gameObject.SetActive(false);
        }
        mPopupTitle.text = title;
        mPopupContent.text = content;
    }

    public void HidePopup()
    {
        if (mPopup.activeSelf)
        {
            mPopup.SetActive(false);
        }
    }

    public void ShowProgress(String label = "", float progress = 0.1f)
    {
        if (mPopup.activeSelf)
        {
            mPopup.SetActive(false);
        }
        if (!mProgress.gameObject.activeSelf)
        {
            mProgress.gameObject.SetActive(true);
        }

        mProgressLabel.text = label;
        mProgress.value = progress;
    }

    private void ShowUnZipProgress(long now, long all)
    {
        // Uses float division, so 3 of 4 gives 0.75, and the label shows that raw fraction rather
        // than a percentage.
        mProgress.value = 1.0f * now / all;
        mProgressLabel.text = String.Format("解压中...{0}", mProgress.value);
    }

    public void ShowDownloadProgress(int curCnt, int totalCnt, long downloadStorage, long totalStorage)
    {
        // For example, 45 of 100 MB gives 0.45, and the label ends in 45.00% after the file count
        // such as 3/10.
        mProgress.value = 1.0f * downloadStorage / totalStorage;
        mProgressLabel.text = string.Format("下载中{0}/{1}...{2}", curCnt, totalCnt, String.Format("{0:0.00%}", mProgress.value));
    }

    private void OnClickCancel()
    {
        // A cancel handler runs once and is then cleared; with none set, Cancel quits the app.
        if (onCancelHandle != null)
        {
            onCancelHandle.Invoke();
            onCancelHandle = null;
        }
        else
        {
            Application.Quit();
        }
    }

    private void OnClickSure()
    {
        if (onSureHandle != null)
        {
            onSureHandle.Invoke();
        }
        // Cleared even when unset, so a handler fires at most once per assignment.
        onSureHandle = null;
    }
}
