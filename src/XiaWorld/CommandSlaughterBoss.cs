/*
 * Slaughter work on a building owner, with counting inherited from CommandMulCount. A worker can
 * take it only when the building offers a walkable touch grid from the worker's key and the base
 * check passes. Initialisation is left to the base class.
 */
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class CommandSlaughterBoss : CommandMulCount
    {
        public CommandSlaughterBoss()
        {
        }
        protected override bool CouldBeFind(Npc npc)
        {
            int haspath = (OwnerThing as BuildingThing).GetWalkAbleTouchGrid(npc.Key, false, true);
            if (haspath == 0)
                return false;
            bool b = base.CouldBeFind(npc);
            if (!b)  //基础条件不符合
                return false;
            return true;
        }
        protected override void OnInit(params object[] objs)
        {
            base.OnInit(objs);
        }
    }
}
