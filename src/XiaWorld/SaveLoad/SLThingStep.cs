/*
 * Empty save-data class; opt-in JSON means it serializes no members.
 */
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad {
	[JsonObject(MemberSerialization.OptIn)]
	public class SLThingStep {

	}
}
