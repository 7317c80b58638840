using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 闲逛: free time with nothing to do. The person strolls to a walkable cell near him that he
    /// may stay on (Npc.CheckKeyStayOK: a guard keeps to its guard area, and one outside it walks
    /// back in) and lingers there for a few seconds.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobFree : JobBase
    {
        public JobFree()
        {
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            int pos = this.Worker.map.Terrain.RandomTerrain(this.Worker.Key, (TerrainDef def, int node) => this.Worker.CheckKeyStayOK(node), true, 0, 5);
            if (pos <= 0 && this.Worker.GuardAreaId > 0 && !this.Worker.CheckKeyStayOK(this.Worker.Key))
            {
                // A guard led out of its guard area (by a chase) walks back into it.
                pos = AreaMgr.Instance.FindAreaByID(this.Worker.GuardAreaId).RandomGridWableAble(this.Worker);
            }
            if (pos > 0)
            {
                list.Add(ToilGoto.GotoGrid(pos).SetFogFind(false));
            }
            list.Add(new ToilIdle(World.RandomRange(3f, 6f), false, TFMgr.Get("闲逛")));
            return list;
        }
    }
}
