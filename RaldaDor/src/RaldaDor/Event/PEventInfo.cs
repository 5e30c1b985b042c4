/*
 * Holds one event: the object that raised it and any extra arguments. One instance is built per
 * broadcast or send and handed to every handler.
 */
using UnityEngine;

namespace RaldaDor.Event
{
    public class PEventInfo
    {
        /// <summary>
        /// 事件产生者
        /// </summary>
        public object sender { get; private set; }
        /// <summary>
        /// 事件参数
        /// </summary>
        public object[] param { get; private set; }

		public PEventInfo(object sender = null, params object[] param)
        {
            this.sender = sender;
            this.param = param;
        }
    }
}
