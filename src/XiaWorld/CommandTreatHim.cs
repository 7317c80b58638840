/*
 * A treatment command on an injured NPC owner, checked for the worker npc. It rejects targets that
 * are corpses, fighting, magic-flagged or unreachable. It then scans damage parts for a damage
 * that is treatable, not already being treated, labelled LOST and on a part with integrity left.
 * For each such damage it looks for a matching drug, first in the bag and then on the map. Results
 * go to WorkParam0 and WorkParam1.
 */
using System;
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class CommandTreatHim : Command
    {
        public CommandTreatHim()
        {
        }
        protected override bool CouldBeFind(Npc npc)
        {
            var b = base.CouldBeFind(npc);
            if (!b)
                return false;
            var targetNpc = this.OwnerThing as Npc;
            if (targetNpc.IsCorpse || targetNpc.CorpseTime > 0 || targetNpc.FightBody.IsFighting || targetNpc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC) 
                || targetNpc.FightBody.IsFighting || npc.map.CheckPath(npc, targetNpc.Key, g_emPathEndMode.Touch) == 0)
                return false;
            // A second check needs a path from the worker's key onto the target's position, on top
            // of the touch path above.
            if( targetNpc.map.CheckPath(npc.Key, targetNpc.Key, g_emPathEndMode.OnPos) == 0 )
                return false;

            b = false;
            ItemThing drug = null;
            NpcBodyData.NpcDamage dam = null;
            foreach (var part in targetNpc.PropertyMgr.BodyData.DamageParts)
            {
                bool b2 = false;
                foreach (var damage in part.Damages)
                {
                    if (damage.def.TreatConstant == 0)
                        continue;
                    if (damage.TreatDuration > 0)
                        continue;
                    if (damage.def.Lable != g_emDamageLable.LOST)
                        continue;
					if (damage.Part.Integrity <= 0)
						continue;
                    // Items without Drug data are rejected. Drugs with null Parts fit any part.
                    // Otherwise the drug must list Any or this part's kind.
                    drug = npc.Bag.FindItemByTag("Drug", true, 0, 9999, (ItemThing arg) => {
                        if (arg.def.Item.Drug == null)
                            return false;
                        if (arg.def.Item.Drug.Parts == null )
                            return true;
                        return arg.def.Item.Drug.Parts.Contains(g_emBodyPartKind.Any) || arg.def.Item.Drug.Parts.Contains(part.def.Kind);
                    } );
                    if (drug == null)
                    {
                        var map = npc.map;
                        var checkk = npc.Key;
                        // Map drugs must also be reachable onto their position from the worker.
                        // The lambda captures map and checkk as locals.
                        drug = npc.map.Things.FindItem(npc, 9999, null, 0, true, "Drug", 0, 9999, (ItemThing arg) => {
							if (map.CheckPath(checkk, arg.Key, g_emPathEndMode.OnPos) == 0)
								return false;
							if (arg.def.Item.Drug == null)
                                return false;
                            if (arg.def.Item.Drug.Parts == null )
                                return true;
                            return arg.def.Item.Drug.Parts.Contains(g_emBodyPartKind.Any) || arg.def.Item.Drug.Parts.Contains(part.def.Kind);
                        }, true);
                    }
                    if (drug == null)
                    {
                        b2 = true;
                    }
                    else
                    {
                        // Once a part yields a damage with a drug, b is set and the outer loop
                        // stops after that part.
                        dam = damage;
                        b = true;
                    }
                    
                    
                }
                if (b)
                    break;
                if (b2)
                    continue;
            }
            if (dam != null)
                WorkParam0 = dam.ID;
            // WorkParam1 gets the last drug search result even when the command is then rejected,
            // and in that case it is null.
            WorkParam1 = drug;
            if (!b)
                return false;
            return true;
        }
    }
}
