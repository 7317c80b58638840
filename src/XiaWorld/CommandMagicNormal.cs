/*
 * Runs a magic on a list of thing IDs. OnInit takes the IDs, an isthing flag and a magic name.
 * When the magic targets Npcs, it locks each resolvable target other than the owner and adds
 * FLAG_MAGIC. OnFinished walks the same IDs to unlock them and remove the flag, and OnSee adds a
 * look mood for each target toward the watching npc. Only keys and isthing are saved, so
 * OnAfterLoad resolves the magic again from WorkParam3.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandMagicNormal : CommandCanSeeBase
    {
        [JsonProperty]
        public List<int> keys;

        [JsonProperty]
        public bool isthing;
        

        /// <summary>
        /// Not serialized; it stays null until OnInit or OnAfterLoad runs, and every hook below
        /// dereferences it.
        /// </summary>
        MagicDef magic;

        public CommandMagicNormal()
        {

        }


        public override void OnAfterLoad()
        {
            magic = PracticeMgr.Instance.GetMagicDef((string)WorkParam3);
        }


        protected override void OnInit(params object[] objs)
        {
            // objs must be, in order, a List<int> of IDs, a bool and a magic name string, or the
            // casts throw.
            keys = (List<int>)objs[0];
            isthing = (bool)objs[1];
            magic = PracticeMgr.Instance.GetMagicDef((string)objs[2]);
                

            if (magic.CheckTarget(g_emMagicTarget.Npc))
            {
                foreach(var key in keys)
                {
                    var target = ThingMgr.Instance.FindThingByID(key) as Npc;

                    // Targets that no longer resolve to an Npc, and the owner itself, are skipped
                    // here and in OnFinished, so only still-present targets get locked and
                    // unlocked.
                    if (target != null && target != OwnerThing)
                    {


                        //目标加锁
                        target.Lock.Lock(this, 1);
                        target.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC);
                    }
                }            
            }
        }

        protected override void OnSee(Npc npc)
        {
            if (magic.CheckTarget(g_emMagicTarget.Npc))
            {
                foreach(var key in keys)
                {
                    var target = ThingMgr.Instance.FindThingByID(key) as Npc;
                    if (target != null && target != OwnerThing)
                    {
                        // The magic name passed on is WorkParam3, the same value OnAfterLoad uses.
                        PracticeMgr.Instance.AddMagicLookMood((string)this.WorkParam3, target, npc, Caster);
                    }
                }

            }

        }

        protected override void OnFinished(bool did)
        {
            if (magic.CheckTarget(g_emMagicTarget.Npc))
            {
                foreach(var key in keys)
                {
                    var target = ThingMgr.Instance.FindThingByID(key) as Npc;
                    if (target != null && target != OwnerThing)
                    {
                        //目标解锁
                        target.Lock.UnLockAllByOwner(this);
                        target.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC);                        
                    }
                }
            }
        }

        protected override bool CouldBeFind(Npc npc)
        {
            if (!base.CouldBeFind(npc))
                return false;

            // Reachability is checked only for a single key; a null list or several keys pass once
            // the base check succeeds.
            if (keys != null && keys.Count == 1)
            {
                // With isthing set, the key is a thing ID whose Key is the path goal. Otherwise
                // keys[0] is passed straight to CheckPath, so for keys = [1234] the goal is 1234
                // itself.
                if(this.isthing)
                {
                    var target = ThingMgr.Instance.FindThingByID(keys[0]);
                    if (target == null)
                        return false;
                    return npc.map.CheckPath(npc, target.Key, g_emPathEndMode.Touch, false, true) > 0;

                }
                else
                    return npc.map.CheckPath(npc, keys[0], g_emPathEndMode.Touch, false, true) > 0;


            }

            return true;
        }
    }
}
