using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Takes down a building that has a Dismantle order: the worker walks up to it, works the
    /// dismantling (ToilDismantle gives back its materials) and the order ends. The building comes
    /// from CMD.OwnerThing in OnInit and is not saved.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobDismantle : JobBase
    {
        private BuildingThing Building;

        public JobDismantle()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            this.Building = (this.CMD.OwnerThing as BuildingThing);
            // The order's owner must be a building.
            GException.G_Assert(this.Building != null);
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            list.Add(ToilGoto.GotoThing(this.Building, g_emPathEndMode.Touch));
            list.Add(new ToilDismantle(this.Building));
            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // The order ends only when the dismantling was done.
            if (this.Did && this.CMD != null)
            {
                this.CMD.FinishCommand();
            }
        }
    }
}
