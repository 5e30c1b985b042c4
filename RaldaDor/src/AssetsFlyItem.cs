using DG.Tweening;
using P.UI;
using RaldaDor;
using RaldaDor.Event;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Floating "+value" label that fades out while drifting toward a target, then destroys itself.
/// </summary>
public class AssetsFlyItem : BaseItem
{
    private CanvasGroup mCG;
    private AtlasImage mIcon;
    private Text mValue;
    protected override void OnInit(params object[] parameters)
    {
        base.OnInit(parameters);
        mCG = GetComponent<CanvasGroup>();
        mIcon = GetComponentByName<AtlasImage>("Icon");
        mValue = GetComponentByName<Text>("Value");
    }

    public void SetData(int assetsType, int val, Vector3 startPos, Vector3 endPos)
    {
        Init();

        mValue.text = "+" + Singleton<DataConfig>.Instance.ConvertNumber(val);
        P.Tools.GameUtils.SetUI2Center(mIcon, mValue, 0);
        // Kill running tweens first so a reused item does not keep an old fade or move fighting
        // the new one.
        mCG.DOKillEx();
        CachedTransform.DOKillEx();
        mCG.alpha = 1.0f;
        CachedTransform.position = startPos;
        mCG.DOFadeEx(0, 1.0f)
            .SetEase(Ease.InExpo);
        // Landing point is jittered by up to half a unit sideways and down so several gains do not
        // stack on one spot.
        CachedTransform.DOMoveEx(endPos + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.0f)), 1.0f)
            .SetEase(Ease.OutQuad)
            .OnComplete(() =>
            {
                // Only type 1 broadcasts GoldChanged, and only once the move finishes, so the gold
                // display updates when the coin arrives.
                if (assetsType == 1)
                {
                    Singleton<PEventSystem>.Instance.BroadcastEvent(PEvent.GoldChanged, this);
                }
                Singleton<GameObjectManager>.Instance.DestroyObject(CachedGameObject);
            });

        Show();
    }
}
