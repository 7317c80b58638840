/*
 * Turns its owner into a visiting teacher NPC: entry sets a random ling cap and fills ling to it,
 * hits on player NPCs draw it into a fight, and each step advances a TeachFlag stage based on the
 * player's buildings. Leaving outside the player camp makes it a friendly joiner and plays a
 * farewell or death dialogue through a coroutine.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using XiaWorld;
using XiaWorld.Fight;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Modifier_Teacher : ModifierBase
    {
        /// <summary>
        /// Loading subscribes the hit handler again, and OnLeave removes it.
        /// </summary>
        protected override void OnAfterLoad()
        {
            EventMgr.Instance.RegisterEvent(g_emEvent.FightBodyBeHit, OnFightBodyBeHit);
        }

        /// <summary>
        /// Joins a fight only when the owner can act and is not already fighting, and the thing hit
        /// is a player-owned NPC; the opponent is whatever Npc sits at index 2 of the event
        /// arguments, and a non-Npc there is ignored.
        /// </summary>
        private void OnFightBodyBeHit(Thing t, Object[] objs)
        {
            if (Mgr.me == null || t == null || !Mgr.me.CanDoAction)
            {
                return;
            }

            if (Mgr.me.FightBody == null || Mgr.me.FightBody.IsFighting)
            {
                return;
            }

            if (t.ThingType != g_emThingType.Npc)
            {
                return;
            }

            if (!(t as Npc).IsPlayerThing)
            {
                return;
            }

            Npc npc = objs[2] as Npc;
            if (npc != null)
            {
                Mgr.me.FightWith(npc); 
            }
        }

        protected override void OnEnter()
        {
            EventMgr.Instance.RegisterEvent(g_emEvent.FightBodyBeHit, OnFightBodyBeHit);
            int ling = World.RandomRange(500, 2000);
            Mgr.me.PropertyMgr.SetPropertyOverwrite("NpcLingMaxValue", ling);
            // Adds the gap to the new cap, so current ling ends equal to it: a cap of 1200 with
            // LingV 300 adds 900.
            Mgr.me.AddLing(ling - Mgr.me.LingV);
        }

        protected override void OnLeave()
        {
            EventMgr.Instance.RemoveEvent(g_emEvent.FightBodyBeHit, OnFightBodyBeHit);
            if (Mgr.me.Camp != g_emFightCamp.Player)
            {
                Mgr.me.ChangeRank(g_emNpcRank.Joiner, true, true, true);
                Mgr.me.SetCamp(g_emFightCamp.Friend);
                Mgr.me.SetBed(null);

                if (Mgr.me.view != null)
                {
                    Mgr.me.view.fogunit.enabled = false;
                }
                // The death state is read at the moment the modifier leaves, and it picks which
                // dialogue plays.
                GameWatch.Instance.StartMonoCoroutine(TeacherLeave(Mgr.me.IsDeath));
            }
        }

        public IEnumerator TeacherLeave(bool die)
        {
            if (!die)
            {
                yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("神秘修行者"), UILogicMgr.Instance.GetTeacherData(10004), null);
                GameEventMgr.Instance.TriggerEvent(10025); //特殊事件统计（神秘修行者离开-嘉奖）
            }
            else
            {
                yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("神秘修行者"), UILogicMgr.Instance.GetTeacherData(10006), null);
                GameEventMgr.Instance.TriggerEvent(10030); //特殊事件统计（神秘修行者离开-死亡）
                GameWatch.Instance.BuryingPoint(BuryingPointType.KillVIP, 1);
            }
        }

        protected override void OnStep(float dt)
        {
            // Stages only rise, and Abs treats a stored -3 as 3. The checks run in order and can
            // chain in one step: flag 0 with a bonfire, a workplace and a room ends at 4, while a
            // workplace alone jumps straight to 3, after which a bonfire no longer counts.
            int flag = Math.Abs(Mgr.me.CheckSpecialFlag(g_emNpcSpecailFlag.TeachFlag));
            if (flag >= 4)
            {
                return;
            }
            if (flag < 2 && Mgr.me.world.Warehouse.GetBuildingCount("Bonfire") > 0)
            {
                Mgr.me.SetSpecialFlag(g_emNpcSpecailFlag.TeachFlag, 2);
                flag = 2;
            }
            if (flag < 3 && Mgr.me.world.Warehouse.GetBuildingCount("MaterialWorkPlace") > 0)
            {
                Mgr.me.SetSpecialFlag(g_emNpcSpecailFlag.TeachFlag, 3);
                flag = 3;
            }
            if (flag < 4)
            {
                if(AreaMgr.Instance.CheckArea(a => a.def.Name == "Room"))
                {
                    Mgr.me.SetSpecialFlag(g_emNpcSpecailFlag.TeachFlag, 4);
                    flag = 4;
                }
            }
        }
    }
}
