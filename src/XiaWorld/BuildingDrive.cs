using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// A building that burns fuel to work (its def's Building.Drive): Duration is the seconds of
    /// fuel left, and it is Driving while there is some. It burns while the building works (with
    /// DriveJustProdece, only while it has something to make); when the fuel is nearly gone it asks
    /// its bag for the fuel (CostItems, a "Drive" request) and burns what comes, each load giving
    /// the def's Duration. Saved with the building.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class BuildingDrive
    {
        [JsonProperty]
        public float Duration { get; private set; }

        public BuildingThing Building { get; private set; }

        public bool Driving
        {
            get { return Duration > 0f; }
        }

        BuildingDriveData Def
        {
            get { return Building != null && Building.def.Building != null ? Building.def.Building.Drive : null; }
        }

        public void Init(BuildingThing building)
        {
            Building = building;
        }

        public void AfterLoad()
        {
        }

        /// <summary>After a move the open fuel request is asked again from the new place.</summary>
        public void UpdateAfterMove()
        {
            if (Building != null && Building.Bag != null)
            {
                Building.Bag.RemoveBeg(ThingsBag.emBegType.Drive);
            }
        }

        public void Step(float dt)
        {
            BuildingDriveData def = Def;
            if (def == null || Building.BuildingState != g_emBuildingState.Working)
            {
                return;
            }
            bool burning = def.DriveJustProdece <= 0 || (Building.ProduceMachine != null && Building.ProduceMachine.m_lisProduceList.Count > 0);
            if (burning && Duration > 0f)
            {
                Duration = Mathf.Max(0f, Duration - dt);
            }
            Refuel(def);
        }

        /// <summary>Burns fuel that is in the bag, or asks for it when the fuel runs low.</summary>
        void Refuel(BuildingDriveData def)
        {
            if (def.CostItems == null || def.CostItems.Count == 0 || Building.Bag == null || Duration > def.Duration * 0.5f)
            {
                return;
            }
            ItemCostData fuel = def.CostItems[0];
            int count = Mathf.Max(1, fuel.count);
            if (Building.Bag.CostItem(fuel.name, count, fuel.tag, fuel.minlevel, fuel.maxlevel))
            {
                Duration += def.Duration;
                return;
            }
            foreach (ThingsBag.GetingData data in Building.Bag.m_lisGetingList)
            {
                if (data.type == ThingsBag.emBegType.Drive)
                {
                    return;
                }
            }
            Building.Bag.AddBegItem(fuel.name, count, ThingsBag.emBegType.Drive);
        }
    }
}
