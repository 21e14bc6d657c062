/*
 * Keeps a list of callbacks per key and calls them with the dispatch arguments. Keys may come from
 * any enum; values of different enum types stay distinct.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace BattleSystem
{
    /// <summary>
    /// 事件派发
    /// </summary>
    public class GameEvent
    {
        private Dictionary<Enum, List<CallBack<object[]>>> handlers = new Dictionary<Enum, List<CallBack<object[]>>>();

        public void AddEvent(Enum type, CallBack<object[]> handler)
        {
            List<CallBack<object[]>> list;
            if (!this.handlers.TryGetValue(type, out list))
            {
                list = new List<CallBack<object[]>>();
                this.handlers[type] = list;
            }
            list.Add(handler);
        }

        /// <summary>
        /// 按添加顺序调用，派发中新添加的也会被调用
        /// </summary>
        public void DispatchEvent(Enum type, params object[] args)
        {
            List<CallBack<object[]>> list;
            if (!this.handlers.TryGetValue(type, out list)) return;
            for (int i = 0; i < list.Count; ++i)
            {
                // A thrown exception goes to EventHandlerError. By default it is rethrown with its
                // original stack trace, and the remaining handlers for that dispatch do not run.
                // An override that does not throw lets them continue.
                try
                {
                    list[i](args);
                }
                catch (Exception error)
                {
                    EventHandlerError(error);
                }
            }
        }

        /// <summary>
        /// 默认把异常抛给调用者
        /// </summary>
        protected virtual void EventHandlerError(Exception error)
        {
            ExceptionDispatchInfo.Capture(error).Throw();
        }

        public virtual void Dispose()
        {
            // After Dispose, every dispatch finds no handlers and does nothing, but handlers can
            // be added again.
            this.handlers.Clear();
        }
    }
}
