/*
 * Decides whether an npc can bring the owner npc to a bed and, as a side effect, stores the chosen
 * bed in WorkParam0 and may call FixBed on it. The owner may go itself only while it can act;
 * another npc may carry it only while the owner cannot act. Corpses, owners with FLAG_MAGIC or
 * FLAG_BEPICK, owners whose race type is None, and owners already in their own bed are refused, as
 * is an owner the npc cannot reach by a Touch path.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	[Newtonsoft.Json.JsonObject(MemberSerialization.OptIn)]
	public class CommandMoveToBed : Command
	{
		public CommandMoveToBed()
		{
		}
		protected override bool CouldBeFind(Npc npc)
		{
			bool flag = !base.CouldBeFind(npc);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				Npc me = this.OwnerThing as Npc;
				bool flag2 = me.IsCorpse || me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC);
				if (flag2)
				{
					result = false;
				}
				else
				{
					bool flag3 = npc == me && !me.CanDoAction;
					if (flag3)
					{
						result = false;
					}
					else
					{
						bool flag4 = me.Race.RaceType == g_emNpcRaceType.None;
						if (flag4)
						{
							result = false;
						}
						else
						{
							bool flag5 = me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_BEPICK);
							if (flag5)
							{
								result = false;
							}
							else
							{
								bool flag6 = npc != me && me.CanDoAction;
								if (flag6)
								{
									result = false;
								}
								else
								{
									// MyBed must be non-null, so an owner with no bed that is in
									// no building does not count as already in bed.
									bool flag7 = me.InBuilding == me.MyBed && me.MyBed != null;
									if (flag7)
									{
										result = false;
									}
									else
									{
										bool flag8 = npc.map.CheckPath(npc, me.Key, g_emPathEndMode.Touch, false, true) == 0;
										if (flag8)
										{
											result = false;
										}
										else
										{
											Thing thing = null;
											// A valid own bed is preferred; otherwise FindBuilding
											// looks for a Sleep building that has a free owner
											// slot and that CanShareThisBed allows for this owner.
											bool flag9 = me.MyBed != null && me.MyBed.IsValid;
											if (flag9)
											{
												thing = me.MyBed;
												bool flag10 = thing != null && me.InBuilding != thing;
												if (flag10)
												{
													(thing as BuildingThing).FixBed();
												}
											}
											else
											{
												thing = me.map.Things.FindBuilding(me, 1000, "Sleep", 0, true, true, 0, 9999, delegate(BuildingThing t)
												{
													bool flag21 = !t.HaveFreeOwner();
													bool result2;
													if (flag21)
													{
														result2 = false;
													}
													else
													{
														result2 = (GameDefine.CanShareThisBed(t, me) > 0);
													}
													return result2;
												}, null, false);
											}
											bool flag11 = thing == null;
											if (flag11)
											{
												result = false;
											}
											else
											{
												// The chosen bed also needs free work space and a
												// walkable touch grid from the npc, or the check
												// fails even though a bed exists.
												bool flag12 = (thing as BuildingThing).CheckWorkSpace(true) <= 0 || (thing as BuildingThing).GetWalkAbleTouchGrid(npc.Key, false, true, true) <= 0;
												if (flag12)
												{
													result = false;
												}
												else
												{
													// WorkParam0 is written only on success.
													this.WorkParam0 = thing;
													result = true;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
	}
}
