/*
 * Accumulates a progress value for a player-camp Npc from its current mood. Once progress reaches
 * 70000, it fires the SenseGongFinish event, unlocks the stored gong and removes itself.
 * Non-player Npcs drop the step on their first tick.
 */
using UnityEngine;
using XiaWorld.Fight;
using Newtonsoft.Json;

namespace XiaWorld.ThingStep {
	/// <summary>
	/// 这个源于考察智力用,考察完成触发剧情
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class BelongSenseStep : ThingStep<Npc> {
		[JsonProperty]
		public float sense = 0;
		[JsonProperty]
		public string gong=null;//功法
		public BelongSenseStep() { }

		public override ThingStepRes OnStep(Npc t,float dt) {
			if (t.Camp != g_emFightCamp.Player)
				return ThingStepRes.emDestroySelf;
			// Mood above 120 adds and mood below it subtracts, at twice the difference per second;
			// e.g. mood 130 for 0.5 s adds 10.
			sense += (t.PropertyMgr.MoodData.CurMoodValue - 120) * 2 * dt;
			// The -30000 floor limits how far a run of low mood can push progress back.
			sense = Mathf.Max(sense, -3 * 10000);
			if (sense >= 7 * 10000) {
				GameEventMgr.Instance.TriggerEvent((int)g_emGameEventType.SenseGongFinish, t);
				SchoolMgr.Instance.UnLockGong(gong, true);
                return ThingStepRes.emDestroySelf;
            }
			return ThingStepRes.emContinue;
		}
	}
	
}
