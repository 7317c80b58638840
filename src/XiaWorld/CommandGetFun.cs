using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 娱乐: the order the fun need keeps on its person at every level (FunNeed.OnLevelChange).
    /// It is taken only once he is bored (need level 2 or worse); one who is content leaves it.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class CommandGetFun : Command
    {
        public CommandGetFun()
        {
        }

        protected override bool CouldBeFind(Npc npc)
        {
            Npc selfnpc = OwnerThing as Npc;
            if (selfnpc == null || selfnpc.Needs.GetNeedLevel(g_emNeedType.Fun) < 2)
            {
                return false;
            }
            return base.CouldBeFind(npc);
        }
    }
}
