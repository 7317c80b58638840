using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Carry an item stack (or part of it) to storage. The count to carry grows with AddCount when
    /// more of the item lands on the same stack.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandCarry : CommandMulCount
    {
        public CommandCarry()
        {
        }

        protected override bool CouldBeFind(Npc npc)
        {
            if (!base.CouldBeFind(npc) || !OwnerThing.AtG || FreeCount <= 0)
            {
                return false;
            }
            return CheckTouchPath(npc, OwnerThing, g_emPathEndMode.Touch) > 0;
        }

        public void AddCount(int count)
        {
            TotalCount += count;
            m_cLock.ChangeTotalCount(TotalCount, true);
        }
    }
}
