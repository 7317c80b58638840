/*
 * Links one plant to the grids it influences and gives modifiers to npcs who practice inside them.
 * Npc ids are tracked as they enter and leave. Whenever KTV.KMiscUtil.NeedUpdate reports the 600
 * interval due in Step, the plant's LingSha aura is reset and each practicing npc's modifier is
 * removed and re-added, so it follows the plant's current LingShaValue and wither state.
 * DicNpcModifierId maps npc id to the modifier id it holds, and every change to it recomputes
 * JiaoGanNpcLingShaIncreaseSpeed. After load, the plant is found again from PlantID, and the area
 * drops its grids if the plant is gone.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 灵田的区域，现在可以临时绑定任何类型的植物，如果是灵植会显示影响范围
    /// 如果是其他植物，会显示为植物的建筑范围
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AreaLingPlant : AreaBase
    {
        public const bool DEBUG = false;

        [JsonProperty]
        public int PlantID;

        /// <summary>
        /// This field is not serialized; OnAfterLoad rebuilds it from PlantID. Step, the modifier
        /// methods and both averages read it directly, so it must be set before they run.
        /// </summary>
        public PlantThing plant;

        [JsonProperty]
        public float StepWait;

        /// <summary>
        /// 这两个值关联同一种类的角色吧，不然修炼区域有两个套圈圈自然卡了双倍buff
        /// </summary>
        public HashSet<int> AreaNpcIds = new HashSet<int>();

        [JsonProperty]
        public Dictionary<int, int> DicNpcModifierId;

        /// <summary>
        /// Recomputed after each practice enter or leave and in OnAfterLoad2, as the relation sum
        /// times 0.0002.
        /// </summary>
        public float JiaoGanNpcLingShaIncreaseSpeed { get; private set; } = 0;

        public AreaLingPlant()
        {  }

        protected override void OnInit(AreaTypeDef def)
        {
            base.OnInit(def);

            this.Name = TFMgr.Get("灵植影响范围");

            this.HasHUD = false;

            // Without NeedUpdate, AreaMgr.Step skips this area and the periodic refresh never
            // runs.
            NeedUpdate = true;
        }

        protected override void OnNpcEnterArea(Npc npc, int key)
        {
            base.OnNpcEnterArea(npc, key);
            AreaNpcIds.Add(npc.ID);
        }

        protected override void OnNpcLeaveArea(Npc npc, int key)
        {
            base.OnNpcLeaveArea(npc, key);
            AreaNpcIds.Remove(npc.ID);
            // Leaving the area also drops any practice modifier the npc held from it.
            this.NpcLeavePrative(npc);
        }

        public override void Step(float dt)
        {
            base.Step(dt);

            if (!KTV.KMiscUtil.NeedUpdate(600, dt, ref this.StepWait))
                return;

            this.plant.ResetMapEffectAura_LingSha();
            this.RefreshNpcPrativeModifier();
        }

        public void RefreshNpcPrativeModifier()
        {
            foreach (var npcId in AreaNpcIds)
            {
                var npc = ThingMgr.Instance.FindThingByID(npcId) as Npc;
                // Only npcs flagged as practicing are refreshed. Leave then enter swaps the old
                // modifier for one that matches the plant's current state.
                if (!npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_PRACTIVING))
                    continue;

                this.NpcLeavePrative(npc);
                this.NpcEnterPrative(npc);
            }
        }

        public override void OnRemove()
        {
            base.OnRemove();
            // First strips modifiers from npcs still inside who are practicing.
            foreach (var npcId in AreaNpcIds)
            {
                var npc = ThingMgr.Instance.FindThingByID(npcId) as Npc;
                if (!npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_PRACTIVING))
                    continue;
                this.NpcLeavePrative(npc);
            }

            //主角是管灵植的，nps在家在管田的，当灵植被拆后，npc仍然持有加成没有被移除，这里做一个移除操作
            if (this.DicNpcModifierId != null && this.DicNpcModifierId.Count > 0)
            {
                // Keys are copied to an array first, because NpcLeavePrative removes entries from
                // the dictionary being walked.
                var ids = new int[this.DicNpcModifierId.Count];
                this.DicNpcModifierId.Keys.CopyTo(ids, 0);
                foreach (var id in ids)
                {
                    var npc = ThingMgr.Instance.FindThingByID(id) as Npc;
                    if (npc != null)
                        this.NpcLeavePrative(npc);
                }
            }
        }

        protected override void OnAfterLoad()
        {
            base.OnAfterLoad();
            this.plant = ThingMgr.Instance.FindThingByID(this.PlantID) as PlantThing;//兼容老档
            // When the saved id no longer resolves to a plant, all of the area's grids are
            // removed.
            if (plant == null)
            {
                this.RemoveAllGrid();
            }
        }

        protected override void OnAfterLoad2()
        {
            base.OnAfterLoad2();
            if (plant != null)
            {//加载的时候，如果npc在范围内修炼不会调用npcenter函数
                // Rebuilds the speed from the saved DicNpcModifierId, since the property itself is
                // not serialized.
                this.RefreshJiaoGanNpcLsIncreaseSpeed();
            }
        }

        /// <summary>
        /// 根据植物的灵气转换为，角色加成的倍率
        /// </summary>
        /// <returns></returns>
        public float GetLingShaModifierScale()
        {
            // The scale grows with the size of LingShaValue whatever its sign. For example, -40
            // gives 0.5 + 40 * 0.015 = 1.1, and 0 gives 0.5.
            return 0.5f + Mathf.Abs(plant.LingShaValue) * 0.015f;
        }

        private void RefreshJiaoGanNpcLsIncreaseSpeed()
        {
            // For example, a relation sum of 6 becomes a speed of 0.0012.
            this.JiaoGanNpcLingShaIncreaseSpeed = this.GetJiaoGanNpcLingShaIncreaseSpeed() * 0.0002f;
        }

        public void NpcEnterPrative(Npc npc)
        {
            if (this.DicNpcModifierId == null) this.DicNpcModifierId = new Dictionary<int, int>();
            var tid = npc.ID;

            string modifierDef = null;
            var modifierScale = 1f;
            // A withered plant always uses the fixed wither modifier at scale 1. Otherwise a
            // positive or negative LingShaValue picks the def's GT0 or LT0 modifier, and exactly 0
            // adds none.
            if (plant.WitherReason != g_emPlantWitherReason.None)
            {
                modifierDef = "Modifier_LingZhi_DiaoXie";
            }
            else if (plant.LingShaValue > 0)
            {
                modifierDef = plant.def.Plant.JiaoGanModifierGT0;
                modifierScale = this.GetLingShaModifierScale();
            }
            else if (plant.LingShaValue < 0)
            {
                modifierDef = plant.def.Plant.JiaoGanModifierLT0;
                modifierScale = this.GetLingShaModifierScale();
            }

            if (!string.IsNullOrEmpty(modifierDef))
            {
                // Writing by key overwrites any id already stored for this npc, which is why
                // RefreshNpcPrativeModifier calls NpcLeavePrative first.
                this.DicNpcModifierId[tid] = npc.AddModifier(modifierDef, modifierScale).ID;
            }
            else 
            {
                // Recording 0 keeps the npc in the dictionary, so it still counts in
                // GetJiaoGanNpcLingShaIncreaseSpeed.
                this.DicNpcModifierId[tid] = 0;
            }

            this.RefreshJiaoGanNpcLsIncreaseSpeed();
        }

        public void NpcLeavePrative(Npc npc)
        {
            if (this.DicNpcModifierId == null)
                return;

            var key = npc.ID;
            if (!this.DicNpcModifierId.ContainsKey(key))
                return;

            // For npcs stored with 0, RemoveModifier is called with 0.
            npc.RemoveModifier(this.DicNpcModifierId[key]);

            this.DicNpcModifierId.Remove(key);//这等于忘掉之前的修改

            this.RefreshJiaoGanNpcLsIncreaseSpeed();
        }

        public float GetAreaElementPowerAverage()
        {
            // Averages the map's power for the plant's element over each grid of the area. An area
            // with no grids returns 0 instead of dividing by zero.
            int gridSize = m_lisGrids.Count;
            if (gridSize == 0)
            {
                return 0;
            }
            Map map = plant.map;
            g_emElementKind npcKind = plant.ElementKind;
            float sum = 0;
            for (int i = 0; i < gridSize; i++)
            {
                sum += map.GetElementPower(m_lisGrids[i], npcKind);
            }
            return sum / gridSize;
        }

        /// <summary>
        /// Each npc in DicNpcModifierId adds its LogicStage, weighted by how the plant's element
        /// relates to its gong's element: Born +2x, Contrary -2x, Same +1x, any other relation -1x.
        /// For example, stage 3 with Born adds 6. Ids no longer found, and cases where either
        /// element is None, add nothing.
        /// </summary>
        public float GetJiaoGanNpcLingShaIncreaseSpeed()
        {
            float sum = 0;
            if (this.DicNpcModifierId != null)
            {
                var ek = plant.ElementKind;
                foreach (var kv in this.DicNpcModifierId)
                {
                    var npc = ThingMgr.Instance.FindThingByID(kv.Key) as Npc;
                    if (npc == null)
                        continue;
                    var gongEk = npc.PropertyMgr.Practice.Gong.ElementKind;
                    int times = npc.PropertyMgr.Practice.LogicStage;//修行身附近影响加剧
                    if (gongEk == g_emElementKind.None || ek == g_emElementKind.None)
                    {
                        continue;
                    }
                    g_emElementRelation rela = GameDefine.CheckElementRelation(ek, gongEk);
                    switch (rela)
                    {
                        case g_emElementRelation.Born:
                            sum += 2f * times;
                            break;
                        case g_emElementRelation.Contrary:
                            sum -= 2f * times;
                            break;
                        case g_emElementRelation.Same:
                            sum += times;
                            break;
                        default:
                            sum -= times;
                            break;
                    }
                }
            }
            return sum;
        }
    }
}
