/*
 * A feeding command on an NPC owner, offered only when that NPC is alive, able to act and at
 * Practice need level 2 or more. The worker's bag is searched first for a PracticeFood item, then
 * the map. The item goes to WorkParam1 and the source to WorkParam2: 1 for bag, 0 for map.
 */
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class CommandPracticeFood : Command
    {
        public CommandPracticeFood()
        {
        }
        protected override bool CouldBeFind(Npc npc)
        {
            Npc selfnpc = OwnerThing as Npc;
            if (selfnpc.IsCorpse || selfnpc.IsDeath || !selfnpc.CanDoAction)
                return false;
            // The need level is truncated to int, so level 1 is rejected and level 2 passes.
            var Food = (int)selfnpc.Needs.GetNeedLevel(g_emNeedType.Practice);
            if (Food < 2)
                return false;

            bool b = base.CouldBeFind(npc);
            if (!b)
                return false;
            int island = 1;  //优先背包，其次岛上
            ItemThing res = npc.Bag.FindItemByTag("PracticeFood");

            if (res == null)
            {
                res = npc.map.Things.FindItem(npc, 9999, null, 0, true, "PracticeFood", 0, 9999, null, true);
                island = 0;   
            }
            if (res == null)
                return false;
            if (island != 2)  //随机岛屿随便用
                WorkParam1 = res;
            WorkParam2 = island;
            return true;
        }
    }
}
