/*
 * The master runs this job when accepting an apprentice named by CommandReceiveApprentice. If an
 * "Apprentice" building lies within 50, the master locks a workspace, walks to it, jumps in, has
 * the target face-idle, then performs an idle. Otherwise the target face-idles and the master
 * walks to touching distance. Both routes end in a 9999 idle. On leaving after completion, the
 * bond is written to both NPCs unless the master already has 8 or more apprentices or the target
 * no longer exists.
 */
using System.Collections.Generic;

namespace XiaWorld
{
    //拜师成功
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobReceiveApprentice : JobBase
    {
        /// <summary>
        /// Saved with the job, so the target survives a load. It is read from the command once, in
        /// OnInit.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute]
        public int TargetID;

        protected override void OnInit(params object[] objs)
        {
            TargetID = (CMD as CommandReceiveApprentice).NpcID;
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }
        protected override List<ToilBase> GetToilList()
        {
            // The target is looked up again each time the toil list is built.
            Npc target = ThingMgr.Instance.FindThingByID(TargetID) as Npc;

            List<ToilBase> list = new List<ToilBase>();

            //1.4 如果有拜师台，先去拜师台拜师
            var building = Worker.map.Things.FindBuilding(Worker,50,"Apprentice");
            if (building != null)
            {
                // The same workspace index goes to the lock, goto and jump toils, so all three use
                // one slot.
                int worksapce = building.CheckWorkSpace();
                list.Add(new ToilLockWorkSpace(building, worksapce));
                list.Add(ToilGoto.GotoThing(building, g_emPathEndMode.Touch, worksapce));
                list.Add(new ToilJump2Building(building, worksapce));
                list.Add(new ToilFaceIdle(TargetID, Worker.ID, 10f, TFMgr.Get("拜师"),false,"ketou","Apprentice"));
                list.Add(new ToilIdle(1f, false, TFMgr.Get("拜祖师"),"ketou"));
            }
            else
            {
                list.Add(new ToilFaceIdle(TargetID, Worker.ID, 10f, TFMgr.Get("拜师"), false, "ketou", "Apprentice"));
                list.Add(ToilGoto.GotoThing(target, g_emPathEndMode.Touch).SetMinDis(1f));
            }

            // This long idle closes both branches.
            list.Add(new ToilIdle(9999, false, TFMgr.Get("收徒"), "xiaqi2"));

            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
            {
                // For example, a master with exactly 8 apprentices finishes the command without
                // creating a bond.
                if (Worker.PropertyMgr.Practice.ApprenticeList != null && Worker.PropertyMgr.Practice.ApprenticeList.Count >= 8)
                {
                    CMD.FinishCommand(false, false);
                    return;
                }

                var target = ThingMgr.Instance.FindThingByID(TargetID) as Npc;
                if (target == null)
                {
                    CMD.FinishCommand(false, false);
                    return;
                }

                // Both sides are updated, the target as apprentice first and then the master as
                // receiver, before the command finishes and the achievement unlocks.
                target.PropertyMgr.Practice.Apprentice(Worker);
                Worker.PropertyMgr.Practice.ReceiveApprentice(target);
                CMD.FinishCommand(false, false);
                GameWatch.Instance.Achievement.UnLockAchievement(2011);
            }
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }
    }
}
