/*
 * One-shot Npc step that adds the named modifier and, if afterAdd holds Lua, runs it with the new
 * modifier bound as "m". It then asks to remove itself after a single call.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.Modifier;

namespace XiaWorld.ThingStep {
	/// <summary>
	/// 给角色添加一个修正, 添加后可执行一段Lua
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class AddModifierStep : ThingStep<Npc> {
		[JsonProperty]
		public string modifierName;
		[JsonProperty]
		public string afterAdd = null;
		public AddModifierStep() { }

		public override ThingStepRes OnStep(Npc t, float dt) {
			// Whatever AddModifier returns is passed to the script, even if afterAdd is set.
			var m = t.AddModifier(modifierName);
			if (afterAdd != null) {
				LuaMgr.Instance.NpcDoLua(t, afterAdd, new Dictionary<string, object> {
					{"m", m }
				});
			}
			return ThingStepRes.emDestroySelf;
		}
	}
}
