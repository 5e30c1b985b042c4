using DG.Tweening;
using P.UI;
using RaldaDor;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Upgrade row for one unit type in the current chapter; shows either the buy layout or the
/// completed layout.
/// </summary>
public class FitUpItem : BaseItem
{
    #region in

    private RectTransform mInCompleted;
    private AtlasImage mIcon;
    private Text mName;
    private Text mAddGold;
    private Slider mSlider;
    private Text mProgress;
    private AtlasImage mBtn;
    private AtlasImage mBtnIcon;
    private Text mBtnValue;

    #endregion

    #region out

    private RectTransform mCompleted;
    private AtlasImage mCompletedIcon;
    private Text mCompletedName;

    #endregion

    protected override void OnInit(params object[] parameters)
    {
        base.OnInit(parameters);

        /*in*/
        mInCompleted = GetComponentByName<RectTransform>("InCompleted");
        mIcon = GetComponentByName<AtlasImage>("InCompleted/IconBG/Icon");
        mName = GetComponentByName<Text>("InCompleted/Name");
        mAddGold = GetComponentByName<Text>("InCompleted/AddGold");
        mSlider = GetComponentByName<Slider>("InCompleted/Slider");
        mProgress = GetComponentByName<Text>("InCompleted/Slider/Progress");
        mBtn = GetComponentByName<AtlasImage>("InCompleted/Btn");
        mBtnIcon = GetComponentByName<AtlasImage>("InCompleted/Btn/Icon");
        mBtnValue = GetComponentByName<Text>("InCompleted/Btn/Value");

        /*out*/
        mCompleted = GetComponentByName<RectTransform>("Completed");
        mCompletedIcon = GetComponentByName<AtlasImage>("Completed/IconBG/Icon");
        mCompletedName = GetComponentByName<Text>("Completed/Name");

        ClickEventTriggerListener.Get(mBtn.CachedGameObject).onClick = OnClickBtn;
    }

    private int mUnitType;
    private ChapterInfoCfg mInfoCfg;
    private int mCnt;
    private decimal mCost;

    private void RefreshItem()
    {
        // Config, count and total are re-read on every refresh because buying a unit changes them.
        mInfoCfg = Singleton<DataConfig>.Instance.GetChapterInfoCfg(
            Singleton<MainCtrl>.Instance.CurCfg.ID,
            mUnitType
        );
        var chapterInfo = Singleton<PlayerCtrl>.Instance.GetChapterInfo(Singleton<MainCtrl>.Instance.CurCfg.ID);
        mCnt = Singleton<MainCtrl>.Instance.GetUnitCnt(mUnitType);
        var total = Singleton<MainCtrl>.Instance.GetUnitTotalCnt(mUnitType);
        // A chapter the player has no info for never counts as completed, even if the count
        // reaches the total.
        var bCompleted = chapterInfo != null
                         && (chapterInfo.IsCompleted || mCnt >= total);

        // SetActive is only called when the state actually differs, avoiding redundant enable and
        // disable work.
        if (mInCompleted.gameObject.activeSelf.Equals(bCompleted))
        {
            mInCompleted.gameObject.SetActive(!bCompleted);
        }

        if (mCompleted.gameObject.activeSelf.Equals(!bCompleted))
        {
            mCompleted.gameObject.SetActive(bCompleted);
        }

        // Row height follows whichever layout is visible so the containing list lays out
        // correctly.
        CachedRect.sizeDelta = bCompleted ? mCompleted.sizeDelta : mInCompleted.sizeDelta;

        mName.text = mCompletedName.text = Singleton<DataConfig>.Instance.GetLocalization(string.Format("FITUPITEM_NAME_{0}", mUnitType.ToString().ToUpper()));
        UnitMappingCfg mappingCfg = Singleton<DataConfig>.Instance.GetUnitMappingCfg(mUnitType);
        mIcon.spriteName = mCompletedIcon.spriteName = string.Format("UnitIcon${0}_{1}", mUnitType, mappingCfg.Name);
        mIcon.SetNativeSize();
        mCompletedIcon.SetNativeSize();

        if (!bCompleted)
        {
            var bOpen = chapterInfo != null &&
                Utils.CheckCondition(Singleton<MainCtrl>.Instance.CurCfg.ID, mUnitType);
            if (mCnt > 0)
            {
                // Income per second is (A * count + B) / C rounded up; with A=2, count=3, B=1, C=2
                // it shows 4/s. The arithmetic runs in the config field type before the decimal
                // conversion.
                mAddGold.text = string.Format("{0}/s", Singleton<DataConfig>.Instance.ConvertNumber(decimal.Ceiling(new decimal((mInfoCfg.Coefficient_A * mCnt + mInfoCfg.Coefficient_B) / mInfoCfg.Coefficient_C))));
            }
            else
            {
                mAddGold.text = "0/s";
            }
            mProgress.text = string.Format("{0}/{1}", mCnt, total);
            // Assumes total is above zero; a zero total would give a non-finite slider value.
            mSlider.value = 1.0f * mCnt / total;
            // Next purchase costs A * (count + 1) + B rounded up; with A=2, count=3, B=1 it costs
            // 9.
            mCost = decimal.Ceiling(new decimal(mInfoCfg.Coefficient_A * (mCnt + 1) + mInfoCfg.Coefficient_B));
            mBtnValue.text = Singleton<DataConfig>.Instance.ConvertNumber(mCost);
            // Gray only signals the state; OnClickBtn checks gold and the unlock condition again.
            if (!bOpen || Singleton<PlayerCtrl>.Instance.Info.Gold < mCost)
            {
                mBtn.spriteName = "btn_gray";
            }
            else
            {
                mBtn.spriteName = "btn_yellow";
            }
        }
    }

    public void SetData(int unitType)
    {
        Init();
        mUnitType = unitType;
        RefreshItem();
        Show();
    }

    void OnClickBtn()
    {
        if (Singleton<PlayerCtrl>.Instance.GetChapterInfo(Singleton<MainCtrl>.Instance.CurCfg.ID) == null)
        {
            UIPopupTips.Instance.ShowQuickTips("TIPS_NEED_UNLOCK");
            return;
        }
        if (Singleton<PlayerCtrl>.Instance.Info.Gold >= mCost
            && Utils.CheckCondition(Singleton<MainCtrl>.Instance.CurCfg.ID, mUnitType))
        {
            Singleton<PSDK.SDKManager>.Instance.DoVibrate(2);
            // Cost is captured before DoFitUp, which changes the unit count that the cost depends
            // on.
            var cost = mCost;
            Singleton<MainCtrl>.Instance.DoFitUp(mUnitType);
            Singleton<PlayerCtrl>.Instance.ChangedGold(-cost, true);
            RefreshItem();
        }
    }
}
