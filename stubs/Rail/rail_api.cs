// Stands in for the WeGame (rail) SDK: rail_api, the factory of helpers, and the event queue. An
// async call queues its work; rail_api.RailFireEvents (the game's RailManager runs it each frame)
// carries it out and hands the event to the handlers registered for its id. The WeGame mods server's
// stand-in (WegameModsServer) starts with it.
using System;
using System.Collections.Generic;

namespace rail
{
    public delegate void RailEventCallBackHandler(RAILEventID event_id, EventBase data);

    public static class rail_api
    {
        private static readonly IRailFactory factory = new RailFactoryImpl();
        private static List<KeyValuePair<RAILEventID, Func<EventBase>>> pending = new List<KeyValuePair<RAILEventID, Func<EventBase>>>();
        private static readonly Dictionary<RAILEventID, List<RailEventCallBackHandler>> handlers = new Dictionary<RAILEventID, List<RailEventCallBackHandler>>();

        static rail_api()
        {
            WegameModsServer.Start();
        }

        /// <summary>Starts the local platform: always there on this machine.</summary>
        public static bool RailInitialize()
        {
            return true;
        }

        public static void RailFinalize()
        {
            pending.Clear();
            handlers.Clear();
        }

        public static IRailFactory RailFactory()
        {
            return factory;
        }

        public static void CSharpRailRegisterEvent(RAILEventID event_id, RailEventCallBackHandler handler)
        {
            if (!handlers.TryGetValue(event_id, out var list)) handlers[event_id] = list = new List<RailEventCallBackHandler>();
            list.Add(handler);
        }

        public static void CSharpRailUnRegisterEvent(RAILEventID event_id, RailEventCallBackHandler handler)
        {
            if (handlers.TryGetValue(event_id, out var list)) list.Remove(handler);
        }

        /// <summary>Carries out the calls queued since the last run and raises their events.</summary>
        public static void RailFireEvents()
        {
            var batch = pending;
            pending = new List<KeyValuePair<RAILEventID, Func<EventBase>>>();
            foreach (var entry in batch)
            {
                EventBase data = entry.Value();
                if (data == null) continue;
                if (handlers.TryGetValue(entry.Key, out var list))
                {
                    foreach (var h in list.ToArray()) h(entry.Key, data);
                }
            }
        }

        internal static void Queue(RAILEventID id, Func<EventBase> work)
        {
            pending.Add(new KeyValuePair<RAILEventID, Func<EventBase>>(id, work));
        }
    }

    public interface IRailFactory
    {
        IRailUserSpaceHelper RailUserSpaceHelper();
        IRailDlcHelper RailDlcHelper();
        IRailSystemHelper RailSystemHelper();
        IRailBrowserHelper RailBrowserHelper();
        IRailUsersHelper RailUsersHelper();
        IRailPlayer RailPlayer();
        IRailUtils RailUtils();
        IRailAchievementHelper RailAchievementHelper();
    }

    internal class RailFactoryImpl : IRailFactory
    {
        private readonly IRailUserSpaceHelper userSpace = new RailUserSpaceHelperImpl();
        private readonly IRailDlcHelper dlc = new RailDlcHelperImpl();
        private readonly IRailSystemHelper system = new RailSystemHelperImpl();
        private readonly IRailBrowserHelper browser = new RailBrowserHelperImpl();
        private readonly IRailUsersHelper users = new RailUsersHelperImpl();
        private readonly IRailPlayer player = new RailPlayerImpl();
        private readonly IRailUtils utils = new RailUtilsImpl();
        private readonly IRailAchievementHelper achievements = new RailAchievementHelperImpl();

        public IRailUserSpaceHelper RailUserSpaceHelper() { return userSpace; }
        public IRailDlcHelper RailDlcHelper() { return dlc; }
        public IRailSystemHelper RailSystemHelper() { return system; }
        public IRailBrowserHelper RailBrowserHelper() { return browser; }
        public IRailUsersHelper RailUsersHelper() { return users; }
        public IRailPlayer RailPlayer() { return player; }
        public IRailUtils RailUtils() { return utils; }
        public IRailAchievementHelper RailAchievementHelper() { return achievements; }
    }
}
