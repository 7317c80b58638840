/*
 * Defines four Demon breakdown jobs that share one lifecycle. OnEnterJob draws a random length and
 * stores world time plus that length in the saved overtime field. It also adds the Demon health
 * state and a Sys_Demon modifier of the same duration, and posts a message through whichever
 * message system is active. OnStepJob finishes the job once TolSecond reaches overtime. OnLeaveJob
 * removes the state, modifier and message and adds the SysDemonColdDown modifier.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{

    /// <summary>
    /// Starts with a single 5-long idle. OnToilFinish then appends a walk and another idle after
    /// each finished toil, so the toil list keeps growing until OnStepJob finishes the job.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobDemonBlank : JobBase
    {
        /// <summary>
        /// Absolute world time (TolSecond) at which the job ends. It is serialized so a loaded game
        /// keeps the same deadline, and it is zero until OnEnterJob sets it.
        /// </summary>
        [JsonProperty]
        float overtime = 0;
        protected override void OnInit(params object[] objs)
        {
            CantInterruptJob = true;
            overtime = 0;
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            // The breakdown length range differs per class: 600 to 1500 here, 300 to 600 for the
            // next two classes and 200 to 600 for JobDemonWail.
            float rt = World.RandomRange(600f, 1500f);
            // For example, TolSecond 1000 and rt 800 give overtime 1800. The modifier Duration is
            // set to the same rt, so the modifier and the job share one length.
            overtime = Worker.world.TolSecond + rt;
            Worker.AddHealthState(g_emNpcHealthState.Demon);
            var md = Worker.AddModifier("Sys_Demon", 1f);
            md.Name = TFMgr.Get("魔(茫然)");
            md.Duration = rt;
            // MessageMgr.UseOldMessage chooses between the legacy MsgMgr and MessageMgr, and
            // OnLeaveJob removes the message through the same branch.
            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.AddMsg(1, Worker, TFMgr.Get("茫然"), 0, true);
            }
            else
            {
                MessageMgr.Instance.AddMessage((int)g_emMessageType.Thing, new List<Thing> { Worker }, TFMgr.Get("茫然"), -1);

            }
        }

        protected override List<ToilBase> GetToilList()
        {
            return new List<ToilBase>()
            {
                new ToilIdle(5,false, TFMgr.Get("茫然"),"fadai2"),
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
            {
                CMD.FinishCommand(false);
            }
            // This cleanup runs whether or not Did is set, so a breakdown that ends early still
            // clears the Demon state and starts the cooldown modifier.
            Worker.RemoveHealthState(g_emNpcHealthState.Demon);
            Worker.RemoveModifier("Sys_Demon");
            Worker.AddModifier("SysDemonColdDown", 1f);
            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.RemoveMsg(1, Worker);
            }
            else
            {
                MessageMgr.Instance.RemoveMessage((int)g_emMessageType.Thing);
            }
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            // Accepts only terrain with PathCost of 4 or less. A result of 0 skips the walk and
            // queues only the idle.
            int pos = Worker.map.Terrain.RandomTerrain(Worker.Key, (TerrainDef def, int node) =>
             {
                 if (def.PathCost > 4)
                 {
                     return false;
                 }
                 return true;
             }, true, 2, 10);
            if (pos != 0)
            {
                AddToil(ToilGoto.GotoGrid(pos));
            }
            AddToil(new ToilIdle( 5, false, TFMgr.Get("茫然")));
        }

        protected override void OnStepJob(float dt, KStateQUnit unit)
        {
            // Checked against the stored deadline on every step. Because overtime is saved, the
            // remaining time carries over a load.
            if (Worker.world.TolSecond >= overtime)
            {
                FinishJob();
            }
        }
    }


    /// <summary>
    /// Runs for 300 to 600. The worker walks to a random reachable grid of its own room, or to a
    /// random space in a Room area when it has none. It then idles with duration -1, and the
    /// deadline check in OnStepJob is what finishes the job.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobDemonClaustrophobia : JobBase
    {
        [JsonProperty]
        float overtime = 0;
        protected override void OnInit(params object[] objs)
        {
            CantInterruptJob = true;
            overtime = 0;
        }
        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            float rt = World.RandomRange(300f, 600f);
            Worker.AddHealthState(g_emNpcHealthState.Demon);
            var md = Worker.AddModifier("Sys_Demon", 1f);
            md.Name = TFMgr.Get("魔(幽闭)");
            overtime = Worker.world.TolSecond + rt;
            md.Duration = rt;
            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.AddMsg(1, Worker, TFMgr.Get("幽闭"), 0, true);
            }
            else
            {
                MessageMgr.Instance.AddMessage((int)g_emMessageType.Thing, new List<Thing> { Worker }, TFMgr.Get("幽闭"), -1);

            }
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            if (Worker.MyRoom != null)
            {
                int pos = Worker.MyRoom.RandomGrid();
                // A room grid the worker cannot path to is dropped, leaving it to idle where it
                // stands.
                if (Worker.map.CheckPath(Worker, pos, g_emPathEndMode.OnPos, true) != 0)
                {
                    list.Add(ToilGoto.GotoGrid(pos));
                }
            }
            else
            {
                // Unlike the room branch, this area target is not path-checked before the goto is
                // queued.
                var areapos = AreaMgr.Instance.RandomAreaSpace("Room", Worker, true);
                list.Add(ToilGoto.GotoGrid(areapos, g_emPathEndMode.OnPos));
            }
            list.Add(new ToilIdle( -1, false, TFMgr.Get("幽闭"), "fadai3"));
            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
            {
                CMD.FinishCommand(false);
            }
            Worker.RemoveHealthState(g_emNpcHealthState.Demon);
            Worker.RemoveModifier("Sys_Demon");
            Worker.AddModifier("SysDemonColdDown", 1f);
            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.RemoveMsg(1, Worker);
            }
            else
            {
                MessageMgr.Instance.RemoveMessage((int)g_emMessageType.Thing);
            }
        }
        protected override void OnStepJob(float dt, KStateQUnit unit)
        {
            if (Worker.world.TolSecond >= overtime)
            {
                FinishJob();
            }
        }
    }

    /// <summary>
    /// Runs for 300 to 600 without any movement: a single idle with duration -1 and the dazuo
    /// animation, finished by the deadline check in OnStepJob.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobDemonLoseSoul : JobBase
    {
        [JsonProperty]
        float overtime = 0;
        protected override void OnInit(params object[] objs)
        {
            CantInterruptJob = true;
            overtime = 0;
        }
        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            float rt = World.RandomRange(300f, 600f);
            overtime = Worker.world.TolSecond + rt;
            Worker.AddHealthState(g_emNpcHealthState.Demon);
            var md = Worker.AddModifier("Sys_Demon", 1f);
            md.Name = TFMgr.Get("魔(封闭)");
            md.Duration = rt;
            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.AddMsg(1, Worker, TFMgr.Get("封闭"), 0, true);
            }
            else
            {
                MessageMgr.Instance.AddMessage((int)g_emMessageType.Thing, new List<Thing> { Worker }, TFMgr.Get("封闭"), -1);

            }
        }

        protected override List<ToilBase> GetToilList()
        {
            return new List<ToilBase>()
            {
                new ToilIdle(-1,false, TFMgr.Get("封闭"),"dazuo"),
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
            {
                CMD.FinishCommand(false);
            }
            Worker.RemoveHealthState(g_emNpcHealthState.Demon);
            Worker.RemoveModifier("Sys_Demon");
            Worker.AddModifier("SysDemonColdDown", 1f);
            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.RemoveMsg(1, Worker);
            }
            else
            {
                MessageMgr.Instance.RemoveMessage((int)g_emMessageType.Thing);
            }
        }
        protected override void OnStepJob(float dt, KStateQUnit unit)
        {
            if (Worker.world.TolSecond >= overtime)
            {
                FinishJob();
            }
        }
    }

    /// <summary>
    /// Runs for 200 to 600. The worker walks to a reachable grid in its own room when it has one,
    /// then idles with duration -1. Female workers use the kscry2@F animation and all others use
    /// fadai2.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobDemonWail : JobBase
    {
        [JsonProperty]
        float overtime = 0;
        protected override void OnInit(params object[] objs)
        {
        }
        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            float rt = World.RandomRange(200f, 600f);
            Worker.AddHealthState(g_emNpcHealthState.Demon);
            var md = Worker.AddModifier("Sys_Demon", 1f);
            md.Name = TFMgr.Get("魔(恸哭)");
            md.Duration = rt;
            // overtime is set after the modifier here; the order has no effect because both use
            // the same rt.
            overtime = Worker.world.TolSecond + rt;
            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.AddMsg(1, Worker, TFMgr.Get("恸哭"), 0, true);
            }
            else
            {
                MessageMgr.Instance.AddMessage((int)g_emMessageType.Thing, new List<Thing> { Worker }, TFMgr.Get("恸哭"), -1);

            }
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            if (Worker.MyRoom != null)
            {
                int pos = Worker.MyRoom.RandomGrid();
                if (Worker.map.CheckPath(Worker, pos, g_emPathEndMode.OnPos, true) != 0)
                {
                    list.Add(ToilGoto.GotoGrid(pos));
                }
            }
            list.Add(new ToilIdle(-1, false, TFMgr.Get("恸哭"), Worker.Sex ==g_emNpcSex.Female ? "kscry2@F" : "fadai2"));
            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
            {
                CMD.FinishCommand(false);
            }
            Worker.RemoveHealthState(g_emNpcHealthState.Demon);
            Worker.RemoveModifier("Sys_Demon");
            Worker.AddModifier("SysDemonColdDown", 1f);
            if (MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.RemoveMsg(1, Worker);
            }
            else
            {
                MessageMgr.Instance.RemoveMessage((int)g_emMessageType.Thing);
            }
        }
        protected override void OnStepJob(float dt, KStateQUnit unit)
        {
            if (Worker.world.TolSecond >= overtime)
            {
                FinishJob();
            }
        }
    }
}
