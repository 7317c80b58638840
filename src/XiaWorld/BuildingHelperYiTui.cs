/*
 * Stores an NPC's ID and asks the view to show that NPC. This happens in SetNpc and again on every
 * draw once an ID is set. The ID is saved and loaded through the data's nP1 slot.
 */
using XiaWorld;

namespace XiaWorld
{
    public class BuildingHelperYiTui:BuildingHelperBase
    {
        public int NpcID;
        public override void OnPutDown()
        {
            base.OnPutDown();
        }

        public override void OnDraw(bool f)
        {
            base.OnDraw(f);
            // An ID of zero or less means no NPC has been set, so nothing is sent.
            if (NpcID > 0)
            {
                building.View.SendViewMessage("UpdateNpcView", NpcID);
            }
            
        }

        public void SetNpc(Npc npc)
        {
            NpcID = npc.ID;
            building.View.SendViewMessage("UpdateNpcView", NpcID);
        }

        public override void OnGetSaveData(SaveLoad.SL_Building data)
        {
            data.nP1 = NpcID;
            base.OnGetSaveData(data);
        }
        public override void OnLoadSaveData(SaveLoad.SL_Building data)
        {
            NpcID = data.nP1;
            base.OnLoadSaveData(data);
        }

        public override void OnAfterLoad(SaveLoad.SL_Building data)
        {
            base.OnAfterLoad(data);
        }
    }
}
