/*
 * Gives an animal a wandering turn. It walks to a random reachable grid in the area named by
 * BrAnimalData.BAreaID, or to a nearby random terrain grid when no such area exists, then idles.
 * OnEnterJob caps move speed at 2 with a property overwrite that OnLeaveJob removes, so the two
 * must stay paired.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObjectAttribute(MemberSerialization.OptIn)]
    public class JobBAnimalFree : JobBase
    {
        protected override void OnEnterJob(KStateQUnit unit)
        {
            base.OnEnterJob(unit);
            Worker.PropertyMgr.SetPropertyOverwrite("MoveSpeed", Mathf.Min(Worker.GetSpeed(), 2f));
        }

        protected override List<ToilBase> GetToilList()
        {
            int pos = -1;
            int aid = 0;
            if (Worker.BrAnimalData != null)
            {
                aid = Worker.BrAnimalData.BAreaID;
            }
            AreaBase area = AreaMgr.Instance.FindAreaByID(aid);
            if (area == null)
            {
                pos = Worker.map.Terrain.RandomTerrain(Worker.Key, null, true, 0, 5);
            }
            else
            {
                int added = area.RandomGrid();
                // An area grid the worker cannot path to leaves pos at -1, so no goto is queued
                // and the animal idles where it stands.
                if (Worker.map.CheckPath(Worker, added, g_emPathEndMode.OnPos, true) == 0)
                {
                    pos = -1;
                }
                else
                {
                    pos = added;
                }
            }

            List<ToilBase> list = new List<ToilBase>();
            if (pos > 0)
            {
                list.Add(ToilGoto.GotoGrid(pos, g_emPathEndMode.OnPos));
            }
            // A race with FreeLength of zero or below always takes the plain 2 to 5 idle. Other
            // races still take it 70 percent of the time, and otherwise idle for FreeLength to
            // FreeLength+2 under the Free animation; for example, FreeLength 3 gives 3 to 5.
            if (Worker.Race.FreeLength <= 0 || World.RandomRate(0.7f))
            {
                list.Add(new ToilIdle(World.RandomRange(2f, 5f), false, null, "Idle", false, 0f));
            }
            else
            {
                list.Add(new ToilIdle(World.RandomRange(Worker.Race.FreeLength, Worker.Race.FreeLength+2), false, null, "Free", false, Worker.Race.FreeLength));
            }
            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            base.OnLeaveJob(unit);
            Worker.PropertyMgr.RemovePropertyOverwrite("MoveSpeed");
        }
    }
}
