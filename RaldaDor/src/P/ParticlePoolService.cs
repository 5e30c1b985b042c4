/*
 * Drives a group of child particle systems and animators as one effect: it plays and stops them
 * together, pushes loop, speed and play-on-awake settings onto every particle system, and removes
 * the object through GameObjectManager once its run time has passed. OnAwake computes the run time
 * (mMaxTime) from the cached arrays. OnUpdate counts mTimer up to that time plus DelayDestroyTime,
 * then destroys the object. Play resets the timer and clears StopUpdate, and OnUpdate sets
 * StopUpdate again when it destroys, so a replay restarts the countdown.
 */
using UnityEngine;
using RaldaDor;
using P.Tools;

namespace P
{
    public class ParticlePoolService:GOPBehaviour
    {
        /// <summary>
        /// These defaults reach the particle systems only when the matching property setter runs;
        /// until then each system keeps its own settings.
        /// </summary>
        private float mPlaySpeed = 1;
        private bool mIsPlayOnAwake = true;

        /// <summary>
        /// Extra seconds added after Duration before OnUpdate destroys the object; with a Duration
        /// of 2.5 and a DelayDestroyTime of 1, the timer must pass 3.5.
        /// </summary>
        [HideInInspector]
        public float DelayDestroyTime = 0;

        /// <summary>
        /// The child component arrays are collected once, inactive children included; children
        /// added later are not seen.
        /// </summary>
        ParticleSystem[] mCachedPS = null;
        public ParticleSystem[] CachedPS
        {
            get
            {
                if (mCachedPS == null)
                {
                    mCachedPS = CachedGameObject.GetComponentsInChildren<ParticleSystem>(true);
                }
                return mCachedPS;
            }
        }

        Animator[] mCachedAnims = null;
        public Animator[] CachedAnims
        {
            get
            {
                if (mCachedAnims == null)
                {
                    mCachedAnims = CachedGameObject.GetComponentsInChildren<Animator>(true);
                }
                return mCachedAnims;
            }
        }

        /// <summary>
        /// Parallel to mCachedRenderers: index i holds the sorting order renderer i had when the
        /// getter first ran.
        /// </summary>
        int[] mRendererSortOrders = null;
        Renderer[] mCachedRenderers = null;
        public Renderer[] CachedRederers
        {
            get
            {
                if (mCachedRenderers == null)
                {
                    mCachedRenderers = CachedGameObject.GetComponentsInChildren<Renderer>(true);
                    mRendererSortOrders = new int[mCachedRenderers.Length];
                    for (int i = 0; i < mRendererSortOrders.Length; i++)
                        mRendererSortOrders[i] = mCachedRenderers[i].sortingOrder;                    
                }

                return mCachedRenderers;
            }
        }
        /// <summary>
        /// Restores the sorting orders captured when CachedRederers was first read; that getter
        /// must run before this.
        /// </summary>
        public void ResetRenderers()
        {
            for (int i = 0; i < mCachedRenderers.Length; i++)
                mCachedRenderers[i].sortingOrder = mRendererSortOrders[i];
        }

        float mMaxTime = 0;
        public float Duration
        {
            get { return mMaxTime; }
        }

        bool mIsLoop = false;
        public bool IsLoop
        {
            get { return mIsLoop; }
            set
            {
                mIsLoop = value;
                // MainModule is a struct that forwards writes to its particle system, so setting a
                // field on this local copy still changes the system.
                ParticleSystem.MainModule pm;
                for (int i = 0; i < CachedPS.Length; i++)
                {
                    pm = CachedPS[i].main;
                    pm.loop = mIsLoop;
                }
            }
        }

        public float PlaySpeed
        {
            get { return mPlaySpeed; }
            set
            {
                mPlaySpeed = value;
                ParticleSystem.MainModule pm;
                for (int i = 0; i < CachedPS.Length; i++)
                {
                    pm = CachedPS[i].main;
                    pm.simulationSpeed = mPlaySpeed;
                }
            }
        }

