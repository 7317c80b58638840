/*
 * Incubates an egg item. Each tick it adds dt to elapsed time while inBirth is set or the egg
 * condition holds at the item's position. Once the stored duration is reached, it spawns a random
 * number of animals of the stored race and destroys the egg. Until then it keeps running and
 * raises a ThingUpdate event on ticks where time advanced.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace XiaWorld.ThingStep {
	/// <summary>
	/// 这个事动物繁殖用的, 繁殖完成新建一个动物
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class EggBirthStep : ThingStep<ItemThing> {
		[JsonProperty]
		public string RaceDefName;
		[JsonProperty]
		public float PregnentTime;//繁殖持续时常
		[JsonProperty]
		public float RunPregnentTime;//已经累计的繁殖时间
		[JsonProperty]
		public int ParentID;//产卵的
		[JsonProperty]
		public bool inBirth;//是否在生产中
		public EggBirthStep() { }

		public override ThingStepRes OnStep(ItemThing t,float dt) {
			bool markDirtyFlag = false;
			// inBirth is only read in this class, so when it is set it bypasses the condition
			// check.
			if (inBirth || BreedingMgr.CheckEggBirthCondition(t.def.EggCondition,t.Key,t.map)) {
				markDirtyFlag = true;
				RunPregnentTime += dt;
			}
			
			if (RunPregnentTime >= PregnentTime) {
				RaceDef race = NpcMgr.Instance.GetRaceDef(RaceDefName);
				// When this call returns true no animals are spawned, yet control still falls
				// through and the egg is destroyed below.
				if (GException.G_LogProcessError(race.racePregnant != null, RaceDefName)) {
					//怀孕动物是不可以下蛋的, 只能胎生
				}
				else {
					int count = World.RandomRange(race.racePregnant.MinBirthCount,race.racePregnant.MaxBirthCount +1);

					for (int i = 0; i < count; i++) {
						BreedingMgr.Instance.DoBirthNewAnimal(RaceDefName,t.Key,t.map);
					}
				}
			}
			else {
				if (markDirtyFlag) {
					MarkDirty(t);
				}
				return ThingStepRes.emContinue;
			}			

			t.ClearNoStackFlag(0);
			return ThingStepRes.emDestroyThing;
		}
		
		
	}
}
