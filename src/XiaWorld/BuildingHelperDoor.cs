/*
 * Swaps a door between open and closed sprites as NPCs enter and leave, and toggles its light and
 * missile obstacles while open. Doors placed side by side with the same facing are linked both
 * ways into a chain, and MakeHead/SetHead give every door in a chain one shared head. The fields
 * olddir and isopen carry state from OnNpcEnter to OnNpcLeave. Placement and drawing force the
 * closed look by setting isopen and olddir and then calling OnNpcLeave(null).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XiaWorld;

namespace XiaWorld
{
    public class BuildingHelperDoor : BuildingHelperBase
    {
        /// <summary>
        /// A door facing Down links to neighbours on its left and right. Every other facing uses
        /// RightDirs, because the selection only tests for Down.
        /// </summary>
        private static g_emGridDir[] DownDirs = new g_emGridDir[] { g_emGridDir.Left, g_emGridDir.Right };
        private static g_emGridDir[] RightDirs = new g_emGridDir[] { g_emGridDir.Down, g_emGridDir.Up };
        /// <summary>
        /// The facing at the moment the door opened. OnNpcLeave picks the closed sprite from this,
        /// not from the current Dir.
        /// </summary>
        private g_emThingDir olddir;
        /// <summary>
        /// Guards both transitions: a second enter while open returns early, and so does a leave
        /// while closed.
        /// </summary>
        private bool isopen;
        /// <summary>
        /// Linked neighbour doors. AddLink and RemoveLink keep each link present on both doors.
        /// </summary>
        private List<BuildingHelperDoor> links = new List<BuildingHelperDoor>();

        /// <summary>
        /// Set by SetHead to whether the chosen head is this door's own building.
        /// </summary>
        public bool IsHead;

        /// <summary>
        /// Null until SetHead runs. ClearHead resets it so that a new head can be assigned.
        /// </summary>
        public Thing HeadDoor;

        /// <summary>
        /// Swaps to the open sprite and clears the light and missile obstacles (true is "remove").
        /// Only a working door reacts, and the isopen flag makes a repeat enter a no-op.
        /// </summary>
        public override void OnNpcEnter(Npc npc)
        {
            if (building.BuildingState == g_emBuildingState.Working)
            {
                if (isopen) return;
                // Saved so the matching close sprite is used even if the door is rotated while
                // open.
                olddir = building.Dir;
                if (building.Dir == g_emThingDir.Right)
                {
                    // The same roof-def lookup appears on placement and on close. A roof def with
                    // SpringFlag > 0 swaps in the Door_SpringFestival texture instead of the
                    // door's own texture.
                    ThingDef buildingDef = ThingMgr.Instance.GetDef(g_emThingType.Building, building.RoofDef);
                    if (buildingDef != null && buildingDef.Building.SpringFlag > 0)
                    {
                        building.View.ChangeSpr(ThingMgr.Instance.GetDef(g_emThingType.Building, "Door_SpringFestival").TexPath, true);
                    }
                    else
                    {
                        building.View.ChangeSpr(building.def.TexPath, true);
                    }
                    // Right-facing and Down-facing doors use different sprite offsets, and
                    // OnNpcLeave applies the opposite pair.
                    building.View.Spr.transform.localPosition = new UnityEngine.Vector3(0.25f, 0.5f, 2f);
                }
                else
                {
                    // A Down-facing door opens by showing the "_Right" variant of its base sprite
                    // path. A Right-facing door opens with the plain texture, so opening swaps the
                    // two looks.
                    building.View.ChangeSpr(building.View.GetBaseSprPath(building.def.TexPath, null, g_emThingDir.None) + "_Right", false);
                    building.View.Spr.transform.localPosition = new UnityEngine.Vector3(0f, 0.65f, 0.5f);
                }
                building.SetLightObstacle(true);
                building.SetMissileObstacle(true);
                isopen = true;
            }
        }

        /// <summary>
        /// The Contains check ends the mutual recursion. For example, A adds B and calls
        /// B.AddLink(A); B adds A and calls A.AddLink(B), which returns because A already holds B.
        /// A duplicate add is a no-op.
        /// </summary>
        private void AddLink(BuildingHelperDoor door)
        {
            if (!links.Contains(door))
            {
                links.Add(door);
                door.AddLink(this);
            }
        }

        /// <summary>
        /// Mirrors AddLink. The Contains check stops the mutual call after one round trip.
        /// </summary>
        private void RemoveLink(BuildingHelperDoor door)
        {
            if (links.Contains(door))
            {
                links.Remove(door);
                door.RemoveLink(this);
            }
        }

        public override void OnPutDown()
        {
            base.OnPutDown();
            // During loading, the base sprite is set first. Then isopen is forced to true so that
            // OnNpcLeave passes its guard and applies the closed look. OnNpcLeave only acts on a
            // Working building, so otherwise the sprite set here stays.
            if (WorldMgr.Instance.IsLoading)
            {
                ThingDef buildingDef = ThingMgr.Instance.GetDef(g_emThingType.Building, building.RoofDef);
                if (buildingDef != null && buildingDef.Building.SpringFlag > 0)
                {
                    building.View.ChangeSpr(ThingMgr.Instance.GetDef(g_emThingType.Building, "Door_SpringFestival").TexPath, true);
                }
                else
                {
                    building.View.ChangeSpr(building.def.TexPath, true);
                }
                olddir = building.Dir;
                isopen = true;
                OnNpcLeave(null);
            }
            // Scans both sides along the door's axis and links any door there with the same Dir. A
            // neighbour with a different facing is not linked.
            g_emGridDir[] dirs = building.Dir == g_emThingDir.Down ? DownDirs : RightDirs;
            for (int i = 0; i < dirs.Length; i++)
            {
                g_emGridDir dir = dirs[i];
                // Only a grid key above zero is treated as an existing neighbour cell.
                int nkey = GridMgr.Inst.GetGrid(building.Key, dir);
                if (nkey > 0)
                {
                    BuildingThing b = building.map.Things.GetThingAtGrid(nkey, g_emThingType.Building) as BuildingThing;
                    if (b != null && b.def.Building.IsDoor > 0 && b.Dir == building.Dir)
                    {
                        AddLink(b.Helper as BuildingHelperDoor);
                    }
                }
            }
        }

        /// <summary>
        /// Counts room-forming buildings and plants above and below the door in kk, and to its left
        /// and right in gg. A building and a plant in the same cell each count. For example, walls
        /// above and below with nothing at the sides give kk=2 and gg=0, so the door turns Right.
        /// Ties, including no neighbours at all, turn it Down.
        /// </summary>
        void UpdateDoorRot()
        {
            int kk = 0;
            int gg = 0;
            int topkey = GridMgr.Inst.GetGrid(building.Key, g_emGridDir.Up);
            int bottomkey = GridMgr.Inst.GetGrid(building.Key, g_emGridDir.Down);
            int leftkey = GridMgr.Inst.GetGrid(building.Key, g_emGridDir.Left);
            int rightkey = GridMgr.Inst.GetGrid(building.Key, g_emGridDir.Right);

            var th = building.map.Things.GetThingAtGrid(topkey, g_emThingType.Building);
            if (th != null && th.def.Building.CanMakeRoom > 0)
            {
                kk++;
            }
            th = building.map.Things.GetThingAtGrid(topkey, g_emThingType.Plant);
            if (th != null && th.def.Plant.CanMakeRoom > 0)
            {
                kk++;
            }
            th = building.map.Things.GetThingAtGrid(bottomkey, g_emThingType.Building);
            if (th != null && th.def.Building.CanMakeRoom > 0)
            {
                kk++;
            }
            th = building.map.Things.GetThingAtGrid(bottomkey, g_emThingType.Plant);
            if (th != null && th.def.Plant.CanMakeRoom > 0)
            {
                kk++;
            }
            th = building.map.Things.GetThingAtGrid(leftkey, g_emThingType.Building);
            if (th != null && th.def.Building.CanMakeRoom > 0)
            {
                gg++;
            }
            th = building.map.Things.GetThingAtGrid(leftkey, g_emThingType.Plant);
            if (th != null && th.def.Plant.CanMakeRoom > 0)
            {
                gg++;
            }
            th = building.map.Things.GetThingAtGrid(rightkey, g_emThingType.Building);
            if (th != null && th.def.Building.CanMakeRoom > 0)
            {
                gg++;
            }
            th = building.map.Things.GetThingAtGrid(rightkey, g_emThingType.Plant);
            if (th != null && th.def.Plant.CanMakeRoom > 0)
            {
                gg++;
            }

            if (kk > gg)
            {
                building.Rot(g_emThingDir.Right);
            }
            else
            {
                building.Rot(g_emThingDir.Down);
            }
        }

        public override void OnDraw(bool f)
        {
            base.OnDraw(f);
            // After re-orienting, olddir is taken from the new Dir so that the forced OnNpcLeave
            // shows the closed sprite for the new facing.
            if (f)
            {
                UpdateDoorRot();
                isopen = true;
                olddir = building.Dir;
                OnNpcLeave(null);
            }
        }

        public override void OnPickUp()
        {
            base.OnPickUp();
            // Undoes OnPutDown's links using the current Dir. It unlinks only neighbours that
            // still share that facing.
            g_emGridDir[] dirs = building.Dir == g_emThingDir.Down ? DownDirs : RightDirs;
            for (int i = 0; i < dirs.Length; i++)
            {
                g_emGridDir dir = dirs[i];
                int nkey = GridMgr.Inst.GetGrid(building.Key, dir);
                if (nkey>0)
                {
                    BuildingThing b = building.map.Things.GetThingAtGrid(nkey, g_emThingType.Building) as BuildingThing;
                    if (b != null && b.def.Building.IsDoor > 0 && b.Dir == building.Dir)
                    {
                        RemoveLink(b.Helper as BuildingHelperDoor);
                    }
                }
            }
        }

        public void ClearHead()
        {
            HeadDoor = null;
        }

        /// <summary>
        /// Does nothing if a head is already assigned. Otherwise it finds the chain's head from
        /// this door and spreads it through the links.
        /// </summary>
        public void MakeHead()
        {
            if (HeadDoor != null) return;
            var th = GetHeadDoor();
            SetHead(th);
        }

        /// <summary>
        /// Each door takes the head once and forwards it to its links. When the call comes back
        /// through a symmetric link, it stops at the HeadDoor check, so the whole connected chain
        /// ends up with one head. Because a door that already has a head ignores the call and does
        /// not forward it, re-heading a chain needs ClearHead on its doors first.
        /// </summary>
        public void SetHead(Thing t)
        {
            if (HeadDoor != null) return;
            HeadDoor = t;
            IsHead = t == building;
            foreach (var item in links)
            {
                item.SetHead(t);
            }
        }

        /// <summary>
        /// Walks from this door away from visited doors until it reaches a door with at most one
        /// link, meaning an end of the chain, and returns the door next to that end. A door with
        /// zero or one link is its own head. If the walk runs out of unvisited doors, this door is
        /// returned.
        /// </summary>
        public Thing GetHeadDoor()
        {
            if (links.Count <= 1) return building;
            List<BuildingHelperDoor> ll = links;
            List<BuildingHelperDoor> doors = new List<BuildingHelperDoor>();
            doors.Add(this);
            // Worked case for the chain A-B-C-D, starting at C with links [B,D]. The first
            // unvisited link is B, so ll becomes [A,C]. Its first unvisited entry is A, so ll
            // becomes [B]. A count of 1 ends the loop, and the result is B. The result depends on
            // the order of the links lists.
            while (ll != null && ll.Count>1)
            {
                var dd = ll.Find(door => !doors.Contains(door));
                if (dd != null)
                {
                    doors.Add(dd);
                    ll = dd.links;
                }
                else
                {
                    ll = null;
                }
            }
            // ll is null only when every link at some step was already visited.
            if (ll == null) return building;
            return ll[0].building;
        }

        /// <summary>
        /// Closes the door using olddir. The npc argument is not read, so callers pass null to
        /// force the closed state.
        /// </summary>
        public override void OnNpcLeave(Npc npc)
        {
            if (building.BuildingState == g_emBuildingState.Working)
            {
                if (!isopen) return;
                if (olddir == g_emThingDir.Right)
                {
                    building.View.ChangeSpr(building.View.GetBaseSprPath(building.def.TexPath, null, g_emThingDir.None) + "_Right", false);
                    building.View.Spr.transform.localPosition = new UnityEngine.Vector3(0.25f, 0.5f, 2f);
                }
                else
                {
                    ThingDef buildingDef = ThingMgr.Instance.GetDef(g_emThingType.Building, building.RoofDef);
                    if (buildingDef != null && buildingDef.Building.SpringFlag > 0)
                    {
                        building.View.ChangeSpr(ThingMgr.Instance.GetDef(g_emThingType.Building, "Door_SpringFestival").TexPath, true);
                    }
                    else
                    {
                        building.View.ChangeSpr(building.def.TexPath, true);
                    }
                    building.View.Spr.transform.localPosition = new UnityEngine.Vector3(0f, 0.65f, 0.5f);
                }
                // Cleared with false here, where OnNpcEnter passes true.
                building.SetLightObstacle(false);
                building.SetMissileObstacle(false);
                isopen = false;
            }
        }
    }
}
