/*
 * Three jobs here make an NPC walk after another NPC or wander around the map. JobFollow and
 * JobFreeFollow each start with one short idle toil. Each time a toil finishes, they look for a
 * new target if the current one is missing, invalid, dead or unable to act, then queue a goto toil
 * onto that target's position, so every finished toil can queue the next move. JobFreeFollow finds
 * its target through "SysNewYearLink" link modifiers and removes the worker from the world when it
 * leaves after completing. JobFreePatrol picks a reachable grid outside any room near a random
 * point of the map's activity scope and walks there, idling when none is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace XiaWorld
{
    //好友请求跟随我
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobFollow : JobBase
    {
        /// <summary>
        /// Has no JsonProperty under OptIn serialization, so it is not saved; OnInit clears it and
        /// OnToilFinish fills it in when needed.
        /// </summary>
        public Npc Follow = null;

        protected override void OnInit(params object[] objs)
        {
            Follow = null;
        }

        private void FindFollow()
        {
            // The target comes from the worker's followNpc, keyed by the worker's ID; a null
            // result means OnToilFinish queues no goto.
            Follow = Worker.followNpc.FindFollowTarget(Worker.ID);
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            return new List<ToilBase>
            {
                new ToilIdle(0.1f)
            };
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            base.OnEnterJob(unit);
            // StartFollowing here is paired with StopFollowing in OnLeaveJob, so a change to one
            // side needs the matching change on the other.
            Worker.StartFollowing();
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            Worker.StopFollowing();
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            // The target is looked up again only when the cached one can no longer be followed;
            // otherwise the same NPC is reused on every toil.
            if(Follow == null || !Follow.IsValid || Follow.IsDeath || !Follow.CanDoAction)
            {
                FindFollow();
            }

            // A goto is queued only when CheckPath returns a positive value. The 0.7 minimum
            // distance stops the walk just short of the target, and fog-find is turned off for the
            // move.
            if (Follow != null && Worker.map.CheckPath(Worker, Follow.Key, g_emPathEndMode.OnPos, true, true) > 0)
            {
                (AddToil(ToilGoto.GotoThing(Follow, g_emPathEndMode.OnPos).SetMinDis(0.7f)) as ToilGoto).SetFogFind(false);
            }
        }

        public override string GetDesc()
        {
            // The name comes from followNpc, not from the cached Follow field.
            return string.Format(TFMgr.Get("跟随{0}"), Worker.followNpc.GetName());
        }
    }

    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobFreeFollow : JobBase
    {
        public Npc Follow = null;
        /// <summary>
        /// Sums the dt of each step. It is not saved, so a loaded job counts from zero again.
        /// </summary>
        float keep = 0f;

        protected override void OnAfterLoad(SaveLoad.SL_Job data)
        {
            base.OnAfterLoad(data);
        }

        protected override void OnInit(params object[] objs)
        {
            Follow = null;
            keep = 0f;
        }

        private void FindFollow()
        {
            // Search order: the worker's own link record first, then the first active NPC that can
            // act and has FLAG_NYFOLLOW, moved to the end of its link chain. The worker then
            // registers on that NPC's link and follows the link's owner.
            Follow = null;
            //优先看看有没有记录
            var link = Worker.PropertyMgr.FindModifier("SysNewYearLink") as Modifier.Modifier_Link;
            if (link != null)
            {
                // link.Follow holds an ID. If it no longer resolves to an Npc, control falls
                // through to the fresh search below.
                Follow = ThingMgr.Instance.FindThingByID(link.Follow) as Npc;
                if(Follow != null)
                {
                    return;
                }
            }

            //现寻找
            var allnpc = Worker.map.Things.GetActiveNpcs();
            Npc followot = null;
            foreach (var npc in allnpc)
            {
                if (!npc.CanDoAction)
                    continue;
                if (!npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NYFOLLOW))
                    continue;

                // Only the first match counts, so the order of GetActiveNpcs decides which NPC is
                // chosen.
                followot = npc;
                break;
            }

            if(followot != null)
            {
                var link2 = followot.PropertyMgr.FindModifier("SysNewYearLink") as Modifier.Modifier_Link;

                if(link2 != null )
                {
                    // The candidate is replaced by whatever NPC GetLastLink returns from that
                    // chain.
                    followot = link2.GetLastLink();
                }
            }

            //决定朋友
            if(followot != null)
            {
                var link3 = followot.PropertyMgr.FindModifier("SysNewYearLink") as Modifier.Modifier_Link;

                if (link3 != null)
                {
                    // The worker is registered on the chosen NPC's link, and Follow becomes the
                    // link's owner (Mgr.me). Without a link, Follow stays null and nothing is
                    // queued.
                    link3.SetLink(Worker);
                    Follow = link3.Mgr.me;
                }
            }
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            return new List<ToilBase>
            {
                new ToilIdle(0.1f)
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // The worker is removed from the world only when the job counts as done; an
            // interrupted job leaves the worker in place.
            if (Did)
            {
                ThingMgr.Instance.RemoveThing(Worker);
            }
        }

        protected override void OnStepJob(float dt, KStateQUnit unit)
        {
            base.OnStepJob(dt, unit);
            keep += dt;
            // For example, once the sum reaches 300.05, Follow is cleared on every step after
            // that, and the next OnToilFinish runs FindFollow again, which may land on the same
            // linked NPC.
            if(keep > 300)
            {
                Follow = null;
            }
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if (Follow == null || !Follow.IsValid || Follow.IsDeath || !Follow.CanDoAction)
            {
                FindFollow();
            }

            // Unlike JobFollow, no path check comes first; the goto is queued whenever a target
            // exists.
            if (Follow != null)
            {
                (AddToil(ToilGoto.GotoThing(Follow, g_emPathEndMode.OnPos).SetMinDis(0.7f)) as ToilGoto).SetFogFind(false);
            }
        }
    }

    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobFreePatrol : JobBase
    {
        protected override void OnInit(params object[] objs)
        {

        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            base.OnEnterJob(unit);
          
        }

        protected override List<ToilBase> GetToilList()
        {
            return new List<ToilBase>
            {
                new ToilIdle(1.5f)
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            //判断我是否还在有效状态
            if (!Worker.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NYFOLLOW))
                return;

            var scope = Worker.map.GetActivityScope();
            // The random key is only a centre for the search that follows; it is used directly
            // only when the search finds nothing.
            int randomkey = scope[World.RandomRange(0, scope.Count)];

            // DoAroundKey visits nodes within 25 of the centre. The callback returns true to keep
            // scanning and false to stop, so randomkey ends up as the first reachable node outside
            // a room, or as the original centre when none qualifies.
            GridMgr.Inst.DoAroundKey(randomkey, 25, (i, node) =>
            {
                //如果在房间里，不行
                if (AreaMgr.Instance.CheckArea(node, "Room") != null)
                    return true;

                if (Worker.map.CheckPath(Worker, node, g_emPathEndMode.OnPos, false, false) > 0)
                {
                    randomkey = node;
                    return false;
                }

                return true;
            });

            // A positive key leads to a goto; otherwise the worker idles for 2 before the next
            // toil finishes and triggers a new pick.
            if (randomkey > 0)
            {
                (AddToil(ToilGoto.GotoGrid(randomkey, g_emPathEndMode.OnPos)) as ToilGoto).SetFogFind(false);
            }
            else
            {
                AddToil(new ToilIdle(2, false));
            }
        }
    }
}
