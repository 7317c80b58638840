using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Carry an item stack (or part of it) away. The count to carry grows with AddCount when more
    /// of the item lands on the same stack. Params: the count (0: the whole free stack), then
    /// either the thing it is to be brought to (a shelf, a formation: PutCarry, ZhenCarry) or
    /// true when the stack may just be carried out of the way instead of to storage.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandCarry : CommandMulCount
    {
        /// <summary>
        /// The thing the item is to be brought to, 0 for storage.
        /// </summary>
        [JsonProperty]
        public int TargetID;
        /// <summary>
        /// Set when the stack is to be carried off the spot it lies on rather than to a storage:
        /// BehaviourCarry then gives the JobCarryOut job instead of JobCarry.
        /// </summary>
        [JsonProperty]
        public bool MaybeCarryOut;

        public CommandCarry()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            base.OnInit(objs);
            if (objs.Length > 1)
            {
                if (objs[1] is Thing)
                {
                    TargetID = (objs[1] as Thing).ID;
                }
                else if (objs[1] is bool)
                {
                    MaybeCarryOut = (bool)objs[1];
                }
            }
        }

        protected override bool CouldBeFind(Npc npc)
        {
            if (!base.CouldBeFind(npc) || !OwnerThing.AtG || FreeCount <= 0)
            {
                return false;
            }
            if (TargetID > 0)
            {
                Thing target = ThingMgr.Instance.FindThingByID(TargetID);
                if (target == null || !target.IsValid || CheckTouchPath(npc, target, g_emPathEndMode.Touch) <= 0)
                {
                    return false;
                }
            }
            else if (!MaybeCarryOut && AreaMgr.Instance.FindStorageSpace(OwnerThing.Key, null, npc, 10000, 1, OwnerThing as ItemThing, false) == null)
            {
                // Bound for storage, but no storage cell takes it (none drawn yet, or all full).
                return false;
            }
            return CheckTouchPath(npc, OwnerThing, g_emPathEndMode.Touch) > 0;
        }

        public void AddCount(int count)
        {
            TotalCount += count;
            // The order shrinks below what its carriers hold while they take parts of the stack.
            m_cLock.ChangeTotalCount(TotalCount, false);
        }
    }
}
