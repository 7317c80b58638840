using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// A bag's request for things to be brought to its owner (materials for a building, a cook's
    /// ingredients, an item for a shelf). The owner's bag makes it with the request entry it keeps
    /// (getdata, handed on to the carrying job), the kind of request and the work kind it serves.
    /// A positive WorkParam0 asks for water; WorkParam2 may name the one item wanted.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandBagBegItem : Command
    {
        [JsonProperty]
        public ThingsBag.emBegType BegType;
        [JsonProperty]
        public g_emBehaviourWorkKind Workkind;

        /// <summary>
        /// The bag's entry for this request; the bag sets it again after a load.
        /// </summary>
        public object getdata;

        public CommandBagBegItem()
        {
        }

        /// <summary>
        /// Params: the bag's request entry, the kind of request, and the work kind it serves
        /// (none when not given).
        /// </summary>
        protected override void OnInit(params object[] objs)
        {
            getdata = objs.Length > 0 ? objs[0] : null;
            BegType = objs.Length > 1 && objs[1] is ThingsBag.emBegType ? (ThingsBag.emBegType)objs[1] : ThingsBag.emBegType.None;
            Workkind = objs.Length > 2 && objs[2] is g_emBehaviourWorkKind ? (g_emBehaviourWorkKind)objs[2] : g_emBehaviourWorkKind.None;
        }

        protected override bool CouldBeFind(Npc npc)
        {
            if (!base.CouldBeFind(npc) || getdata == null)
            {
                return false;
            }
            // A npc doesn't fetch for itself; the owner must be reachable.
            if (OwnerThing == npc)
            {
                return false;
            }
            return CheckTouchPath(npc, OwnerThing, g_emPathEndMode.Touch) > 0;
        }
    }
}
