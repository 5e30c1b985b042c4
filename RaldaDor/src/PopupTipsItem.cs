/*
 * Shows one floating tip. The text moves from startPos to endPos over one second, stays opaque for
 * the first half second and then fades out over the next half, so both tweens end together. When
 * the fade completes, onComplted is notified and the object is destroyed.
 */
using DG.Tweening;
using RaldaDor;
using UnityEngine;
using UnityEngine.UI;

public class PopupTipsItem : BaseItem
{
    private const float TWEEN_TIME = 1.0f;
    private const float ALPHA_DELAY_TIME = 0.5f;

    private CanvasGroup mCG;
    private Text mValue;

    public System.Action<PopupTipsItem> onComplted;

    protected override void OnInit(params object[] parameters)
    {
        base.OnInit(parameters);

        mCG = GetComponent<CanvasGroup>();

        mValue = GetComponentByName<Text>("Value");
    }

    public void SetData(string content, Vector3 startPos, Vector3 endPos)
    {
        Init();

        mValue.text = content;
        CachedTransform.localPosition = startPos;
        CachedTransform.DOLocalMove(endPos, TWEEN_TIME);

        mCG.alpha = 1.0f;
        mCG.DOFade(0, ALPHA_DELAY_TIME).SetDelay(ALPHA_DELAY_TIME)
            .OnComplete(OnTweenCompleted);
    }

    public void Stop()
    {
        // Completing with callbacks fires the fade's OnComplete at once, so stopping also notifies
        // the listener and destroys the item.
        mCG.DOComplete(true);
        CachedTransform.DOComplete(true);
    }

    void OnTweenCompleted()
    {

        if (onComplted != null)
        {
            onComplted(this);
        }
        Singleton<GameObjectManager>.Instance.DestroyObject(CachedGameObject);
    }
}
