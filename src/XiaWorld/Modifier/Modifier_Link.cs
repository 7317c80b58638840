/*
 * Chains npcs through modifiers named "SysNewYearLink". Link holds the ID of the npc in front, and
 * Follow holds the ID of the npc behind. GetLink resolves Link and clears it when that npc is
 * gone. SetLink sets Link and writes this owner's ID into the Follow field of the target's
 * modifier. GetLastLink walks the chain forward to its front.
 */
using Newtonsoft.Json;
using XiaWorld;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class Modifier_Link : ModifierBase
    {
        [JsonProperty]
        public int Link;
        [JsonProperty]
        public int Follow;
        
        public Npc GetLink()
        {
            Npc npc = ThingMgr.Instance.FindThingByID(Link) as Npc;
            // As a side effect, an unresolvable Link is reset to 0, so later calls skip the
            // lookup.
            if (npc == null || !npc.IsValid || !npc.AtG || npc.IsDeath)
            {
                Link = 0;
                return null;
            }
            return npc;
        }

        /// <summary>
        /// 绑定新的对象
        /// </summary>
        /// <param name="npc">绑在自己前面的npc</param>
        public void SetLink(Npc npc)
        {
            // An invalid npc leaves Link unchanged.
            if (npc == null || !npc.IsValid || !npc.AtG || npc.IsDeath)
            {
                return;
            }
            Link = npc.ID;

            // The target's Follow is set to this owner, so the two npcs point at each other.
            Modifier_Link modifier_Link = npc.PropertyMgr.FindModifier("SysNewYearLink") as Modifier_Link;
            modifier_Link.Follow = Mgr.me.ID;
        }

        /// <summary>
        /// Returns the owner itself when there is no usable link. Example: if A links to B and B
        /// links to C, the loop starts at B's modifier, moves to C's, stops because C has no link,
        /// and returns C.
        /// </summary>
        public Npc GetLastLink()
        {
            Npc curNpc = Mgr.me;
            if (Link <= 0)
            {
                return curNpc;
            }

            Npc npc = GetLink();
            if (npc == null)
            {
                return curNpc;
            }
            Modifier_Link follow = npc.PropertyMgr.FindModifier("SysNewYearLink") as Modifier_Link;
            // GetLink runs twice for each step of the chain and clears any dead link it meets on
            // the way.
            while (follow != null && follow.GetLink() != null)
            {
                follow = follow.GetLink().PropertyMgr.FindModifier("SysNewYearLink") as Modifier_Link;
            }
            return follow.Mgr.me;
        }

        protected override void OnEnter()
        {
        }
        protected override void OnLeave()
        {
            
        }

        protected override void OnStep(float dt)
        {
            
        }
    } 
}
