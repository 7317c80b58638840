using System;
using System.Collections.Generic;

namespace XiaWorld
{
    /// <summary>
    /// 游戏内事件分发
    /// Game-wide events by g_emEvent: listeners register a handler for an event, and EventTrigger
    /// calls every handler of that event with the thing concerned and the event's own arguments.
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class EventMgr : IManagerModule
    {
        public delegate void EventHandler(Thing t, object[] objs);

        public static EventMgr Instance { get; private set; }

        Dictionary<g_emEvent, EventHandler> m_mapHandlers = new Dictionary<g_emEvent, EventHandler>();

        public EventMgr()
        {
            Instance = this;
        }

        public override void Init()
        {
            Instance = this;
        }

        /// <summary>
        /// The same handler registered twice is called twice; RemoveEvent takes one away.
        /// </summary>
        public void RegisterEvent(g_emEvent e, EventHandler handler)
        {
            if (handler == null)
            {
                return;
            }
            EventHandler old;
            m_mapHandlers.TryGetValue(e, out old);
            m_mapHandlers[e] = old + handler;
        }

        public void RemoveEvent(g_emEvent e, EventHandler handler)
        {
            EventHandler old;
            if (!m_mapHandlers.TryGetValue(e, out old))
            {
                return;
            }
            old -= handler;
            if (old == null)
            {
                m_mapHandlers.Remove(e);
            }
            else
            {
                m_mapHandlers[e] = old;
            }
        }

        /// <summary>
        /// Handlers run in the order they registered. A handler that throws is logged and the rest
        /// still run; a handler may register or remove handlers while the event runs.
        /// </summary>
        public void EventTrigger(g_emEvent e, Thing t = null, params object[] objs)
        {
            EventHandler handlers;
            if (!m_mapHandlers.TryGetValue(e, out handlers) || handlers == null)
            {
                return;
            }
            if (objs == null)
            {
                objs = new object[0];
            }
            foreach (EventHandler h in handlers.GetInvocationList())
            {
                try
                {
                    h(t, objs);
                }
                catch (Exception ex)
                {
                    KLog.Err(string.Format("Event {0}: {1}", e, ex));
                }
            }
        }

        public void EventTrigger<T>(g_emEvent e, T t, params object[] objs)
        {
            EventTrigger(e, (object)t as Thing, objs);
        }

        /// <summary>
        /// A fight driver event goes out as g_emEvent.FightDriverEvent with its arguments in this
        /// order: the kind, two numbers, two strings, an npc and a map key.
        /// </summary>
        public void FightDriverEventTrigger(g_emFightDriverEvent ev, Thing t, float arg1, float arg2, string str1, string str2 = null, Npc npc = null, int key = 0)
        {
            EventTrigger(g_emEvent.FightDriverEvent, t, ev, arg1, arg2, str1, str2, npc, key);
        }

        public override void Destroy()
        {
            m_mapHandlers.Clear();
        }
    }
}
