using System;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// A nest or animal waiting for an animal of a race to give birth at it. The parent (0 for
    /// any) gets it first.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandBirthMe : Command
    {
        [JsonProperty]
        public int BirthParentID;
        [JsonProperty]
        public string BirthRaceDefName;

        public CommandBirthMe()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            if (objs.Length > 0)
            {
                BirthParentID = Convert.ToInt32(objs[0]);
            }
            if (objs.Length > 1)
            {
                BirthRaceDefName = objs[1] as string;
            }
        }

        protected override bool CouldBeFind(Npc npc)
        {
            if (!base.CouldBeFind(npc))
            {
                return false;
            }
            return CheckTouchPath(npc, OwnerThing, g_emPathEndMode.Touch) > 0;
        }
    }
}
