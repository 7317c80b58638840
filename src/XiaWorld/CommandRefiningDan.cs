/*
 * Stores a string and an acting Npc's ID from OnInit; neither field is marked JsonProperty, so
 * under OptIn serialization neither is saved. The command never asks for removal, and CouldBeFind
 * adds nothing to the base check.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandRefiningDan : Command
    {
        string danf;
        int acterID;


        public CommandRefiningDan()
        {

        }


        protected override void OnInit(params object[] objs)
        {
            base.OnInit(objs);
            danf = (string)objs[0];
            // objs[1] must be an Npc, or the ID read throws.
            acterID = (objs[1] as Npc).ID;
        }

        protected override bool CheckRemoveAble()
        {
            return false;
        }

        protected override bool CouldBeFind(Npc npc)
        {
            bool v = base.CouldBeFind(npc);
            if (!v)
                return false;

            return true;
        }
    }
}
