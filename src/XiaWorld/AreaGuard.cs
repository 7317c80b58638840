/*
 * Keeps a saved set of guard npc ids for an area and sends those guards against npcs who enter it.
 * An entering npc is ignored if the area is locked, if the npc is leaving to explore or is a
 * visitor, or if it counts as friendly for the area's side. Otherwise each guard fights it, except
 * guards in JobYSSleep; sleeping guards may stay asleep. A guard leaving the area drops its fight
 * unless its target is a disciple. AddGuard and RemoveGuard keep GuardIds and each npc's
 * GuardAreaId in step.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AreaGuard : AreaBase
    {
        [JsonProperty]
        public HashSet<int> GuardIds;

        [JsonProperty]
        public bool IsEnemyArea;


        /// <summary>
        /// 是否被宗门所锁定了
        /// </summary>
        [JsonProperty]
        public bool IsLock;

        public AreaGuard() : base()
        {  }

        /// <summary>
        /// Each idle guard picks its own next target and has its current job interrupted so it can
        /// fight. Guards not found in ThingMgr, already fighting, or with no target are skipped.
        /// </summary>
        public void AttackIntruder()
        {
            if (GuardIds == null)
                return;

            foreach (var id in GuardIds)
            {
                var guardNpc = ThingMgr.Instance.FindThingByID(id) as Npc;
                if (guardNpc == null)
                    continue;

                if (guardNpc.FightBody.IsFighting)
                    continue;

                var target = guardNpc.FightBody.FindNextTarget();
                if (target == null)
                    continue;

                guardNpc.JobEngine.InterruptJob("GuardArea Unlock", true);
                guardNpc.FightWith(target);
            }
        }

        protected override void OnInit(AreaTypeDef def)
        {
            base.OnInit(def);
        }

        protected override void OnNpcEnterArea(Npc npc, int key)
        {
            base.OnNpcEnterArea(npc, key);

            if (this.IsLock)
                return;

            var job = npc.JobEngine.CurJob;
            if (job != null && job is JobLeave2Explore)
                return;

            if (npc.IsVistor)
                return;


            // Friendliness depends on the area's side. In an enemy area any non-player npc is
            // friendly, and in an own area any npc that is not an enemy is friendly. For example,
            // a player npc entering an enemy area is not friendly and sets off the guards.
            bool bFriend = false;
            if (IsEnemyArea && !npc.IsPlayerThing)
                bFriend = true;

            if (!IsEnemyArea && !npc.IsEnemyThing)
                bFriend = true;

            if (bFriend)
                return;

            if (GuardIds == null)
                return;

            foreach (var id in GuardIds)
            {
                var guardNpc = ThingMgr.Instance.FindThingByID(id) as Npc;
                if (guardNpc == null)
                    continue;

                var guardJob = guardNpc.JobEngine.CurJob;
                // Guards in JobYSSleep are never woken by an intruder.
                if (guardJob is JobYSSleep)
                    continue;

                if (guardNpc.IsSleeping)
                {
                    // When World.RandomRate(0.2f) returns true the sleeping guard stays asleep.
                    // Otherwise its job is interrupted before it is sent to fight.
                    if (World.RandomRate(0.2f))
                        continue;

                    guardNpc.JobEngine.InterruptJob("Enter Guard Wakeup", true);
                }

                if (!guardNpc.FightBody.IsFighting)
                {
                    guardNpc.FightWith(npc);
                }
            }
        }

        protected override void OnNpcLeaveArea(Npc npc, int key)
        {
            base.OnNpcLeaveArea(npc, key);

            // Only npcs listed in GuardIds are handled here, so ordinary npcs leave without
            // effect.
            if (GuardIds == null || !GuardIds.Contains(npc.ID))
                return;

            var job = npc.JobEngine.CurJob;
            if (job == null)
                return;

            if (!(job is JobFighting))
                return;

            // A guard chasing a disciple keeps fighting beyond the area. Any other fight is
            // dropped by clearing the guard's job and target.
            if (npc.FightBody.Target is Npc)
            {
                var npc2 = npc.FightBody.Target as Npc;
                if (npc2.IsDisciple)
                    return;
            }

            npc.JobEngine.ClearJob();
            npc.FightBody.SetTarget(null);
        }

        protected override void OnAfterLoad()
        {
            base.OnAfterLoad();
        }


        public void AddGuard(Npc npc)
        {
            if (npc == null)
                return;

            // The set is created on first use, and being a HashSet, adding the same npc twice
            // leaves one entry.
            if (GuardIds == null)
                GuardIds = new HashSet<int>();

            GuardIds.Add(npc.ID);

            npc.GuardAreaId = this.ID;
        }

        public void RemoveGuard(Npc npc)
        {
            // Only acts when the npc's GuardAreaId points at this area; otherwise both the set and
            // the npc are left unchanged.
            if (npc.GuardAreaId != this.ID)
                return;

            GuardIds.Remove(npc.ID);

            npc.GuardAreaId = 0;
        }
    }
}