        public bool IsPlayOnAwake
        {
            get { return mIsPlayOnAwake; }
            set
            {
                mIsPlayOnAwake = value;
                ParticleSystem.MainModule pm;
                for (int i = 0; i < CachedPS.Length; i++)
                {
                    pm = CachedPS[i].main;
                    pm.playOnAwake = mIsPlayOnAwake;
                }
            }
        }

        /// <summary>
        /// Set true by Play, and false by Stop or when OnUpdate destroys the object.
        /// </summary>
        public bool IsPlaying
        {
            get;
            private set;
        }

        protected override void OnAwake()
        {
            base.OnAwake();
            for (int i = 0; i < CachedPS.Length; i++)
            {
                // Duration is the longest start delay plus lifetime across systems, or the length
                // of the first clip in any animator; for example a delay of 0.5 and a lifetime of
                // 2 give 2.5 seconds.
                mMaxTime = Mathf.Max(CachedPS[i].main.startDelayMultiplier + CachedPS[i].main.startLifetimeMultiplier, mMaxTime);
            }
            for (int i = 0; i < CachedAnims.Length; i++)
            {
                // Each animator contributes the length of its controller's first clip only.
                mMaxTime = Mathf.Max(CachedAnims[i].runtimeAnimatorController.animationClips[0].length, mMaxTime);
            }
        }

        public void Play()
        {
            IsPlaying = true;
            if (!CachedGameObject.activeSelf)
            {
                CachedGameObject.SetActive(true);
            }

            // With play on awake set, Unity starts the systems when the object activates, so
            // explicit calls are needed only in the opposite case.
            if (!IsPlayOnAwake)
            {
                for (int i = 0; i < CachedPS.Length; i++)
                {
                    // Passing false starts just this system and not its children, because every
                    // child system is already in the array and gets its own call.
                    CachedPS[i].Play(false);
                }
            }

            if (!IsPlayOnAwake)
            {
                for (int i = 0; CachedAnims != null && i < CachedAnims.Length; i++)
                {
                    // Restarts the first clip from normalized time 0 on layer 0, then enables the
                    // animator that Stop disabled.
                    CachedAnims[i].Play(CachedAnims[i].runtimeAnimatorController.animationClips[0].name, 0, 0);
                    CachedAnims[i].enabled = true;
                }
            }

            // Looping effects never turn on the self-destroy timer; a replayed effect counts anew.
            if (!IsLoop)
            {
                mTimer = 0;
                StopUpdate = false;
            }
        }

        public void Stop()
        {
            IsPlaying = false;
            if (CachedGameObject.activeSelf)
            {
                CachedGameObject.SetActive(false);
            }

            // Stopping with false handles each system alone, since the array already lists every
            // child; the animators are disabled instead of stopped.
            for (int i = 0; i < CachedPS.Length; i++)
            {
                CachedPS[i].Stop(false);
            }
            for (int i = 0; CachedAnims != null && i < CachedAnims.Length; i++)
            {
                CachedAnims[i].enabled = false;
            }
        }

        public void StopAndDestroy()
        {
            Stop();
            // The object is deactivated and its effects stopped before it is handed to the
            // manager.
            Singleton<GameObjectManager>.Instance.DestroyObject(CachedGameObject, true);
        }

        float mTimer = 0;
        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (mMaxTime > 0)
            {
                // Destroys the effect DelayDestroyTime seconds after Duration has passed; a
                // Duration of 0 means it is never destroyed automatically.
                if (mTimer < mMaxTime + DelayDestroyTime)//多延长DelayDestroyTime秒后自动销毁
                {
                    // Frame time is added only while the limit has not been reached.
                    mTimer += Time.deltaTime;
                }
                else
                {
                    // Setting StopUpdate keeps the destroy call from running again on later
                    // frames.
                    StopUpdate = true;
                    IsPlaying = false;
                    Singleton<GameObjectManager>.Instance.DestroyObject(CachedGameObject, true);
                }
            }
        }
    }
}
