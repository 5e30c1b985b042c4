/*
 * Publish-and-subscribe hub keyed by PEvent. Two maps mirror each other: event to handlers, used
 * for dispatch, and handler to events, so UnRegisterEvents can drop a handler without scanning
 * every event. RegisterEvent and UnRegisterEvent keep both sides in step, and UnRegisterEvent
 * frees lists that become empty. BroadcastEvent reaches registered handlers, while SendEvent
 * ignores registration and calls the handlers on one target directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RaldaDor.Event
{
    public class PEventSystem : Singleton<PEventSystem>
    {
        private Dictionary<PEvent, List<IPEventHandler>> mEventMap = new Dictionary<PEvent, List<IPEventHandler>>();
        private Dictionary<IPEventHandler, List<PEvent>> mHandlerMap = new Dictionary<IPEventHandler, List<PEvent>>();

        //重置时清除内部引用
        public void Reset()
        {
            // Drops every registration at once, without telling any handler.
            mEventMap.Clear();
            mHandlerMap.Clear();
        }

		//insert
        public void RegisterEvent(PEvent evt, IPEventHandler handler)
        {
            // Null handlers are ignored, and registering the same pair twice changes nothing,
            // because both lists are checked before adding.
            if (handler == null)
            {
                return;
            }

            // register event
            if (mEventMap.ContainsKey(evt))
            {
                if (!mEventMap[evt].Contains(handler))
                {
                    mEventMap[evt].Add(handler);
                }
            }
            else
            {
                List<IPEventHandler> list = new List<IPEventHandler>();
                list.Add(handler);
                mEventMap.Add(evt, list);
            }


            // map event to handler
            if (mHandlerMap.ContainsKey(handler))
            {
                if (!mHandlerMap[handler].Contains(evt))
                {
                    mHandlerMap[handler].Add(evt);
                }
            }
            else
            {
                List<PEvent> list = new List<PEvent>();
                list.Add(evt);
                mHandlerMap.Add(handler, list);
            }
        }

		//remove
        public void UnRegisterEvent(PEvent evt, IPEventHandler handler)
        {
            // Unknown events or handlers are skipped, so unregistering twice does nothing.
            if (handler == null)
            {
                return;
            }

            // remove event registration
            if (mEventMap.ContainsKey(evt))
            {
                mEventMap[evt].Remove(handler);
                if (mEventMap[evt].Count <= 0)
                {
                    mEventMap.Remove(evt);
                }
            }

            // remove event mapping
            if (mHandlerMap.ContainsKey(handler))
            {
                mHandlerMap[handler].Remove(evt);
                if (mHandlerMap[handler].Count <= 0)
                {
                    mHandlerMap.Remove(handler);
                }
            }
        }

        // remove all event
        public void UnRegisterEvents(IPEventHandler handler)
        {
            // Removes the handler from the handler list of each event it registered for, then
            // forgets the handler; a handler that was never registered is left alone.
            List<PEvent> evts;
            if (mHandlerMap.TryGetValue(handler, out evts))
            {
                for (int i = 0; evts != null && i < evts.Count; i++)
                {
                    mEventMap[evts[i]].Remove(handler);
                }

                mHandlerMap.Remove(handler);
            }
        }

        // 广播消息
        public void BroadcastEvent(PEvent evt, object broadcaster, params object[] param)
        {
            // A broadcast without a broadcaster is dropped, and every handler in one pass receives
            // the same PEventInfo.
            if (broadcaster == null)
            {
                return;
            }

            if (mEventMap.ContainsKey(evt))
            {
                PEventInfo evtInfo = new PEventInfo(broadcaster, param);
                // The list count is reread each step, so handlers added during dispatch are also
                // called; a handler that removes itself moves the next one into its slot.
                for (int i = 0; mEventMap.ContainsKey(evt) && i < mEventMap[evt].Count; i++)
                {
                    IPEventHandler handler = mEventMap[evt][i];
                    if (handler != null)
                    {
                        // The bool that OnEvent returns does not stop dispatch.
                        handler.OnEvent(evt, evtInfo);
                        // The i-- step makes the loop revisit the current slot, so the handler
                        // that shifted into it runs. If the event's entry is gone entirely, the
                        // loop condition ends dispatch.
                        if (mEventMap.ContainsKey(evt) && !mEventMap[evt].Contains(handler))
                        {
                            i--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 发送事件
        /// </summary>
        /// <param name="evt">消息名称</param>
        /// <param name="receiver">消息接收者</param>
        /// <param name="sender">消息发送者</param>
        public void SendEvent(PEvent evt, object receiver, object sender, params object[] param)
        {
            // Needs both a receiver and a sender. For a GameObject receiver, every MonoBehaviour
            // on it that implements IPEventHandler is called, in GetComponents order; any other
            // receiver is called directly if it is a handler.
            if (receiver == null || sender == null)
            {
                return;
            }

            GameObject obj = receiver as GameObject;
            PEventInfo evtInfo = new PEventInfo(sender, param);
            IPEventHandler handler = null;

            if (obj != null)
            {
                // 将事件发送到所有Mono对象
                MonoBehaviour[] mono = obj.GetComponents<MonoBehaviour>();
                for (int i = 0; mono != null && i < mono.Length; i++)
                {
                    handler = mono[i] as IPEventHandler;
                    if (handler != null)
                    {
                        handler.OnEvent(evt, evtInfo);
                    }
                }
            }
            else
            {
                handler = receiver as IPEventHandler;
                if (handler != null)
                {
                    handler.OnEvent(evt, evtInfo);
                }
            }

        }
    }
}
