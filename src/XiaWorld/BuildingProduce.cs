using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// The production of a workshop building: the menu of what it can make (its def's Produces)
    /// and the queue of tasks. The first task asks the building's bag for its materials (the
    /// item's BeMade.CostItems, times the count); once they are in, a "MakeItem" order of the
    /// building's ProduceKind calls a worker. Saved with the building (SL_Building.ProduceList).
    /// </summary>
    public class BuildingProduce
    {
        /// <summary>One thing to make: the item, how many, who ordered it, and the order's own parameter.</summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class BuildingProduceData
        {
            [JsonProperty]
            public ThingDef thingDef;
            [JsonProperty]
            public string name;
            /// <summary>How many to make (a recipe may give a fraction; at least one is made).</summary>
            [JsonProperty]
            public float Count = 1;
            [JsonProperty]
            public int Maker;
            [JsonProperty]
            public string Param;
            /// <summary>Whether its materials have been asked for.</summary>
            [JsonProperty]
            public bool Begged;
            /// <summary>The work done on it so far.</summary>
            [JsonProperty]
            public float Work;

            public BuildingProduceData Clone()
            {
                return (BuildingProduceData)MemberwiseClone();
            }
        }

        public BuildingThing Building { get; private set; }

        /// <summary>What the building can make, in its def's order (AddTask indexes it).</summary>
        public List<BuildingProduceData> m_lisProduceMenu = new List<BuildingProduceData>();

        /// <summary>The tasks waiting, the first being made.</summary>
        public List<BuildingProduceData> m_lisProduceList = new List<BuildingProduceData>();

        public BuildingProduce(BuildingThing building, List<BuildingProduceMenuData> menus)
        {
            Building = building;
            if (menus == null)
            {
                return;
            }
            foreach (BuildingProduceMenuData menu in menus)
            {
                ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, menu.ThingDef);
                if (def == null)
                {
                    continue;
                }
                m_lisProduceMenu.Add(new BuildingProduceData { thingDef = def, name = def.ThingName, Count = menu.Count });
            }
        }

        /// <summary>Queues the menu entry at index.</summary>
        public void AddTask(int index)
        {
            if (index < 0 || index >= m_lisProduceMenu.Count)
            {
                return;
            }
            AddProduce(m_lisProduceMenu[index].Clone());
        }

        public void AddProduce(BuildingProduceData data)
        {
            if (data == null || data.thingDef == null)
            {
                return;
            }
            data.Begged = false;
            m_lisProduceList.Add(data);
            StartFirst();
        }

        /// <summary>Drops the task at index; dropping the first gives back its request and order.</summary>
        public void RemoveTask(int index)
        {
            if (index < 0 || index >= m_lisProduceList.Count)
            {
                return;
            }
            if (index == 0)
            {
                Building.Bag.RemoveBeg(ThingsBag.emBegType.MakeItem);
                Building.RemoveCommand("MakeItem", true);
            }
            m_lisProduceList.RemoveAt(index);
            StartFirst();
        }

        /// <summary>Asks for the first task's materials, once.</summary>
        void StartFirst()
        {
            if (m_lisProduceList.Count == 0)
            {
                return;
            }
            BuildingProduceData task = m_lisProduceList[0];
            if (task.Begged)
            {
                return;
            }
            task.Begged = true;
            ThingBeMadeData made = task.thingDef.Item != null ? task.thingDef.Item.BeMade : null;
            if (made != null && made.CostItems != null)
            {
                foreach (ItemCostData cost in made.CostItems)
                {
                    Building.Bag.AddBegItem(cost.name, Mathf.CeilToInt(cost.count * Mathf.Max(1f, task.Count)), ThingsBag.emBegType.MakeItem);
                }
            }
        }

        /// <summary>Gives the order to make the first task once its materials are in.</summary>
        public void Step(float dt)
        {
            if (m_lisProduceList.Count == 0 || Building.BuildingState != g_emBuildingState.Working)
            {
                return;
            }
            StartFirst();
            foreach (ThingsBag.GetingData data in Building.Bag.m_lisGetingList)
            {
                if (data.type == ThingsBag.emBegType.MakeItem)
                {
                    return;
                }
            }
            List<Command> cmds = Building.CheckCommand("MakeItem", false);
            if (cmds == null || cmds.Count == 0)
            {
                Building.AddCommand("MakeItem", Building.def.Building.ProduceKind);
            }
        }

        /// <summary>The work a task needs: its item's WorkToMake for each one made (at least 1).</summary>
        static float WorkNeed(BuildingProduceData task)
        {
            ThingBeMadeData made = task.thingDef.Item != null ? task.thingDef.Item.BeMade : null;
            float work = made != null && made.WorkToMake > 0f ? made.WorkToMake : 1f;
            return work * Mathf.Max(1f, task.Count);
        }

        /// <summary>
        /// The worker puts work into the first task; returns how far it is (0..1). At 1 its
        /// materials are used up, the items come out at the building (the orderer, or the worker,
        /// as their maker) and the next task starts.
        /// </summary>
        public float DoWork(Npc npc, float work)
        {
            if (m_lisProduceList.Count == 0)
            {
                return 1f;
            }
            BuildingProduceData task = m_lisProduceList[0];
            task.Work += work;
            float p = Mathf.Clamp01(task.Work / WorkNeed(task));
            if (p < 1f)
            {
                return p;
            }
            ThingBeMadeData made = task.thingDef.Item != null ? task.thingDef.Item.BeMade : null;
            if (made != null && made.CostItems != null)
            {
                foreach (ItemCostData cost in made.CostItems)
                {
                    Building.Bag.CostItem(cost.name, Mathf.CeilToInt(cost.count * Mathf.Max(1f, task.Count)), cost.tag, cost.minlevel, cost.maxlevel);
                }
            }
            ItemThing item = ThingMgr.Instance.AddItemThing(0, task.thingDef.Name, Building.map, Mathf.Max(1, Mathf.RoundToInt(task.Count)));
            if (item != null)
            {
                item.Author = task.Maker > 0 ? (ThingMgr.Instance.FindThingByID(task.Maker) is Npc maker ? maker.GetName() : null) : (npc != null ? npc.GetName() : null);
                Building.map.DropItem(item, Building.Key);
            }
            m_lisProduceList.RemoveAt(0);
            Building.RemoveCommand("MakeItem", true);
            StartFirst();
            return 1f;
        }

        /// <summary>After the building moved, the order is given again at its new place.</summary>
        public void UpdateAfterMove()
        {
            if (m_lisProduceList.Count == 0)
            {
                return;
            }
            Building.RemoveCommand("MakeItem", true);
            Step(0f);
        }

        public void OnGetSaveData(SL_Building data)
        {
            data.ProduceList = new List<BuildingProduceData>(m_lisProduceList);
        }

        public void OnLoadSaveData(SL_Building data)
        {
            m_lisProduceList = data.ProduceList != null ? new List<BuildingProduceData>(data.ProduceList) : new List<BuildingProduceData>();
        }

        public void OnAfterLoad(SL_Building data)
        {
            m_lisProduceList.RemoveAll(d => d == null || d.thingDef == null);
        }
    }
}
