/*
 * Records a change to a building's production queue for replay: the building ID, a task index and
 * whether the task is removed. OnWrite and OnRead move these three values in a fixed order, and Do
 * finds the building by ID and calls RemoveTask or AddTask with the index.
 */
using XiaWorld;

namespace XiaWorld
{
    public class ReplayCommandBuildingProduce : ReplayData
    {
        private int m_nBuildingID;
        private int m_nTaskIndex;
        private bool m_bIsRemove;

        /// <summary>
        /// Leaves the fields at their defaults for OnRead to fill.
        /// </summary>
        public ReplayCommandBuildingProduce()
        {
        }

        public ReplayCommandBuildingProduce(int id, int index, bool remove) : base(g_emReplayDataType.BuildingProduce)
        {
            m_nBuildingID = id;
            m_nTaskIndex = index;
            m_bIsRemove = remove;
        }

        /// <summary>
        /// The building is looked up when the command is applied, not when it is read, and
        /// m_bIsRemove picks between removing and adding the same task index.
        /// </summary>
        public override void Do()
        {
            BuildingThing building = ThingMgr.Instance.FindThingByID(m_nBuildingID) as BuildingThing;
            if (m_bIsRemove)
            {
                building.ProduceMachine.RemoveTask(m_nTaskIndex);
            }
            else
            {
                building.ProduceMachine.AddTask(m_nTaskIndex);
            }
        }

        /// <summary>
        /// Must read int, int, bool in the same order as OnWrite writes them.
        /// </summary>
        protected override void OnRead(System.IO.BinaryReader br)
        {
            m_nBuildingID = br.ReadInt32();
            m_nTaskIndex = br.ReadInt32();
            m_bIsRemove = br.ReadBoolean();
        }

        protected override void OnWrite(System.IO.BinaryWriter bw)
        {
            bw.Write(m_nBuildingID);
            bw.Write(m_nTaskIndex);
            bw.Write(m_bIsRemove);
        }
    }
}
