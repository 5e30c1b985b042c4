// Stand-in for DOTween's static manager: keeps the running tweens and steps them once a frame from the engine loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutSine, OutQuad, InExpo, OutBounce }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360 }

    public enum LogBehaviour { Verbose }

    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }

    public static class DOTween
    {
        private static readonly List<Tweener> mTweens = new List<Tweener>();

        static DOTween()
        {
            EngineLoop.onTweenStep += Step;
            EngineLoop.onReset += mTweens.Clear;
        }

        /// <summary>Tweens always run in safe mode (a tween whose target was destroyed is killed); nothing is pooled or logged.</summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault, bool? useSafeMode, LogBehaviour? logBehaviour)
        {
            return new Settings();
        }

        /// <summary>Stops the tweens whose id or target is targetOrId; with complete they first jump to their end values (OnComplete not called).</summary>
        public static int Kill(object targetOrId, bool complete)
        {
            return Stop(targetOrId, true, complete, false);
        }

        internal static void Add(Tweener tween)
        {
            mTweens.Add(tween);
        }

        internal static int Stop(object key, bool byId, bool complete, bool callbacks)
        {
            int count = 0;
            for (int i = 0; i < mTweens.Count; i++)
            {
                Tweener t = mTweens[i];
                if (t.IsActive() && (Equals(t.mTarget, key) || byId && Equals(t.mId, key)))
                {
                    t.Complete(complete, callbacks);
                    count++;
                }
            }
            return count;
        }

        private static void Step(float deltaTime)
        {
            int count = mTweens.Count;
            for (int i = 0; i < count && i < mTweens.Count; i++)
            {
                try
                {
                    mTweens[i].Update(deltaTime);
                }
                catch (Exception e)
                {
                    mTweens[i].Complete(false, false);
                    Debug.LogException(e);
                }
            }
            mTweens.RemoveAll(t => !t.IsActive());
        }

        private class Settings : IDOTweenInit
        {
            public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity)
            {
                mTweens.Capacity = Math.Max(mTweens.Count, tweenersCapacity + sequencesCapacity);
                return this;
            }
        }
    }
}
