// Stand-in for DOTween's shortcut extensions (DOMove, DOScale, DOFade...) on Transform, RectTransform, UI graphics and CanvasGroup.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = target.position;
                return f => target.position = Snap(Vector3.LerpUnclamped(from, endValue, f), snapping);
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return f => target.localPosition = Snap(Vector3.LerpUnclamped(from, endValue, f), snapping);
            });
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping)
        {
            return new Tweener(target, duration, () =>
            {
                float from = target.localPosition.z;
                return f =>
                {
                    Vector3 p = target.localPosition;
                    p.z = Snap(Lerp(from, endValue, f), snapping);
                    target.localPosition = p;
                };
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return f => target.localScale = Vector3.LerpUnclamped(from, endValue, f);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return Rotate(target, endValue, duration, mode, false);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return Rotate(target, endValue, duration, mode, true);
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Quaternion from = target.localRotation;
                return f => target.localRotation = Quaternion.SlerpUnclamped(from, endValue, f);
            });
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping)
        {
            return new Tweener(target, duration, () =>
            {
                Vector2 from = target.sizeDelta;
                return f => target.sizeDelta = Snap(Vector2.LerpUnclamped(from, endValue, f), snapping);
            });
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping)
        {
            return new Tweener(target, duration, () =>
            {
                Vector2 from = target.anchoredPosition;
                return f => target.anchoredPosition = Snap(Vector2.LerpUnclamped(from, endValue, f), snapping);
            });
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float from = target.fillAmount;
                return f => target.fillAmount = Lerp(from, endValue, f);
            });
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Color from = target.color;
                return f => target.color = Color.LerpUnclamped(from, endValue, f);
            });
        }

        /// <summary>Tweens only the alpha; the colour channels stay as they are each frame.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float from = target.color.a;
                return f =>
                {
                    Color c = target.color;
                    c.a = Lerp(from, endValue, f);
                    target.color = c;
                };
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float from = target.alpha;
                return f => target.alpha = Lerp(from, endValue, f);
            });
        }

        /// <summary>Sends every tween on this target to its end and kills it; returns how many.</summary>
        public static int DOComplete(this Component target, bool withCallbacks)
        {
            return DOTween.Stop(target, false, true, withCallbacks);
        }

        /// <summary>Fast turns along the shortest arc; FastBeyond360 turns through the euler angles as given (360 is a full turn).</summary>
        private static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            return new Tweener(target, duration, () =>
            {
                Quaternion from = local ? target.localRotation : target.rotation, to = Quaternion.Euler(endValue);
                Vector3 fromEuler = local ? target.localEulerAngles : target.eulerAngles;
                return f =>
                {
                    // Any mode other than Fast takes the euler branch here, so a mode that in
                    // DOTween adds endValue to the starting rotation would instead turn to
                    // endValue as an absolute angle.
                    Quaternion q = mode == RotateMode.Fast ? Quaternion.SlerpUnclamped(from, to, f)
                        : Quaternion.Euler(Vector3.LerpUnclamped(fromEuler, endValue, f));
                    if (local)
                        target.localRotation = q;
                    else
                        target.rotation = q;
                };
            });
        }

        private static float Lerp(float a, float b, float f)
        {
            return a + (b - a) * f;
        }

        private static float Snap(float v, bool snapping)
        {
            return snapping ? MathF.Round(v) : v;
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return new Vector3(Snap(v.x, snapping), Snap(v.y, snapping), Snap(v.z, snapping));
        }

        private static Vector2 Snap(Vector2 v, bool snapping)
        {
            return new Vector2(Snap(v.x, snapping), Snap(v.y, snapping));
        }
    }
}
