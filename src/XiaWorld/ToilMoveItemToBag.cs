using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Puts what the worker holds into its bag.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilMoveItemToBag : ToilBase
    {
        public ToilMoveItemToBag()
        {
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            npc.MoveItemInHand2Bag();
            unit.IsFinished = true;
            m_bDid = true;
        }
    }
}
