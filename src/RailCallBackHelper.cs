using System.Collections.Generic;
using rail;

/// <summary>
/// Registers the game's handlers for WeGame events. A handler is registered once per event, so a
/// second registration of the same handler does not make it run twice.
/// </summary>
public class RailCallBackHelper
{
    private static RailCallBackHelper instance;

    private readonly Dictionary<RAILEventID, List<RailEventCallBackHandler>> handlers = new Dictionary<RAILEventID, List<RailEventCallBackHandler>>();

    public static RailCallBackHelper Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new RailCallBackHelper();
            }
            return instance;
        }
    }

    public void RegisterCallback(RAILEventID event_id, RailEventCallBackHandler handler)
    {
        List<RailEventCallBackHandler> list;
        if (!handlers.TryGetValue(event_id, out list))
        {
            list = new List<RailEventCallBackHandler>();
            handlers[event_id] = list;
        }
        if (list.Contains(handler))
        {
            return;
        }
        list.Add(handler);
        rail_api.CSharpRailRegisterEvent(event_id, handler);
    }

    public void UnregisterCallback(RAILEventID event_id, RailEventCallBackHandler handler)
    {
        List<RailEventCallBackHandler> list;
        if (handlers.TryGetValue(event_id, out list) && list.Remove(handler))
        {
            rail_api.CSharpRailUnRegisterEvent(event_id, handler);
        }
    }
}
