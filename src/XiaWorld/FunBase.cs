using System;

namespace XiaWorld
{
    /// <summary>
    /// One leisure activity of a character (made by FunDefine from its FunDef). It offers a job:
    /// playing with the nearest free building the def needs, or else looking at the sky in the way
    /// its FunType names (a g_emFunLookSkyType).
    /// </summary>
    public class FunBase
    {
        public int ID;
        public FunDef FunDef;

        public virtual JobBase TryGetJob(Npc npc)
        {
            if (FunDef == null || npc == null || npc.map == null)
            {
                return null;
            }
            if (!string.IsNullOrEmpty(FunDef.NeedBuilding))
            {
                BuildingThing building = npc.map.Things.FindBuilding(npc, 9999, null, 0, true, true, 0, 9999, null, FunDef.NeedBuilding);
                return building == null ? null : JobMgr.Instance.CreateJob("JobPlayWithBuilding", null, building);
            }
            g_emFunLookSkyType look = g_emFunLookSkyType.None;
            if (!string.IsNullOrEmpty(FunDef.FunType))
            {
                Enum.TryParse(FunDef.FunType, true, out look);
            }
            return JobMgr.Instance.CreateJob("JobLookAtSky", null, look);
        }
    }
}
