using System.Collections.Generic;

namespace XiaWorld
{
    /// <summary>
    /// A disciple's practice of their gong (BehaviourBasePractice): to a free practice building
    /// near by, if there is one, and there the long sitting of ToilPractice.
    /// </summary>
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobPractice : JobBase
    {
        public JobPractice() { }

        protected override bool OnCheckFaildCondition()
        {
            // Practice needs a gong to practise.
            return Worker.PropertyMgr.Practice.Gong != null;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> retlist = new List<ToilBase>();
            if (Worker.InBuilding == null || Worker.InBuilding.TagData.CheckTag("Practice") <= 0)
            {
                BuildingThing buildingThing = Worker.map.Things.FindBuilding(Worker, 100, "Practice");
                if (buildingThing != null)
                {
                    int workindex = buildingThing.CheckWorkSpace();
                    retlist.Add(new ToilLockWorkSpace(buildingThing, workindex));
                    retlist.Add(ToilGoto.GotoThing(buildingThing, g_emPathEndMode.Touch, workindex));
                    retlist.Add(new ToilJump2Building(buildingThing, workindex));
                }
            }
            retlist.Add(new ToilPractice());
            return retlist;
        }
    }
}
