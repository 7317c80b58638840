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

        /// <summary>
        /// Set when the stack is to be carried off the spot it lies on rather than to a storage:
        /// BehaviourCarry then gives the JobCarryOut job instead of JobCarry.
        /// </summary>
        [JsonProperty]
        public bool MaybeCarryOut;

        public void AddCount(int count)
        {
            TotalCount += count;
            m_cLock.ChangeTotalCount(TotalCount, true);
        }
    }
}
