/*
 * A floor-removal command that a worker can take when it has a touch path to the owner thing and
 * the base check passes.
 */
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class CommandRemoveFloor : Command
    {
        public CommandRemoveFloor()
        {
        }
        protected override bool CouldBeFind(Npc npc)
        {
            int haspath = npc.world.map.CheckPath(npc, this.OwnerThing.Key, g_emPathEndMode.Touch);
            if (haspath == 0)
                return false;
            bool b = base.CouldBeFind(npc);
            if (!b)
                return false;
            return true;
        }
    }
}
