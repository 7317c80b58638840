/*
 * Targets one Npc by ID, keeping the ID for saving and the resolved Npc in a field set only in
 * OnInit. While that Npc is known, GridKey points at it. The command asks for removal once the Npc
 * is null or invalid, and it can be found only by a valid npc with a path to it.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandRobBody : Command
    {

        [JsonProperty]
        public int NpcID;

        /// <summary>
        /// Not serialized, and only OnInit assigns it.
        /// </summary>
        Npc npc;



        public CommandRobBody()
        {


        }

        public override int GridKey
        {
            get
            {
                if (npc != null)
                    return npc.Key;

                return base.GridKey;
            }
        }
        protected override bool CheckRemoveAble()
        {
            if (npc == null || !npc.IsValid)
                return true;

            return false;
        }

        protected override void OnInit(params object[] objs)
        {
            NpcID = (int)objs[0];
            npc = ThingMgr.Instance.FindThingByID(NpcID) as Npc;
        }


        /// <summary>
        /// The parameter npc is the seeker and shadows the field; this.npc is the target.
        /// </summary>
        protected override bool CouldBeFind(Npc npc)
        {
            if (npc == null || !npc.IsValid)
                return false;

            if (this.npc == null || !this.npc.IsValid)
                return false;

            return npc.map.CheckPath(npc, this.npc.Key, g_emPathEndMode.Touch, false, true) > 0;
        }
    }
}
