/*
 * A command that targets one NPC, kept both as a live reference and as a serialized thingId.
 * OnInit locks the target and raises its magic flag, and OnFinished undoes both. Only thingId is
 * saved, so OnAfterLoad rebuilds the reference from it. CouldBeFind accepts a worker only when the
 * base check passes, the target exists, lacks the BrokenNeck and MapExploring flags, and can be
 * reached with a touch path.
 */
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class CommandAbsorbGong : CommandCanSeeBase
	{
		[JsonProperty]
		public int thingId;
        public override int GridKey {
			get
			{
				// The grid key follows the target's current position, so the command's location
				// moves with the NPC.
				if(target !=null)
					return target.Key;
				return base.GridKey;
			}
		}
        public override void OnAfterLoad()
		{
			if (this.thingId > 0)
			{
				this.target = ThingMgr.Instance.FindThingByID(this.thingId) as Npc;
			}
		}
		public CommandAbsorbGong()
        {
        }
		public Npc target;
		protected override void OnInit(params object[] objs)
		{
			this.target = (Npc)objs[0];
			this.thingId = this.target.ID;
			// Lock and flag are skipped when the target is the owner thing. OnFinished uses the
			// same test, so both stay paired.
			if (this.target != null && this.target != this.OwnerThing)
			{
				this.target.Lock.Lock(this, 1);
				this.target.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC, 1);
			}
		}

        protected override void OnSee(Npc npc)
		{

			PracticeMgr.Instance.AddMagicLookMood( (string)WorkParam3, target, npc, Caster );
		}
		protected override void OnFinished(bool did)
		{
			if (this.target != null && this.target != this.OwnerThing)
			{
				this.target.Lock.UnLockAllByOwner(this);
				this.target.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC, 1);
			}
		}
		protected override bool CouldBeFind(Npc npc)
		{
			bool b = base.CouldBeFind(npc);
			if (!b)
				return false;
			if (this.target == null)
				return false;
			if (this.target.HasSpecialFlag(g_emNpcSpecailFlag.BrokenNeck))
				return false;
			if (this.target.HasSpecialFlag(g_emNpcSpecailFlag.MapExploring))
				return false;
			return npc.map.CheckPath(npc, this.target.Key, g_emPathEndMode.Touch) > 0;
		}
	}
}
