/*
 * Starts DOTween tweens on transforms, rect transforms, images, texts and canvas groups, tags each
 * one with its target's instance ID, and kills tweens by that same ID. The Ex tween methods and
 * the DOKillEx overloads work as a pair: a tween started through an Ex method on a component can
 * later be stopped by calling DOKillEx on that same component. Instance IDs differ per component,
 * so DOKillEx on an Image does not reach tweens started through the Transform of the same
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public static class DotweenExtend
{
	//Transform
	public static void DOKillEx(this Transform target, bool complete = false)
	{
		// The instance ID is the kill key. With complete set to true, DOTween sends the tweens to
		// their end values before killing them; otherwise they stop where they are.
		DOTween.Kill(target.GetInstanceID(), complete);
	}

	//RectTransform
	public static void DOKillEx(this RectTransform target, bool complete = false)
	{
		// A RectTransform is also a Transform, so this also kills tweens started through the
		// Transform overloads on the same object, because the instance ID is the same.
		DOTween.Kill(target.GetInstanceID(), complete);
	}

	//Image
	public static void DOKillEx(this Image target, bool complete = false)
	{
		DOTween.Kill(target.GetInstanceID(), complete);
	}

	//Text
	public static void DOKillEx(this Text target, bool complete = false)
	{
		DOTween.Kill(target.GetInstanceID(), complete);
	}

	//CanvasGroup
	public static void DOKillEx(this CanvasGroup target, bool complete = false)
	{
		DOTween.Kill(target.GetInstanceID(), complete);
	}

	//DOMove
	public static Tweener DOMoveEx(this Transform target, Vector3 endValue, float duration, bool snapping = false)
	{
		// SetId with the instance ID is what lets DOKillEx find this tween later; every method
		// below repeats this pattern.
		return target.DOMove(endValue, duration, snapping).SetId(target.GetInstanceID());
	}

	//DOLocalMove
	public static Tweener DOLocalMoveEx(this Transform target, Vector3 endValue, float duration, bool snapping = false)
	{
		return target.DOLocalMove(endValue, duration, snapping).SetId(target.GetInstanceID());
	}

	//DOLocalMoveZ
	public static Tweener DOLocalMoveZEx(this Transform target, float endValue, float duration, bool snapping = false)
	{
		return target.DOLocalMoveZ(endValue, duration, snapping).SetId(target.GetInstanceID());
	}

	//DOScale v3
	public static Tweener DOScaleEx(this Transform target, Vector3 endValue, float duration)
	{
		return target.DOScale(endValue, duration).SetId(target.GetInstanceID());
	}

	//DOScale float
	public static Tweener DOScaleEx(this Transform target, float endValue, float duration)
	{
		// A single float scales all three axes to the same value, so 2 gives (2, 2, 2).
		return target.DOScale(endValue, duration).SetId(target.GetInstanceID());
	}

	//DORotate
	public static Tweener DORotateEx(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
	{
		return target.DORotate(endValue, duration, mode).SetId(target.GetInstanceID());
	}

	//DOLocalRotate
	public static Tweener DOLocalRotateEx(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
	{
		return target.DOLocalRotate(endValue, duration, mode).SetId(target.GetInstanceID());
	}

	//DOLocalRotateQuaternion
	public static Tweener DOLocalRotateQuaternionEx(this Transform target, Quaternion endValue, float duration)
	{
		return target.DOLocalRotateQuaternion(endValue, duration).SetId(target.GetInstanceID());
	}

	//DOSizeDelta
	public static Tweener DOSizeDeltaEx(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
	{
		return target.DOSizeDelta(endValue, duration, snapping).SetId(target.GetInstanceID());
	}

	//DOAnchorPos
	public static Tweener DOAnchorPosEx(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
	{
		return target.DOAnchorPos(endValue, duration, snapping).SetId(target.GetInstanceID());
	}

	//DOFillAmount
	public static Tweener DOFillAmountEx(this Image target, float endValue, float duration)
	{
		return target.DOFillAmount(endValue, duration).SetId(target.GetInstanceID());
	}

	//DOColor
	public static Tweener DOColorEx(this Image target, Color endValue, float duration)
	{
		return target.DOColor(endValue, duration).SetId(target.GetInstanceID());
	}

	//DOFade
	public static Tweener DOFadeEx(this Image target, float endValue, float duration)
	{
		// Tweens only the alpha of the image color and leaves RGB as it is, unlike DOColorEx,
		// which tweens all four channels.
		return target.DOFade(endValue, duration).SetId(target.GetInstanceID());
	}

	//DOColor
	public static Tweener DOColorEx(this Text target, Color endValue, float duration)
	{
		return target.DOColor(endValue, duration).SetId(target.GetInstanceID());
	}

	//DOFade
	public static Tweener DOFadeEx(this CanvasGroup target, float endValue, float duration)
	{
		return target.DOFade(endValue, duration).SetId(target.GetInstanceID());
	}
}
