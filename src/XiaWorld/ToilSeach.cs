/*
 * Investigates a plant: the NPC plays the gain animation for 5 units of keeptime, and the toil
 * also finishes early if the plant is missing or invalid. On leave after a finished run, a
 * still-valid plant is removed from ThingMgr and its DoDrop is called with the NPC. Only the
 * plant's ID is saved, and the reference is looked up again after loading.
 */
using XiaWorld.SaveLoad;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilSeach : ToilBase
    {
        /// <summary>
        /// Not a JsonProperty; it is persisted through nP1 in the save hooks instead.
        /// </summary>
        PlantThing plant;

        public ToilSeach()
        { }

        public ToilSeach(PlantThing p)
        {
            plant = p;
        }

        protected override void OnGetSaveData(SL_Toil data)
        {
            if (plant != null)
            {
                data.nP1 = plant.ID;
            }
        }

        protected override void OnLoadSaveData(SL_Toil data)
        { }

        protected override void OnAfterLoad(SL_Toil data)
        {
            plant = (ThingMgr.Instance.FindThingByID(data.nP1) as PlantThing);
        }

        protected override void OnEnterToil(KStateQUnit unit)
        { }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            float s = 5f;
            SetProgress(unit.keeptime / s);
            // m_bDid is also set when the plant has vanished, so OnLeaveToil rechecks validity
            // before acting on it.
            if (unit.keeptime >= s || plant == null || !plant.IsValid)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            if (!m_bDid)
                return;
            if(plant != null && plant.IsValid)
            {
                // The key is read before RemoveThing and passed on to RandomSeach.
                int key = plant.Key;
                ThingMgr.Instance.RemoveThing(plant);
                RandomSeach(key);
            }
        }
        private void RandomSeach(int key)
        {
            plant.DoDrop(npc, true);
            ThingMgr.Instance.RemoveThing(plant);
        }

        public override string GetDesc()
        {
            return string.Format(TFMgr.Get("调查:{0}"), plant.GetName());
        }

        public override string GetToilKey()
        {
            return "seach";
        }

        public override string ToilAnimation
        {
            get
            {
                return "gain";
            }
        }
    }
}
