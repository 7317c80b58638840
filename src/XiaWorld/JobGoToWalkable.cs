using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Gets a stuck npc moving again (the npc starts it itself after standing still too long with
    /// nothing to do, or on a cell that can't be walked): it walks to a walkable cell of the life
    /// area, or, when its own cell is blocked, to the nearest walkable cell around; boxed in with
    /// no way there, it steps out onto that cell.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobGoToWalkable : JobBase
    {
        [JsonProperty]
        private int ToKey;

        public JobGoToWalkable()
        {
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            Map map = Worker.map;
            ToKey = 0;
            if (map.CheckGridWalkAble(Worker.Key, false))
            {
                int key = map.GetRandomWalkAbleKeyinLifeArea();
                if (key != Worker.Key && map.CheckPath(Worker, key, g_emPathEndMode.OnPos, false, false) > 0)
                {
                    ToKey = key;
                }
            }
            if (ToKey == 0)
            {
                ToKey = map.GetWalkableAround(Worker.Key, 10, true);
            }
            if (ToKey == 0)
            {
                list.Add(new ToilIdle(1f));
                return list;
            }
            list.Add(ToilGoto.GotoGrid(ToKey, g_emPathEndMode.OnPos).SetFogFind(false));
            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (!Did && ToKey > 0 && Worker.InBuilding == null && !Worker.map.CheckGridWalkAble(Worker.Key, false))
            {
                Worker.SetPostion(ToKey);
            }
        }

        public override string GetDesc()
        {
            return TFMgr.Get("走动");
        }
    }
}
