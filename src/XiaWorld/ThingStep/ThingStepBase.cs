/*
 * Untyped base for steps attached to a Thing: lifecycle hooks do nothing, Step asks for removal,
 * and save data is an empty SLThingStep with nothing restored on load.
 */
using XiaWorld.SaveLoad;

namespace XiaWorld.ThingStep {	
	public class ThingStepBase : SLClassDataAddion<SLThingStep> {

		public override SLThingStep GetSaveData() {
			return new SLThingStep();
		}

		public override void LoadSaveData(SLThingStep data) { }

		public virtual void AfterLoad(Thing t) { }
		public virtual void Enter(Thing t,params object[] objs) { }
		public virtual void Leave(Thing t) { }
		public virtual ThingStepRes Step(Thing thing, float dt) { return ThingStepRes.emDestroySelf; }

	}
}
