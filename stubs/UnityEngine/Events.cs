// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent, whose listeners run in the order they were added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> mCalls = new List<UnityAction>();

        public void AddListener(UnityAction call) => mCalls.Add(call);
        /// <summary>A listener added or removed during Invoke takes effect from the next Invoke.</summary>
        public void Invoke()
        {
            foreach (UnityAction call in mCalls.ToArray()) call();
        }
    }
}
