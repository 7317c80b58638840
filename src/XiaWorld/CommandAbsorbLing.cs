/*
 * A command for absorbing ling, whose source depends on def.Param. With Param 0 or 6 the source is
 * the grid targetkey, optionally hosted by a building whose ID goes to thingId, and Param 6 also
 * takes age from the third argument. Any other Param of 1 or more takes a Thing as target.
 * Non-building targets are locked in OnInit and released in OnFinished, and NPC targets also get
 * the magic flag. Only targetkey, thingId and age are saved, so OnAfterLoad restores target from
 * thingId.
 */
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class CommandAbsorbLing : CommandCanSeeBase
	{
		[JsonProperty]
		public int targetkey;
		[JsonProperty]
		public int thingId;
		[JsonProperty]
		public int age;

		public CommandAbsorbLing()
        {
        }

		public override int IconGridKey {
			get { return targetkey; }
		}
		public override int GridKey
		{
			get
			{
                if (target !=null)
					return target.Key;
				// With no target object, this falls back to the stored grid, for example a static
				// ling spot with no host building.
				return targetkey;
			}
		}
        public override void OnAfterLoad()
		{
			if (this.thingId > 0)
			{
				this.target = ThingMgr.Instance.FindThingByID(this.thingId);
			}
		}
		public Thing target;

		protected override void OnSee(Npc npc)
		{
			PracticeMgr.Instance.AddMagicLookMood((string)WorkParam3, target as Npc, npc, Caster);
		}
		protected override void OnInit(params object[] objs)
		{
			if (def.Param == 0 || def.Param == 6)  //静态的灵气和绝世灵气
			{
				this.targetkey = (int)objs[0];
				if (objs.Length > 1 && objs[1] != null)  //有宿主信息
				{
					target = objs[1] as BuildingThing;
					this.thingId = target.ID;
				}
				if( def.Param == 6)
				{
					this.age = (int)objs[2];
				}
			}
			else if (def.Param >= 1)   //玩家或者某些物品的灵气
			{
				this.target = (Thing)objs[0];
				this.thingId = target.ID;
			}
			// Buildings are neither locked nor flagged. OnFinished repeats this exact test so that
			// every lock and flag added here is removed there.
			if (this.target != null && this.target.ThingType != g_emThingType.Building)
			{
				this.target.Lock.Lock(this, 1);
				if (this.target.ThingType == g_emThingType.Npc)
				{
					(this.target as Npc).AddSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC, 1);
				}
			}
		}
		protected override void OnFinished(bool did)
		{
			if (this.target != null && this.target.ThingType != g_emThingType.Building)
			{
				this.target.Lock.UnLockAllByOwner(this);
				if (this.target.ThingType == g_emThingType.Npc)
				{
					(this.target as Npc).SubSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC, 1);
				}
			}
			// When WorkParam2 holds a positive thing ID, any lock this command holds on that thing
			// is released too. A thing that can no longer be found is skipped.
			if(this.WorkParam2!= null && (int)this.WorkParam2 > 0)
            {
				var th = ThingMgr.Instance.FindThingByID((int)this.WorkParam2);
				if (th != null)
					th.Lock.UnLockAllByOwner(this);
			}

		}
		protected override bool CouldBeFind(Npc npc)
		{
			bool b = base.CouldBeFind(npc);
			if (!b)
				return false;
			if (def.Param == 0 || def.Param == 6)
			{
				if (thingId != 0)
				{
					BuildingThing building = (ThingMgr.Instance.FindThingByID(this.thingId) as BuildingThing);
					if (building == null || !building.IsValid)
					{
						// A vanished or invalid host building clears thingId, so later checks
						// treat the source as a plain grid and fall through to true.
						thingId = 0;
					}
					else
					{
						// An NPC already inside the host building qualifies without the workspace
						// check.
						if (npc.InBuilding == building)
						{
							return true;
						}
						if (building.CheckWorkSpace(true) <= 0)
						{
							return false;
						}
					}
				}
			}
			else
			{
				if (target == null)
					return false;
				if (target.ThingType == g_emThingType.Npc)
				{
					if ((target as Npc).HasSpecialFlag(g_emNpcSpecailFlag.BrokenNeck))
						return false;
					if ((target as Npc).HasSpecialFlag(g_emNpcSpecailFlag.MapExploring))
						return false;
				}
				// Building targets are checked for a walkable touch grid instead of a path.
				if (target.ThingType == g_emThingType.Building)
					return (target as BuildingThing).GetWalkAbleTouchGrid(npc.Key, false, true, true) > 0;

                return npc.map.CheckPath(npc, target.Key, g_emPathEndMode.Touch) > 0;
			}
			return true;
		}
	}
}
