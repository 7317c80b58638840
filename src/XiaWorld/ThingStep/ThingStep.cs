/*
 * Generic layer over ThingStepBase that narrows the untyped Thing to T. Each entry point caches
 * the first thing it receives as Owner and forwards to a typed virtual that subclasses override.
 * Step checks the type first and asks to drop itself for a mismatched thing. Enter, Leave and
 * AfterLoad cast with as, so a mismatch reaches the hook as null.
 */
using XiaWorld.SaveLoad;

namespace XiaWorld.ThingStep {
	/// <summary>
	/// 带类型的ThingStep基类, 把Thing转换为T后调用对应的虚方法
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class ThingStep<T> :ThingStepBase  where T : Thing {

		/// <summary>
		/// 这里只是临时, 方便动态赋值动作Step参数, 避免暴露各个动作Step到其他脚本
		/// </summary>
		public T Owner;

		public ThingStep() { }

		public override ThingStepRes Step(Thing thing, float dt) {
			if (thing is T) {
				// Owner is assigned only while null; later calls with a different thing leave it
				// unchanged.
				if (Owner == null) {
					Owner = thing as T;
				}
				return OnStep(thing as T, dt);
			}
			return ThingStepRes.emDestroySelf;
		}

		public override void Leave(Thing t) {
			if (Owner == null) {
				Owner = t as T;
			}
			OnLeave(t as T);
		}

		public override void Enter(Thing t,params object[] objs) {
			if (Owner == null) {
				Owner = t as T;
			}
			OnEnter(t as T,objs);
		}

		public override void AfterLoad(Thing t) {
			if (Owner == null) {
				Owner = t as T;
			}
			OnAfterLoad(t as T);
		}

		public virtual void OnEnter(T t,params object[] objs) { }
		public virtual void OnLeave(T t,params object[] objs) { }
		public virtual void OnAfterLoad(T t) { }
		//执行某个事件动作
		public virtual ThingStepRes OnStep(T t, float dt) { return ThingStepRes.emDestroySelf; }

		/// <summary>
		/// Raises ThingUpdate for the given thing; EggBirthStep calls it after advancing its timer.
		/// </summary>
		public void MarkDirty(Thing thing) {
			EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, thing);
		}

	}
}
