using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Puts the worker into a building at a work space (it then stands at the space's spot,
    /// facing the space's way), or with jumpout set takes it out again, onto a walkable cell.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilJump2Building : ToilBase
    {
        [JsonProperty]
        private int BuildingID;
        [JsonProperty]
        private int WorkSpace;
        [JsonProperty]
        private bool JumpOut;

        private BuildingThing m_Building;

        public ToilJump2Building()
        {
        }

        public ToilJump2Building(BuildingThing b, int workspace, bool jumpout = false)
        {
            m_Building = b;
            BuildingID = b != null ? b.ID : 0;
            WorkSpace = workspace;
            JumpOut = jumpout;
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            m_Building = ThingMgr.Instance.FindThingByID(BuildingID) as BuildingThing;
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            unit.IsFinished = true;
            m_bDid = true;
            if (JumpOut)
            {
                npc.JumpOutFromBuilding(true);
                return;
            }
            if (m_Building == null || !m_Building.IsValid)
            {
                m_bDid = false;
                return;
            }
            if (npc.InBuilding != null && npc.InBuilding != m_Building)
            {
                npc.JumpOutFromBuilding(false);
            }
            if (WorkSpace > 0)
            {
                npc.JumpInBuilding(m_Building, WorkSpace, true);
            }
            else
            {
                npc.Face2Pos(m_Building.Pos);
            }
        }
    }
}
