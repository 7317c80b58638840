using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Carry loads of water to a building (a water tank); each load counts one.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandCarryWater : CommandMulCount
    {
        public CommandCarryWater()
        {
        }

        protected override bool CouldBeFind(Npc npc)
        {
            if (!base.CouldBeFind(npc) || FreeCount <= 0)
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
