// Stand-in for DOTween's Tweener: moves one value from where it is when it starts (after the delay) to its end value.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener
    {
        internal readonly UnityEngine.Object mTarget;
        internal object mId;
        private readonly float mDuration;
        /// <summary>Reads the start value and returns the setter taking the eased fraction (0 start, 1 end).</summary>
        private readonly Func<Action<float>> mSetup;
        private Action<float> mApply;
        private Action mOnComplete;
        private Ease mEase = Ease.OutQuad;
        private LoopType mLoopType;
        private int mLoops = 1;
        private float mDelay;
        private float mElapsed;
        private bool mActive = true;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> setup)
        {
            mTarget = target;
            mDuration = duration;
            mSetup = setup;
            DOTween.Add(this);
        }

        public Tweener SetId(object id)
        {
            mId = id;
            return this;
        }

        public Tweener SetEase(Ease ease)
        {
            mEase = ease;
            return this;
        }

        /// <summary>loops -1 repeats forever; a Yoyo loop runs every other cycle backwards.</summary>
        public Tweener SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            mLoops = loops;
            mLoopType = loopType;
            return this;
        }

        public Tweener SetDelay(float delay)
        {
            mDelay = delay;
            return this;
        }

        public Tweener OnComplete(Action action)
        {
            mOnComplete = action;
            return this;
        }

        public bool IsActive()
        {
            return mActive;
        }

        public bool IsPlaying()
        {
            return mActive;
        }

        internal void Update(float deltaTime)
        {
            if (!mActive || mTarget == null)
            {
                mActive = false;
                return;
            }
            mElapsed += deltaTime;
            float time = mElapsed - mDelay;
            if (time < 0)
                return;
            mApply ??= mSetup();
            if (mLoops >= 0 && time >= mDuration * mLoops)
            {
                Complete(true, true);
                return;
            }
            int loop = (int)(time / mDuration);
            float f = time / mDuration - loop;
            mApply(Evaluate(mLoopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - f : f));
        }

        /// <summary>Kills the tween; with jump it first sets the value the last loop ends on.</summary>
        internal void Complete(bool jump, bool callbacks)
        {
            mActive = false;
            if (!jump || mTarget == null)
                return;
            (mApply ??= mSetup())(mLoopType == LoopType.Yoyo && mLoops % 2 == 0 ? 0 : 1);
            if (callbacks)
                mOnComplete?.Invoke();
        }

        private float Evaluate(float t)
        {
            // Eases other than Linear, OutSine, InExpo and OutBounce all fall to the default arm,
            // t * (2 - t), which is OutQuad, unlike DOTween, which gives each ease its own curve.
            return mEase switch
            {
                Ease.Linear => t,
                Ease.OutSine => MathF.Sin(t * MathF.PI / 2),
                Ease.InExpo => t == 0 ? 0 : MathF.Pow(2, 10 * (t - 1)),
                Ease.OutBounce => OutBounce(t),
                _ => t * (2 - t),
            };
        }

        private static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d)
                return n * t * t;
            if (t < 2 / d)
                return n * (t -= 1.5f / d) * t + 0.75f;
            if (t < 2.5f / d)
                return n * (t -= 2.25f / d) * t + 0.9375f;
            return n * (t -= 2.625f / d) * t + 0.984375f;
        }
    }
}
