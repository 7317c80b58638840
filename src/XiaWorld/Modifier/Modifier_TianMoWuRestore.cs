//天魔武-松绑
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld;
using XLua;
using XLuaTest;

namespace XiaWorld.Modifier
{
    [LuaCallCSharp(GenFlag.No)]
    [JsonObject(MemberSerialization.OptIn)]
    public class Modifier_TianMoWuRestore : Modifier_KillSelfWhenContollerLeave
    {
        /// <summary>
        /// Day the modifier started; CheckCanStop counts elapsed days from it.
        /// </summary>
        [JsonProperty]
        public int StartDay;
        /// <summary>
        /// Day and DaySec together give the next scheduled check; both at zero means no check has
        /// been scheduled yet.
        /// </summary>
        [JsonProperty]
        public int Day;
        [JsonProperty]
        public float DaySec;

        /// <summary>
        /// Not serialized; Refresh looks it up again from ControlNpcID.
        /// </summary>
        private Npc ControlNpc;


        protected override void OnStep(float dt)
        {
            base.OnStep(dt);

            int day = World.Instance.DayCount;
            // Once the scheduled moment passes, the next check moves to the following day at a
            // random second between 10 and 590, so each scheduled time gives one roll.
            if(day > Day || (day == Day && World.Instance.DaySecond >= DaySec))
            {
                CreateNextCheckDayAndDaySec(1);

                if (CheckCanStop())
                {
                    Duration = 1;
                }
            }

        }

        protected override void OnEnter()
        {
            base.OnEnter();

            StartDay = World.Instance.DayCount;
        }

        protected override void OnLeave()
        {
            base.OnLeave();

            Mgr.me.RestoreCamp();
        }

        public override void Refresh()
        {
            base.Refresh();
            ControlNpc = ThingMgr.Instance.FindThingByID(ControlNpcID) as Npc;
            if(ControlNpc == null)
            {
                Kill();
                return;
            }

            // A new modifier gets its first check later today, while loaded values are kept.
            if(Day == 0 && DaySec == 0)
            {
                CreateNextCheckDayAndDaySec(0);
            }

        }

        private void CreateNextCheckDayAndDaySec(int addDay)
        {
            Day = World.Instance.DayCount + addDay;
            DaySec = World.RandomRange(10f, 590f);
        }

        private bool CheckCanStop()
        {
            if (!Mgr.me.IsDisciple)
                return false;

            // The chance grows by 0.04 per day for a same-sex controller and 0.01 otherwise, plus
            // 0.1 per point of charisma lead and of Practice.LogicStage lead: 10 days, same sex,
            // charisma 3 against 5 and equal stages give 0.4 - 0.2 = 0.2.
            double tmpPer = (World.Instance.DayCount - StartDay) * (ControlNpc.Sex == Mgr.me.Sex? 0.04: 0.01);
            double tmpCha = (Mgr.me.PropertyMgr.Charisma - ControlNpc.PropertyMgr.Charisma) * 0.1;
            double tmpPStage = (Mgr.me.PropertyMgr.Practice.LogicStage - ControlNpc.PropertyMgr.Practice.LogicStage) * 0.1;
            float per = (float)(tmpPer + tmpCha + tmpPStage);

            return World.RandomRate(per);
        }
    }
}
