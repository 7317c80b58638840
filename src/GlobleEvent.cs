using System;
using System.Collections.Generic;

public delegate void GlobleEventHandler(params object[] objs);

/// <summary>
/// Game-wide events between parts that do not know each other. Events are posted from anywhere
/// (any thread) and handed to their handlers by Step on the game's fixed tick, in posting order.
/// </summary>
public class GlobleEvent
{
    static GlobleEvent s_cInstance;

    public static GlobleEvent Instance
    {
        get
        {
            if (s_cInstance == null)
            {
                s_cInstance = new GlobleEvent();
            }
            return s_cInstance;
        }
    }

    readonly Dictionary<g_emGlobleEventType, List<GlobleEventHandler>> m_mapHandlers = new Dictionary<g_emGlobleEventType, List<GlobleEventHandler>>();
    readonly Queue<KeyValuePair<g_emGlobleEventType, object[]>> m_queEvents = new Queue<KeyValuePair<g_emGlobleEventType, object[]>>();
    readonly object m_lock = new object();

    public void RegisterEvent(g_emGlobleEventType type, GlobleEventHandler handler)
    {
        List<GlobleEventHandler> list;
        if (!m_mapHandlers.TryGetValue(type, out list))
        {
            list = new List<GlobleEventHandler>();
            m_mapHandlers[type] = list;
        }
        list.Add(handler);
    }

    public void RemoveEvent(g_emGlobleEventType type, GlobleEventHandler handler)
    {
        List<GlobleEventHandler> list;
        if (m_mapHandlers.TryGetValue(type, out list))
        {
            list.Remove(handler);
        }
    }

    /// <summary>Queues an event for the next Step.</summary>
    public void PostEvent(g_emGlobleEventType type, params object[] objs)
    {
        lock (m_lock)
        {
            m_queEvents.Enqueue(new KeyValuePair<g_emGlobleEventType, object[]>(type, objs));
        }
    }

    /// <summary>Hands the queued events to their handlers.</summary>
    public void Step()
    {
        while (true)
        {
            KeyValuePair<g_emGlobleEventType, object[]> ev;
            lock (m_lock)
            {
                if (m_queEvents.Count == 0)
                {
                    return;
                }
                ev = m_queEvents.Dequeue();
            }
            List<GlobleEventHandler> list;
            if (!m_mapHandlers.TryGetValue(ev.Key, out list))
            {
                continue;
            }
            foreach (var handler in list.ToArray())
            {
                try
                {
                    handler(ev.Value);
                }
                catch (Exception e)
                {
                    KLog.Err(e.ToString());
                }
            }
        }
    }
}
