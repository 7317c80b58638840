using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// The fuel of a building whose def has a Drive section (a stove, a furnace, a heater). One
    /// load of fuel (the Drive's CostItems, and CostStuffCount of an item of its StuffCategories,
    /// each of a Rate from RateMin to RateMax) is asked of the building's bag as a Drive request;
    /// carriers bring it in, and when the fire is out a load in the bag is burnt for Duration
    /// more seconds. While Duration lasts the building is Driving: it heats its room, and workers
    /// take its MakeItem orders. With DriveJustProdece the fire only burns while a task waits in
    /// its production queue. Saved with the building (BuildingThing.DriveMachine).
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class BuildingDrive
    {
        /// <summary>Seconds of fuel left.</summary>
        [JsonProperty]
        public float Duration { get; private set; }

        [JsonProperty]
        public bool Driving { get; private set; }

        public BuildingThing Building { get; private set; }

        /// <summary>Time until the next look for fuel, so an empty store is not searched every step.</summary>
        private float m_fCheckTime;

        private BuildingDriveData Def
        {
            get { return Building.def.Building.Drive; }
        }

        public void Init(BuildingThing building)
        {
            Building = building;
        }

        public void AfterLoad()
        {
            if (Driving)
            {
                ShowDriving(true);
            }
        }

        /// <summary>
        /// After a move the old orders point at the old spot: the fuel requests are dropped and
        /// asked again on the next step, and the view shows the state again.
        /// </summary>
        public void UpdateAfterMove()
        {
            if (Building.Bag != null)
            {
                Building.Bag.RemoveBeg(ThingsBag.emBegType.Drive);
            }
            m_fCheckTime = 0;
            ShowDriving(Driving);
        }

        public void Step(float dt)
        {
            bool want = NeedDrive();
            if (want && Duration <= 0)
            {
                BurnLoad();
            }
            if (want && Duration > 0)
            {
                Duration = Mathf.Max(0, Duration - dt);
            }
            SetDriving(want && Duration > 0);

            m_fCheckTime -= dt;
            if (m_fCheckTime <= 0)
            {
                m_fCheckTime = 1f;
                if (want)
                {
                    AskFuel();
                }
            }
        }

        /// <summary>Whether the fire should burn: always, or with DriveJustProdece only while a task waits.</summary>
        private bool NeedDrive()
        {
            if (Def.DriveJustProdece <= 0)
            {
                return true;
            }
            return Building.ProduceMachine != null && Building.ProduceMachine.m_lisProduceList.Count > 0;
        }

        private void SetDriving(bool driving)
        {
            if (Driving == driving)
            {
                return;
            }
            Driving = driving;
            ShowDriving(driving);
        }

        private void ShowDriving(bool driving)
        {
            if (driving)
            {
                if (Building.View != null)
                {
                    Building.View.OnDriveBegin();
                }
                if (Building.Helper != null)
                {
                    Building.Helper.OnDirveBegin();
                }
            }
            else
            {
                if (Building.View != null)
                {
                    Building.View.OnDriveEnd();
                }
                if (Building.Helper != null)
                {
                    Building.Helper.OnDriveEnd();
                }
            }
        }

        private bool IsFuel(ItemThing item, string name, string tag, int min, int max)
        {
            if (item == null || !item.IsValid || item.def.Name != name)
            {
                return false;
            }
            if (item.Rate < Def.RateMin || item.Rate > Def.RateMax)
            {
                return false;
            }
            return string.IsNullOrEmpty(tag) || item.TagData.CheckTag(tag, min, max) > 0;
        }

        private bool IsStuffFuel(ItemThing item)
        {
            if (item == null || !item.IsValid || item.def.Item == null || Def.StuffCategories == null)
            {
                return false;
            }
            if (item.Rate < Def.RateMin || item.Rate > Def.RateMax)
            {
                return false;
            }
            foreach (StuffData stuff in Def.StuffCategories)
            {
                if (stuff != null && stuff.name == item.def.Item.Lable)
                {
                    return true;
                }
            }
            return false;
        }

        private int CountFuel(string name, string tag, int min, int max)
        {
            int count = 0;
            foreach (ItemThing item in Building.Bag.m_lisItems)
            {
                if (IsFuel(item, name, tag, min, max))
                {
                    count += item.Count;
                }
            }
            return count;
        }

        private int CountStuffFuel()
        {
            int count = 0;
            foreach (ItemThing item in Building.Bag.m_lisItems)
            {
                if (IsStuffFuel(item))
                {
                    count += item.Count;
                }
            }
            return count;
        }

        private bool HaveLoad()
        {
            if (Def.CostItems != null)
            {
                foreach (ItemCostData cost in Def.CostItems)
                {
                    if (cost != null && CountFuel(cost.name, cost.tag, cost.minlevel, cost.maxlevel) < cost.count)
                    {
                        return false;
                    }
                }
            }
            return Def.CostStuffCount <= 0 || CountStuffFuel() >= Def.CostStuffCount;
        }

        /// <summary>Burns one load from the bag, if the bag holds one, for Duration more seconds.</summary>
        private void BurnLoad()
        {
            if (Building.Bag == null || !HaveLoad())
            {
                return;
            }
            if (Def.CostItems != null)
            {
                foreach (ItemCostData cost in Def.CostItems)
                {
                    if (cost != null)
                    {
                        UseUp(cost.count, item => IsFuel(item, cost.name, cost.tag, cost.minlevel, cost.maxlevel));
                    }
                }
            }
            if (Def.CostStuffCount > 0)
            {
                UseUp(Def.CostStuffCount, IsStuffFuel);
            }
            Duration += Def.Duration;
        }

        private void UseUp(int count, System.Func<ItemThing, bool> match)
        {
            foreach (ItemThing item in Building.Bag.m_lisItems.ToArray())
            {
                if (count <= 0)
                {
                    return;
                }
                if (!match(item))
                {
                    continue;
                }
                if (item.Count <= count)
                {
                    count -= item.Count;
                    Building.Bag.RemoveItem(item);
                    ThingMgr.Instance.RemoveThing(item, false, false);
                }
                else
                {
                    item.SubCount(count);
                    count = 0;
                }
            }
        }

        /// <summary>
        /// Keeps one load waiting in the bag: when none is asked for yet, asks for what is
        /// missing. Stuff fuel is asked for by the name of an item of its categories that the
        /// warehouse holds enough of.
        /// </summary>
        private void AskFuel()
        {
            ThingsBag bag = Building.Bag;
            if (bag == null)
            {
                return;
            }
            foreach (ThingsBag.GetingData data in bag.m_lisGetingList)
            {
                if (data.type == ThingsBag.emBegType.Drive)
                {
                    return;
                }
            }
            if (Def.CostItems != null)
            {
                foreach (ItemCostData cost in Def.CostItems)
                {
                    if (cost == null)
                    {
                        continue;
                    }
                    int miss = cost.count - CountFuel(cost.name, cost.tag, cost.minlevel, cost.maxlevel);
                    if (miss > 0)
                    {
                        bag.AddBegItem(cost.name, miss, ThingsBag.emBegType.Drive);
                    }
                }
            }
            if (Def.CostStuffCount > 0 && Def.StuffCategories != null && World.Instance != null && World.Instance.Warehouse != null)
            {
                int miss = Def.CostStuffCount - CountStuffFuel();
                if (miss <= 0)
                {
                    return;
                }
                List<g_emItemLable> lables = new List<g_emItemLable>();
                foreach (StuffData stuff in Def.StuffCategories)
                {
                    if (stuff != null)
                    {
                        lables.Add(stuff.name);
                    }
                }
                foreach (WorldWarehouse.LableCountData data in World.Instance.Warehouse.GetLableCount(lables, miss))
                {
                    if (data.count >= miss)
                    {
                        bag.AddBegItem(data.name, miss, ThingsBag.emBegType.Drive);
                        return;
                    }
                }
            }
        }
    }
}
