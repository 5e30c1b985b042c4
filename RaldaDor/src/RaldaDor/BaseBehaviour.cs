/*
 * Base for behaviours that take part in the event system. Init runs OnInit only on its first call,
 * OnEvent reports whether the object is active in the hierarchy, and recycling removes every event
 * registration this handler holds.
 */
using RaldaDor.Event;
using UnityEngine;
using UnityEngine.UI;
using P.Tools;

namespace RaldaDor
{
    public class BaseBehaviour : PMonoBehaviour, IPEventHandler
    {
        protected bool mHasInited = false;

        public virtual void Init(params object[] parameters)
        {
            if (!mHasInited)
            {
                mHasInited = true;
                OnInit(parameters);
            }
        }
        protected virtual void OnInit(params object[] parameters)
        {
        }

		protected override void OnRecycle(){
			UnRegisterEvents ();
		}

        public virtual bool OnEvent(PEvent evt, PEventInfo evtInfo = null)
        {
            return CachedGameObject.activeInHierarchy;
        }

        protected virtual void UnRegisterEvents()
        {
            Singleton<PEventSystem>.Instance.UnRegisterEvents(this);
        }
    }
}
