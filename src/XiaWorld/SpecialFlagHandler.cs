/*
 * Dispatches changes of an NPC special flag to handler methods chosen by thing type and flag.
 * HandleFlag looks up an IHandleFlag by the thing's def type, and only Npc has one, so other
 * things are ignored. The handler casts the thing and calls the delegates that ThingFlag built by
 * reflection for that flag. Flags with no marked method do nothing. NpcFlag reacts to the practice
 * and dissatisfaction flags.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using XiaWorld;
using Debug = UnityEngine.Debug;

namespace XiaWorld
{
    public static class SpecialFlagHandler
    {
        /// <summary>
        /// One shared handler per thing type, created with the class, so NpcFlag's reflection runs
        /// once.
        /// </summary>
        static Dictionary<int, IHandleFlag> dicHandler = new Dictionary<int, IHandleFlag> {
                                                        { (int)g_emThingType.Npc,  new NpcFlag() },
                                                    };
        public static void HandleFlag(Thing thing, g_emNpcSpecailFlag eFlag, int value, int oldvalue)
        {
            HandleFlag(thing, (int)eFlag, value, oldvalue);
        }

        public static void HandleFlag(Thing thing, int nFlag, int value, int oldvalue)
        {
            IHandleFlag handler = null;
            dicHandler.TryGetValue((int)thing.def.Type, out handler);
            if (handler == null)
                return;

            handler.HandleFlag(thing, nFlag, value, oldvalue);
        }
    }
   
    class FlagHandlerAttribute : Attribute
    {
        /// <summary>
        /// Kept as an int so it matches the int keys used when dispatching.
        /// </summary>
        public int eFlag;
        public FlagHandlerAttribute(g_emNpcSpecailFlag eFlag)
        {
            this.eFlag = (int)eFlag;
        }
    }
   
    /// <summary>
    /// Collects every instance method of the subclass marked with FlagHandler into a delegate per flag;
    /// several methods on one flag are all called in turn. Marked methods must match the Action
    /// signature or creation throws.
    /// </summary>
    public class ThingFlag<T> : IHandleFlag where T: Thing
    {
        Dictionary<int, Action<T, g_emNpcSpecailFlag, int, int>> dicAction = new Dictionary<int, Action<T, g_emNpcSpecailFlag, int, int>>();

        public ThingFlag()
        {
            BuildActionDict();
        }

        /// <summary>
        /// Uses the runtime type, so marked methods declared on the subclass are found, private
        /// ones included. Each attribute on a method adds one delegate bound to this instance under
        /// its flag.
        /// </summary>
        void BuildActionDict()
        {
            MethodInfo[] methods = this.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var method in methods)
            {
                Attribute[] attributes = Attribute.GetCustomAttributes(method, typeof(FlagHandlerAttribute), true);
                foreach (var attribute in attributes)
                {
                    FlagHandlerAttribute h = attribute as FlagHandlerAttribute;
                    int nFlag = h.eFlag;

                    Action<T, g_emNpcSpecailFlag, int, int> action = Delegate.CreateDelegate(typeof(Action<T, g_emNpcSpecailFlag, int, int>), this, method) as Action<T, g_emNpcSpecailFlag, int, int>;
                    if (dicAction.ContainsKey(nFlag))
                        dicAction[nFlag] = (Action<T, g_emNpcSpecailFlag, int, int>)Delegate.Combine(dicAction[nFlag], action);
                    else
                        dicAction[nFlag] = action;
                }
            }
        }

        private void _HandleFlag(T npc, int flag, int value, int oldvalue)
        {
            if (!dicAction.ContainsKey(flag))
                return;

            dicAction[flag]((T)npc, (g_emNpcSpecailFlag)flag, value, oldvalue);
        }

        void IHandleFlag.HandleFlag(Thing thing, int nFlag, int value, int oldvalue)
        {
            // The as cast turns a thing that is not a T into null before it reaches the delegates.
            _HandleFlag(thing as T, nFlag, value, oldvalue);
        }
    }
    public class NpcFlag : ThingFlag<Npc>
    {
        public NpcFlag() : base()
        {
        }

        /// <summary>
        /// 修炼中
        /// </summary>
        [FlagHandler(g_emNpcSpecailFlag.FLAG_PRACTIVING)]
        void PractivingFlag_LingPlant(Npc npc, g_emNpcSpecailFlag eFlag, int value, int oldvalue)
        {
            // Acts only for player-camp NPCs and only when the flag switches between positive and
            // not positive, so value 3 after 1 changes nothing. Each LingPlant area that
            // CheckAreas returns for the NPC's key is then told it entered or left practice.
            if (npc.Camp != XiaWorld.Fight.g_emFightCamp.Player)
                return;

            bool bNew = value > 0;
            bool bOld = oldvalue > 0;

            if (bNew == bOld)
                return;

            List<AreaBase> list = AreaMgr.Instance.CheckAreas(npc.Key, "LingPlant");
            if (list == null)
                return;

            if (bNew)
            {
                foreach (AreaLingPlant area in list)
                {
                    area.NpcEnterPrative(npc);
                }
            }
            else
            {
                foreach (AreaLingPlant area in list)
                {
                    area.NpcLeavePrative(npc);
                }
            }
        }

        [FlagHandler(g_emNpcSpecailFlag.FLAG_DISSATISFACTION)]
        void FLAG_DISSATISFACTION_Npc(Npc npc, g_emNpcSpecailFlag eFlag, int value, int oldvalue)
        {
            //value <= 0时，移除不开心信息  达到10后Npc会叛门出走
            if (value <= 0 && !MessageMgr.UseOldMessage)
            {
                // Clearing applies only when the newer message system is in use.
                MessageMgr.Instance.RemoveMessage(g_emMessageType.Npc_Moods, new List<XiaWorld.Thing>() { npc });
            }
            // From 8 upward each call posts a mood message through whichever message system is
            // active.
            if (value >= 8)
            {
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.AddMsg(g_emMsgType.Npc_Moods, npc, null, 0, true, false);
                }
                else
                {
                    MessageMgr.Instance.AddMessage(g_emMessageType.Npc_Moods, new List<XiaWorld.Thing>() { npc });
                }
            }
            // Defection starts only for a player-owned NPC at 10 or more, and is skipped while the
            // NPC already has WaitDefection.
            if (npc.IsPlayerThing && value >= 10 && !npc.HasSpecialFlag(g_emNpcSpecailFlag.WaitDefection))
            {
                npc.GoingDefection();
            }
        }
    }
}
