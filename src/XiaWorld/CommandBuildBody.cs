/*
 * Targets an NPC by ID for body work. OnInit stores the reference and NpcID, and OnAfterLoad
 * restores the reference from NpcID.
 */
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class CommandBuildBody : Command
	{
		[JsonProperty]
		public int NpcID;
		[JsonProperty]
		public string PartName;
		public Npc npc;

		public CommandBuildBody()
		{
		}
		protected override bool CheckRemoveAble()
		{
			// The command becomes removable once the NPC is missing or invalid.
			var th = ThingMgr.Instance.FindThingByID(this.NpcID);
			if (th == null || !th.IsValid)
			{
				return true;
			}
			return false;
		}

		public override void OnAfterLoad()
		{
			npc = ThingMgr.Instance.FindThingByID(this.NpcID) as Npc;
		}

		protected override void OnInit(params object[] objs)
		{
			npc = (Npc)objs[0];
			this.NpcID = npc.ID;
		}
		protected override bool CouldBeFind(Npc npc)
		{

			// This looks the NPC up by ID because the parameter npc shadows the cached field.
			var th = ThingMgr.Instance.FindThingByID(this.NpcID);
			if (th == null || !th.IsValid)
				return false;

			if (npc.map.CheckPath(npc, th.Key, g_emPathEndMode.Touch) <= 0)
				return false;

			return true;
		}
	}
}
