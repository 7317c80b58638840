/*
 * Wraps a whole fight as a short toil list of nested jobs. OnInit takes an optional target id and
 * hunting flag. OnEnterJob starts the fight body, sets the target and, when hunting, marks that
 * target id on the worker. The toil list may first run an equip job to pick up a weapon, then runs
 * either JobFighting or JobFightDriver. Leaving the job always calls FightEnd, which pairs with
 * the FightBegin on entry.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.Fight;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobFight : JobBase
    {
        [JsonProperty]
        int TargetID = 0;
        [JsonProperty]
        bool hunting = false;
        public JobFight()
        {
        }

        /// <summary>
        /// Both arguments are optional. objs[0] is the target id (0 means none) and objs[1] is the
        /// hunting flag, and each must have exactly those types or the cast throws.
        /// </summary>
        protected override void OnInit(params object[] objs)
        {
            this.TargetID = 0;
            this.hunting = false;
            if(objs.Length>0)
            {
                this.TargetID = (int)objs[0];
            }
            if (objs.Length > 1)
            {
                this.hunting = (bool)objs[1];
            }
        }

        protected override void OnPreStart(Npc npc)
        {
        }


        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            Worker.FightBody.FightBegin(false);

            if(TargetID>0)
            {
                Worker.FightBody.SetTarget(ThingMgr.Instance.FindThingByID(TargetID));
            }

            if (hunting)
                Worker.KillNpc = TargetID;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            // Only equipment-capable Wisdom-race workers that are not zombies look for a better
            // weapon.
            if (Worker.Race.RaceType == g_emNpcRaceType.Wisdom && Worker.Race.HasEquip > 0 && !Worker.IsZombie)
            {
                ItemThing w = Worker.Equip.GetEquip(g_emEquipType.Weapon);
                // With no weapon or only a normal one, the worker searches nearby items marked as
                // weapons. The found item gets an EquipItem command run as a nested job before the
                // fight job.
                if (w == null || Worker.Equip.IsNormalWeapon(w))
                {
                    ItemThing item = Worker.map.Things.FindItem(Worker, 10, null, 0, false, "_LableWeapon");
                    if (item != null)
                    {
                        Command cmd = Worker.AddCommand("EquipItem", item);
                        list.Add(new ToilDoJob(JobMgr.Instance.CreateJob("JobEquipItem", cmd)));
                    }
                }
            }
            // Races without a FightDriver name use the generic JobFighting, and the rest run their
            // named driver.
            if (string.IsNullOrEmpty(Worker.Race.FightDriver))
            { 
                list.Add(new ToilDoJob(JobMgr.Instance.CreateJob("JobFighting", null)));
            }
            else
            {
                list.Add(new ToilDoJob(JobMgr.Instance.CreateJob("JobFightDriver", null)));

            }

            return list;
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            Worker.FightBody.FightEnd();
        }
    }
}
