/*
 * Has an NPC cut down or clear a PlantThing. The animation depends on whether the NPC holds an axe
 * and on the plant's kind and state. Entering next to a standing high plant without an axe adds a
 * mood and a message. With an axe, the NPC shows the axe and the message is removed. Each step
 * computes the time the cut needs, drains the plant's health in proportion, and succeeds when that
 * time passes or the plant dies. A successful leave harvests and drops loot, then removes the
 * plant or calls CutRemove, depending on the remove flag. The plant is saved by ID in nP1.
 */
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.SaveLoad;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilCutoff : ToilBase
    {
        private PlantThing plant;
        [JsonProperty]
        private bool remove;

        public ToilCutoff() { }
        public ToilCutoff(PlantThing p, bool c = false)
        {
            plant = p;
            remove = c;
        }

        public override string ToilAnimation
        {
            get
            {
                // With an axe, a standing high plant uses CutTree, a harvested high plant uses
                // cutoff, and other plants use wakeng. Without an axe, the animation is kswork for
                // high plants and gain otherwise.
                if (npc.Equip.FindTool("Item_SysAxe") != null)//有斧头
                {
                    if(plant.def.Plant.Kind == g_emPlantKind.HighPlant && plant.PlantState != g_emPlantState.HarvestedDie)
                    {
                        return "CutTree";
                    }
                    else if(plant.def.Plant.Kind == g_emPlantKind.HighPlant)
                    {
                        return "cutoff";
                    }
                    else
                        return "wakeng";
                }
                else
                {
                    if (plant != null && plant.def.Plant.Kind == g_emPlantKind.HighPlant)
                        return "kswork";
                    else
                        return "gain";
                }
            }
        }
        protected override void OnGetSaveData(SL_Toil data)
        {
            if(plant != null)
            {
                data.nP1 = plant.ID;
            }   
        }
        protected override void OnLoadSaveData(SL_Toil data)
        {

        }
        /// <summary>
        /// The ID is read straight from the data passed through by AfterLoad, which is why
        /// OnLoadSaveData is empty.
        /// </summary>
        protected override void OnAfterLoad(SL_Toil data)
        {
            plant = ThingMgr.Instance.FindThingByID(data.nP1) as PlantThing;

            // A toil restored while running shows the axe again, because OnEnterToil will not run
            // a second time.
            if(State == g_emJobToilState.Runing && plant != null)
            {
                if (plant.def.Plant.Kind == g_emPlantKind.HighPlant && plant.PlantState != g_emPlantState.HarvestedDie)
                {
                    if (npc.Equip.FindTool("Item_SysAxe") != null)
                    {
                        npc.view.HandWeapon(true, g_emEquipType.None, 
                            "Item_SysAxe", npc.Equip.IsNormalWeapon(npc.Equip.GetEquipReal(g_emEquipType.Weapon)));
                    }
                }
            }
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            // A missing plant at entry ends the toil as not done.
            if(plant == null)
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            npc.view.Face2Pos(plant.ViewPos, false);

            if (plant.def.Plant.Kind == g_emPlantKind.HighPlant && plant.PlantState != g_emPlantState.HarvestedDie)
            {
                if (npc.Equip.FindTool("Item_SysAxe") == null)//没有斧头
                {
                    //工具不足
                    npc.AddMood("NoTool", TFMgr.Get("伐木"));
                    if (!MessageMgr.UseOldMessage)
                    {
                        MessageMgr.Instance.AddMessage(29, new List<Thing>() { npc });
                    }
                }
                else
                {
                    //装备斧头
                    npc.view.HandWeapon(true, g_emEquipType.None, 
                        "Item_SysAxe", npc.Equip.IsNormalWeapon(npc.Equip.GetEquipReal(g_emEquipType.Weapon)));
                    if (!MessageMgr.UseOldMessage)
                    {
                        MessageMgr.Instance.RemoveMessage(29, new List<Thing>() { npc });
                    }
                }
            }
        }
        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            // A plant that disappears after entry counts as done. OnLeaveToil then skips the plant
            // work but still calls DoLoveJob.
            if (plant == null)
            {
                unit.IsFinished = true;
                m_bDid = true;
                return;
            }

            // The required seconds are DropWork, scaled by grow progress for a living plant or by
            // 0.2 for a dead one, divided by efficiency times CuttingSpeed, with a minimum of 1.
            // For example, DropWork 10 at 50% growth gives 5, and with an efficiency of 1 and a
            // CuttingSpeed of 2 that is 2.5 seconds.
            float num = Mathf.Max(1f, plant.def.Harvest.DropWork * (plant.IsAlive ?
                (1f * plant.GrowProgress / 100f) : 0.2f) / (npc.GetWorkEfficiency(Job) * npc.GetProperty("CuttingSpeed")));

            SetProgress(unit.keeptime / num);
            // Each step removes dt/num of MaxHp plus 0.1·dt. For example, num 2.5, dt 0.1 and
            // MaxHp 100 remove 4.01.
            plant.AddHealth(-(dt / num) * plant.MaxHp - 0.1f * dt, g_emDamageSource.Work);
            if (unit.keeptime >= num || plant == null || !plant.IsValid || plant.Hp <= 0f)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }

            if (plant.View != null) {
                plant.View.BeginCut();
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            // The axe is put away on every leave, before the success check.
            npc.view.HandWeapon(false);
            if (!m_bDid)
                return;

            if (plant != null && plant.IsValid)
            {
                if (plant.def.Plant.Kind == g_emPlantKind.HighPlant && plant.PlantState != g_emPlantState.HarvestedDie)
                {
                    if (plant.View != null)
                        plant.View.CutEnd();
                }

                // A dead plant is simply removed. A living one first yields its harvest and drop.
                if (!plant.IsAlive)
                {
                    ThingMgr.Instance.RemoveThing(plant);
                }
                else
                {
                    // The yield multiplier is 1 plus the current event driver's DropAddp. For
                    // example, 0.2 gives 1.2.
                    plant.DoHarvest(npc, true, 1f + GameEventMgr.Instance.GetCurDriver().DropAddp);
                    plant.DoDrop(npc, true, 1f + GameEventMgr.Instance.GetCurDriver().DropAddp);

                    if (remove)
                    {
                        ThingMgr.Instance.RemoveThing(plant);
                    }
                    else
                    {
                        plant.CutRemove();
                    }
                }
            }

            Job.DoLoveJob();
        }
        public override string GetToilKey()
        {
            return "cutoff";
        }

        protected override void OnNpcStoryTrigger()
        {
            NpcMgr.Instance.TriggerNpcStory("CutOff", npc, null, plant.GetName());
        }

        public override string GetDesc()
        {
            return string.Format(TFMgr.Get("移除:{0}"), plant.GetName());
        }
    }
}
