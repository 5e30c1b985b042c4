/*
 * Drives one chapter button on the map. A chapter ID above zero shows the clickable branch, with
 * an icon and name from the chapter config; any other ID shows the locked branch. OnInit caches
 * the child objects, starts a looping pulse on the finger hint and hooks the click. SetData calls
 * Init itself, fills the item and subscribes it to CheckShowFinger. A matching event turns the
 * finger on, and a click on an unlocked item hides it again before loading that chapter's map.
 */
using DG.Tweening;
using P.UI;
using RaldaDor;
using RaldaDor.Event;
using UnityEngine;
using UnityEngine.UI;

public class MapItem : BaseItem
{
    #region CanClick

    private GameObject mCanClick;
    private AtlasImage mIcon;
    private Text mName;

    #endregion

    #region CantClick

    private GameObject mCantClick;

    #endregion

    private AtlasImage mFinger;

    protected override void OnInit(params object[] parameters)
    {
        base.OnInit(parameters);

        mCanClick = GetGameObjectByName("CanClick");
        mIcon = GetComponentByName<AtlasImage>("CanClick/Icon");
        mName = GetComponentByName<Text>("CanClick/Value");

        mCantClick = GetGameObjectByName("CantClick");

        mFinger = GetComponentByName<AtlasImage>("Finger");
        mFinger.color = P.Tools.GameUtils.ConverHexToColor("FFFFFF00");
        // The tween loops without end (-1) from the start colour to white, so the finger keeps
        // pulsing whenever its object is active.
        mFinger.DOColorEx(Color.white, 2.0f).SetEase(Ease.OutBounce).SetLoops(-1);

        ClickEventTriggerListener.Get(CachedGameObject).onClick = OnClickSelf;
    }

    public override bool OnEvent(PEvent evt, PEventInfo evtInfo = null)
    {
        if (evt == PEvent.CheckShowFinger)
        {
            if (evtInfo != null && evtInfo.param != null && evtInfo.param.Length > 0)
            {
                // The first parameter must be a boxed int, and only the item whose stored chapter
                // matches it shows its finger.
                var chapterID = (int)evtInfo.param[0];
                if (mChapterId.Equals(chapterID))
                {
                    if (mFinger != null && !mFinger.CachedGameObject.activeSelf)
                    {
                        mFinger.CachedGameObject.SetActive(true);
                    }
                }
            }
        }
        return base.OnEvent(evt, evtInfo);
    }

    private int mChapterId;
    public void SetData(int chapterId)
    {
        Init();

        // Unregistering first keeps a reused item from being registered twice when SetData runs
        // again.
        Singleton<PEventSystem>.Instance.UnRegisterEvent(PEvent.CheckShowFinger, this);
        Singleton<PEventSystem>.Instance.RegisterEvent(PEvent.CheckShowFinger, this);

        mChapterId = chapterId;

        bool bCanClick = mChapterId > 0;

        if (!mCanClick.activeSelf.Equals(bCanClick))
        {
            mCanClick.SetActive(bCanClick);
        }

        if (mCantClick.activeSelf.Equals(bCanClick))
        {
            mCantClick.SetActive(!bCanClick);
        }

        if (bCanClick)
        {
            var chapterCfg = Singleton<DataConfig>.Instance.GetChapterCfg(mChapterId);
            var playerChapterInfo = Singleton<PlayerCtrl>.Instance.GetChapterInfo(mChapterId);

            // Example: ResNo "map_01" on a completed chapter gives "MapIcon$icon_map01-b". With no
            // player chapter info, or an incomplete chapter, the suffix is "-a".
            mIcon.spriteName = "MapIcon$icon_" + chapterCfg.ResNo.Replace("_", "")
                + (playerChapterInfo != null && playerChapterInfo.IsCompleted ? "-b" : "-a");
            mIcon.SetNativeSize();

            mName.text = chapterCfg.Name;
        }

        Show();
    }

    private void OnClickSelf()
    {
        if (mCanClick.activeSelf)
        {
            if (mFinger != null && mFinger.CachedGameObject.activeSelf)
            {
                mFinger.CachedGameObject.SetActive(false);
            }

            Singleton<MainCtrl>.Instance.LoadMap(mChapterId);
        }
        else
        {
            UIPopupTips.Instance.ShowQuickTips("TIPS_NEW_VILLA_COMMING");
        }
    }
}
