/*
 * Picks a BagBegItem request for the NPC and turns it into a carry job, or into a clearing job
 * when the target is a building site. The behaviour's own beg type decides which requests qualify:
 * Common accepts any type except fresh ones, and any other type accepts only its own. For a Build
 * request, plants and items on the building's obstacle tiles are handled first with a cut or
 * carry-out job, and the NPC equips an axe before cutting if one can be found. Otherwise the
 * request becomes JobCarryWater when WorkParam0 is positive, or JobCarry.
 */
using static XiaWorld.ThingsBag;

namespace XiaWorld
{
    public class BehaviourBagBeg : BehaviourBase
    {
        /// <summary>
        /// The beg type this behaviour serves. Common changes the filter instead of restricting it
        /// to one type.
        /// </summary>
        private emBegType m_BagType;

        public BehaviourBagBeg(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority, emBegType bagType)
            : base(kind, workkind, MPriority)
        {
            m_BagType = bagType;
        }

        public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
        {
            // NPCs with a LostHand flag of 2 or more cannot carry, so this check is repeated
            // across the hauling behaviours.
            if (npc.CheckSpecialFlag(g_emNpcSpecailFlag.LostHand) >= 2)
            {
                return null;
            }
            JobBase result = null;
            CommandBagBegItem commandBagBegItem = (CommandBagBegItem)CommandMgr.Instance.FindCommand("BagBegItem", npc.Key, seachr, npc, (Command c) =>
            {
                CommandBagBegItem begCommand = (CommandBagBegItem)c;
                if (m_BagType == emBegType.Common)
                {
                    // A Common behaviour skips requests less than 60 seconds old unless their
                    // owner is a Building_YiTui.
                    if ((float)World.Instance.TolSecond - begCommand.CreateTime < 60f && (c.OwnerThing == null || c.OwnerThing.def.Name != "Building_YiTui"))
                    {
                        return false;
                    }
                }
                // A MakeItem request is taken only by a Carry-work behaviour, by a request with
                // work kind None, or by a request whose work kind matches this behaviour. Requests
                // whose owner building is in WaitingMats score 20 lower than the others.
                return (begCommand.BegType != emBegType.MakeItem || BehaviourWorkKind == g_emBehaviourWorkKind.Carry || begCommand.Workkind == g_emBehaviourWorkKind.None || begCommand.Workkind == BehaviourWorkKind) && (m_BagType == emBegType.Common || begCommand.BegType == m_BagType);
            }, (Command c) => (c.OwnerThing is BuildingThing ownerBuilding && ownerBuilding.BuildingState == g_emBuildingState.WaitingMats) ? (-20) : 0, false, false, true, false);
            if (commandBagBegItem == null)
            {
                return result;
            }
            // Any obstacle found during the loop changes the result: plants come first, then
            // items. With no obstacles, the request becomes a normal carry job.
            if (commandBagBegItem.BegType == emBegType.Build)
            {
                BuildingThing buildingThing = commandBagBegItem.OwnerThing as BuildingThing;
                System.Collections.Generic.List<int> obstacleKeys = buildingThing.GetObstacleKeys();
                System.Collections.Generic.List<PlantThing> list = null;
                System.Collections.Generic.List<ItemThing> list2 = null;
                for (int i = 0; i < obstacleKeys.Count; i++)
                {
                    PlantThing plantThing = npc.map.Things.GetThingAtGrid(obstacleKeys[i], g_emThingType.Plant) as PlantThing;
                    // A plant is collected only when its Lock has exactly one free count and its
                    // PlantState is not 0. A tile with such a plant does not go on to the item
                    // check.
                    if (plantThing != null && plantThing.Lock.FreeCount == 1 && plantThing.PlantState != 0)
                    {
                        if (list == null)
                        {
                            list = new System.Collections.Generic.List<PlantThing>();
                        }
                        list.Add(plantThing);
                        continue;
                    }
                    if (!buildingThing.IsVirtualBuilding)
                    {
                        ItemThing itemAtGrid = npc.map.Things.GetItemAtGrid(obstacleKeys[i]);
                        if (itemAtGrid != null)
                        {
                            // An item on the site that has no free count blocks the whole request,
                            // so the NPC gets no job from it.
                            if (itemAtGrid.FreeCount <= 0)
                            {
                                return null;
                            }
                            if (list2 == null)
                            {
                                list2 = new System.Collections.Generic.List<ItemThing>();
                            }
                            list2.Add(itemAtGrid);
                        }
                    }
                }
                if (list != null)
                {
                    // When the NPC has no axe, an axe it can equip comes first, as an EquipItem
                    // job. The cutting happens on a later check.
                    if (npc.Equip.FindTool("Item_SysAxe") == null)
                    {
                        ItemThing itemThing = npc.map.Things.FindItem(npc, 9999, "Item_SysAxe", 0, false, null, 0, 9999, null, false);
                        if (itemThing != null && npc.CheckEquipCell(itemThing) != 0)
                        {
                            Command command = npc.AddCommand("EquipItem", itemThing);
                            return JobMgr.Instance.CreateJob("JobEquipItem", command);
                        }
                    }
                    return JobMgr.Instance.CreateJob("JobCutoff", null, list, true);
                }
                if (list2 != null)
                {
                    return JobMgr.Instance.CreateJob("JobCarryOut", null, list2);
                }
            }
            // A positive int in WorkParam0 marks a water-carrying request. getdata is passed to
            // either job.
            if (commandBagBegItem.WorkParam0 != null && (int)commandBagBegItem.WorkParam0 > 0)
            {
                result = JobMgr.Instance.CreateJob("JobCarryWater", commandBagBegItem, commandBagBegItem.getdata);
            }
            else
            {
                result = JobMgr.Instance.CreateJob("JobCarry", commandBagBegItem, commandBagBegItem.getdata);
            }
            return result;
        }
    }
}
